/*
 * Talks to a controller of 0x2000 bytes using ten-byte queries: a 0x55 lead, the command code
 * twice, two address bytes, the argument, 0x01, 0x03 and a two-byte sum. Each query is sent
 * through the base WriteQuery with an empty init sequence. Any reply of eleven or more bytes is
 * accepted, with index 7 as the data byte.
 */
using System;
using System.Collections.Generic;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
    /// Полон-4####: Актер / Регент с гейтом Актера и плата Полон-4####
    /// Также: Триколор-СГ
	/// </summary>
	public class Polon4xxxController : Controller
	{
        public const Int32 MemSize = 0x2000;

        protected override String ModelID => null;
		/// <summary>
		/// Built again on every access, as the LED query for LED 128.
		/// </summary>
		protected override Byte[] QueryIDN => CreateLightUpQuery(128); // запрос на получение IDN контроллера подключения
		
		protected override Int32 MemorySize => MemSize;

        /// <summary>
        /// Инициализирующая последовательность
        /// </summary>
        private readonly Byte[] initSequence = new Byte[] { };

        protected override Func<IList<Byte>, Boolean> ReadCondition =>
            buff =>
            {
                // Only the length is checked; the lead byte is not.
                if (buff.Count >= 11)
                {
                    readByte = buff[7];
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
            return CreateQuery(0x4C, ledNumber, 0x01);
        }

        protected override Boolean WriteQuery(Byte[] query)
        {
            return WriteQuery(query, initSequence);
        }

        private Byte[] CreateQuery(Byte code, Int32 address, Byte argument)
		{
			Byte addrHi, addrLo;
			GetHiLoByte(address, out addrHi, out addrLo);
            // The sum covers code, both address bytes, the argument and the fixed 0x01, but not
            // 0x55 or 0x03. For example, code 0x4F, address 0x0102 and argument 0 give
            // 0x4F+0x01+0x02+0x00+0x01 = 0x53. The most it can be is 5*255 = 1275.
            var checkSumm = code + addrHi + addrLo + argument + 0x01;
            Byte checkSummHi, checkSummLo;
            GetHiLoByte(checkSumm, out checkSummHi, out checkSummLo);
            return new Byte[] { 0x55, code, code, addrHi, addrLo, argument, 0x01, 0x03, checkSummHi, checkSummLo };
		}

    }
}
