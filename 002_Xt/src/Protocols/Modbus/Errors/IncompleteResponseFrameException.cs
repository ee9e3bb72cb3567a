using System;


namespace Xt.Protocols.Modbus.Errors
{

	/// <summary>
	/// Represents an incomplete response frame.
	/// </summary>
	public class IncompleteResponseFrameException : Exception
	{

		/// <summary>
		/// Creates a new instance of <see cref="IncompleteResponseFrameException" />
		/// with an optional message.
		/// </summary>
		public IncompleteResponseFrameException(
			string message = "Response frame received from the slave was incomplete.")
				: base(message)
		{
		}

	}
}
