using Xt.Data;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a base class for Modbus messages.
	/// </summary>
	public abstract class Response : Message
	{

		/// <summary>
		/// Gets a value indicating if this <see cref="Response" /> is an <see cref="ExceptionResponse"/>.
		/// </summary>
		public virtual bool IsException
		{
			// ExceptionResponse overrides this to return true.
			get { return false; }
		}
		
	}
}
