using System;


namespace Xt.Protocols.Modbus.Errors
{

	/// <summary>
	/// Represents an error due to having an invalid checksum.
	/// </summary>
	public class InvalidChecksumException : Exception
	{

		/// <summary>
		/// Creates a new instance of <see cref="InvalidChecksumException" />
		/// with an optional message.
		/// </summary>
		public InvalidChecksumException(
			string message = "Response received from the slave had an invalid checksum.")
				: base(message)
		{
		}
	}
}
