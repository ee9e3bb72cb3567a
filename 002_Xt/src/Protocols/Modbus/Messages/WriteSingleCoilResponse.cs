using System;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a response with an acknowledgement of a <see cref="WriteSingleCoilRequest" />.
	/// </summary>
	public class WriteSingleCoilResponse : Response
	{
		
		#region Properties
		
		/// <summary>
		/// Gets the function code for this response, which is 0x05.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 0x05; }
		}

		/// <summary>
		/// Gets the address of the coil to be set.
		/// </summary>
		public ushort Address { get; private set; }

		/// <summary>
		/// Gets the state of the coil.
		/// </summary>
		public bool State { get; private set; }
		
		#endregion	// Properties

		
		/// <summary>
		/// Creates a new instance of <see cref="WriteSingleCoilResponse" />
		/// with the specified address and state.
		/// </summary>
		public WriteSingleCoilResponse(ushort address, bool state)
		{
			Address = address;
			State   = state;
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="WriteSingleCoilResponse" />
		/// with the specified buffer.
		/// </summary>
		public WriteSingleCoilResponse(Buffer buffer)
		{
			// Five bytes are needed, with the same layout as WriteSingleCoilRequest.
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
			// Same decoding as the request: only 0xFF00 reads as ON; everything else reads as OFF.
			State   = (buffer.ReadUInt16(3) == 0xFF00);
		}
		
		
		/// <summary>
		/// Gets this <see cref="WriteSingleCoilResponse"/> in a <see cref="Buffer"/> object.
		/// </summary>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			buffer.PushUInt8((byte)FunctionCode);
			buffer.PushUInt16(Address);
			buffer.PushUInt16((ushort)(State ? 0xFF00 : 0x0000));
			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this response.
		/// </summary>
		public override string ToString()
		{
			return $"0x05 (RES) Coil at address {Address} was turned" + " " + (State ? "ON" : "OFF");
		}
	}
}
