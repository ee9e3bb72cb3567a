using System;
using System.Windows;
using System.Windows.Markup;

namespace Xt.Extensions
{
    /// <summary>
    /// Builds one style from MainStyle plus the setters and triggers of MergeStyle and its whole
    /// BasedOn chain.
    /// </summary>
    [MarkupExtensionReturnType(typeof(Style))]
    public class MergeStylesExtension : MarkupExtension
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the main style.
        /// </summary>
        /// <value>
        /// The main style.
        /// </value>
        public Style MainStyle { get; set; }

        /// <summary>
        /// Gets or sets the merge style.
        /// </summary>
        /// <value>
        /// The merge style.
        /// </value>
        public Style MergeStyle { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeStylesExtension"/> class.
        /// </summary>
        public MergeStylesExtension()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeStylesExtension"/> class.
        /// </summary>
        /// <param name="mainStyle">The main style.</param>
        /// <param name="mergeStyle">The merge style.</param>
        public MergeStylesExtension(Style mainStyle, Style mergeStyle)
        {
            MainStyle = mainStyle;
            MergeStyle = mergeStyle;
        }

        #endregion

        #region Override Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no merge style, MainStyle is returned as it is, even when it is null.
            if (MergeStyle == null)
            {
                return MainStyle;
            }

            // The result is a new style based on MainStyle, so MainStyle itself is not changed.
            // MainStyle must be non-null here.
            Style result = new Style(MainStyle.TargetType, MainStyle);
            MergeStyles(result, MergeStyle);
            return result;
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Recursing into BasedOn first adds the chain base-first, so the merge style's own setters
        /// come after its ancestors'.
        /// </summary>
        private static void MergeStyles(Style mainStyle, Style mergeStyle)
        {
            if (mergeStyle.BasedOn != null)
            {
                MergeStyles(mainStyle, mergeStyle.BasedOn);
            }

            foreach (var setter in mergeStyle.Setters)
            {
                // The same setter and trigger objects are added, not copies of them.
                mainStyle.Setters.Add(setter);
            }

            foreach (var trigger in mergeStyle.Triggers)
            {
                mainStyle.Triggers.Add(trigger);
            }
        }
        
        #endregion
    }
}
