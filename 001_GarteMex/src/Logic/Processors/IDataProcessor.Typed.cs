/*
 * Adds typed forms of IDataProcessor that parse bytes into a T and turn a T back into bytes.
 */
using System.Threading;
using GarteMex.Logic.Controls;

namespace GarteMex.Logic.Processors
{
    public interface IDataProcessor<T> : IDataProcessor where T : IControl
    {
        new T ProcessData(byte[] data);

        byte[] ProcessControl(T control, CancellationToken cancellationToken);
    }
}
