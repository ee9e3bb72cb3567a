using System;
using System.Xaml;
using System.Windows.Markup;

namespace Xt.Extensions
{
    /// <summary>
    /// Markup extension that yields every value of EnumType, for example to fill an ItemsSource
    /// from XAML.
    /// </summary>
    public class EnumExtension : MarkupExtension
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the enum.
        /// </summary>
        /// <value>
        /// The enum.
        /// </value>
        public Type EnumType { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumExtension"/> class.
        /// </summary>
        public EnumExtension()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumExtension"/> class.
        /// </summary>
        /// <param name="enumType">Type of the enum.</param>
        public EnumExtension(Type enumType)
        {
            EnumType = enumType;
        }

        #endregion
        
        #region Override Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (EnumType == null)
            {
                // A missing type fails when the markup is loaded instead of yielding an empty
                // list.
                throw new ArgumentNullException("EnumType");
            }

            // Enum.GetValues throws ArgumentException if EnumType is not an enum type.
            return Enum.GetValues(EnumType);
        }

        #endregion
    }
}
