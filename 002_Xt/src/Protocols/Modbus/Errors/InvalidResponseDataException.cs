using System;


namespace Xt.Protocols.Modbus.Errors
{
	/// <summary>
	/// Represents a response from the slave with invalid data.
	/// </summary>
	public class InvalidResponseDataException : Exception
	{

		/// <summary>
		/// Creates a new instance of <see cref="InvalidResponseDataException" />
		/// with an optional message.
		/// </summary>
		public InvalidResponseDataException(
			string message = "Response data received from the slave was invalid.")
				: base(message)
		{
		}
	}
}
