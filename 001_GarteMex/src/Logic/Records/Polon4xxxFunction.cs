/*
 * Lists Polon4xxx function kinds, from None through input, output and CtrlLine kinds; None is the
 * zero and default value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Polon4xxxFunction
    {
        None,
        AlarmInput,
        TechInput,
        TechInputAlarm,
        RelayOutput,
        TechOutput,
        CtrlLine
    }
}
