using System;
using System.Linq;
using System.IO.Ports;
using System.Threading.Tasks;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Connections
{
	/// <summary>
	/// Represents a serial connection.
	/// </summary>
	public class SerialConnection : Connection
	{
		
		private SerialPort _serialPort;
		
		/// <summary>
		/// Gets a value indicating if the connection is open.
		/// </summary>
		public override bool IsOpen
		{
			get { return _serialPort != null && _serialPort.IsOpen; }
		}
		
		
		/// <summary>
		/// Creates a new instance of <see cref="SerialConnection" />
		/// with the optional specified <see cref="_serialPort" />.
		/// </summary>
		public SerialConnection(SerialPort serialPort = null)
		{
			_serialPort = serialPort;
			if (_serialPort == null)
			{
				_serialPort = new SerialPort();
			}
			// Subscribed here, so an injected port also feeds DataReceived.
			_serialPort.DataReceived += OnSerialPortDataReceived;
		}
		
		/// <summary>
		/// Opens the connection asyncronously.
		/// </summary>
		public override Task OpenAsync()
		{
			if (IsOpen)
			{
				return Task.CompletedTask;
			}

			// The timeouts are applied before each open, overriding any set on an injected port.
			_serialPort.ReadTimeout   = 500;
			_serialPort.WriteTimeout  = 500;
			// This method is not async, so a failing Open throws from OpenAsync itself rather than
			// through the returned task.
			_serialPort.Open();

			OnOpened();

			return Task.CompletedTask;
		}

		/// <summary>
		/// Closes the connection.
		/// </summary>
		public override void Close()
		{
			if (!IsOpen)
			{
				return;
			}

			_serialPort.Close();

			// Closed is raised only when the port was actually open.
			OnClosed();
		}

		/// <summary>
		/// Releases all the resources used by the current instance of the
		/// <see cref="SerialConnection" /> class.
		/// </summary>
		public override void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Writes the specified buffer in the connection.
		/// </summary>
		/// <param name="buffer">Buffer with the data to write.</param>
		public override void Write(in Buffer buffer)
		{
			if (!IsOpen)
			{
				// Writing while the port is closed does nothing and raises no error.
				return;
			}

			byte[] bytes = buffer.ToArray();
			_serialPort.Write(bytes, 0, bytes.Length);
		}

		private void OnSerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// SerialPort raises this on a secondary thread. The available count is read once, and
			// only that many bytes are requested.
			int byteCount = _serialPort.BytesToRead;
			byte[] readBuffer = new byte[byteCount];
			if (byteCount <= 0)
			{
				return;
			}
			try
			{
				byteCount = _serialPort.Read(readBuffer, 0, readBuffer.Length);
			}
			catch (Exception exception)
			{
				// A failed read delivers no data.
				OnErrorOccurred(exception);
				return;
			}

			var buffer = new Buffer(readBuffer.Take(byteCount));
			OnDataReceived(buffer);
		}
		
	}
}
