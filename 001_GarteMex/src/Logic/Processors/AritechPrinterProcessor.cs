/*
 * Converts in both directions between a controller image of 0x1840 bytes and an
 * AritechPrinterControl of zone and line records. The image holds 4-byte records packed from
 * address 0, zero padding up to 0x1400, then 16 zone entries and 256 line entries, each giving a
 * record count and the 16-bit address of its records. ProcessData dumps the raw bytes to a text
 * file, then walks the zone and line tables and decodes each entry's records from a running
 * cursor. ProcessControl groups records by function and number, writes the records first and
 * builds the tables behind them. Zone and line entries and records use different byte layouts,
 * which ParseRecord and ParseRecordData must keep in step.
 */
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace GarteMex.Logic.Processors
{
    /// <summary>
    /// A data processor for "Aritech Printer" mode.
    /// </summary>
    public class AritechPrinterProcessor : DataProcessor<AritechPrinterControl>
    {
        /// <summary>
        /// Maps the addresses of certain parts of the data to functions of the controller.
        /// </summary>
        private static readonly IDictionary<int, AritechPrinterFunction> memMap = new SortedDictionary<int, AritechPrinterFunction>
        {
            [ZoneAddr] = AritechPrinterFunction.Zone,
            [LineAddr] = AritechPrinterFunction.Line
        };

        private const ushort ZoneAddr = 0x1400;
        private const ushort LineAddr = (ZoneAddr + 0x40);
        public const ushort LedNr = 128;

        /// <summary>
        /// 16 zone entries from (0x1440 - 0x1400) / 4 and 256 line entries from (0x1840 - 0x1440) /
        /// 4.
        /// </summary>
        public static readonly ushort ZoneNr = GetRngCount(ZoneAddr, LineAddr);
        public static readonly ushort LineNr = GetRngCount(LineAddr, 0x1840);

        protected override int DataCapacity => 0x1840;

        public override AritechPrinterControl ProcessData(byte[] data)
        {
            if (data is null)
                throw new ArgumentNullException(nameof(data));

            var hr = new StringBuilder();
            for(int i = 0; i < data.Length; i++)
            {
                hr.AppendLine(i.ToString() + ":\t\t" + data[i].ToString());
            }
            // Writes each byte as index, two tabs and the decimal value, one per line, to
            // aritech-control.dat relative to the working directory, replacing any earlier
            // content.
            File.WriteAllText("aritech-control.dat", hr.ToString());

            var recs = new List<AritechPrinterRecord>();
            var memMapEnm = memMap.Keys.GetEnumerator();
            var memMapAddr = 0;
            // The record cursor starts at 0 because records lie at the start of the image; the
            // addresses stored in entries are not read, so records must follow each other in table
            // order.
            int recordAddr = 0, cap = Math.Min(data.Length, DataCapacity);
            AritechPrinterFunction itemF = AritechPrinterFunction.None;

            memMapEnm.MoveNext();
            // i points at the last byte of each entry, starting at 0x1403; the first pass picks
            // Zone, and at 0x1443 the switch to Line exhausts the keys.
            for (int i = memMapEnm.Current + 3; i < cap; i += 4)
            {
                if (!(memMapEnm is null) && (i >= memMapEnm.Current))
                {
                    itemF = memMap[memMapAddr = memMapEnm.Current];
                    if (!memMapEnm.MoveNext())
                        memMapEnm = null;
                }

                // Numbers restart at 1 per table, e.g. i = 0x1447 with memMapAddr 0x1440 gives 2.
                var number = GetNumber(i, memMapAddr);
                // The count sits in the last byte of a zone entry but in the first byte of a line
                // entry, matching the layouts ProcessControl writes.
                var actCnt = (i < LineAddr ? data[i] : data[i - 3]) * RecSize;
                var buffer = new byte[actCnt];
                // Copies are clamped to cap; past the end of the data a zero-filled buffer of
                // count records is still decoded, and the cursor still advances by the full count.
                Buffer.BlockCopy(data, Math.Min(recordAddr, cap - 1), buffer, 0, Math.Min(buffer.Length, Math.Max(0, cap - recordAddr)));

                recs.AddRange(ParseRecordData(buffer, itemF, number));
                recordAddr += buffer.Length;
            }

            return new AritechPrinterControl(recs);
        }

        public override byte[] ProcessControl(AritechPrinterControl control, CancellationToken cancellationToken)
        {
            if (control is null)
                throw new ArgumentNullException(nameof(control));

            var ledValBuff = new List<byte>();
            var buff = new List<byte>();

            // Entry counts per function; for each entry, all records with that function and number
            // are appended to ledValBuff and counted.
            var itemFuncts = new Dictionary<AritechPrinterFunction, ushort>
            {
                [AritechPrinterFunction.Zone] = ZoneNr,
                [AritechPrinterFunction.Line] = LineNr
            };

            foreach (var itemFunct in itemFuncts)
            {
                if (cancellationToken.IsCancellationRequested) break;

                for (int i = 0; i < itemFunct.Value; i++)
                {
                    byte recCnt = 0;
                    // Records start at address 0, so the current length of ledValBuff is the
                    // absolute address of this entry's first record.
                    var recAddr = ledValBuff.Count;

                    foreach (var rec in control.Records)
                    {
                        // Cancellation stops this record scan and the outer loop, and the partial
                        // image is still returned.
                        if (cancellationToken.IsCancellationRequested) break;

                        if (itemFunct.Key == rec.Function && rec.Number == i + 1)
                        {
                            ledValBuff.AddRange(ParseRecord(rec));
                            recCnt++;
                        }
                    }

                    List<byte> lst = new List<byte>();
                    if (recCnt > 0)
                    {
                        // The address is split into two big-endian bytes, e.g. 0x0123 gives 0x01
                        // and 0x23, so a zone entry becomes 01 23 00 count and a line entry
                        // becomes count 00 01 23.
                        var addressMid = (byte)(recAddr / 256);
                        var addressLow = (byte)(recAddr % 256);

                        switch (itemFunct.Key)
                        {
                            case AritechPrinterFunction.Zone:
                                //First zone rec
                                lst.Add(addressMid);
                                lst.Add(addressLow);
                                //0000 0000
                                lst.Add(0);
                                lst.Add(recCnt);
                                break;
                            case AritechPrinterFunction.Line:
                                //First line rec
                                lst.Add(recCnt);
                                lst.Add((byte)0);
                                lst.Add(addressMid);
                                lst.Add(addressLow);
                                break;
                        }
                    }
                    else
                    {
                        //Zero
                        lst.AddRange(new byte[RecSize]);
                    }

                    buff.AddRange(lst);
                }
            }

            // Pads the record area with zeros up to ZoneAddr so the tables start at 0x1400;
            // Math.Max keeps the pad length from going negative.
            ledValBuff.AddRange(new byte[Math.Max(ZoneAddr - ledValBuff.Count, 0)]);
            ledValBuff.AddRange(buff);

            return ledValBuff.ToArray();
        }

        private IEnumerable<AritechPrinterRecord> ParseRecordData(byte[] data, AritechPrinterFunction function, int number)
        {
            var recs = new List<AritechPrinterRecord>();

            for (int i = 3; i < data.Length; i += 4)
            {
                var rec = new AritechPrinterRecord
                {
                    Number = (ushort)number,
                    Function = function
                };

                switch (function)
                {
                    // Zone record: LED from b3 + 1, Param0 state from b2 bits 7-4 (static, 1 Hz, 5
                    // Hz, negative) and buzzer from b1 bit 7; Param1 and Param2 are not set.
                    case AritechPrinterFunction.Zone:
                        rec.LedNr = (ushort)(data[i] + 1);

                        rec.Param0 = GetParam(
                             IsBitSet(data[i - 1], 7),
                             IsBitSet(data[i - 1], 6),
                             IsBitSet(data[i - 1], 5),
                             IsBitSet(data[i - 1], 4),
                             IsBitSet(data[i - 2], 7)
                         );

                        break;
                    // Line record: LED from b2 + 1; Param0 from b0 bits 7-4, Param1 from b0 bits
                    // 3-0, Param2 from b3 bits 3-0, with buzzers in b1 bits 2, 1 and 0.
                    case AritechPrinterFunction.Line:
                        rec.LedNr = (ushort)(data[i - 1] + 1);

                        rec.Param0 = GetParam(
                             IsBitSet(data[i - 3], 7),
                             IsBitSet(data[i - 3], 6),
                             IsBitSet(data[i - 3], 5),
                             IsBitSet(data[i - 3], 4),
                             IsBitSet(data[i - 2], 2)
                         );

                        rec.Param1 = GetParam(
                            IsBitSet(data[i - 3], 3),
                            IsBitSet(data[i - 3], 2),
                            IsBitSet(data[i - 3], 1),
                            IsBitSet(data[i - 3], 0),
                            IsBitSet(data[i - 2], 1)
                        );

                        rec.Param2 = GetParam(
                            IsBitSet(data[i], 3),
                            IsBitSet(data[i], 2),
                            IsBitSet(data[i], 1),
                            IsBitSet(data[i], 0),
                            IsBitSet(data[i - 2], 0)
                        );

                        break;
                }

                recs.Add(rec);
            }

            return recs;
        }

        private byte[] ParseRecord(AritechPrinterRecord record)
        {
            var recs = new List<byte>();

            var param0 = GetLedStateVal(record.Param0.LedState);
            var param1 = GetLedStateVal(record.Param1.LedState);
            var param2 = GetLedStateVal(record.Param2.LedState);

            // One active flag per parameter, set for any lit state; it is written into the second
            // byte, but ParseRecordData does not read it back.
            bool sta0 = param0.Stat || param0.OneHz || param0.FiveHz;
            bool sta1 = param1.Stat || param1.OneHz || param1.FiveHz;
            bool sta2 = param2.Stat || param2.OneHz || param2.FiveHz;

            switch (record.Function)
            {
                // Line layout: the second byte holds the buzzers in bits 0-2 and the active flags
                // in bits 4-7, with Param2's flag in both bits 4 and 5.
                case AritechPrinterFunction.Line:
                    //First byte
                    recs.Add(GetByte(new bool[] {
                        param1.Neg,
                        param1.FiveHz,
                        param1.OneHz,
                        param1.Stat,
                        param0.Neg,
                        param0.FiveHz,
                        param0.OneHz,
                        param0.Stat
                    }));

                    //Second byte
                    recs.Add(GetByte(new bool[] {
                        record.Param2.Buzzer,
                        record.Param1.Buzzer,
                        record.Param0.Buzzer,
                        false,
                        sta2,
                        sta2,
                        sta1,
                        sta0
                    }));

                    //Third byte
                    recs.Add((byte)(record.LedNr - 1));

                    //Fourth byte
                    recs.Add(GetByte(new bool[] {
                        param2.Neg,
                        param2.FiveHz,
                        param2.OneHz,
                        param2.Stat
                    }));
                    break;
                // Zone layout: byte 0 is zero, byte 1 holds the active flag in bit 0 and the
                // buzzer in bit 7, byte 2 holds the Param0 state in bits 4-7, and byte 3 holds the
                // LED number minus 1.
                case AritechPrinterFunction.Zone:
                    //First byte
                    recs.Add((byte)0);

                    //Second byte
                    recs.Add(GetByte(new bool[] {
                        sta0, false, false, false, false, false, false, record.Param0.Buzzer
                    }));

                    //Third byte
                    recs.Add(GetByte(new bool[] {
                        false, false, false, false,
                        param0.Neg,
                        param0.FiveHz,
                        param0.OneHz,
                        param0.Stat
                    }));
                    //Fourth byte
                    recs.Add((byte)(record.LedNr - 1));
                    break;
            }

            return recs.ToArray();
        }
    }
}
