using System;
using System.Collections.Generic;

using Xt.Data;
using Buffer = Xt.Data.Buffer;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents a response containing an exception.
	/// </summary>
	public class ExceptionResponse : Response
	{

		#region Fields

		private ushort _functionCode;
		private byte   _exceptionCode;

		#endregion	// Fields


		#region Properties

		/// <summary>
		/// Gets the function code the <see cref="ExceptionResponse" /> was created with.
		/// </summary>
		/// <value>
		/// The function code of this <see cref="ExceptionResponse" />.
		/// </value>
		public override ushort FunctionCode
		{
			get { return _functionCode; }
		}


		/// <summary>
		/// Hardcoded true because this is an exception response.
		/// </summary>
		public override bool IsException
		{
			get { return true; }
		}
		
		/// <summary>
		/// Gets the exception code of this response.
		/// </summary>
		public byte ExceptionCode
		{
			get { return _exceptionCode; }
		}

		#endregion	// Properties


		/// <summary>
		/// Creates a new instance of the <see cref="ExceptionResponse" /> class
		/// with the specified function and exception codes.
		/// </summary>
		public ExceptionResponse(ushort functionCode, byte exceptionCode)
		{
			_functionCode  = functionCode;
			_exceptionCode = exceptionCode;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ExceptionResponse"/> class
		/// with the specified buffer.
		/// </summary>
		public ExceptionResponse(Buffer buffer)
		{
			// An exception frame is two bytes: the flagged function code, then the exception code.
			if (buffer.Length < 2)
			{
				throw new ArgumentException(
					$"The specified buffer must be at least {2} bytes long.");
			}
			// Exception replies carry the function code plus 0x80, so a first byte of 0x80 or less
			// is rejected. Request.CreateResponse uses the same threshold to route frames here.
			if (buffer[0] <= 0x80)
			{
				throw new ArgumentException(
					$"Expected the function code to be above 128, got {buffer[0]}");
			}

			// Removes the 0x80 flag. For example, 0x83 gives function code 3, and the next byte
			// (say 0x02) is the exception code.
			_functionCode  = (ushort)(buffer[0] - 0x80);
			_exceptionCode = buffer[1];
		}

		/// <summary>
		/// Gets this response in a <see cref="Buffer"/> object.
		/// </summary>
		public override Buffer ToBuffer()
		{
			Buffer buffer = new Buffer();

			// Adds the flag back, so 3 becomes 0x83. The byte cast keeps only the low eight bits
			// of the sum.
			byte functionCode = (byte)(_functionCode + 0x80);
			buffer.PushUInt8(functionCode);
			buffer.PushUInt8(_exceptionCode);

			return buffer;
		}

		/// <summary>
		/// Returns the string that represents this response.
		/// </summary>
		public override string ToString()
		{
			// Shown as two hex digits, so function code 3 prints as "03".
			string functionCode = _functionCode.ToString("X2");
			string message = $"{functionCode} (RES) " + $"Exception ({_exceptionCode})";

			// Exception codes missing from the table print with no description appended.
			if (CodeMessageDictionary.TryGetValue(_exceptionCode, out string codeMessage))
			{
				message += ": " + codeMessage;
			}
			return message;
		}

		#region Constants

		/// <summary>
		/// Dictionary containing the Modbus exception code and description.
		/// </summary>
		private static Dictionary<ushort, string> CodeMessageDictionary = new Dictionary<ushort, string>()
		{
			{1,  "Illegal Function Code: The function code received in the query is not an allowable action for the server (or slave)." },
			{2,  "Illegal Data Address: The data address received in the query is not an allowable address for the server (or slave)." },
			{3,  "Illegal Data Value: A value contained in the query data field is not an allowable value for server (or slave)." },
			{4,  "Slave Device Failure: An unrecoverable error occurred while the server (or slave) was attempting to perform the requested action." },
			{5,  "Acknowledge: The server (or slave) has accepted the request and is processing it, but a long duration of time will be required to do so." },
			{6,  "Slave Device Busy: The server (or slave) is engaged in processing a long duration program command." },
			{7,  "Negative Acknowledge: The server (or slave) cannot perform the program function received in the query." },
			{8,  "Memory Parity Error: The server (or slave) attempted to read record file, but detected a parity error in the memory." },
			{10, "Gateway Path Unavailable: Gateway was unable to allocate an internal communication path from the input port to the output port for processing the request." },
			{11, "Gateway Target Device Failed To Respond: No response was obtained from the target device." }
		};

		#endregion	// Constants

	}
}
