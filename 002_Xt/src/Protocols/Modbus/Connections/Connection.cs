using System;
using System.Threading.Tasks;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Connections
{
	/// <summary>
	/// Represents an abstract class to be extended by concrete connections.
	/// </summary>
	public abstract class Connection : IConnection
	{
		
		#region Events
		
		/// <summary>
		/// Occurs when a connection is successfully opened.
		/// </summary>
		public event EventHandler Opened;
		
		/// <summary>
		/// Occurs when some data is received in a connection.
		/// </summary>
		public event EventHandler<BufferEventArgs> DataReceived;
		
		/// <summary>
		/// Occurs when an error occurs.
		/// </summary>
		public event EventHandler<System.IO.ErrorEventArgs> ErrorOccurred;

		/// <summary>
		/// Occurs when the connection is closed.
		/// </summary>
		public event EventHandler Closed;
		
		#endregion	// Events
		

		#region Properties
		
		/// <summary>
		/// Gets a value indicating if the connection is open.
		/// </summary>
		public abstract bool IsOpen { get; }

		#endregion	// Properties


		/// <summary>
		/// Opens the connection asyncronously.
		/// </summary>
		public abstract Task OpenAsync();

		/// <summary>
		/// Closes the connection.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Releases all the resources used by the current instance of the
		/// <see cref="Connection" /> object.
		/// </summary>
		public abstract void Dispose();
		
		/// <summary>
		/// Writes the specified buffer in the connection.
		/// </summary>
		/// <param name="buffer">Buffer with the data to write.</param>
		public abstract void Write(in Buffer buffer);

		#region Methods

		/// <summary>
		/// Raises the <see cref="Opened" /> event.
		/// </summary>
		protected void OnOpened()
		{
			// Handlers receive null as event data rather than EventArgs.Empty.
			Opened?.Invoke(this, null);
		}

		/// <summary>
		/// Raises the <see cref="DataReceived" />.
		/// </summary>
		/// <param name="buffer">Buffer with the data received.</param>
		protected void OnDataReceived(Buffer buffer)
		{
			// Raised on whatever thread the subclass receives on. The serial and TCP connections
			// both raise it off the caller's thread.
			DataReceived?.Invoke(this, new BufferEventArgs(buffer));
		}

		/// <summary>
		/// Raises the <see cref="ErrorOccurred" /> event.
		/// </summary>
		/// <param name="exception">Exception responsible for the error.</param>
		protected void OnErrorOccurred(Exception exception)
		{
			// The exception is wrapped in System.IO.ErrorEventArgs; handlers get it back with
			// GetException().
			ErrorOccurred?.Invoke(this, new System.IO.ErrorEventArgs(exception));
		}

		/// <summary>
		/// Raises the <see cref="Closed" />.
		/// </summary>
		protected void OnClosed()
		{
			// Handlers receive null as event data, as with Opened.
			Closed?.Invoke(this, null);
		}
		#endregion	// Methods
	}
}
