/*
 * Converts raw bytes to a control and a control back to bytes, the latter with cancellation, and
 * holds a settable ControllerPin byte sequence.
 */
using System.Collections.Generic;
using System.Threading;
using GarteMex.Logic.Controls;

namespace GarteMex.Logic.Processors
{
    public interface IDataProcessor
    {
        IEnumerable<byte> ControllerPin { get; set; }
        
        IControl ProcessData(byte[] data);

        byte[] ProcessControl(IControl control, CancellationToken cancellationToken);
    }
}
