/*
 * Lists Galaxy function kinds, from None through System; None is the zero and default value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GalaxyFunction
    {
        None,
        Line,
        Group,
        Max,
        Rio,
        System
    }
}
