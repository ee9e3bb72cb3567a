using System;
using System.ComponentModel;
using System.Threading;
using Xt.Events;
using Xt.Protocols.Modbus;
using Xt.Protocols.Modbus.Connections;
using Xt.Protocols.Modbus.Transports;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Modbus TCP controller: Xt's Modbus master over an IpTransport and a TcpConnection with its
	/// default host and port. The board keeps no memory image, so transfers carry an empty one.
	/// </summary>
	public class ModbusController : IController
	{
		private Master master;
		private BackgroundWorker connectWrk = new BackgroundWorker();
		private BackgroundWorker transferWrk = new BackgroundWorker();

		public ModbusController()
		{
			connectWrk.WorkerSupportsCancellation = true;
			connectWrk.DoWork += connectWrk_DoWork;
			connectWrk.RunWorkerCompleted += (s, e) =>
			{
				bool successed = !e.Cancelled && e.Error == null && (bool)e.Result;
				if (successed)
					State = ControllerState.Connected;
				var ecae = new ConnectCompletedEventArgs(successed, e.Error, e.Cancelled);
				ConnectCompleted?.Invoke(this, ecae);
			};

			transferWrk.WorkerSupportsCancellation = true;
			transferWrk.ProgressChanged += (s, e) => TransferProgressChanged?.Invoke(this, e);
			// The image ModbusProcessor makes and reads is empty, so every transfer ends with it.
			transferWrk.DoWork += (s, e) => e.Result = new byte[0];
			transferWrk.RunWorkerCompleted += (s, e) =>
			{
				// A Disconnect during the transfer leaves the controller disconnected.
				if (State == ControllerState.Transfering)
					State = ControllerState.Connected;
				byte[] result = !e.Cancelled && e.Error == null ? e.Result as byte[] : null;
				var tcae = new TransferCompletedEventArgs(result, e.Error, e.Cancelled);
				TransferCompleted?.Invoke(this, tcae);
			};
		}


		#region IController members


		/// <summary>
		/// Kept for the interface; Modbus controls leave it 0, the broadcast unit, so the master
		/// addresses the board with its own default unit.
		/// </summary>
		public byte DeviceId { get; set; }

		public ControllerState State { get; private set; }

		public void ConnectAsync()
		{
			if (State == ControllerState.Disconnected &&
				!connectWrk.IsBusy)
				connectWrk.RunWorkerAsync();
		}

		public void CancelConnectAsync()
		{
			connectWrk.CancelAsync();
		}

		public bool Disconnect()
		{
			if (connectWrk.IsBusy)
				connectWrk.CancelAsync();
			// Disposing the master disposes its transport, which closes the connection.
			master?.Dispose();
			master = null;
			State = ControllerState.Disconnected;
			return true;
		}

		public void ReadDataAsync()
		{
			StartTransfer();
		}

		public void WriteDataAsync(byte[] data)
		{
			StartTransfer();
		}

		public void TestControllerAsync()
		{
			StartTransfer();
		}

		public void CancelTransferAsync()
		{
			transferWrk.CancelAsync();
		}

		public event ConnectCompletedEventHandler ConnectCompleted;
		public event ProgressChangedEventHandler TransferProgressChanged;
		public event TransferCompletedEventHandler TransferCompleted;

		/// <summary>
		/// Writes coil ledNumber on and waits for the single attempt to complete; true when the
		/// board answered with no exception.
		/// </summary>
		public bool LightUpLed(ushort ledNumber)
		{
			bool answered = false;
			var completed = new ManualResetEvent(false);
			master.WriteSingleCoil(ledNumber, true, new TransactionOptions
			{
				OnComplete = (ex, response) =>
				{
					answered = ex == null && response != null && !response.IsException;
					completed.Set();
				}
			});
			completed.WaitOne();
			return answered;
		}

		public void Dispose()
		{
			Disconnect();
		}


		#endregion

		/// <summary>
		/// A new connection each time, since Disconnect disposes the master with its transport. An
		/// error opening it ends the connect with that error.
		/// </summary>
		private void connectWrk_DoWork(object sender, DoWorkEventArgs e)
		{
			var wrk = (BackgroundWorker)sender;
			var connection = new TcpConnection();
			// One attempt per request: a completed transaction is then the final answer.
			var newMaster = new Master(new MasterOptions { Transport = new IpTransport(connection), DefaultMaxRetries = 0 });
			connection.OpenAsync().GetAwaiter().GetResult();
			if (wrk.CancellationPending)
			{
				e.Cancel = true;
				newMaster.Dispose();
				return;
			}
			master = newMaster;
			e.Result = connection.IsOpen;
		}

		private void StartTransfer()
		{
			if (State == ControllerState.Disconnected)
				throw new ControllerNotConnectedException();
			if (State != ControllerState.Connected)
				throw new ControllerBusyException();
			if (!transferWrk.IsBusy)
			{
				State = ControllerState.Transfering;
				transferWrk.RunWorkerAsync();
			}
		}
	}
}
