/*
 * Lists SintonyPelco function kinds; None is the zero and default value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SintonyPelcoFunction
    {
        None,
        Input
    }
}
