using Xt.Data;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a base class for Modbus messages.
	/// </summary>
	public abstract class Message : IMessage
	{

		#region Properties

		/// <summary>
		/// Gets the function code of this message.
		/// </summary>
		public abstract ushort FunctionCode { get; }

		#endregion	// Properties


		/// <summary>
		/// Gets the contents of this message in a <see cref="Buffer"/> object.
		/// </summary>
		/// <returns>A <see cref="Buffer"/> object with the contents of this message.</returns>
		public abstract Buffer ToBuffer();

	}
}
