using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Base for controllers whose memory is a paged flash, moved in multi-byte packets rather than
	/// one byte per query.
	/// </summary>
	public abstract class ControllerV8 : Controller
	{
		/// <summary>
		/// 2097152 bytes = 32 sectors × 256 pages × 256 bytes, matching the default sector, page
		/// and byte counts.
		/// </summary>
		public const Int32 MemSize = 2097152;

		protected abstract IEnumerable<uint> MemoryMask { get; }

		protected virtual ushort MemorySectorCount => 32;
		protected virtual ushort MemoryPageCount => 256;
		protected virtual ushort MemoryByteCount => 256;

		protected virtual Int32 WritePacketSize => 64;
		protected virtual Int32 ReadPacketSize => 256;

		/// <summary>
		/// With the defaults, 256 × 256 = 65536 bytes per sector.
		/// </summary>
		protected virtual Int32 MemorySectorSize => MemoryPageCount * MemoryByteCount;
		protected override Int32 MemorySize => MemSize;

		protected virtual byte DataBeginSector => 5;
		/// <summary>
		/// With the defaults, 65536 × 5 = 327680, the first address where data is expected.
		/// </summary>
		protected virtual Int32 DataBeginAddress => MemorySectorSize * DataBeginSector;

		protected override byte[] CreateWriteQuery(Int32 address, byte argument) => throw new NotSupportedException();

		protected abstract IEnumerable<byte> CreateWriteQuery(Int32 address, IEnumerable<byte> arguments);
		protected abstract IEnumerable<byte> CreateEraseMemoryQuery();
		protected abstract IEnumerable<byte> CreateEraseSectorQuery(ushort sector);
		protected abstract IEnumerable<byte> CreateUnlockMemoryQuery();

		protected virtual bool WriteQuery(IEnumerable<byte> query)
		{
			var q = query.ToArray();
			return base.WriteQuery(q);
		}

		protected void ThrowTransferException(IEnumerable<byte> query)
		{
			var q = query.ToArray();
			base.ThrowTransferException(q);
		}

		/// <summary>
		/// An acknowledgement is exactly two bytes and must start with 0x06; any other length fails
		/// the check.
		/// </summary>
		private readonly Func<IList<byte>, bool> _ackCond =
			buff => (buff.Count == 2) && (buff[0] == 0x06);

		protected override Func<IList<byte>, bool> AckCondition
		{
			get { return _ackCond; }
		}

		protected override void readWrk_DoWork(Object sender, DoWorkEventArgs e)
		{
			/*
			Параметры памяти:
			 - 32 (20h) сектора
			 - 256 (100h) страниц в секторе
			 - 256 (100h) байт в странице
			*/
			var bw = sender as BackgroundWorker;
			// Capacity is set to MemorySize, so the loop below walks the whole memory, not just
			// what has been read.
			var sendBuff = new List<byte>(MemorySize);
			var capacity = sendBuff.Capacity;
			// устанавливаем условие чтения пакетов
			bufferCond = ReadCondition;
			// при чтении в первую очередь учитываем маску памяти!
			// преобразовывем маску в однонаправленную очередь серий адресов
			var noReadMask = MemoryMask ?? new UInt32[] { };
			// The mask alternates gap and length: the first value is where the first readable
			// range starts, each following pair is the distance from the previous range end and
			// the length of the next range.
			var readExceptionSeria = new Queue<UInt32>(noReadMask);
			var beginReadExceptionSeria = readExceptionSeria.Count > 0 ? readExceptionSeria.Dequeue() : 0;
			// With no mask at all, the readable range starts at 0 and never ends, so everything is
			// read.
			var endReadExceptionSeria = readExceptionSeria.Count > 0 ? beginReadExceptionSeria + readExceptionSeria.Dequeue() : UInt32.MaxValue;
			var dataBegin = DataBeginAddress; // с какого адреса должны находиться данные
			byte[] resultMem;
			// читаем блок памяти пакетами
			for (var counter = 0; counter < capacity; counter += ReadPacketSize)
			{
				// проверяем запрос на остановку
				if (bw.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				// Packets before the current range are not queried but padded with zeros, keeping
				// each address at its own offset in the result.
				if (counter < beginReadExceptionSeria)
				{
					// вне диапазона чтения, заполняем нулями
					sendBuff.AddRange(new byte[ReadPacketSize]);
					continue;
				}
				else if (counter >= endReadExceptionSeria)// выбрался из диапазона
				{
					// получаем очередной диапазон
					beginReadExceptionSeria = readExceptionSeria.Count > 0 ? endReadExceptionSeria + readExceptionSeria.Dequeue() : UInt32.MaxValue;
					// Once the queue runs out, both bounds become UInt32.MaxValue, so every later
					// packet is zero-filled.
					endReadExceptionSeria = readExceptionSeria.Count > 0 ? beginReadExceptionSeria + readExceptionSeria.Dequeue() : UInt32.MaxValue;
					// теперь проверяем новый диапазон
					if (counter < beginReadExceptionSeria || counter >= endReadExceptionSeria)
					{
						// вне диапазона чтения, заполняем нулями
						sendBuff.AddRange(new byte[ReadPacketSize]);
						continue;
					}
                }
				var query = CreateReadQuery(counter);
				if (WriteQuery(query) == false)
				{
					// генерируем исключение процесса обмена данных
					ThrowTransferException(query);
				}
                // Past the data start, a packet whose first byte is 0xFF is taken as the end of
                // the data and reading stops.
                if (counter >= dataBegin && readBytes.FirstOrDefault() == 0xFF)
                {
                    break;
                }
                // When a range ends inside a packet, only the bytes up to the range end are kept
                // and the rest of the packet is zero-padded.
                var len = (Int32)Math.Min(endReadExceptionSeria - counter, ReadPacketSize); // новая длина из оставшихся байт

                var part = readBytes.Take(len);
				sendBuff.AddRange(part);
				sendBuff.AddRange(Enumerable.Repeat((byte)0x00, Math.Max(0, ReadPacketSize - len)));
				// сообщаем о прогрессе загрузки в объект
				var progressVal = (counter * 100) / capacity;
				bw.ReportProgress(progressVal);
			}
			// Whatever was not read, after a stop or a cancellation, is filled with 0xFF up to the
			// full memory size.
			sendBuff.AddRange(Enumerable.Repeat((byte)0xFF, Math.Max(capacity - sendBuff.Count, 0)));
            // сообщаем, что 100% файла прочитано
            bw.ReportProgress(100);
			resultMem = sendBuff.ToArray();
			// The read condition is cleared so later responses are not parsed as read packets.
			bufferCond = null;
			e.Result = resultMem;
		}
		protected override void writeWrk_DoWork(Object sender, DoWorkEventArgs e)
		{
			/*
            Параметры памяти:
             - 32 (20h) сектора
             - 256 (100h) страниц в секторе
             - 256 (100h) байт в странице
            */
			var bw = sender as BackgroundWorker;
			var memContent = e.Argument as byte[];
			// Shorter images are allowed; only what is given is written, but longer ones than the
			// memory are refused.
			if (memContent == null || memContent.Length > MemorySize)
				throw new ArgumentException("Invalid data.");
			var sectorSize = MemorySectorSize;
            // при записи в первую очередь учитываем маску памяти!
            // преобразовывем маску в однонаправленную очередь серий адресов
            var unlockQuery = CreateUnlockMemoryQuery();
            var noWriteMask = MemoryMask ?? new UInt32[] { };
			var writeExceptionSeria = new Queue<UInt32>(noWriteMask);
            var beginWriteExceptionSeria = writeExceptionSeria.Count > 0 ? writeExceptionSeria.Dequeue() : 0;
            var endWriteExceptionSeria = writeExceptionSeria.Count > 0 ? beginWriteExceptionSeria + writeExceptionSeria.Dequeue() : UInt32.MaxValue;
            var erasedSector = -1;
            // записываем пачками по 64 байта
            for (var counter = 0; counter < memContent.Length; counter += WritePacketSize)
			{
				// проверяем запрос на остановку
				if (bw.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
                // пропуск адресов вне диапазона записи
                if (counter < beginWriteExceptionSeria)
                {
                    continue;
                }
                // выбрался из диапазона
                if (counter >= endWriteExceptionSeria)
                {
                    // получаем очередной диапазон
                    beginWriteExceptionSeria = writeExceptionSeria.Count > 0 ? endWriteExceptionSeria + writeExceptionSeria.Dequeue() : UInt32.MaxValue;
                    endWriteExceptionSeria = writeExceptionSeria.Count > 0 ? beginWriteExceptionSeria + writeExceptionSeria.Dequeue() : UInt32.MaxValue;
                    // теперь проверяем новый диапазон
                    if (counter < beginWriteExceptionSeria || counter >= endWriteExceptionSeria)
                    {
                        // вне диапазона записи, пропускаем
                        continue;
                    }
                }
                // стираем сектор перед записью
                if (counter / sectorSize != erasedSector)
				{
                    // A sector is unlocked and erased before its first packet that is written, so
                    // a sector the mask leaves out whole keeps its data.
                    if (WriteQuery(unlockQuery) == false) ThrowTransferException(unlockQuery);
                    var sector = (ushort)(erasedSector = counter / sectorSize);
					var eraseSector = CreateEraseSectorQuery(sector);
					if (WriteQuery(eraseSector) == false) ThrowTransferException(eraseSector);
				}
                // генерируем запрос на запись очередных элементов из массива-пакета
                if (WriteQuery(unlockQuery) == false) ThrowTransferException(unlockQuery);
                // The last packet can be shorter than WritePacketSize when the image length is not
                // a multiple of it.
                var partial = memContent.Skip(counter).Take(WritePacketSize);
				var writeSeqQuery = CreateWriteQuery(counter, partial);
				if (WriteQuery(writeSeqQuery) == false) ThrowTransferException(writeSeqQuery);
				// сообщаем о прогрессе загрузки в объект
				var progressVal = (counter * 100) / memContent.Length;
                bw.ReportProgress(progressVal);
            }
			// сообщаем, что 100% файла записано
			bw.ReportProgress(100);
			e.Result = true;
		}

        protected override void testWrk_DoWork(Object sender, DoWorkEventArgs e) => throw new NotSupportedException();
    }
}
