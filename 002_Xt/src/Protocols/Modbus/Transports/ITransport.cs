using System;

using Xt.Protocols.Modbus.Connections;


namespace Xt.Protocols.Modbus.Transports
{
	/// <summary>
	/// Represents the transport that frames Modbus requests over a connection.
	/// </summary>
	public interface ITransport : IDisposable
	{
		/// <summary>
		/// Raised when a request is being sent.
		/// </summary>
		event EventHandler<TransactionEventArgs> SendingRequest;

		/// <summary>
		/// Low-level connection for this transport.
		/// </summary>
		IConnection Connection { get; }

		/// <summary>
		/// Sends a Modbus request.
		/// </summary>
		void SendRequest(Transaction transaction);
	}
}
