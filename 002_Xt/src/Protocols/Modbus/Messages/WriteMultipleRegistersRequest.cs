using System;
using System.Collections.Generic;
using System.Linq;

using Xt.Data;
using Buffer = Xt.Data.Buffer;
using Xt.Helpers;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a request that sets many holding registers to specified values.
	/// </summary>
	public class WriteMultipleRegistersRequest : Request
	{

		#region Properties
		
		/// <summary>
		/// Gets the function code of this request.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 0x10; }
		}

		/// <summary>
		/// Gets the address of the first holding register the values will be written to.
		/// </summary>
		public ushort Address { get; private set; }

		/// <summary>
		/// Gets the values to be written to holding registers.
		/// </summary>
		public IEnumerable<ushort> Values { get; private set; }

		/// <summary>
		/// Gets the total number of values in <see cref="Values" />.
		/// </summary>
		public int Quantity
		{
			// Count() enumerates Values on every call.
			get { return Values.Count(); }
		}

		#endregion	// Properties
		
		
		/// <summary>
		/// Creates a new instance of <see cref="WriteMultipleRegistersRequest" />
		/// with the specified address and values.
		/// </summary>
		public WriteMultipleRegistersRequest(ushort address, IEnumerable<ushort> values)
		{
			Address = address;
			Values  = values;

			Validate();
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="WriteMultipleRegistersRequest" />
		/// with the specified buffer.
		/// </summary>
		public WriteMultipleRegistersRequest(Buffer buffer)
		{
			if (buffer.ReadUInt8(0) != (byte)FunctionCode)
			{
				throw new ArgumentException($"Expected function code to be {FunctionCode}, got" +
							$" {buffer.ReadUInt8(0)}");
			}


			// Header layout: function code at 0, address at 1, quantity at 3, byte count at 5,
			// register data from 6.
			Address    = buffer.ReadUInt16(1);
			List<ushort> values = new List<ushort>();

			ushort quantity   = buffer.ReadUInt16(3);
			byte length             = buffer.ReadUInt8(5);
			// Steps two bytes per register. A byte count of 6 reads offsets 6, 8 and 10, giving
			// three values. The values come from the byte count, not from the quantity field.
			for (int i = 6; i < (6 + length - 1); i += 2)
			{
				ushort value = buffer.ReadUInt16(i);
				values.Add(value);
			}

			Values = values;

			Validate();
		}
		
		
		/// <summary>
		/// Gets this <see cref="WriteMultipleRegistersRequest" /> in a <see cref="Buffer" /> object.
		/// </summary>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			buffer.PushUInt8((byte)FunctionCode);
			buffer.PushUInt16(Address);
			// Quantity is taken from the number of values, so the field always matches the data
			// written after it.
			buffer.PushUInt16((ushort)(Quantity));

			// Two bytes per register; the limit of 123 registers gives at most 246, which fits in
			// a byte.
			byte byteCount = (byte)(Quantity * 2);
			buffer.PushUInt8(byteCount);

			foreach (ushort value in Values)
			{
				buffer.PushUInt16(value);
			}

			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this request.
		/// </summary>
		public override string ToString()
		{
			return $"0x10 (REQ) Set {Quantity} register(s) at address" +
				$" {Address} to {Values.ConvertToString()}";
		}
		

		/// <summary>
		/// Creates a response of this request, without caring about an exception having occurred.
		/// </summary>
		protected override Response CreateResponseWithoutException(Buffer responseBuffer)
		{
			return new WriteMultipleRegistersResponse(responseBuffer);
		}

		/// <summary>
		/// Checks whether the properties are valid.
		/// </summary>
		private void Validate()
		{
			// 0x7B is 123 registers, which keeps the byte count at 246 or less.
			if (Quantity < 1 || Quantity > 0x7B)
			{
				throw new ArgumentException(
					$"The length of the `values` array must be between {0x0001} and {0x7B}," +
					$" got {Quantity}.");
			}
		}
	}
}
