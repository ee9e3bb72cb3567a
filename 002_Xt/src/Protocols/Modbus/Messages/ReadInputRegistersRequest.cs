using System;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a request that reads the input registers from a slave.
	/// </summary>
	public class ReadInputRegistersRequest : Request
	{

		#region Properties

		/// <summary>
		/// Gets the function code for this request, which is 0x04.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 4; }
		}

		/// <summary>
		/// The address of the first input register to be read.
		/// </summary>
		public ushort Address { get; private set; }

		/// <summary>
		///  The quantity of input registers to be read. 
		/// </summary>
		public ushort Quantity { get; private set; }
		
		#endregion	// Properties


		/// <summary>
		/// Creates a new instance of <see cref="ReadInputRegistersRequest" />
		/// with the specified address and quantity.
		/// </summary>

		public ReadInputRegistersRequest(ushort address, ushort quantity)
		{
			Address   = address;
			Quantity = quantity;

			// Validation runs after assignment, so both constructors share the same range rule.
			Validate();
		}

		/// <summary>
		/// Creates a new instance of <see cref="ReadInputRegistersRequest" />
		/// with the specified buffer.
		/// </summary>
		/// <param name="buffer">Buffer with the contents of the request.</param>
		public ReadInputRegistersRequest(Buffer buffer)
		{
			// Five bytes are needed: the function code, a 16-bit address and a 16-bit quantity.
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


			Address   = buffer.ReadUInt16(1);
			Quantity = buffer.ReadUInt16(3);

			Validate();
		}


		/// <summary>
		/// Gets this <see cref="ReadInputRegistersRequest" /> in a <see cref="Buffer" /> object.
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
		/// Returns the string that represents this request.
		/// </summary>
		public override string ToString()
		{
			return $"0x04 (REQ) Read {Quantity} input register(s) starting" +
					$" from address {Address}";
		}


		/// <summary>
		/// Creates a response of this request, without caring about the having had an exception.
		/// </summary>
		protected override Response CreateResponseWithoutException(Buffer responseBuffer)
		{
			// Exception frames have already been routed to ExceptionResponse by CreateResponse
			// before this is called.
			return new ReadInputRegistersResponse(responseBuffer);
		}
		
		/// <summary>
		/// Checks whether the request is correct.
		/// </summary>
		private void Validate()
		{
			// 0x7D is 125 registers. At two bytes each that is 250 data bytes, which still fits
			// the one-byte count in the response.
			if (Quantity < 1 || Quantity > 0x7D)
			{
				throw new ArgumentException(
					$"Quantity must be a number between {0x0001} and {0x7D}, got" +
					$" {Quantity}.");
			}
		}
	}
}
