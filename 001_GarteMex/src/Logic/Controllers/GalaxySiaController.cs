/*
 * Builds queries for a controller of MEM_SIZE bytes: eight bytes in a fixed layout, then an XOR
 * checksum. A reply is accepted when its second byte is 0x06, and its first byte is taken as
 * readByte. The identification query is the LED query for LED 128, built once in a static field,
 * so the query builders it calls must be static too.
 */
using System;
using System.Collections.Generic;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Галактика: SiaGateway.
	/// </summary>
	public class GalaxySiaController : Controller
	{
		public const Int32 MEM_SIZE = 7376;
		private static readonly Byte[] _queryIDN = CreateLightUpStaticQuery(128);

		protected override String ModelID => null;
		protected override Byte[] QueryIDN => _queryIDN; // запрос на получение IDN контроллера подключения

		protected override Int32 MemorySize => MEM_SIZE;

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
			return CreateQuery(0x4F, address, 0);
		}
		protected override Byte[] CreateWriteQuery(Int32 address, Byte argument)
		{
			return CreateQuery(0x5A, address, argument);
		}
		protected override Byte[] CreateLightUpQuery(UInt16 ledNumber)
		{
			return CreateLightUpStaticQuery(ledNumber);
		}
		private static Byte[] CreateLightUpStaticQuery(UInt16 ledNumber)
		{
			return CreateQuery(0x4C, ledNumber, 0x31);
		}

		private static Byte[] CreateQuery(Byte code, Int32 address, Byte argument)
		{
			Byte addrHi, addrLo;
			GetHiLoByte(address, out addrHi, out addrLo);
			var q = new List<Byte>() { 0xc6, 0x55, 0x05, code, addrHi, addrLo, argument, 0x01 };
			// Starting from 0xFF makes the checksum the bitwise complement of the plain XOR of the
			// eight bytes.
			Byte cks = 0xFF;
			q.ForEach(b => cks ^= b);
			q.Add(cks); // checksum
			return q.ToArray();
		}
	}
}
