/*
 * Lists Sintony function kinds, from None through partitions, inputs, outputs and System; None is
 * the zero value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SintonyFunction
    {
        None,
        Partition,
        SubPartition,
        Input,
        Output,
        System
    }
}
