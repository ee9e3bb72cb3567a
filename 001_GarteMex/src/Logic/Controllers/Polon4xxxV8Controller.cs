using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Полон-4####: Актер V8 с гейтом Актера 
	/// </summary>
	public class Polon4xxxV8Controller : ControllerV8
	{
		protected override String ModelID => null;
		protected override Byte[] QueryIDN => CreateLightUpQuery(128); // запрос на получение IDN контроллера подключения

        /// <summary>
        /// Инициализирующая последовательность
        /// </summary>
        private readonly Byte[] initSequence = new Byte[] { 0x05 };

        /// <summary>
        /// A read reply is the packet framed by 0x06 at both ends: 256 + 2 = 258 bytes for the
        /// default packet size.
        /// </summary>
        protected override Func<IList<Byte>, Boolean> ReadCondition =>
			buff =>
			{
                var expectedCount = ReadPacketSize + 2;
                var startStop = 0x06;
                if (buff.Count == expectedCount
                    && buff.FirstOrDefault() == startStop
                    && buff.LastOrDefault() == startStop)
				{
					readBytes = buff.Skip(1).Take(buff.Count - 2);
					return true;
				}
				return false;
			};

        /// <summary>
        /// Mask as gap and length pairs: read 0x00000–0x01000, then 0x20000–0x40000, and so on;
        /// trailing zero pairs give empty ranges.
        /// </summary>
        protected override IEnumerable<UInt32> MemoryMask => new[] { 0x00000u, 0x01000u, 0x1f000u, 0x00020u, 0x0ffe0u, 0x00040u, 0x0ffc0u, 0x00010u, 0x0fff0u, 0x00000u, 0x00000u };
	
		protected override Byte[] CreateReadQuery(Int32 address)
		{
			// read-запросы формируются с длиной запрашиваемых байт ReadPacketSize
            return CreateQuery(0x52, address, ReadPacketSize);
		}
		protected override IEnumerable<Byte> CreateWriteQuery(Int32 address, IEnumerable<Byte> arguments)
		{
			// Write queries pass 0 as the count, so the length byte comes from the number of data
			// bytes.
			return CreateQuery(0x57, address, 0x00, arguments);
		}
		protected override Byte[] CreateLightUpQuery(UInt16 ledNumber)
		{
			return CreateQuery(0x4C, ledNumber);
		}
        protected override IEnumerable<Byte> CreateEraseMemoryQuery()
        {
            return CreateQuery(0x45);
        }
        protected override IEnumerable<Byte> CreateEraseSectorQuery(UInt16 sector)
        {
            var address = sector * MemorySectorSize;
            return CreateQuery(0x53, address);
        }
        protected override IEnumerable<Byte> CreateUnlockMemoryQuery()
        {
            return CreateQuery(0x4F);
        }

        protected override Boolean WriteQuery(Byte[] query)
        {
            return WriteQuery(query, initSequence);
        }

		/// <summary>
		/// Address 0 and no arguments give a command-only query, such as erase or unlock.
		/// </summary>
		private Byte[] CreateQuery(Byte code, Int32 address = 0, Int32 argumentCount = 0, IEnumerable<Byte> arguments = null)
		{
			arguments = arguments ?? new List<Byte>();
 			var msg = new List<Byte> { 0x55, DeviceId, code };

			// длина пакета: заданная или по числу аргументов
			Byte argLen = argumentCount > 0 ? (Byte)argumentCount : (Byte)arguments.Count();
			msg.Add(argLen);
            // адрес раскладывается на сектор, страницу и смещение
            var sectorSize = MemorySectorSize;
            var pageSize = MemoryPageCount;
            var byteSize = MemoryByteCount;
            // Here sector holds the sector index and page the page index: 0x20100 gives 2, 1, 0.
            Byte sector = (Byte)(address / sectorSize); // в какой сектор записываем
            Byte page = (Byte)((address % sectorSize) / pageSize); // начало записи в сектор со страницей
            Byte offset = (Byte)(address % byteSize); // смещение внутри страницы
			msg.AddRange(new Byte[] { sector, page, offset });
			msg.AddRange(arguments);
			// контрольная сумма (XOR) по всем байтам, кроме первого, записывается двумя hex-символами
			var cks = msg.Skip(1).Aggregate((Byte xor, Byte b) => (Byte)(xor ^ b));
			var scks = cks.ToString("X2");
			// The checksum goes out as two ASCII hex digits, high nibble first: 0x3A is sent as
			// '3', 'A'.
			var checkChar0 = Convert.ToByte(scks.ElementAtOrDefault(0)); // !!! ORDER IS KEY !!!
			var checkChar1 = Convert.ToByte(scks.ElementAtOrDefault(1));
			msg.AddRange(new Byte[] { checkChar0, checkChar1 });
			return msg.ToArray();
		}		
    }
}
