using System;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a request to set a coil to a specified state.
	/// </summary>
	public class WriteSingleCoilRequest : Request
	{
		#region Properties
		
		/// <summary>
		/// Gets the function code of this request, which is 0x05.
		/// </summary>
		public override ushort FunctionCode
		{
			get { return 5; }
		}

		/// <summary>
		/// Gets the address of the coil to be changed.
		/// </summary>
		public ushort Address { get; private set; }

		/// <summary>
		/// Gets the state to set the coil to.
		/// </summary>
		public bool State { get; private set; }		
		
		#endregion	// Properties

		
		/// <summary>
		/// Creates a new instance of <see cref="WriteSingleCoilRequest" />
		/// with the specified address and state.
		/// </summary>
		public WriteSingleCoilRequest(ushort address, bool state)
		{
			// No range check is made here; any address and either state are accepted.
			Address = address;
			State = state;
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="WriteSingleCoilRequest" />
		/// with the specified buffer.
		/// </summary>
		public WriteSingleCoilRequest(Buffer buffer)
		{
			// Five bytes are needed: the function code, the address and the 16-bit output value.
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

			// 0xFF00 means ON. Any other value, not only 0x0000, is read as OFF.
			State = (buffer.ReadUInt16(3) == 0xFF00);
		}
		
		
		/// <summary>
		/// Gets this <see cref="WriteSingleCoilRequest" /> in a <see cref="Buffer" /> object.
		/// </summary>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();
			buffer.PushUInt8((byte)FunctionCode);
			buffer.PushUInt16(Address);
			// ON is encoded as 0xFF00 and OFF as 0x0000, matching the buffer constructor.
			buffer.PushUInt16((ushort)(State ? 0xFF00 : 0x0000));
			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this request.
		/// </summary>
		public override string ToString()
		{
			return $"0x05 (REQ) Set the coil at address {Address} to be" + " " + (State ? "ON" : "OFF");
		}


		/// <summary>
		/// Creates a response of this request, without caring about an exception having occurred.
		/// </summary>
		protected override Response CreateResponseWithoutException(Buffer responseBuffer)
		{
			return new WriteSingleCoilResponse(responseBuffer);
		}
	}
}
