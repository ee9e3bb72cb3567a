/*
 * Converts between a memory image of up to 0x200000 bytes and Polon4xxxRecord lists for the V8
 * layout. The image starts with a table of element sections for inputs, a zeroed block, control
 * lines and relay outputs, followed by an alarm reset mask, and record data starts at
 * InputDataAddr right after it. Each element gives a record count and the absolute address of its
 * first record as sector, high and low bytes. ProcessData reads the table up to InputDataAddr and
 * takes record bytes in order from there, while ProcessControl builds both parts and puts the
 * table in front. The input section carries four functions, told apart by flag bits in each
 * record.
 */
namespace GarteMex.Logic.Processors
{
    using Records;
    using Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading; 
    
    public class Polon4xxxV8Processor : DataProcessor<Polon4xxxV8Control>
    {
        /// <summary>
        /// Splits an absolute address into a sector byte and a 16-bit offset within that sector.
        /// </summary>
        private const int SECTOR_SIZE = 65536;

        /// <summary>
        /// Each section address is chained from the previous one; these are declared before _memMap
        /// because static initializers run in textual order, so they hold their values when the map
        /// is built.
        /// </summary>
        private static int CtrlLineAddr = GetAddress(InputAddr, 0x8000);
        private static int RelayOutputAddr = GetAddress(CtrlLineAddr, CtrlLineNr);
        private static int AlarmRstMaskAddr = GetAddress(RelayOutputAddr, RelayOutputNr);
        private static int InputDataAddr = GetAddress(AlarmRstMaskAddr, AlarmRstMaskNr);

        /// <summary>
        /// Sorted by address so ProcessData meets sections in ascending order; the None entry is
        /// last, so the table bytes from AlarmRstMaskAddr to InputDataAddr are never parsed as
        /// elements.
        /// </summary>
        private static IDictionary<int, Polon4xxxFunction> _memMap = new SortedDictionary<int, Polon4xxxFunction>
        {
            { InputAddr, Polon4xxxFunction.AlarmInput },
            { CtrlLineAddr, Polon4xxxFunction.CtrlLine },
            { RelayOutputAddr, Polon4xxxFunction.RelayOutput },
            { AlarmRstMaskAddr, Polon4xxxFunction.None }
        };

        private const int InputNr = 16384;
        private const int GroupNr = 16384;
        private const int CtrlLineNr = 16384;
        private const int RelayOutputNr = 16384;
        private const int AlarmRstMaskNr = 16384;

        private const int InputAddr = 0x0;

        protected override int DataCapacity => 0x200000;

        public override Polon4xxxV8Control ProcessData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            var records = new List<Polon4xxxRecord>();

            var memMapEnumerator = _memMap.Keys.GetEnumerator();
            int memMapAddr = 0;
            // Record bytes start right after the table, not at 0.
            int dataStart = InputDataAddr;
            int dataLength = Math.Min(data.Length, DataCapacity);
            var function = Polon4xxxFunction.None;

            memMapEnumerator.MoveNext();
            // Only table bytes are walked; the loop ends at InputDataAddr or the end of the data,
            // whichever comes first.
            for (int i = (memMapEnumerator.Current + 3); i < Math.Min(InputDataAddr, data.Length); i += 4)
            {
                if (memMapEnumerator != null && i >= memMapEnumerator.Current)
                {
                    function = _memMap[memMapAddr = memMapEnumerator.Current];

                    if (memMapEnumerator.MoveNext())
                    {
                        if (function == Polon4xxxFunction.None)
                        {
                            i = memMapEnumerator.Current - 1;
                            continue;
                        }
                    }
                    else
                        memMapEnumerator = null;
                }

                // Because the None key is last, MoveNext fails on it and the jump above is not
                // taken; this check is what keeps the alarm reset mask from being read as
                // elements.
                if (function != Polon4xxxFunction.None)
                {
                    int num = GetNumber(i, memMapAddr);
                    // Count times RecSize gives the record bytes for this element; zero-filled
                    // elements produce an empty array and no records.
                    int len = data[i - 3] * RecSize;
                    byte[] recData = new byte[len];
                    // Record bytes are consumed in table order from dataStart, and the stored
                    // sector and offset bytes are not used. Both bounds are clamped, so reading
                    // past the data copies nothing and leaves zeros.
                    System.Buffer.BlockCopy(data, Math.Min(dataStart, dataLength - 1), recData, 0,
                        Math.Min(recData.Length, Math.Max(0, dataLength - dataStart)));

                    records.AddRange(ParseRecordData(recData, function, num));
                    dataStart += recData.Length;
                }
            }

            return new Polon4xxxV8Control(records);
        }

        public override byte[] ProcessControl(Polon4xxxV8Control control, CancellationToken cancellationToken)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));

            // memMap collects the table and dataElements the record bytes; the table is inserted
            // in front at the end.
            var memMap = new List<byte>();
            var dataElements = new List<byte>();

            // One mask bit per LED, all starting set; LedNr 10 changes byte 1, bit 1.
            byte[] alarmRstMask = new byte[InputNr * RecSize];
            for (int i = 0; i < alarmRstMask.Length; i++)
                alarmRstMask[i] = 0xFF;

            foreach (var rec in control.Records)
            {
                switch (rec.Function)
                {
                    case Polon4xxxFunction.AlarmInput:
                    case Polon4xxxFunction.TechInputAlarm:
                        int num = (rec.LedNr - 1) / 8;
                        byte bit = (byte)(((rec.LedNr - 1) % 8));

                        SetBit(ref alarmRstMask[num], bit, false);

                        break;
                }
            }

            // Written in enumeration order: the input group, a zero block of InputNr elements,
            // control lines, then relay outputs. The four input functions share one element per
            // number, so input records of different kinds with the same Number end up together.
            // The one-element array marks the zero block.
            var function = new Dictionary<Polon4xxxFunction[], int>
            {
                { new[] { Polon4xxxFunction.AlarmInput, Polon4xxxFunction.TechInput, Polon4xxxFunction.TechInputAlarm, Polon4xxxFunction.TechOutput }, InputNr },
                { new Polon4xxxFunction[1], InputNr },
                { new[] { Polon4xxxFunction.CtrlLine }, CtrlLineNr },
                { new[] { Polon4xxxFunction.RelayOutput }, RelayOutputNr }
            };

            foreach (var fKey in function)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                var key = fKey.Key;
                var value = fKey.Value;

                if (key.Contains(Polon4xxxFunction.None))
                {
                    // The zero block is value * RecSize bytes with no per-number elements.
                    memMap.AddRange(new byte[value * RecSize]);
                }
                else
                {
                    for (int i = 0; i < value; i++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        byte ledNr = 0;
                        // Absolute address of the first record for this number, counted from
                        // InputDataAddr where the record bytes begin.
                        int dataCount = InputDataAddr + dataElements.Count;

                        foreach (var rec in control.Records)
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                break;
                            }

                            if (key.Contains(rec.Function) &&
                                rec.Number == (i + 1))
                            {
                                dataElements.AddRange(ParseRecord(rec));
                                ledNr++;
                            }
                        }

                        var memMapElement = new List<byte>();
                        if (ledNr > 0)
                        {
                            // For example, address 0x012345 gives sector 0x01, high 0x23 and low
                            // 0x45.
                            byte sector = (byte)(dataCount / SECTOR_SIZE);
                            byte Hbyte = (byte)(((dataCount) % SECTOR_SIZE) / 0x100);
                            byte Lbyte = (byte)(dataCount % 0x100);

                            memMapElement.Add(ledNr);
                            memMapElement.Add(sector);
                            memMapElement.Add(Hbyte);
                            memMapElement.Add(Lbyte);
                        }
                        else
                        {
                            // A number with no records gets an all-zero element, read back as a
                            // count of 0.
                            memMapElement.AddRange(new byte[RecSize]);
                        }

                        memMap.AddRange(memMapElement);
                    }
                }
            }

            // The mask closes the table, and the table must end exactly at InputDataAddr for the
            // addresses stored in its elements to hold.
            memMap.AddRange(alarmRstMask);
            dataElements.InsertRange(0, memMap);

            return dataElements.ToArray();
        }

        /// <summary>
        /// Decodes four-byte groups. Byte 0 carries Param0's state bits 7..4 and Param1's bits
        /// 3..0; byte 1 holds the central from bit 3 up and one flag per parameter in bits 2..0;
        /// byte 2 has the tech alarm flag in bit 7 and the zero-based LED in bits 0..6; byte 3 has
        /// the TechOutput flag in bit 7, the zero-based SubNumber in bits 4..6 and Param2's bits
        /// 3..0.
        /// </summary>
        protected virtual IEnumerable<Polon4xxxRecord> ParseRecordData(byte[] data, Polon4xxxFunction function, int number)
        {
            var records = new List<Polon4xxxRecord>();
            var emptyParam = new ControlRecordParam();

            for (int i = 3; i < data.Length; i += 4)
            {
                var record = new Polon4xxxRecord
                {
                    Number = (ushort)number
                };

                // Bit 7 of this byte marks a tech alarm input, so only bits 0..6 hold the
                // zero-based LED.
                record.LedNr = (ushort)(GetByteRange(data[i - 1], 0, 6) + 1);
                // Bits from 3 upward plus one: 0x1A >> 3 is 3, giving central 4.
                record.Central = (byte)((data[i - 2] >> 3) + 1);
                // SubNumber is stored zero-based in bits 4..6.
                record.SubNumber = (ushort)(GetByteRange(data[i], 4, 6) + 1);
                record.Param0 = GetParam(IsBitSet(data[i - 3], 7), IsBitSet(data[i - 3], 6), IsBitSet(data[i - 3], 5), IsBitSet(data[i - 3], 4),
                    IsBitSet(data[i - 2], 2));

                record.Param1 = GetParam(IsBitSet(data[i - 3], 3), IsBitSet(data[i - 3], 2), IsBitSet(data[i - 3], 1), IsBitSet(data[i - 3], 0),
                    IsBitSet(data[i - 2], 1));

                record.Param2 = GetParam(IsBitSet(data[i], 3), IsBitSet(data[i], 2), IsBitSet(data[i], 1), IsBitSet(data[i], 0),
                    IsBitSet(data[i - 2], 0));

                switch (function)
                {
                    // Inside the input section the kind is chosen per record: bit 7 of byte 3
                    // makes it TechOutput; otherwise a Param2 differing from a new
                    // ControlRecordParam makes it a tech input, an alarm one when bit 7 of byte 2
                    // is set; a record with neither stays AlarmInput.
                    case Polon4xxxFunction.AlarmInput:
                    {
                        if (IsBitSet(data[i], 7))
                        {
                            record.Function = Polon4xxxFunction.TechOutput;
                        }
                        else if (!record.Param2.Equals(emptyParam))
                        {
                            record.Function = (IsBitSet(data[i - 1], 7) ? Polon4xxxFunction.TechInputAlarm : Polon4xxxFunction.TechInput);
                        }
                        else
                        {
                            record.Function = function;
                        }
                        break;
                    }
                    default:
                    {
                        record.Function = function;
                        break;
                    }
                }

                records.Add(record);
            }

            return records;
        }

        /// <summary>
        /// Encodes one record into the four bytes ParseRecordData reads.
        /// </summary>
        protected virtual byte[] ParseRecord(Polon4xxxRecord record)
        {
            var data = new List<byte>();

            var param0LedState = GetLedStateVal(record.Param0.LedState);
            var param1LedState = GetLedStateVal(record.Param1.LedState);
            var param2LedState = GetLedStateVal(record.Param2.LedState);

            byte param = GetByte(param1LedState.Neg, param1LedState.FiveHz, param1LedState.OneHz, param1LedState.Stat,
                param0LedState.Neg, param0LedState.FiveHz, param0LedState.OneHz, param0LedState.Stat);
            data.Add(param);

            param = GetByte(record.Param2.Buzzer, record.Param1.Buzzer, record.Param0.Buzzer);
            // Central minus one shifted left by 3, so central 4 becomes 0x18, above the three
            // per-parameter flag bits.
            data.Add((byte)(param | ((record.Central - 1) << 3)));

            byte param2 = GetByte(record.Function == Polon4xxxFunction.TechInputAlarm);
            // Sets bit 7 for tech alarm inputs; the LED must fit 7 bits (1..128) or it spills into
            // that flag.
            data.Add((byte)(param2 << 7 | record.LedNr - 1));

            byte type;
            switch (record.Function)
            {
                case Polon4xxxFunction.TechOutput:
                case Polon4xxxFunction.TechInput:
                case Polon4xxxFunction.TechInputAlarm:
                {
                    type = GetByte(param2LedState.Neg, param2LedState.FiveHz, param2LedState.OneHz, param2LedState.Stat,
                        false, false, false, (record.Function == Polon4xxxFunction.TechOutput));

                    // Tech records also store SubNumber minus one in bits 4..6, so SubNumber 3
                    // adds 0x20; it must stay within 1..8 so bit 7, which marks TechOutput when
                    // read, is left alone.
                    data.Add((byte)(type | ((record.SubNumber - 1) << 4)));
                    break;
                }
                default:
                {
                    type = GetByte(param2LedState.Neg, param2LedState.FiveHz, param2LedState.OneHz, param2LedState.Stat,
                        false, false, false, (record.Function == Polon4xxxFunction.TechOutput));

                    data.Add(type);
                    break;
                }
            }

            return data.ToArray();
        }
    }
}
