/*
 * Lists AritechPrinterFas function kinds, from None through input and output kinds; None is the
 * zero value and so the default.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum AritechPrinterFasFunction
    {
        None,
        AlarmInput,
        TechInput,
        MotherboardOutput,
        TechOutput,
        MotherboardInput
    }
}
