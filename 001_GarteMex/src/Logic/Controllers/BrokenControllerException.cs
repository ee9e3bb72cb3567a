/*
 * Raised by the memory self-test when a byte read back differs from the byte written, carrying the
 * address and both byte values.
 */
using System;


namespace GarteMex.Logic.Controllers
{
	public class BrokenControllerException : Exception
	{
		public uint MemoryAddress { get; set; }
		public byte ByteWritten { get; set; }
		public byte ByteReceived { get; set; }

		public BrokenControllerException() { }
		public BrokenControllerException(string message) : base(message) { }
		public BrokenControllerException(string message, Exception innerException) : base(message, innerException) { }
	}
}
