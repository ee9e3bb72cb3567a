/*
 * Lists GalaxySia function kinds; None is the zero and default value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GalaxySiaFunction
    {
        None,
        Line,
        Group,
        Output
    }
}
