/*
 * Drives a device over a serial port with request and reply: each query is written, then the
 * caller blocks until the DataReceived handler finds that the buffered reply meets the current
 * condition, or until one second passes. Connecting scans the port names for a device that answers
 * the identification query. Reads, writes and the memory test then run one at a time on
 * transferWrk, with one query per address. bufferCond is shared by the worker and the serial event
 * thread and decides what counts as a full reply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Xt;
using Xt.Events;
using Xt.Helpers;

namespace GarteMex.Logic.Controllers
{
	public abstract class Controller : IController, IDisposable
	{
		/// <summary>
		/// Declared but not used.
		/// </summary>
		private static readonly object _dataExchangeSec = new object();
		#region Events

		protected delegate void ConnectionEstablishedEventHandler();
		protected event ConnectionEstablishedEventHandler ConnectionEstablished;

        #endregion


		#region Private properties

		protected virtual int BaudRate => 9600;

		protected abstract string ModelID { get; }
		protected abstract byte[] QueryIDN { get; }
		protected abstract int MemorySize { get; }
		protected virtual Func<IList<byte>, bool> AckCondition { get { return _ackCond; } }
		protected abstract Func<IList<byte>, bool> ReadCondition { get; }
		#endregion

		/// <summary>
		/// Default reply test: the buffer holds exactly the single byte 6, so any extra byte makes
		/// it fail.
		/// </summary>
		private readonly Func<IList<byte>, bool> _ackCond = buff => buff.Count == 1 && buff[0] == 6;
		/// <summary>
		/// Stays null when ModelID is null, and a null bufferCond falls back to AckCondition in
		/// com_DataReceived.
		/// </summary>
		private readonly Func<IList<byte>, bool> _idCond;
		protected List<byte> buffer = new List<byte>();
		private DoWorkEventHandler _transferDoWork;
		protected BackgroundWorker connectWrk = new BackgroundWorker();
		protected SerialPort com;
		protected BackgroundWorker transferWrk = new BackgroundWorker();
		protected AutoResetEvent dataReceivedEvnt = new AutoResetEvent(false);
		/// <summary>
		/// Set by the subclass ReadCondition and taken by the read and test loops after each
		/// answered query.
		/// </summary>
		protected byte readByte;
		protected IEnumerable<byte> readBytes;
		/// <summary>
		/// Reply condition for the current step; null means AckCondition.
		/// </summary>
		protected Func<IList<byte>, bool> bufferCond;
		private DoWorkEventHandler TransferDoWork
		{
			set
			{
				// The previous handler is removed first, which keeps exactly one DoWork handler
				// attached, so each run executes only the chosen job.
				transferWrk.DoWork -= _transferDoWork;
				_transferDoWork = value;
				transferWrk.DoWork += _transferDoWork;
			}
		}

		public Controller()
		{
			// ModelID is read from the base constructor, so an override must not depend on fields
			// that the subclass constructor sets.
			if (ModelID != null)
			{
				byte[] modelId = Encoding.Latin1.GetBytes(ModelID);
				_idCond = buff => buff.ContainsSequence(modelId);
			}

			connectWrk.WorkerSupportsCancellation = true;
			connectWrk.DoWork += connectWrk_DoWork;
			connectWrk.RunWorkerCompleted += (s, e) =>
			{
				// Because of the && order, e.Result is cast only when the worker neither failed
				// nor was cancelled.
				bool successed = !e.Cancelled && e.Error == null && (bool)e.Result;
				if (successed)
					State = ControllerState.Connected;
				var ecae = new ConnectCompletedEventArgs(successed, e.Error, e.Cancelled);
				ConnectCompleted?.Invoke(this, ecae);
			};

			transferWrk.WorkerReportsProgress = true;
			transferWrk.WorkerSupportsCancellation = true;
			transferWrk.ProgressChanged += (s, e) => TransferProgressChanged?.Invoke(this, e);
			transferWrk.RunWorkerCompleted += (s, e) =>
			{
				// Back to Connected and to the ACK condition even after an error or cancel, so a new
				// transfer can start; a Disconnect during the transfer leaves it disconnected.
				bufferCond = null;
				if (State == ControllerState.Transfering)
					State = ControllerState.Connected;
				byte[] result = !e.Cancelled && e.Error == null ? e.Result as byte[] : null;
				var tcae = new TransferCompletedEventArgs(result, e.Error, e.Cancelled);
				TransferCompleted?.Invoke(this, tcae);
			};
		}


		#region IController members


		public byte DeviceId { get; set; }

		public ControllerState State { get; private set; }

		public void ConnectAsync()
		{
			// Does nothing when the state is not Disconnected or while a scan is already running.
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
			// CancelAsync only requests cancellation, so the workers may still be running when
			// this returns.
			if (transferWrk.IsBusy)
				transferWrk.CancelAsync();
			if (com != null)
			{
				try
				{
					com.Close();
				}
				catch
				{
					// If Close throws, the method returns before the buffer is cleared, and State
					// keeps its previous value.
					return false;
				}
			}
			buffer.Clear();
			State = ControllerState.Disconnected;
			return true;
		}

		public void ReadDataAsync()
		{
			CheckState();
			if (!transferWrk.IsBusy)
			{
				// State is set before the worker starts, so a second call before completion throws
				// ControllerBusyException.
				State = ControllerState.Transfering;
				TransferDoWork = readWrk_DoWork;
				transferWrk.RunWorkerAsync();
			}
		}

		public void WriteDataAsync(byte[] data)
		{
			CheckState();
			if (!transferWrk.IsBusy)
			{
				State = ControllerState.Transfering;
				TransferDoWork = writeWrk_DoWork;
				transferWrk.RunWorkerAsync(data);
			}
		}

		public void TestControllerAsync()
		{
			CheckState();
			if (!transferWrk.IsBusy)
			{
				State = ControllerState.Transfering;
				TransferDoWork = testWrk_DoWork;
				transferWrk.RunWorkerAsync();
			}
		}

		public void CancelTransferAsync()
		{
			transferWrk.CancelAsync();
		}

		public event ConnectCompletedEventHandler ConnectCompleted;
		public event ProgressChangedEventHandler TransferProgressChanged;
		public event TransferCompletedEventHandler TransferCompleted;

		
		protected abstract byte[] CreateReadQuery(int address);

		protected abstract byte[] CreateWriteQuery(int address, byte argument);

		protected abstract byte[] CreateLightUpQuery(ushort ledNumber);

		/// <summary>
		/// Not checked against State. It needs com from a successful connect and returns whatever
		/// the virtual WriteQuery returns.
		/// </summary>
		public virtual bool LightUpLed(ushort LedNumber)
		{
			byte[] query = CreateLightUpQuery(LedNumber);
			return WriteQuery(query);
		}

		public void Dispose()
		{
			Disconnect();
			dataReceivedEvnt.Dispose();
		}


		#endregion

		protected virtual bool WriteQuery(byte[] query)
		{
			// Clearing the buffer and resetting the event before writing keeps bytes or a signal
			// left over from an earlier reply from satisfying this query.
			lock (buffer) buffer.Clear();
			dataReceivedEvnt.Reset();
			com.Write(query, 0, query.Length);
			// One attempt only: returns false after 1000 ms without a matching reply and does not
			// retry.
			return dataReceivedEvnt.WaitOne(1000);
		}

		/// <summary>
		/// When the received bytes contain initSequence, first re-identifies the device. It sends
		/// QueryIDN under the model-ID condition, and once that is answered it raises
		/// ConnectionEstablished, restores the caller's condition and sends the saved query.
		/// Returns true when a non-identification query is answered and false as soon as any wait
		/// times out.
		/// </summary>
		protected bool WriteQuery(byte[] query, byte[] initSequence)
		{
			bool success = false, waitAnswer;
			var currCond = bufferCond;
			// A copy is kept because query is reassigned to QueryIDN.
			byte[] origQuery = new byte[query.Length];
			Buffer.BlockCopy(query, 0, origQuery, 0, query.Length);
			if (buffer.ContainsSequence(initSequence))
			{
				bufferCond = _idCond;
				query = QueryIDN;
			}
			do
			{
				lock (buffer) buffer.Clear();
				dataReceivedEvnt.Reset();
				com.Write(query, 0, query.Length);
				if (waitAnswer = dataReceivedEvnt.WaitOne(1000))
				{
					
                    if (!query.SequenceEqual(QueryIDN))
                    {
						success = true;
                        break;
                    }
					OnConnectionEstablished();
					bufferCond = currCond;
					query = origQuery;
				}
			} while (waitAnswer);
			// Restores the caller's condition when the identification step timed out before it was
			// put back.
			if (bufferCond != currCond)
				bufferCond = currCond;
			return success;
		}
		
		protected virtual void readWrk_DoWork(object sender, DoWorkEventArgs e)
		{
			var wrk = (BackgroundWorker)sender;
			// This local array hides the receive-buffer field, which WriteQuery still uses.
			var buffer = new byte[MemorySize];
			bufferCond = ReadCondition;
			for (var i = 0; i < buffer.Length; i++)
			{
				if (wrk.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				byte[] query = CreateReadQuery(i);
				if (!WriteQuery(query))
					ThrowTransferException(query);
				buffer[i] = readByte;
				// Progress stays below 100 inside the loop: with 6208 bytes, the last address 6207
				// reports 620700 / 6208 = 99.
				wrk.ReportProgress(i * 100 / buffer.Length);
			}
			bufferCond = null;
			e.Result = buffer;
		}

		protected virtual void writeWrk_DoWork(object sender, DoWorkEventArgs e)
		{
			var wrk = (BackgroundWorker)sender;
			var buffer = e.Argument as byte[];
			// Rejects null data and data longer than MemorySize. Shorter data writes only the
			// first addresses, and an empty array succeeds without sending anything.
			if (buffer == null || buffer.Length > MemorySize)
				throw new ArgumentException("Invalid data.");
			for (var i = 0; i < buffer.Length; i++)
			{
				if (wrk.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				// No bufferCond is set here, so AckCondition confirms each write unless a subclass
				// overrides it.
				byte[] query = CreateWriteQuery(i, buffer[i]);
				if (!WriteQuery(query))
					ThrowTransferException(query);
				wrk.ReportProgress(i * 100 / buffer.Length);
			}
			e.Result = true;
		}

		/// <summary>
		/// Writes a pattern to the whole memory, then reads it back and compares. The write half
		/// reports progress 0 to 49 and the read half 50 to 99.
		/// </summary>
		protected virtual void testWrk_DoWork(object sender, DoWorkEventArgs e)
		{
			var wrk = (BackgroundWorker)sender;
			var test = CreateTestData(MemorySize);
			for (var i = 0; i < test.Length; i++)
			{
				if (wrk.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				byte[] query = CreateWriteQuery(i, test[i]);
				if (!WriteQuery(query))
					ThrowTransferException(query);
				wrk.ReportProgress(i * 50 / test.Length);
			}
			bufferCond = ReadCondition;
			for (var i = 0; i < test.Length; i++)
			{
				if (wrk.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				byte[] query = CreateReadQuery(i);
				if (!WriteQuery(query))
					ThrowTransferException(query);
				// The first mismatch ends the test, carrying the address and both bytes.
				if (readByte != test[i])
					throw new BrokenControllerException
					{
						MemoryAddress = (uint)i,
						ByteWritten = test[i],
						ByteReceived = readByte
					};
				wrk.ReportProgress(50 + i * 50 / test.Length);
			}
			bufferCond = null;
			e.Result = true;
		}

		protected void ThrowTransferException(byte[] query)
		{
			throw new TransferException(query, GetType());
		}

		#region Helper methods
		/// <summary>
		/// Splits a value into two bytes: 6207 gives hi 24 and lo 63. Above 65535, the cast drops
		/// the higher bits of hi.
		/// </summary>
		protected static void GetHiLoByte(int number, out byte hi, out byte lo)
		{
			hi = (byte)(number / 256);
			lo = (byte)(number % 256);
		}
        #endregion


        /// <summary>
        /// Tries each serial port in turn and stops at the first one that answers QueryIDN within
        /// one second, leaving that port open in com.
        /// </summary>
        private void connectWrk_DoWork(object sender, DoWorkEventArgs e)
        {
            var wrk = (BackgroundWorker)sender;
            bufferCond = _idCond;
            try
            {
                foreach (var comName in SerialPort.GetPortNames())
                {
                    if (wrk.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    try
                    {
                        com = new SerialPort(comName, BaudRate, Parity.None, 8, StopBits.One);
                        com.DataReceived += com_DataReceived;
                        com.WriteTimeout = 1000;
                        buffer.Clear();
                        // The thread captures this local, so it opens the port made in this
                        // iteration even though the com field is reassigned on the next one.
                        var trdCom = com;
                        var t = new Thread(() =>
                        {
                            try
                            {
                                trdCom.Open();
                            }
                            catch { }
                        })
                        { IsBackground = true };
                        t.Start();
                        // A port that failed to open, or took longer than two seconds, is logged
                        // and skipped.
                        if (!t.Join(2000) || !com.IsOpen)
                        {
                            t.Abort();
                            Logger.Warning($"Problem with opening {comName}");
                            continue;
                        }
                        byte[] query = QueryIDN;
                        com.Write(query, 0, query.Length);
                        // When ModelID is null, _idCond is null, and AckCondition accepts the
                        // answer instead of a model-ID match.
                        if (dataReceivedEvnt.WaitOne(1000))
                        {
                            OnConnectionEstablished();
                            e.Result = true;
                            return;
                        }
                        com.Close();
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"Problem with establishing connection at {comName}", ex);
						if (com != null && com.IsOpen) com.Close();
					}
				}
				e.Result = false;
			}
            finally
            {
                // Runs on every exit path, including success and cancel, so later queries use
                // AckCondition until a job sets its own condition.
                bufferCond = null;
            }
        }

        private void com_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// The worker clears the buffer under the same lock before each query.
			lock (buffer)
			{
				// Drains every byte available now, then tests the whole accumulated buffer,
				// because a reply may arrive over several events.
				while (com.BytesToRead > 0)
					buffer.Add((byte)com.ReadByte());
				var cond = bufferCond ?? AckCondition;
				if (cond(buffer))
					dataReceivedEvnt.Set();
			}
		}

		private void CheckState()
		{
			if (State == ControllerState.Disconnected)
				throw new ControllerNotConnectedException();
			// Transfering, or any state other than Disconnected and Connected, is reported as
			// busy.
			if (State != ControllerState.Connected)
				throw new ControllerBusyException();
		}

		private void OnConnectionEstablished()
		{
			ConnectionEstablished?.Invoke();
		}
		private byte[] CreateTestData(int length)
		{
			var test = new byte[length];
			for (var i = 0; i < test.Length; i++)
				test[i] = (byte)(i % 211);
			return test;
		}
	}
}
