using System;
using System.Linq;
using System.Windows.Markup;

namespace Xt.Extensions
{
    /// <summary>
    /// Markup extension that yields Count consecutive numbers from Start, optionally converted to
    /// NumType.
    /// </summary>
    public class RangeExtension : MarkupExtension
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public int Start { get; set; }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count { get; set; }

        /// <summary>
        /// Gets or sets the type of the num.
        /// </summary>
        /// <value>
        /// The type of the num.
        /// </value>
        public Type NumType { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeExtension"/> class.
        /// </summary>
        public RangeExtension()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeExtension"/> class.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="count">The count.</param>
        public RangeExtension(int start, int count)
        {
            Start = start;
            Count = count;
        }

        #endregion

        #region Override Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Enumerable.Range throws when Count is negative or Start + Count - 1 exceeds
            // int.MaxValue. For example, Start 1 and Count 3 give 1, 2, 3.
            var ret = Enumerable.Range(Start, Count);
            if (NumType == null)
            {
                // Without NumType the result is an int[].
                return ret.ToArray();
            }

            // Each value is converted and boxed, giving an object[]. For example, NumType double
            // turns 1, 2, 3 into 1.0, 2.0, 3.0.
            return ret.Select(n => Convert.ChangeType(n, NumType)).ToArray();
        }

        #endregion
    }
}
