/*
 * Defines a disposable device controller with a settable device id. It offers asynchronous
 * connect, read, write and test operations, plus cancellation, disconnect and LED lighting, and
 * reports results through connect-completed, progress and transfer-completed events.
 */
using System;
using System.ComponentModel;
using Xt;
using Xt.Events;

namespace GarteMex.Logic.Controllers
{
    public interface IController : IDisposable
    {
        ControllerState State { get; }
        
        byte DeviceId { get; set; }

        event ConnectCompletedEventHandler ConnectCompleted;
        
        event ProgressChangedEventHandler TransferProgressChanged;
        
        event TransferCompletedEventHandler TransferCompleted;
        
        void ConnectAsync();

        void CancelConnectAsync();

        bool Disconnect();

        void ReadDataAsync();

        void WriteDataAsync(byte[] data);

        void TestControllerAsync();
        
        void CancelTransferAsync();

        bool LightUpLed(ushort ledNumber);
    }
}
