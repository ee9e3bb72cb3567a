/*
 * Converts between a Sintony byte image and a SintonyControl. The image starts with a record area
 * at offset 0. From PartitionAddr come consecutive slot tables for partitions, inputs and outputs,
 * a keys-sized gap, and one System slot; each slot holds a record count and a start offset.
 * ProcessControl writes the records grouped by slot, pads to PartitionAddr and appends the slots.
 * ProcessData walks the slots and reads the record area in order with a running offset.
 * ParseRecord and ParseRecordData encode and decode single records.
 */
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarteMex.Logic.Processors {
    public class SintonyProcessor : DataProcessor<SintonyControl> {

        /// <summary>
        /// With 4-byte slots the layout is: partitions 5120 to 5183 (16 slots, PartitionNr), inputs
        /// 5184 to 7039 (464, InputNr), outputs 7040 to 7655 (154, OutputNr), keys 7656 to 7687 (8,
        /// KeysNr), and one System slot at 7688.
        /// </summary>
        private const int PartitionAddr = 0x1400;
        private const int InputAddr = 0x1440;
        private const int OutputAddr = 0x1B80;
        private const int KeysAddr = 0x1DE8;
        private const int SystemAddr = 0x1E08;

        public const ushort LedNr = 128;
        public const ushort PartitionNr = 16;
        public const ushort SubpartitionNr = 8;
        public const ushort InputNr = 464;
        public const ushort OutputNr = 154;
        public const ushort KeysNr = 8;
        public const ushort SystemNr = 1;

        private readonly ControlType controlType;

        /// <summary>
        /// Sintony and SintonyGravis share this layout; controls read back report the given type.
        /// </summary>
        public SintonyProcessor(ControlType controlType = ControlType.Sintony) {
            this.controlType = controlType;
        }

        protected override int DataCapacity {
            // 7692 is SystemAddr + 4, the end of the single System slot.
            get { return 7692;
            }
        }

        public override SintonyControl ProcessData(byte[] data) {
            if(data == null)
                throw new ArgumentNullException("data");

            var records = new List<SintonyRecord>();

            int pos = 0;
            // i is the last byte of each 4-byte slot, and the address range it falls in picks the
            // function. Key and System slots both fall to System with number 0; the key slots that
            // ProcessControl writes are empty, so they give no records.
            for(int i = PartitionAddr + 3; i < data.Length; i += 4) {
                SintonyFunction function;
                int number = 0;
                if(i < InputAddr) {
                    function = SintonyFunction.Partition;
                    number = GetNumber(i, PartitionAddr);
                }

                else if(i < OutputAddr) {
                    function = SintonyFunction.Input;
                    number = GetNumber(i, InputAddr);
                }
                else if(i < KeysAddr) {
                    function = SintonyFunction.Output;
                    number = GetNumber(i, OutputAddr);
                }
                else
                    function = SintonyFunction.System;

                // Partition slots are written as [offset high, offset low, 0, count] and the
                // others as [count, 0, offset high, offset low], so the count comes from the last
                // byte or the first. For example, input slot [3, 0, 0x01, 0x20] gives 3 * RecSize
                // bytes from pos; the stored offset is not read.
                int recSize = (i < InputAddr ? data[i] : data[i - 3]) * RecSize;
                byte[] recData = new byte[recSize];
                // Clamping makes a slot that runs past the data copy fewer bytes or none, leaving
                // the rest of recData zero.
                Array.Copy(data, Math.Min(pos, data.Length - 1), recData, 0, Math.Max(0, Math.Min(recData.Length, data.Length - pos)));
                records.AddRange(ParseRecordData(recData, function, number));
                pos += recSize;
            }

            return new SintonyControl(records, controlType);
        }

        public override byte[] ProcessControl(SintonyControl control, CancellationToken cancellationToken) {
            if(control == null)
                throw new ArgumentNullException("control");

            var data = new List<byte>();
            var functions = new List<byte>();

            // The order must follow the address ranges, since each slot's position in the appended
            // table is its address.
            var functionTypes = new[] { SintonyFunction.Partition, SintonyFunction.Input, SintonyFunction.Output, SintonyFunction.System };
            foreach(SintonyFunction function in functionTypes) {
                if(cancellationToken.IsCancellationRequested)
                    break;
                ushort number;
                switch(function) {
                    case SintonyFunction.Partition:
                        number = PartitionNr;
                        break;
                    case SintonyFunction.Input:
                        number = InputNr;
                        break;
                    case SintonyFunction.Output:
                        number = OutputNr;
                        break;
                    case SintonyFunction.System:
                        // Eight empty slots go before the System slot and fill the keys range 7656
                        // to 7687, so with 4-byte slots the System slot lands at 7688.
                        functions.AddRange(new byte[SubpartitionNr * RecSize]);
                        number = SystemNr;
                        break;
                    default:
                        number = 0;
                        break;
                }
                for(int i = 0; i < number; i++) {
                    if(cancellationToken.IsCancellationRequested)
                        break;
                    byte recCount = 0;
                    int recDataIndex = data.Count;
                    foreach(SintonyRecord record in control.Records) {
                        if(cancellationToken.IsCancellationRequested)
                            break;
                        // SubPartition records go into the partition slot with their Number; all
                        // System records go into the single System slot, whatever their Number.
                        if((record.Function == function || (record.Function == SintonyFunction.SubPartition && function == SintonyFunction.Partition)) && (record.Number == i + 1 || function == SintonyFunction.System)) {
                            data.AddRange(ParseRecord(record));
                            recCount++;
                        }
                    }

                    var recData = new List<byte>();
                    if(recCount > 0) {
                        // Offset of the slot's first record, split big-endian: 0x0140 gives 0x01
                        // and 0x40.
                        byte dataIndexHigh = (byte)(recDataIndex / 0x100);
                        byte dataIndexLow = (byte)(recDataIndex % 0x100);
                        switch(function) {
                            case SintonyFunction.Partition:
                                recData.Add(dataIndexHigh);
                                recData.Add(dataIndexLow);
                                recData.Add(0);
                                recData.Add(recCount);
                                break;
                            default:
                                recData.Add(recCount);
                                recData.Add(0);
                                recData.Add(dataIndexHigh);
                                recData.Add(dataIndexLow);
                                break;
                        }
                    }
                    else // empty record
                        recData.AddRange(new byte[RecSize]);

                    functions.AddRange(recData);
                }
            }

            // Padding to PartitionAddr makes the slots start at 5120; record bytes past 5120 push
            // them beyond the addresses ProcessData reads.
            data.AddRange(new byte[Math.Max(PartitionAddr - data.Count, 0)]);
            data.AddRange(functions);

            return data.ToArray();
        }

        /// <summary>
        /// Rebuilds records from 4-byte entries. Each Param is assembled from four LED-state bits
        /// and one buzzer bit, at the positions that ParseRecord writes for that function.
        /// </summary>
        private IList<SintonyRecord> ParseRecordData(byte[] data, SintonyFunction function, int number) {
            var records = new List<SintonyRecord>();
            for(int i = 3; i < data.Length; i += 4) {
                var record = new SintonyRecord() {
                    Number = (ushort)number,
                    Function = function
                };
                switch(function) {
                    case SintonyFunction.Partition:
                        // In partition entries the LED byte is the last one, while the other
                        // functions keep it in byte 2.
                        record.LedNr = (ushort)(data[i] + 1);
                        record.Param0 = GetParam(IsBitSet(data[i - 1], 7), IsBitSet(data[i - 1], 6), IsBitSet(data[i - 1], 5), IsBitSet(data[i - 1], 4), IsBitSet(data[i - 2], 7));
                        record.Param1 = GetParam(IsBitSet(data[i - 1], 3), IsBitSet(data[i - 1], 2), IsBitSet(data[i - 1], 1), IsBitSet(data[i - 1], 0), IsBitSet(data[i - 2], 6));
                        // Bit 5 of byte 0 marks a subpartition entry: it is retyped SubPartition
                        // and carries a SubNumber taken by GetByteRange from byte 0 instead of
                        // Param2.
                        if(!IsBitSet(data[i - 3], 5))
                            record.Param2 = GetParam(IsBitSet(data[i - 3], 3), IsBitSet(data[i - 3], 2), IsBitSet(data[i - 3], 1), IsBitSet(data[i - 3], 0), IsBitSet(data[i - 2], 5));
                        else {
                            record.Function = SintonyFunction.SubPartition;
                            record.SubNumber = GetByteRange(data[i - 3], 0, 3);
                        }
                        break;
                    case SintonyFunction.Input:
                    case SintonyFunction.System:
                        record.LedNr = (ushort)(data[i - 1] + 1);
                        record.Param0 = GetParam(IsBitSet(data[i - 3], 7), IsBitSet(data[i - 3], 6), IsBitSet(data[i - 3], 5), IsBitSet(data[i - 3], 4), IsBitSet(data[i - 2], 2));
                        record.Param1 = GetParam(IsBitSet(data[i - 3], 3), IsBitSet(data[i - 3], 2), IsBitSet(data[i - 3], 1), IsBitSet(data[i - 3], 0), IsBitSet(data[i - 2], 1));
                        record.Param2 = GetParam(IsBitSet(data[i], 3), IsBitSet(data[i], 2), IsBitSet(data[i], 1), IsBitSet(data[i], 0), IsBitSet(data[i - 2], 0));
                        break;
                    // Output entries carry only Param0; Param1 and Param2 are not set here.
                    case SintonyFunction.Output:
                        record.LedNr = (ushort)(data[i - 1] + 1);
                        record.Param0 = GetParam(IsBitSet(data[i - 3], 7), IsBitSet(data[i - 3], 6), IsBitSet(data[i - 3], 5), IsBitSet(data[i - 3], 4), IsBitSet(data[i - 2], 2));
                        break;
                }

                records.Add(record);
            }

            return records;
        }

        /// <summary>
        /// Encodes one record into 4 bytes; a Param counts as enabled when any of Stat, OneHz or
        /// FiveHz is set in its LED state value.
        /// </summary>
        private byte[] ParseRecord(SintonyRecord record) {
            var bytes = new List<byte>();
            LedStateVal p0 = GetLedStateVal(record.Param0.LedState);
            LedStateVal p1 = GetLedStateVal(record.Param1.LedState);
            LedStateVal p2 = GetLedStateVal(record.Param2.LedState);
            bool p0En = p0.Stat || p0.OneHz || p0.FiveHz;
            bool p1En = p1.Stat || p1.OneHz || p1.FiveHz;
            bool p2En = p2.Stat || p2.OneHz || p2.FiveHz;
            switch(record.Function) {
                case SintonyFunction.Partition:
                    bytes.Add(GetByte(p2.Neg, p2.FiveHz, p2.OneHz, p2.Stat, false, false, false, false));
                    bytes.Add(GetByte(p0En, p2En, p1En, false, false, record.Param2.Buzzer, record.Param1.Buzzer, record.Param0.Buzzer));
                    bytes.Add(GetByte(p1.Neg, p1.FiveHz, p1.OneHz, p1.Stat, p0.Neg, p0.FiveHz, p0.OneHz, p0.Stat));
                    bytes.Add((byte)(record.LedNr - 1));
                    break;
                case SintonyFunction.SubPartition:
                    // 0x20 sets bit 5, the subpartition marker that ParseRecordData tests;
                    // SubNumber 3, for example, is written as 0x23.
                    bytes.Add((byte)(record.SubNumber | 0x20));
                    bytes.Add(GetByte(p0En, p1En, false, false, false, false, record.Param1.Buzzer, record.Param0.Buzzer));
                    bytes.Add(GetByte(p1.Neg, p1.FiveHz, p1.OneHz, p1.Stat, p0.Neg, p0.FiveHz, p0.OneHz, p0.Stat));
                    bytes.Add((byte)(record.LedNr - 1));
                    break;
                case SintonyFunction.Input:
                case SintonyFunction.System:
                    bytes.Add(GetByte(p1.Neg, p1.FiveHz, p1.OneHz, p1.Stat, p0.Neg, p0.FiveHz, p0.OneHz, p0.Stat));
                    // The flag after the fixed false is p2En for Input records and false for
                    // System records.
                    bytes.Add(GetByte(record.Param2.Buzzer, record.Param1.Buzzer, record.Param0.Buzzer, false, record.Function == SintonyFunction.Input ? p2En : false, p2En, p1En, p0En));
                    bytes.Add((byte)(record.LedNr - 1));
                    bytes.Add(GetByte(p2.Neg, p2.FiveHz, p2.OneHz, p2.Stat, false, false, false, false));
                    break;
                case SintonyFunction.Output:
                    // Outputs have one Param, so the first four GetByte flags here and byte 3 stay
                    // zero.
                    bytes.Add(GetByte(false, false, false, false, p0.Neg, p0.FiveHz, p0.OneHz, p0.Stat));
                    bytes.Add(GetByte(false, false, record.Param0.Buzzer, false, false, false, false, p0En));
                    bytes.Add((byte)(record.LedNr - 1));
                    bytes.Add(0);
                    break;
            }

            return bytes.ToArray();
        }
    }
}
