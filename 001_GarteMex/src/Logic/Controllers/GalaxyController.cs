/*
 * Reads and writes a controller memory of MemSize bytes one byte at a time, using four-byte
 * queries: a command byte, the address bytes from GetHiLoByte, and an argument. A reply is
 * accepted once it has two or more bytes and the second is 0x06; its first byte becomes readByte.
 */
using System;
using System.Collections.Generic;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Галактика: IncGateway2+
	/// </summary>
	public class GalaxyController : Controller
	{
		public const Int32 MemSize = 7444;

		protected override String ModelID => null;
		protected override Byte[] QueryIDN => new Byte[] { 0x23, 0x23, 0x23, 0x23, 0x23, 0x23, 0x23, 0x23, 0x23, 0x23, 0x0A }; // запрос на получение IDN контроллера подключения

		protected override Int32 MemorySize => MemSize;

		protected override Func<IList<Byte>, Boolean> ReadCondition =>
			buff =>
			{
				if ((buff.Count >= 2)
					&& (buff[1] == 0x06))
				{
					readByte = buff[0];
					return true;
				}
				return false;
			};

		protected override Byte[] CreateReadQuery(Int32 address)
		{
			return CreateQuery(0x52, address, 0x30);
		}
		protected override Byte[] CreateWriteQuery(Int32 address, Byte argument)
		{
			return CreateQuery(0x57, address, argument);
		}
		protected override Byte[] CreateLightUpQuery(UInt16 ledNumber)
		{
			// The LED number is sent one higher, so LED 0 goes out as 1, and 255 wraps to 0 in the
			// byte cast.
			return new Byte[] { 0x4C, 0x30, 0x30, (Byte)(ledNumber + 1) };
		}

		private Byte[] CreateQuery(Byte code, Int32 address, Byte argument)
		{
			Byte addrHi, addrLo;
			GetHiLoByte(address, out addrHi, out addrLo);
			return new Byte[] { code, addrHi, addrLo, argument };
		}
	}
}
