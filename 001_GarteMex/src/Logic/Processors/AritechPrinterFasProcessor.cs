/*
 * Converts in both directions between a raw controller image of up to 2 MB and an
 * AritechPrinterFasControl that holds decoded records. The image starts with tables of 4-byte
 * entries: alarm inputs, an all-zero group area, motherboard inputs and motherboard outputs. An
 * alarm-reset bit mask follows the tables, and from InputDataAddr the 4-byte records themselves.
 * ProcessData walks the table entries in address order, takes each entry's record count and
 * decodes that many records from a running cursor in the record area, while ProcessControl builds
 * the tables and mask from the records and appends the record bytes behind them. ParseRecord and
 * ParseRecordData encode and decode one record and must keep the same bit positions.
 */
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarteMex.Logic.Processors
{
    /// <summary>
    /// A data processor for "Aritech Printer FAS" mode.
    /// </summary>
    public class AritechPrinterFasProcessor : DataProcessor<AritechPrinterFasControl>
    {
        /// <summary>
        /// The size of a sector in the data.
        /// </summary>
        private const int SectorSize = 0x10000; // 64 KB

        /// <summary>
        /// The number of inputs in the data.
        /// </summary>
        private const int InputNr = 0x4000;

        /// <summary>
        /// The number of groups in the data.
        /// </summary>
        private const int GroupNr = 0x4000;

        /// <summary>
        /// The number of mobo inputs in the data.
        /// </summary>
        private const int MoboInputNr = 0x4000;

        /// <summary>
        /// The number of mobo outputs in the data.
        /// </summary>
        private const int MoboOutputNr = 0x4000;

        /// <summary>
        /// The number of alarm reset masks in the data.
        /// </summary>
        private const int AlarmRstMaskNr = 0x4000;

        /// <summary>
        /// The address of the mobo inputs.
        /// </summary>
        private static int MoboInputAddr = GetAddress(InputAddr, InputNr << 1);

        /// <summary>
        /// The address of the mobo outputs.
        /// </summary>
        private static int MoboOutputAddr = GetAddress(MoboInputAddr, MoboInputNr);

        /// <summary>
        /// The address of the alarm reset masks.
        /// </summary>
        private static int AlarmRstMaskAddr = GetAddress(MoboOutputAddr, MoboOutputNr);

        /// <summary>
        /// The address of the control data.
        /// </summary>
        private static int InputDataAddr = GetAddress(AlarmRstMaskAddr, AlarmRstMaskNr);

        /// <summary>
        /// The address of the inputs.
        /// </summary>
        private const int InputAddr = 0;

        /// <summary>
        /// Maps the addresses of certain parts of the data to functions of the controller.
        /// </summary>
        private static IDictionary<int, AritechPrinterFasFunction> _memMap = new SortedDictionary<int, AritechPrinterFasFunction>
        {
            [InputAddr] = AritechPrinterFasFunction.AlarmInput,
            [MoboInputAddr] = AritechPrinterFasFunction.MotherboardInput,
            [MoboOutputAddr] = AritechPrinterFasFunction.MotherboardOutput,
            [AlarmRstMaskAddr] = AritechPrinterFasFunction.None
        };

        /// <summary>
        /// Reads stop at the smaller of this and the input length. Inputs and groups together span
        /// 0x8000 entries of 4 bytes, so motherboard inputs start at 0x20000, motherboard outputs
        /// at 0x30000, the reset mask at 0x40000 and record data at 0x50000.
        /// </summary>
        protected override int DataCapacity => 0x200000; // 2 MB
        public override AritechPrinterFasControl ProcessData(byte[] data)
        {
            if (data is null)
                throw new ArgumentNullException(nameof(data));

            var recs = new List<AritechPrinterFasRecord>();
            // The enumerator walks the sorted memory-map keys (0, 0x20000, 0x30000, 0x40000)
            // alongside the table scan, so each key switches the current function once the scan
            // reaches its address; it is set to null once the keys run out.
            var memMapEnm = _memMap.Keys.GetEnumerator();
            var memMapAddr = 0;
            // recordAddr is a cursor into the record area; the addresses stored in entries are not
            // read, so records must lie back to back in the same order as their table entries, as
            // ProcessControl writes them.
            int recordAddr = InputDataAddr, cap = Math.Min(data.Length, DataCapacity);
            AritechPrinterFasFunction itemF = AritechPrinterFasFunction.None;

            memMapEnm.MoveNext();
            // i points at the last byte of each 4-byte entry, starting at 3, and the scan ends at
            // the record area or at the end of the data, whichever comes first.
            for (int i = memMapEnm.Current + 3; i < Math.Min(InputDataAddr, data.Length); i += 4)
            {
                if (!(memMapEnm is null) && i >= memMapEnm.Current)
                {
                    // Example: at i = 0x20003 the key 0x20000 is reached, itemF becomes
                    // MotherboardInput and memMapAddr becomes 0x20000, so numbering restarts at 1
                    // for that table.
                    itemF = _memMap[memMapAddr = memMapEnm.Current];
                    if (!memMapEnm.MoveNext())
                    {
                        memMapEnm = null;
                    }
                    else
                    {
                        // A None region that is followed by another key is jumped over: setting i
                        // to that key minus 1 makes the next i += 4 land on key + 3, the end of
                        // that key's first entry.
                        if (itemF == AritechPrinterFasFunction.None)
                        {
                            i = memMapEnm.Current - 1;
                            continue;
                        }
                    }
                }

                // Entries in a None region at the end of the map, here the reset mask, are stepped
                // over one by one and yield no records.
                if (itemF == AritechPrinterFasFunction.None)
                    continue;

                // The 1-based position in the current table, e.g. i = 7 with memMapAddr 0 gives
                // ((7 - 0) / 4) + 1 = 2.
                var number = GetNumber(i, memMapAddr);
                // The first byte of the entry is the record count, so up to 255 × 4 = 1020 bytes
                // are taken; a count of 0, as in the zero-filled group table, gives an empty
                // buffer and no records.
                var actCnt = data[i - 3] * RecSize;
                var buffer = new byte[actCnt];
                // Source offset and length are clamped to cap: once the cursor has passed the end
                // of the data nothing is copied, and the zero-filled buffer still decodes into
                // count records.
                Buffer.BlockCopy(data, Math.Min(recordAddr, cap - 1), buffer, 0, Math.Min(buffer.Length, Math.Max(0, cap - recordAddr)));

                recs.AddRange(ParseRecordData(buffer, itemF, number));
                // The cursor advances by the full count even when fewer bytes were copied, so
                // later entries keep their expected positions.
                recordAddr += buffer.Length;
            }

            return new AritechPrinterFasControl(recs);
        }

        public override byte[] ProcessControl(AritechPrinterFasControl control, CancellationToken cancellationToken)
        {
            if (control is null)
                throw new ArgumentNullException(nameof(control));

            var ledValBuff = new List<byte>();
            var buff = new List<byte>();
            // One mask bit per LED, all set at first; only AlarmInput records clear their bit.
            var mask = new byte[AlarmRstMaskNr * RecSize];

            for (int i = 0; i < mask.Length; i++)
                mask[i] = 0xFF; // 1111 1111

            foreach (var rec in control.Records)
            {
                switch (rec.Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                        // LED n uses bit (n - 1) % 8 of byte (n - 1) / 8, so LED 10 clears bit 1
                        // of byte 1.
                        int idx = (rec.LedNr - 1) / 8;
                        byte n = (byte)((rec.LedNr - 1) % 8);
                        SetBit(ref mask[idx], n, false);
                        break;
                }
            }

            // Each key lists the functions whose records fill one table and each value gives its
            // entry count; the None key stands for the group table, written as zeros. At 4 bytes
            // an entry each table is 0x10000 bytes, so together with the mask the header ends at
            // InputDataAddr.
            Dictionary<AritechPrinterFasFunction[], int> functs = new Dictionary<AritechPrinterFasFunction[], int>
            {
                [new[] { AritechPrinterFasFunction.AlarmInput, AritechPrinterFasFunction.TechInput, AritechPrinterFasFunction.TechOutput }] = InputNr,
                [new[] { AritechPrinterFasFunction.None /*Group*/ }] = GroupNr,
                [new[] { AritechPrinterFasFunction.MotherboardInput }] = MoboInputNr,
                [new[] { AritechPrinterFasFunction.MotherboardOutput }] = MoboOutputNr,
            };

            foreach (var g in functs)
            {
                // On cancellation the loops stop and the partly built, shorter image is still
                // returned; no exception is thrown.
                if (cancellationToken.IsCancellationRequested) break;

                if (g.Key.Contains(AritechPrinterFasFunction.None/*Group*/))
                {
                    ledValBuff.AddRange(new byte[g.Value * RecSize]);
                    continue;
                }

                for (int i = 0; i < g.Value; i++)
                {
                    if (cancellationToken.IsCancellationRequested) break;

                    byte recCnt = 0;
                    // The absolute address where this entry's records will start, taken before
                    // they are appended to buff, which will sit behind the header at
                    // InputDataAddr.
                    var recAddr = InputDataAddr + buff.Count;

                    foreach (var rec in control.Records)
                    {
                        // Every record is checked for every entry, so all records with this table
                        // function and number are placed together behind one entry, in record
                        // order.
                        if (g.Key.Contains(rec.Function) && rec.Number == i + 1)
                        {
                            buff.AddRange(ParseRecord(rec));
                            recCnt++;
                        }
                    }

                    var buffer = new List<byte>();

                    if (recCnt > 0)
                    {
                        // The address is split into three big-endian bytes after the count, e.g.
                        // 0x50010 gives 0x05, 0x00, 0x10; ProcessData uses only the count byte.
                        byte addressMid = (byte)(recAddr / SectorSize);
                        byte addressHigh = (byte)((recAddr % SectorSize) / 256);
                        byte addressLow = (byte)(recAddr % 256);

                        //First rec
                        buffer.Add(recCnt);
                        buffer.Add(addressMid);
                        buffer.Add(addressHigh);
                        buffer.Add(addressLow);
                    }
                    else
                    {
                        // Zero
                        buffer.AddRange(new byte[RecSize]);
                    }

                    ledValBuff.AddRange(buffer);
                }
            }

            ledValBuff.AddRange(mask);
            // Tables and mask go in front of the record bytes, so the records begin at 0x50000.
            buff.InsertRange(0, ledValBuff);


            return buff.ToArray();
        }

        protected virtual IEnumerable<AritechPrinterFasRecord> ParseRecordData(byte[] data, AritechPrinterFasFunction function, int number)
        {
            var recs = new List<AritechPrinterFasRecord>();
            var defParam = new ControlRecordParam();

            for (int i = 3; i < data.Length; i += 4)
            {
                var rec = new AritechPrinterFasRecord
                {
                    Number = (ushort)number,
                };

                // b2 bits 0-6 give LED 1..128, b1 bits 3-7 give central 1..32 and b3 bits 4-6 give
                // sub-number 1..8, where b0..b3 are data[i - 3]..data[i]; e.g. b1 = 0x12 gives
                // central (0x12 >> 3) + 1 = 3.
                rec.LedNr = (ushort)(GetByteRange(data[i - 1], 0, 6) + 1);
                rec.Central = (byte)((data[i - 2] >> 3) + 1);
                rec.SubNumber = (ushort)(GetByteRange(data[i], 4, 6) + 1);

                // Each parameter takes four state bits in the order static, 1 Hz, 5 Hz, negative,
                // plus one buzzer bit from b1: Param0 uses b0 bits 7-4 and b1 bit 2, Param1 uses
                // b0 bits 3-0 and b1 bit 1, Param2 uses b3 bits 3-0 and b1 bit 0.
                rec.Param0 = GetParam(
                    IsBitSet(data[i - 3], 7),
                    IsBitSet(data[i - 3], 6),
                    IsBitSet(data[i - 3], 5),
                    IsBitSet(data[i - 3], 4),
                    IsBitSet(data[i - 2], 2));

                rec.Param1 = GetParam(
                    IsBitSet(data[i - 3], 3),
                    IsBitSet(data[i - 3], 2),
                    IsBitSet(data[i - 3], 1),
                    IsBitSet(data[i - 3], 0),
                    IsBitSet(data[i - 2], 1));

                rec.Param2 = GetParam(
                    IsBitSet(data[i], 3),
                    IsBitSet(data[i], 2),
                    IsBitSet(data[i], 1),
                    IsBitSet(data[i], 0),
                    IsBitSet(data[i - 2], 0));

                switch (function)
                {
                    // Inside the alarm-input table the function is refined: b3 bit 7 marks a tech
                    // output; otherwise a Param2 that does not equal a freshly constructed
                    // ControlRecordParam marks a tech input; else the record stays an alarm input.
                    case AritechPrinterFasFunction.AlarmInput:
                        if (IsBitSet(data[i], 7))
                            rec.Function = AritechPrinterFasFunction.TechOutput;
                        else if (!rec.Param2.Equals(defParam))
                            rec.Function = AritechPrinterFasFunction.TechInput;
                        else
                            rec.Function = function;
                        break;
                    default:
                        rec.Function = function;
                        break;
                }

                recs.Add(rec);
            }

            return recs;
        }

        /// <summary>
        /// Encodes one record as the four bytes ParseRecordData reads; GetByte sets bit k from
        /// element k, so the first element of each array lands in bit 0.
        /// </summary>
        protected virtual byte[] ParseRecord(AritechPrinterFasRecord record)
        {
            var recs = new List<byte>();
            var param0 = GetLedStateVal(record.Param0.LedState);
            var param1 = GetLedStateVal(record.Param1.LedState);
            var param2 = GetLedStateVal(record.Param2.LedState);
            // E.g. Param0 Static sets bit 7 and Param1 NegStatic sets bits 3 and 0, giving 0x89.
            byte statByte = GetByte(new bool[] {
                    param1.Neg,
                    param1.FiveHz,
                    param1.OneHz,
                    param1.Stat,
                    param0.Neg,
                    param0.FiveHz,
                    param0.OneHz,
                    param0.Stat
                });

            //First Byte
            recs.Add(statByte);

            // The buzzers fill bits 0-2 (Param2, Param1, Param0), and central - 1 is then shifted
            // into bits 3-7, e.g. central 3 adds 0x10.
            byte bv = GetByte(new bool[] {
                    record.Param2.Buzzer,
                    record.Param1.Buzzer,
                    record.Param0.Buzzer
                });

            //Second Byte
            recs.Add(bv |= (byte)((record.Central - 1) << 3));

            bool motherboard;

            // Bit 7 of the third byte flags motherboard outputs; LED number - 1 fills the low
            // bits, which ParseRecordData reads back from bits 0-6 only.
            switch (record.Function)
            {
                case AritechPrinterFasFunction.MotherboardOutput:
                    motherboard = true;
                    break;
                default:
                    motherboard = false;
                    break;
            }

            //Third byte
            byte ledNr = (byte)(GetByte(new bool[] { motherboard }) << 7);
            recs.Add(ledNr |= (byte)(record.LedNr - 1));

            bool techOut;

            switch (record.Function)
            {
                case AritechPrinterFasFunction.TechOutput:
                    techOut = true;
                    break;
                default:
                    techOut = false;
                    break;
            }

            // Fourth byte: Param2 state in bits 0-3, bits 4-6 clear here, bit 7 set for tech
            // outputs.
            byte llb = GetByte(new bool[] {
                    param2.Neg,
                    param2.FiveHz,
                    param2.OneHz,
                    param2.Stat,
                    false,
                    false,
                    false,
                    techOut
                });

            switch (record.Function)
            {
                case AritechPrinterFasFunction.TechOutput:
                case AritechPrinterFasFunction.TechInput:
                    // Bits 4 to 6 hold SubNumber - 1, read back in ParseRecordData; bit 7 is the
                    // tech output flag.
                    recs.Add(llb |= (byte)((record.SubNumber - 1) << 4));
                    break;
                default:
                    recs.Add(llb);
                    break;
            }

            return recs.ToArray();
        }
    }
}
