/*
 * Builds the 11-byte frames this device takes and picks the read value out of its replies, while
 * the base Controller sends each frame and waits for the answer. Reads use code 0x91, writes 0x90
 * and LED light-up 0x92. The identification query is the light-up frame for LED 128.
 */
using System;
using System.Collections.Generic;

namespace GarteMex.Logic.Controllers
{
	public class AritechPrinterController : Controller
	{
		public const int MemSize = 6208;

		protected override string ModelID => null;

		protected override byte[] QueryIDN => CreateLightUpQuery(128);

		protected override int MemorySize => MemSize;

		/// <summary>
		/// A reply is complete once at least 11 bytes are buffered, and byte 7 is kept as the value
		/// read.
		/// </summary>
		protected override Func<IList<byte>, bool> ReadCondition => buff =>
																	{
																		if (buff.Count >= 11)
																		{
																			readByte = buff[7];
																			return true;
																		}
																		return false;
																	};

		/// <summary>
		/// Passed to the base WriteQuery overload as the marker that triggers re-identification.
		/// </summary>
		private readonly byte[] initSequence = new byte[] { };


		protected override byte[] CreateReadQuery(int address)
		{
			return CreateQuery(0x91, address, 0);
		}

		protected override byte[] CreateWriteQuery(int address, byte argument)
		{
			return CreateQuery(0x90, address, argument);
		}

		protected override byte[] CreateLightUpQuery(ushort ledNumber)
		{
			return CreateQuery(0x92, ledNumber, 0x01);
		}


		protected override bool WriteQuery(byte[] query)
		{
			return WriteQuery(query, initSequence);
		}

		private byte[] CreateQuery(byte code, int address, byte argument)
		{
			GetHiLoByte(address, out byte hi, out byte lo);
			// The checksum adds the code, both address bytes, the argument and the fixed 0x01.
			// Reading address 300 gives 145+1+44+0+1 = 191, so sumHi is 0 and sumLo is 191.
			int sum = code + hi + lo + argument + 0x01;
			GetHiLoByte(sum, out byte sumHi, out byte sumLo);
			return new byte[] {
				0x5E,
				0x00, 0x00,
				code,
				0x04,
				hi,
				lo,
				argument,
				0x01,
				sumHi,
				sumLo
			};
		}
	}
}
