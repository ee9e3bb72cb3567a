/*
 * Converts in both directions between a raw memory image of up to 0x2000 bytes and a list of
 * Polon4xxxTelsapRecord objects. Packed record bytes start at address 0. A table starts at 0xFB0
 * with one element for fire second degree, then a 76-byte block of zeros and alarm reset bits,
 * then one element per input number from 0x1000. Each table element gives how many records belong
 * to that number and, when written, where they start. ProcessData walks the table in address order
 * and reads record bytes one after another from 0, while ProcessControl builds the record bytes
 * and the table together and pads the gap between them.
 */
namespace GarteMex.Logic.Processors
{
    using Records;
    using Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class Polon4xxxTelsapProcessor : DataProcessor<Polon4xxxTelsapControl>
    {
        public Polon4xxxTelsapProcessor() { }

        /// <summary>
        /// Sorted by address so the enumerator in ProcessData visits sections in ascending order;
        /// each key opens a section that lasts until the next key, and the last one runs to the end
        /// of the data.
        /// </summary>
        private static readonly IDictionary<int, Polon4xxxTelsapFunction> memMap = new SortedDictionary<int, Polon4xxxTelsapFunction>
        {
            { FireSecDegAddr, Polon4xxxTelsapFunction.FireSecondDegree },
            { EmptyAddr, Polon4xxxTelsapFunction.None },
            { InputAddr, Polon4xxxTelsapFunction.AlarmInput }
        };

        private const ushort FireSecDegAddr = 0xFB0;
        private const ushort EmptyAddr = 0xFB4;
        private const ushort AlarmRstAddr = 0xFC0;
        private const ushort InputAddr = 0x1000;

        /// <summary>
        /// These fill exactly from EmptyAddr 0xFB4 up to InputAddr 0x1000: 60 zero bytes followed
        /// by 16 alarm reset mask bytes, 76 bytes in all.
        /// </summary>
        private const ushort EmptySize = 60;
        private const ushort AlarmRstSize = 16;

        private static readonly ushort FireSecDegNr = 1;
        public static readonly ushort InputNr = GetRngCount(InputAddr, 0x2000);
        public static readonly ushort ElementNr = (ushort)(InputNr / 8);
        
        public const byte CentralNr = 16;

        public const ushort LoopNr = 8;

        /// <summary>
        /// Bytes beyond this are ignored when reading.
        /// </summary>
        protected override Int32 DataCapacity => 0x2000;

        public override Polon4xxxTelsapControl ProcessData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            var records = new List<Polon4xxxTelsapRecord>();

            // Moved onto the first key before the loop so the first index can start three bytes
            // into the first element.
            var memMapEnumerator = memMap.Keys.GetEnumerator();
            int memMapAddr = 0;
            int dataStart = 0;
            int dataLength = Math.Min(data.Length, DataCapacity);
            var function = Polon4xxxTelsapFunction.None;

            memMapEnumerator.MoveNext();
            // i points at the last byte of each four-byte table element, so data[i - 3] is its
            // count byte.
            for (int i = (memMapEnumerator.Current + 3); i < dataLength; i += 4)
            {
                // On entering a new section, its start address is kept for GetNumber and its
                // function for parsing; after the last key the enumerator is set to null so no
                // further switch is checked.
                if (memMapEnumerator != null && i >= memMapEnumerator.Current)
                {
                    function = memMap[memMapAddr = memMapEnumerator.Current];

                    if (memMapEnumerator.MoveNext())
                    {
                        if (function == Polon4xxxTelsapFunction.None)
                        {
                            // A None section is skipped whole: with the next key at 0x1000, i
                            // becomes 0xFFF and the loop step brings it to 0x1003, the last byte
                            // of the first input element.
                            i = memMapEnumerator.Current - 1;
                            continue;
                        }
                    }
                    else
                        memMapEnumerator = null;
                }

                int num = GetNumber(i, memMapAddr);
                // The count byte times RecSize gives how many record bytes this element owns; a
                // count of 0 yields an empty array and no records.
                int len = data[i - 3] * RecSize;
                byte[] recData = new byte[len];
                // Records are taken in order from dataStart rather than from the offset stored in
                // the element, so record bytes must be stored in table order. Both bounds are
                // clamped: once dataStart passes the end of the data, nothing is copied and
                // recData stays zero-filled.
                System.Buffer.BlockCopy(data, Math.Min(dataStart, dataLength - 1), recData, 0,
                    Math.Min(recData.Length, Math.Max(0, dataLength - dataStart)));

                records.AddRange(ParseRecordData(recData, function, num));
                dataStart += recData.Length;
            }

            return new Polon4xxxTelsapControl(records);
        }

        /// <summary>
        /// data collects the encoded records and dataElements the table; the table is appended only
        /// after data has been padded to FireSecDegAddr.
        /// </summary>
        public override byte[] ProcessControl(Polon4xxxTelsapControl control, CancellationToken cancellationToken)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));

            var data = new List<byte>();
            var dataElements = new List<byte>();

            byte[] emptyElement = new byte[EmptySize];
            byte[] alarmrstElement = new byte[AlarmRstSize];

            // All 16 mask bytes start as 0xFF; each AlarmInput record then changes the bit for its
            // LED.
            for (int i = 0; i < alarmrstElement.Length; i++) alarmrstElement[i] = 0xFF;
                
            foreach (var rec in control.Records)
            {
                switch (rec.Function)
                {
                    case Polon4xxxTelsapFunction.AlarmInput:
                        // LedNr is one-based and each mask byte covers eight LEDs, so LedNr 10
                        // gives byte 1, bit 1; a LedNr above 128 falls outside the 16-byte mask
                        // and throws.
                        int num = (rec.LedNr - 1) / 8;
                        byte bit = (byte)((rec.LedNr - 1) % 8);

                        SetBit(ref alarmrstElement[num], bit, false);

                        break;
                }
            }

            // Each entry pairs a set of functions with how many table elements to emit, and
            // entries are written in the order they are enumerated, which has to match
            // FireSecDegAddr, EmptyAddr and InputAddr. The one-element array stands for the
            // reserved block.
            var function = new Dictionary<Polon4xxxTelsapFunction[], ushort>
            {
                { new[] { Polon4xxxTelsapFunction.FireSecondDegree }, FireSecDegNr },
                { new Polon4xxxTelsapFunction[1], 0 },
                { new[] { Polon4xxxTelsapFunction.AlarmInput }, InputNr }
            };

            foreach (var fKey in function)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                var key = fKey.Key;
                var value = fKey.Value;

                // The reserved block is written as fixed bytes instead of per-number elements, so
                // its count of 0 plays no part.
                if (key.Contains(Polon4xxxTelsapFunction.None))
                {
                    dataElements.AddRange(emptyElement);
                    dataElements.AddRange(alarmrstElement);
                    continue;
                }
                
                // Element i covers records whose Number is i + 1; records with a Number outside
                // 1..value are never written.
                for (int i = 0; i < value; i++)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    byte ledNr = 0;
                    // Taken before this number's records are appended, so the offset points at the
                    // first of them.
                    var dataCount = data.Count;

                    foreach (var rec in control.Records)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        if (key.Contains(rec.Function) &&
                            rec.Number == (i + 1))
                        {
                            data.AddRange(ParseRecord(rec));
                            ledNr++;
                        }
                    }

                    var dataElement = new List<byte>();
                    if (ledNr > 0)
                    {
                        // Splits the offset into two bytes, e.g. 0x0123 gives high 0x01 and low
                        // 0x23.
                        byte high = (byte)(dataCount / 0x100);
                        byte low = (byte)(dataCount % 0x100);
                        dataElement.Add(ledNr);
                        dataElement.Add(0x00);
                        dataElement.Add(high);
                        dataElement.Add(low);
                    }
                    else
                    {
                        // A number with no records gets an all-zero element, which ProcessData
                        // reads back as a count of 0.
                        dataElement.AddRange(new byte[RecSize]);
                    }

                    dataElements.AddRange(dataElement);
                }
            }

            // Pads the record bytes with zeros up to 0xFB0 so the table lands where ProcessData
            // expects it; if the records already reach past 0xFB0, no padding is added and the
            // table starts later.
            data.AddRange(new byte[Math.Max(FireSecDegAddr - data.Count, 0)]);
            data.AddRange(dataElements);

            return data.ToArray();
        }

        /// <summary>
        /// Walks the block in four-byte groups, indexing back from the last byte of each. Byte 0
        /// carries Param0's state bits 7..4 and Param1's bits 3..0; byte 1 holds the central in its
        /// upper nibble and one flag per parameter in bits 2..0; byte 2 is the zero-based LED; byte
        /// 3 holds SubNumber in bits 4..7 and Param2's bits 3..0. Trailing bytes short of a full
        /// group are ignored.
        /// </summary>
        private IEnumerable<Polon4xxxTelsapRecord> ParseRecordData(byte[] data, Polon4xxxTelsapFunction function, int number)
        {
            var records = new List<Polon4xxxTelsapRecord>();
            var emptyParam = new ControlRecordParam();

            for (int i = 3; i < data.Length; i += 4)
            {
                var record = new Polon4xxxTelsapRecord
                {
                    Number = (ushort)number
                };

                // The stored LED is zero-based, so a byte value of 0 gives LedNr 1.
                record.LedNr = (ushort)(data[i - 1] + 1);
                // Upper nibble plus one: 0x25 gives central 3.
                record.Central = (byte)((data[i - 2] >> 4) + 1);
                record.SubNumber = GetByteRange(data[i], 4, 7);
                record.Param0 = GetParam(IsBitSet(data[i - 3], 7), IsBitSet(data[i - 3], 6), IsBitSet(data[i - 3], 5), IsBitSet(data[i - 3], 4),
                    IsBitSet(data[i - 2], 2));

                record.Param1 = GetParam(IsBitSet(data[i - 3], 3), IsBitSet(data[i - 3], 2), IsBitSet(data[i - 3], 1), IsBitSet(data[i - 3], 0),
                    IsBitSet(data[i - 2], 1));

                record.Param2 = GetParam(IsBitSet(data[i], 3), IsBitSet(data[i], 2), IsBitSet(data[i], 1), IsBitSet(data[i], 0),
                    IsBitSet(data[i - 2], 0));

                switch (function)
                {
                    default:
                        record.Function = function;
                        break;
                }

                records.Add(record);
            }

            return records;
        }

        /// <summary>
        /// Encodes one record into the four bytes ParseRecordData reads: the LED states of Param0
        /// and Param1, the per-parameter flags with the central, the zero-based LED, then Param2's
        /// LED state.
        /// </summary>
        private byte[] ParseRecord(Polon4xxxTelsapRecord record)
        {
            var data = new List<byte>();

            var param0LedState = GetLedStateVal(record.Param0.LedState);
            var param1LedState = GetLedStateVal(record.Param1.LedState);
            var param2LedState = GetLedStateVal(record.Param2.LedState);

            data.Add(GetByte(param1LedState.Neg, param1LedState.FiveHz, param1LedState.OneHz, param1LedState.Stat,
                param0LedState.Neg, param0LedState.FiveHz, param0LedState.OneHz, param0LedState.Stat));

            byte param = GetByte(record.Param2.Buzzer, record.Param1.Buzzer, record.Param0.Buzzer, false);
            // Central is stored minus one in the upper nibble, so central 3 becomes 0x20; only
            // values 1..16 fit.
            data.Add((byte)(param | ((record.Central - 1) << 4)));
            // LedNr 1..256 fits the byte; ProcessData adds the one back.
            data.Add((byte)(record.LedNr - 1));

            byte type;
            switch (record.Function)
            {
                default:
                    type = GetByte(param2LedState.Neg, param2LedState.FiveHz, param2LedState.OneHz, param2LedState.Stat);
                    break;
            }
            data.Add(type);

            return data.ToArray();
        }
    }
}
