using System;


namespace Xt.Protocols.Modbus.Errors
{
	/// <summary>
	/// Represents a slave response timeout.
	/// </summary>
	public class ResponseTimeoutException : Exception
	{
		/// <summary>
		/// Creates a new instance of <see cref="ResponseTimeoutException" />
		/// with an optional message.
		/// </summary>
		public ResponseTimeoutException(
			string message = "No response was received from the slave in the specified time.")
				: base(message)
		{
		}
	}
}
