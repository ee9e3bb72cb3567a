using System;

using Xt.Protocols.Modbus.Connections;


namespace Xt.Protocols.Modbus.Transports
{
	/// <summary>
	/// Represents an abstract class to be extended by concrete classes responsible for Transport functionality.
	/// </summary>
	public abstract class Transport : ITransport
	{

		#region Fields

		private IConnection _connection;

		#endregion	// Fields


		#region Events

		/// <summary>
		/// Raised when a request is being sent.
		/// </summary>
		public event EventHandler<TransactionEventArgs> SendingRequest;

		#endregion	// Events


		/// <summary>
		/// Low-level connection for this transport.
		/// </summary>
		public IConnection Connection
		{
			get { return _connection; }
			// Subclasses may replace the connection after construction; outside code can only read
			// it.
			protected set { _connection = value; }
		}


		/// <summary>
		/// Creates a <see cref="Transport"/> object with the specified connection.
		/// </summary>
		public Transport(IConnection connection)
		{
			_connection = connection;
		}


		/// <summary>
		/// Releases all the resources used by the current instance of the <see cref="Transport"/> class.
		/// </summary>
		public virtual void Dispose()
		{
			// Drops every subscriber so the transport stops holding their handlers. The connection
			// itself is not closed or disposed here.
			SendingRequest = null;
		}

		/// <summary>
		/// Sends a Modbus request.
		/// </summary>
		public abstract void SendRequest(Transaction transaction);


		/// <summary>
		/// Raises the <see cref="SendingRequest"/> event.
		/// </summary>
		protected void OnSendingRequest(Transaction transaction)
		{
			// The null-conditional call reads the delegate once, so with no subscribers nothing is
			// invoked.
			SendingRequest?.Invoke(this, new TransactionEventArgs(transaction));
		}

	}
}
