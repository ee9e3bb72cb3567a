using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Xt.Converters
{
    /// <summary>
    /// Converts an enum member to and from the text shown for it: the string named after the enum
    /// and the member (for example LedStateNone) in the Properties.Resources of the enum's own
    /// assembly, or else the member's name.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumTypeConverter"/> class.
        /// </summary>
        /// <param name="type">The enum type.</param>
        public EnumTypeConverter(Type type) : base(type)
        {
        }
        #endregion

        #region Overrides
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
            {
                return GetText(value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Stored settings may carry a line break after the name.
                text = text.Trim();
                var member = Enum.GetValues(EnumType).Cast<object>().FirstOrDefault(v => GetText(v) == text);
                if (member != null)
                {
                    return member;
                }
                return base.ConvertFrom(context, culture, text);
            }
            return base.ConvertFrom(context, culture, value);
        }
        #endregion

        #region Helpers
        private string GetText(object value)
        {
            var name = value.ToString();
            var resourcesType = EnumType.Assembly.GetType(EnumType.Assembly.GetName().Name + ".Properties.Resources");
            var manager = resourcesType?.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?.GetValue(null) as ResourceManager;
            return manager?.GetString(EnumType.Name + name) ?? name;
        }
        #endregion
    }
}
