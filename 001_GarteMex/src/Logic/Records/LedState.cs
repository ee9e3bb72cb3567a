/*
 * Lists LED states; None is the zero and default value, and EnumTypeConverter handles conversion.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum LedState
    {
        None,
        Static,
        NegStatic,
        OneHz,
        FiveHz
    }
}
