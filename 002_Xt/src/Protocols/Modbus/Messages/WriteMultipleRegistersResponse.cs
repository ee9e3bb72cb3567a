using System;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a response with an acknowledgement of a <see cref="WriteMultipleRegistersRequest" />.
	/// </summary>
	public class WriteMultipleRegistersResponse : Response
	{

		#region Properties
		
		/// <summary>
		/// Gets the function code for this response, which is 0x10.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 0x10; }
		}

		/// <summary>
		/// Gets the address of the first register that was changed.
		/// </summary>
		public ushort Address { get; private set; }

		/// <summary>
		/// Gets the quantity of registers that were changed.
		/// </summary>
		public ushort Quantity { get; private set; }

		#endregion	// Properties
		
		/// <summary>
		/// Creates a new instance of <see cref="WriteMultipleRegistersResponse" />
		/// with the specified address and quantity.
		/// </summary>
		public WriteMultipleRegistersResponse(ushort address, ushort quantity)
		{
			Address = address;
			Quantity = quantity;

			Validate();
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="WriteMultipleRegistersResponse" />
		/// with the specified buffer.
		/// </summary>
		public WriteMultipleRegistersResponse(Buffer buffer)
		{
			// Five bytes are needed: the function code, the address and the quantity. This reply
			// carries no register data.
			if (buffer.Length < 5)
			{
				throw new ArgumentException(
					$"The specified buffer must be at least {5} bytes long.");
			}
			if (buffer.ReadUInt8(0) != FunctionCode)
			{
				throw new ArgumentException($"Expected function code to be {FunctionCode}, got" +
							$" {buffer.ReadUInt8(0)}");
			}


			Address = buffer.ReadUInt16(1);
			Quantity = buffer.ReadUInt16(3);
			Validate();
		}
		
		
		/// <summary>
		/// Gets this <see cref="WriteMultipleRegistersResponse" /> in a <see cref="Buffer" /> object.
		/// </summary>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			buffer.PushUInt8((byte)FunctionCode);
			buffer.PushUInt16(Address);
			buffer.PushUInt16(Quantity);
			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this response.
		/// </summary>
		public override string ToString()
		{
			return $"0x10 (RES) Set {Quantity} register(s) starting at" +
					$" address {Address}";
		}
				
		/// <summary>
		/// Checks whether the state of the object is correct.
		/// </summary>
		private void Validate()
		{
			// Same 1 to 123 (0x7B) range as WriteMultipleRegistersRequest, applied to replies
			// parsed from a buffer too.
			if (Quantity < 1 || Quantity > 0x7B)
			{
				throw new ArgumentException(
					$"Quantity must be between {0x0001} and {0x7B}, got {Quantity}.");
			}
		}
	}
}
