/*
 * Lists AritechPrinter function kinds; None is the zero and default value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum AritechPrinterFunction
    {
        None,
        Line,
        Zone
    }
}
