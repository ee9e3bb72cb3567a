using System;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Threading.Tasks;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Connections
{
	/// <summary>
	/// Represents a TCP connection.
	/// </summary>
	public class TcpConnection : Connection
	{

		private TcpClient _client;
		private bool      _connected;
		private bool      _connecting;
		private string    _host;
		private ushort    _port;

		// Read Thread
		private bool    _continue;
		private Thread _readThread;

		/// <summary>
		/// Gets a value indicating if the connection is open.
		/// </summary>
		public override bool IsOpen
		{
			get { return _connected; }
		}


		/// <summary>
		/// Creates a new instance of <see cref="TcpConnection" /> with the specified
		/// <see cref="_host" /> and <see cref="_port" />, and an optional <see cref="_client" />.
		/// </summary>
		public TcpConnection(string host = "localhost", ushort port = 502, TcpClient client = null)
		{
			_host = host;
			_port = port;

			_client = client;
			if (_client == null)
			{
				_client = new TcpClient();
			}
		}

		/// <summary>
		/// Opens the connection asyncronously.
		/// </summary>
		public override async Task OpenAsync()
		{
			// The _connecting flag stops a second open from starting while the first connect is
			// still pending.
			if (_connected || _connecting)
			{
				return;
			}

			_connecting = true;

			// A closed client can't connect again, so it is replaced by a new one.
			if (_client.Client == null)
			{
				_client = new TcpClient();
			}
			_readThread = new Thread(Read);

			try
			{
				await _client.ConnectAsync(_host, _port);
			}
			catch
			{
				// The client of a failed connect is closed, so the next open makes a new one.
				_client.Close();
				_connecting = false;
				throw;
			}
			_continue = true;
			// Set before the read thread starts, which clears it when the peer closes.
			_connecting = false;
			_connected = true;
			// The read thread starts only after the connect completes, so GetStream in Read gets a
			// connected client.
			_readThread.Start();

			OnOpened();
		}

		/// <summary>
		/// Closes the connection.
		/// </summary>
		public override void Close()
		{
			if (!_connected)
			{
				return;
			}

			// Closing the client makes the blocking Read return or throw, which ends the read
			// loop. Join waits for that thread, which clears _connected and raises Closed, unless
			// Close is called on that thread, from a DataReceived handler.
			_client.Close();
			if (Thread.CurrentThread != _readThread)
			{
				_readThread.Join();
			}
		}

		/// <summary>
		/// Releases all the resources used by the current instance of the
		/// <see cref="TcpConnection" /> class.
		/// </summary>
		public override void Dispose()
		{
			Close();
			// Releases the client also when it never connected.
			_client.Dispose();
		}

		/// <summary>
		/// Writes the specified buffer in the connection.
		/// </summary>
		/// <param name="buffer">Buffer with the data to write.</param>
		public override void Write(in Buffer buffer)
		{
			if (!_connected)
			{
				return;
			}

			NetworkStream stream = _client.GetStream();
			byte[] bytes         = buffer.ToArray();
			stream.Write(bytes, 0, bytes.Length);
		}

		private void Read()
		{
			NetworkStream stream = _client.GetStream();

			while (_continue)
			{
				// Reads up to 256 bytes at a time, and Take trims to what arrived. One frame may
				// therefore arrive over several DataReceived calls.
				byte[] readBuffer = new byte[256];
				int byteCount     = 0;
				try
				{
					byteCount = stream.Read(readBuffer, 0, readBuffer.Length);
				}
				catch
				{
				}
				// Zero bytes means the peer closed the stream or the read threw. Either case
				// closes the client and ends the loop.
				if (byteCount > 0)
				{
					var buffer = new Buffer(readBuffer.Take(byteCount));
					OnDataReceived(buffer);
				}
				else
				{
					_continue = false;
					_client.Close();
				}
			}

			_connected = false;
			OnClosed();
		}
	}
}
