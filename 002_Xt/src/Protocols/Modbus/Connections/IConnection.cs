using System;
using System.Threading.Tasks;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Connections
{
	/// <summary>
	/// Represents a connection with a Modbus device.
	/// </summary>
	public interface IConnection : IDisposable
	{
		/// <summary>
		/// Occurs when a connection is successfully opened.
		/// </summary>
		event EventHandler Opened;

		/// <summary>
		/// Occurs when some data is received in a connection.
		/// </summary>
		event EventHandler<BufferEventArgs> DataReceived;

		/// <summary>
		/// Occurs when an error occurs.
		/// </summary>
		event EventHandler<System.IO.ErrorEventArgs> ErrorOccurred;

		/// <summary>
		/// Occurs when the connection is closed.
		/// </summary>
		event EventHandler Closed;

		/// <summary>
		/// Gets a value indicating if the connection is open.
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// Opens the connection asyncronously.
		/// </summary>
		Task OpenAsync();

		/// <summary>
		/// Closes the connection.
		/// </summary>
		void Close();

		/// <summary>
		/// Writes the specified buffer in the connection.
		/// </summary>
		/// <param name="buffer">Buffer with the data to write.</param>
		void Write(in Buffer buffer);
	}
}
