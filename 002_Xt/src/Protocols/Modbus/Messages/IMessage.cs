using Xt.Data;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a Modbus message.
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// Gets the function code of this message.
		/// </summary>
		ushort FunctionCode { get; }

		/// <summary>
		/// Gets the contents of this message in a <see cref="Buffer"/> object.
		/// </summary>
		Buffer ToBuffer();
	}
}
