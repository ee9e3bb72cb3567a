using System.Globalization;
using System.Windows.Controls;

namespace Xt.Settings
{
    /// <summary>
    /// Validates setting values to check if they are null.
    /// </summary>
    internal class NullValidator : ValidationRule
    {
        /// <summary>
        /// When implemented in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Only null fails, and an empty string passes. No error text is given, so the binding
            // marks the failure without a message.
            if (value == null)
            {
                return new ValidationResult(false, null);
            }

            return new ValidationResult(true, null);
        }
    }
}
