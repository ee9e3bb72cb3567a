/*
 * Converts between a Sintony Pelco byte image and a SintonyPelcoControl. The image has a record
 * area from offset 0 and, from INPUT_ADDR (0x1000 = 4096), a table of slots, one per input number,
 * each giving a record count and a start offset. ProcessControl writes the records and the table
 * together and fills the gap with zeros. ProcessData walks the table and reads the record area in
 * order with a running offset.
 */
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarteMex.Logic.Processors {
    public class SintonyPelcoProcessor : DataProcessor<SintonyPelcoControl> {
        private const ushort INPUT_ADDR = 0x1000;
        public const ushort LED_NR = 0x100;
        /// <summary>
        /// Maps each table start address to its function; the sorted order lets ProcessData's
        /// enumerator meet the addresses in ascending order. The only entry is the Input table at
        /// 4096.
        /// </summary>
        private static readonly IDictionary<int, SintonyPelcoFunction> _memMap = new SortedDictionary<int, SintonyPelcoFunction>() { { INPUT_ADDR, SintonyPelcoFunction.Input } };
        public static readonly ushort InputCount = GetRngCount(INPUT_ADDR, 5952);
        private static readonly IDictionary<SintonyPelcoFunction, ushort>
                            _funcMap = new Dictionary<SintonyPelcoFunction, ushort>() {
                { SintonyPelcoFunction.Input, InputCount }
                            };

        protected override int DataCapacity {
            get { return 5952; }
        }

        public override SintonyPelcoControl ProcessData(byte[] data) {
            if(data == null)
                throw new ArgumentNullException("data");

            var records = new List<SintonyPelcoRecord>();

            var memMapEnum = _memMap.Keys.GetEnumerator();
            int index = 0, pos = 0;
            // Record bytes beyond DataCapacity (5952) or the data length are never copied; a slot
            // that reaches past them leaves the rest of recData, or all of it, zero.
            int max = Math.Min(data.Length, DataCapacity);
            var function = SintonyPelcoFunction.None;

            memMapEnum.MoveNext();
            // i points at the last byte of each 4-byte slot, starting at 0x1000 + 3 = 4099, so the
            // slot spans data[i - 3] to data[i].
            for(int i = memMapEnum.Current + 3; i < data.Length; i += 4) {
                // When i reaches the next table start, the function switches; after the last start
                // the enumerator is dropped, so the current function holds for the rest of the
                // image.
                if(memMapEnum != null && i >= memMapEnum.Current) {
                    function = _memMap[index = memMapEnum.Current];
                    if(!memMapEnum.MoveNext())
                        memMapEnum = null;
                }
                int number = GetNumber(i, index);
                // The first slot byte is the record count. For example, slot [2, 0, 0x00, 0x08]
                // yields 2 * RecSize bytes taken from the running offset pos; the stored offset
                // bytes are not read.
                int recSize = data[i - 3] * RecSize;
                byte[] recData = new byte[recSize];
                Buffer.BlockCopy(data, Math.Min(pos, max - 1), recData, 0, Math.Min(recData.Length, Math.Max(0, max - pos)));
                records.AddRange(ParseRecordData(recData, function, number));
                pos += recData.Length;
            }

            return new SintonyPelcoControl(records);
        }

        public override byte[] ProcessControl(SintonyPelcoControl control, CancellationToken cancellationToken) {
            if(control == null)
                throw new ArgumentNullException("control");

            var data = new List<byte>();
            var functions = new List<byte>();

            foreach(var functionPair in _funcMap) {
                if(cancellationToken.IsCancellationRequested)
                    break;
                for(int i = 0; i < functionPair.Value; i++) {
                    if(cancellationToken.IsCancellationRequested)
                        break;

                    byte recCount = 0;
                    int recDataIndex = data.Count;
                    // Every record is scanned for each slot number, so records with the same
                    // Function and Number end up next to each other in data, in list order.
                    foreach(SintonyPelcoRecord record in control.Records) {
                        if(cancellationToken.IsCancellationRequested)
                            break;
                        if(functionPair.Key == record.Function && record.Number == i + 1) {
                            data.AddRange(ParseRecord(record));
                            recCount++;
                        }
                    }

                    var recData = new List<byte>();
                    if(recCount > 0) {
                        // The start offset is stored big-endian: offset 0x0124 gives high 0x01 and
                        // low 0x24.
                        byte dataIndexHigh = (byte)(recDataIndex / 0x100);
                        byte dataIndexLow = (byte)(recDataIndex % 0x100);
                        recData.Add(recCount);
                        recData.Add(0);
                        recData.Add(dataIndexHigh);
                        recData.Add(dataIndexLow);
                    }
                    else // empty record
                        recData.AddRange(new byte[RecSize]);

                    functions.AddRange(recData);
                }
            }

            // The table starts at INPUT_ADDR, where ProcessData looks, only while the record bytes
            // stay below 0x1000; more data pushes the table further up.
            data.AddRange(new byte[Math.Max(INPUT_ADDR - data.Count, 0)]);
            data.AddRange(functions);

            return data.ToArray();
        }

        private static IEnumerable<SintonyPelcoRecord> ParseRecordData(byte[] data, SintonyPelcoFunction function, int number) {
            var records = new List<SintonyPelcoRecord>();
            for(int i = 3; i < data.Length; i += 4) {
                var record = new SintonyPelcoRecord() {
                    Number = (ushort)number,
                    Function = function
                };
                // Byte 2 of each 4-byte entry holds LedNr - 1, so 5 reads back as LED 6.
                record.LedNr = (ushort)(data[i - 1] + 1);
                records.Add(record);
            }

            return records;
        }

        private static byte[] ParseRecord(SintonyPelcoRecord record) {
            var bytes = new List<byte>();
            // Encodes one record as [0x80, 0, LedNr - 1, 0]; ParseRecordData reads back only byte
            // 2.
            bytes.Add(0x80);
            bytes.Add(0);
            bytes.Add((byte)(record.LedNr - 1));
            bytes.Add(0);

            return bytes.ToArray();
        }
    }
}
