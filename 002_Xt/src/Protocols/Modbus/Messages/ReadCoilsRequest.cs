using System;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a request that reads the coils from a slave.
	/// </summary>
	public class ReadCoilsRequest : Request
	{

		#region Properties

		/// <summary>
		/// Gets the function code of this request, which is 0x01.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 1; }
		}

		/// <summary>
		/// Gets the address of the first coil to be read.
		/// </summary>
		public ushort Address { get; private set; }

		/// <summary>
		/// Gets the quantity of coils to be read. 
		/// </summary>
		public ushort Quantity { get; private set; }
		
		#endregion	// Properties


		/// <summary>
		/// Creates a new instance of <b>ReadCoilsRequest</b> with the specified values.
		/// </summary>
		/// <param name="address">The address of the first coil to be read.</param>
		/// <param name="quantity">The quantity of coils to read.</param>
		/// <exception cref="ArgumentException">
		/// The quantity of coils specified must be between 0x0001 and 0x07D0, inclusive.
		/// </exception>
		public ReadCoilsRequest(ushort address, ushort quantity)
		{
			Address = address;
			Quantity = quantity;

			// Both constructors validate after assigning, so an object with an out-of-range
			// quantity is never returned.
			Validate();
		}

		/// <summary>
		/// Creates a new instance of <see cref="ReadCoilsRequest"/> with the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer containing the contents of this.</param>
		public ReadCoilsRequest(Buffer buffer)
		{
			// Five bytes are needed: the function code, a 16-bit address and a 16-bit quantity.
			// Any extra bytes are ignored.
			if (buffer.Length < 5)
			{
				throw new ArgumentException(
					$"The specified buffer must be at least {5} bytes long.");
			}
			if (buffer.ReadUInt8(0) != FunctionCode)
			{
				throw new ArgumentException($"Expected function code to be {FunctionCode}, got" + $" {buffer.ReadUInt8(0)}");
			}


			Address = buffer.ReadUInt16(1);
			Quantity = buffer.ReadUInt16(3);

			Validate();
		}


		/// <summary>
		/// Gets this <see cref="ReadCoilsRequest"/> in a <see cref="Buffer"/> object.
		/// </summary>
		/// <returns>A buffer with the request.</returns>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			// The layout matches the buffer constructor: code at offset 0, address at 1, quantity
			// at 3.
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
			return $"0x01 (REQ) Read {Quantity} coils starting from" + $" address {Address}";
		}


		/// <summary>
		/// Creates a response of this request, without caring about an exception having occurred.
		/// </summary>
		protected override Response CreateResponseWithoutException(Buffer responseBuffer)
		{
			// Exception frames have already been routed to ExceptionResponse by CreateResponse
			// before this is called.
			return new ReadCoilsResponse(responseBuffer);
		}
		
		/// <summary>
		/// Checks whether the properties are pointing to a correct value.
		/// </summary>
		private void Validate()
		{
			// 0x07D0 is 2000 coils. 2000 bits pack into 250 bytes, which still fits the one-byte
			// count in ReadCoilsResponse.
			if (Quantity < 1 || Quantity > 0x07D0)
			{
				throw new ArgumentException(
					$"Quantity must be a number between {0x0001} and {0x07D0}, got" +
					$" {Quantity}.");
			}
		}
		
	}
}
