using System;
using System.Collections.Generic;
using System.Linq;

using Xt.Data;
using Buffer = Xt.Data.Buffer;
using Xt.Helpers;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a response containing the states of coils.
	/// </summary>
	public class ReadCoilsResponse : Response
	{

		#region Properties
		
		/// <summary>
		/// Gets the function code of this <see cref="ReadCoilsResponse"/>, which is 0x01.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 0x01; }
		}

		/// <summary>
		/// Gets the the array of states of coils, which is between 1 and 2000.
		/// </summary>
		public IEnumerable<bool> States { get; private set; }

		/// <summary>
		/// Gets the quantity of coils. 
		/// </summary>
		public int Quantity
		{
			// Count() enumerates States on every call.
			get { return States.Count(); }
		}
		
		#endregion	// Properties


		/// <summary>
		/// Creates a new instance of <see cref="ReadCoilsResponse" />
		/// with the specified <see cref="States" />.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// <see cref="States" />'s length must be between 1 and 2000.
		/// </exception>

		public ReadCoilsResponse(IEnumerable<bool> states)
		{
			States = states;

			Validate();
		}

		/// <summary>
		/// Creates a new instance of <see cref="ReadCoilsResponse"/>
		/// with the specified <see cref="Buffer" />.
		/// </summary>
		public ReadCoilsResponse(Buffer buffer)
		{
			if (buffer.Length < 2)
			{
				throw new ArgumentException(
					$"The specified buffer must be at least {2} bytes long.");
			}
			if (buffer.ReadUInt8(0) != FunctionCode)
			{
				throw new ArgumentException($"Expected function code to be {FunctionCode}, got" +
							$" {buffer.ReadUInt8(0)}");
			}

			// The count byte is in bytes, so states are read a whole byte at a time. A count of 2
			// yields 16 states.
			int numberOfStates = buffer.ReadUInt8(1) * 8;
			States = buffer.ReadBits(2, numberOfStates);

			Validate();
		}


		/// <summary>
		/// Gets this <see cref="ReadCoilsResponse" /> in a <see cref="Buffer" /> object.
		/// </summary>
		/// <returns>A buffer with the response.</returns>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			buffer.PushUInt8((byte)FunctionCode);
			// Rounds up to whole bytes: 9 states need 2 bytes, and 2000 need 250, which still fits
			// in a byte.
			byte requiredBytes = (byte)Math.Ceiling(States.Count() / 8.0);
			buffer.PushUInt8(requiredBytes);
			buffer.PushBits(States);


			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this response.
		/// </summary>
		public override string ToString()
		{
			return $"0x01 (RES) {States.Count()} coils:" + " " + States.ConvertToString();
		}
				
		/// <summary>
		/// Checks whether the data is correct.
		/// </summary>
		private void Validate()
		{
			// This is the same 1 to 2000 range that ReadCoilsRequest enforces on its quantity.
			if (States.Count() < 1 || States.Count() > 2000)
			{
				throw new ArgumentException(
					$"The length of the `states` array must be between {1} and {2000}" +
					$", got {States.Count()}.");
			}
		}
	}
}
