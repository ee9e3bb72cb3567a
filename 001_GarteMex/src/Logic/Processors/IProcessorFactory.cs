/*
 * Creates the IDataProcessor for a given ControlType.
 */
using GarteMex.Logic.Controls;

namespace GarteMex.Logic.Processors
{
    public interface IProcessorFactory
    {
        IDataProcessor CreateProcessor(ControlType controlType);
    }
}
