/*
 * Lists Polon4xxxTelsap function kinds; None is the zero and default value.
 */
using System.ComponentModel;
using Xt.Converters;

namespace GarteMex.Logic.Records
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Polon4xxxTelsapFunction
    {
        None,
        AlarmInput,
        FireSecondDegree
    }
}
