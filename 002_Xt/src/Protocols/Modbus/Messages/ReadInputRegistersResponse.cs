using System;
using System.Collections.Generic;
using System.Linq;

using Xt.Data;
using Buffer = Xt.Data.Buffer;
using Xt.Helpers;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a response with values of input registers.
	/// </summary>
	public class ReadInputRegistersResponse : Response
	{

		#region Properties
		
		/// <summary>
		///  The function code of this <see cref="ReadInputRegistersResponse" />, which is 0x04.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 4; }
		}

		/// <summary>
		/// Gets the array with input registers values, which is between 1 and 125.
		/// </summary>
		public IEnumerable<ushort> Values { get; private set; }

		/// <summary>
		/// Gets the quantity of input registers. 
		/// </summary>
		public int Quantity
		{
			// Count() enumerates Values on every call.
			get { return Values.Count(); }
		}
		
		#endregion	// Properties


		/// <summary>
		/// Creates a new instance of <see cref="ReadInputRegistersResponse" />
		/// with the specified values.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// The values' length must be between 1 and 125, inclusive.
		/// </exception>
		public ReadInputRegistersResponse(IEnumerable<ushort> values)
		{
			Values = values;

			Validate();
		}

		/// <summary>
		/// Creates a new instance of <see cref="ReadInputRegistersResponse" />
		/// with the specified buffer.
		/// </summary>
		/// <param name="buffer">Buffer containing the contents of this response.</param>
		public ReadInputRegistersResponse(Buffer buffer)
		{
			// Validate the functionCode
			if (buffer.ReadUInt8(0) != FunctionCode)
			{
				throw new ArgumentException($"Expected function code to be {FunctionCode}, got" +
								$" {buffer.ReadUInt8(0)}");
			}


			List<ushort> values = new List<ushort>();
			// This is the byte count of the register data that follows; each register takes two
			// bytes.
			byte length = buffer.ReadUInt8(1);

			// Steps two bytes per register from offset 2. A count of 4 reads offsets 2 and 4,
			// giving two values; a trailing odd byte is not read.
			for (int i = 2; i < (2 + length - 1); i += 2)
			{
				ushort value = buffer.ReadUInt16(i);
				values.Add(value);
			}

			Values = values;

			Validate();
		}


		/// <summary>
		/// Gets this <see cref="ReadInputRegistersResponse"/> in a <see cref="Buffer" /> object.
		/// </summary>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			buffer.PushUInt8((byte)FunctionCode);

			// Two bytes per value, so 125 values give 250, which fits in the byte.
			byte length = (byte)(Values.Count() * 2);
			buffer.PushUInt8(length);

			foreach (ushort value in Values)
			{
				buffer.PushUInt16(value);
			}

			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this response.
		/// </summary>
		public override string ToString()
		{
			return $"0x04 (RES) {Values.Count()} input register(s):" + " " +
						Values.ConvertToString();
		}

		/// <summary>
		/// Validates whether the data is correct.
		/// </summary>
		private void Validate()
		{
			// Same 1 to 125 range as the request. A byte count of 0 yields no values and fails
			// here.
			if (Values.Count() < 1 || Values.Count() > 125)
			{
				throw new ArgumentException(
					$"The length of the `values` array must be between {1} and {125}" +
					$", got {Values.Count()}.");
			}
		}
	}
}
