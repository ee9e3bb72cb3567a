/*
 * Names the supported control types, which the factories take to create controllers, controls and
 * processors; EnumTypeConverter handles conversion of the values.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Controls
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ControlType
    {
        AritechPrinter,
        AritechPrinterFas,
        GalaxyPrinter,
        GalaxySia,
        GalaxySiaQuery,
        Modbus,
        Polon4xxx,
        Polon4xxxTelsap,
        Polon4xxxV8,
        Sintony,
        SintonyPelco,
        SintonyGravis
    }
}
