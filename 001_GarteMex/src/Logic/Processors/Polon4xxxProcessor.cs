/*
 * Converts Polon-4000/4100/4300 configuration between a control's records and a byte image read up
 * to DataCapacity. Four-byte record encodings sit from offset 0. From CtrlLineAddr follows a
 * directory of four-byte group entries for control lines and relay outputs, then a 16-byte alarm
 * reset mask, then the input groups. ProcessControl builds this layout, and ProcessData walks the
 * directory by the memMap addresses and hands each group's bytes to ParseRecordData. ParseRecord
 * and ParseRecordData share one bit layout.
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
    /// Provides a Polon-4000/4100/4300 processor for query data.
    /// </summary>
    public class Polon4xxxProcessor : DataProcessor<Polon4xxxControl>
    {
        #region Constants

        /// <summary>
        /// Address of control line memory mapping.
        /// </summary>
        private const ushort CtrlLineAddr = 0x0F90;

        /// <summary>
        /// Address of relay output memory mapping.
        /// </summary>
        private const ushort RelayOutputAddr = 0x0FB0;

        /// <summary>
        /// Address of alarm reset memory mapping.
        /// </summary>
        private const ushort AlarmRstAddr = 0x0FF0;

        /// <summary>
        /// Address of input memory mapping.
        /// </summary>
        private const ushort InputAddr = 0x1000;

        /// <summary>
        /// Size of alarm reset memory mapping.
        /// </summary>
        private const ushort AlarmRstSize = 0x0010;

        /// <summary>
        /// The number of the LED.
        /// </summary>
        public const ushort LedNr = 128;

        /// <summary>
        /// Count of centrals.
        /// </summary>
        public const byte CentralNr = 16;

        /// <summary>
        /// Count of loops.
        /// </summary>
        public const ushort LoopNr = 8;

        #endregion

        #region Private Static Properties

        /// <summary>
        /// Sorted so ProcessData meets the regions in ascending address order; the alarm reset
        /// region maps to None and is skipped.
        /// </summary>
        private static readonly IDictionary<int, Polon4xxxFunction> memMap = new SortedDictionary<int, Polon4xxxFunction>
        {
            { CtrlLineAddr, Polon4xxxFunction.CtrlLine }, { RelayOutputAddr, Polon4xxxFunction.RelayOutput }, { AlarmRstAddr, Polon4xxxFunction.None }, { InputAddr, Polon4xxxFunction.AlarmInput }
        };

        /// <summary>
        /// Group counts come from GetRngCount over the range up to the next region; the input range
        /// ends at the 0x2000 capacity.
        /// </summary>
        public static readonly ushort CtrlLineNr = GetRngCount(CtrlLineAddr, RelayOutputAddr);

        public static readonly ushort RelayOutputNr = GetRngCount(RelayOutputAddr, AlarmRstAddr);

        public static readonly ushort InputNr = GetRngCount(InputAddr, 0x1FFF + 1);

        public static readonly ushort ElementNr = (ushort)(InputNr / 8);

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets count of bytes that can be stored.
        /// </summary>
        protected override int DataCapacity => 0x1FFF + 1;

        #endregion

        #region Public Methods

        /// <summary>
        /// Processes a data array into a control.
        /// </summary>
        /// <param name="data">The data to process.</param>
        /// <returns>The processed control.</returns>
        public override Polon4xxxControl ProcessData(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            List<Polon4xxxRecord> records = new List<Polon4xxxRecord>();

            // memMapAddr is the current region's start, and currAddr is the read position in the
            // record area, advancing by each group's size.
            IEnumerator<int> memMapEnum = memMap.Keys.GetEnumerator();
            int memMapAddr = 0, currAddr = 0;
            int count = Math.Min(data.Length, DataCapacity);
            Polon4xxxFunction func = Polon4xxxFunction.None;

            memMapEnum.MoveNext();
            // i starts at the fourth byte of the first directory entry and steps one entry at a
            // time, so data[i - 3] is each entry's first byte.
            for (int i = memMapEnum.Current + 3; i < data.Length; i += 4)
            {
                // When i reaches the next region, the function switches to it. After the last
                // region memMapEnum is null, and AlarmInput holds to the end of data.
                if (memMapEnum != null && i >= memMapEnum.Current)
                {
                    memMapAddr = memMapEnum.Current;
                    func = memMap[memMapAddr];
                    if (!memMapEnum.MoveNext())
                        memMapEnum = null;
                    else if (func == Polon4xxxFunction.None)
                    {
                        // In the None region, i is set one below the next region so the step lands
                        // on 0x0FFF + 4 = 0x1003, skipping the 16 mask bytes.
                        i = memMapEnum.Current - 1;
                        continue;
                    }
                }

                int number = GetNumber(i, memMapAddr);
                // The entry's first byte is its element count. Its address bytes are not used,
                // since groups are read back to back from currAddr.
                int dataSize = data[i - 3] * RecSize;
                byte[] subData = new byte[dataSize];
                // Copying is clamped to count: a group running past the data end is zero-filled,
                // and once currAddr reaches count the buffer stays all zeros.
                Buffer.BlockCopy(data, Math.Min(currAddr, count - 1), subData, 0, Math.Min(subData.Length, Math.Max(0, count - currAddr)));

                records.AddRange(
                    ParseRecordData(subData, func, number));
                currAddr += subData.Length;
            }

            return new Polon4xxxControl(records);
        }

        /// <summary>
        /// Processes a control into a data array.
        /// </summary>
        /// <param name="control">The control to process.</param>
        /// <param name="cancellationToken">The cancellation token where calling it will abort the process.</param>
        /// <returns>The processed data.</returns>
        public override byte[] ProcessControl(Polon4xxxControl control, CancellationToken cancellationToken)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            List<byte> metaData = new List<byte>();
            List<byte> data = new List<byte>();

            // Get deactive alarm input states.
            byte[] alarmRstMask = new byte[AlarmRstSize];
            // All bits start at 1, and each AlarmInput record clears the bit of its LED; LedNr 10
            // clears position 1 of byte 1. The 16 bytes cover LedNr 1 to 128.
            for (int i = 0; i < alarmRstMask.Length; i++)
                alarmRstMask[i] = 0xFF;

            foreach (Polon4xxxRecord rec in control.Records)
            {
                switch (rec.Function)
                {
                    case Polon4xxxFunction.AlarmInput:
                        // Fire pressed.
                        {
                            int ind = (rec.LedNr - 1) / 8;
                            byte pos = (byte)((rec.LedNr - 1) % 8);
                            SetBit(ref alarmRstMask[ind], pos, false);
                        }
                        break;
                    default:
                        break;
                }
            }

            // The layout relies on these entries being enumerated in the order added, matching the
            // memMap regions. All four input kinds share the InputNr input groups.
            var funcs = new Dictionary<Polon4xxxFunction[], ushort>()
            {
                { new [] { Polon4xxxFunction.CtrlLine }, CtrlLineNr },
                { new [] { Polon4xxxFunction.RelayOutput, }, RelayOutputNr },
                { new Polon4xxxFunction[] { Polon4xxxFunction.None }, 0 },
                { new [] { Polon4xxxFunction.AlarmInput, Polon4xxxFunction.TechInput, Polon4xxxFunction.TechInputAlarm, Polon4xxxFunction.TechOutput }, InputNr },
            };

            foreach (var funcNr in funcs)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                // The None entry has no groups and places the mask where memMap reserves
                // AlarmRstAddr.
                if (funcNr.Key.Contains(Polon4xxxFunction.None))
                {
                    metaData.AddRange(alarmRstMask);
                    continue;
                }

                // Empty slots still get RecSize zero bytes so directory positions stay fixed.
                // Cancellation breaks the loops and returns a partial image.
                for (int nr = 0; nr < funcNr.Value; nr++)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    byte elementCount = 0;
                    int recAddr = data.Count;
                    foreach (Polon4xxxRecord rec in control.Records)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            break;

                        if (funcNr.Key.Contains(rec.Function) && rec.Number == nr + 1)
                        {
                            data.AddRange(ParseRecord(rec));
                            elementCount++;
                        }
                    }

                    List<byte> recData = new List<byte>();
                    if (elementCount > 0)
                    {
                        byte hRecAddr = (byte)(recAddr / 256);
                        byte lRecAddr = (byte)(recAddr % 256);

                        // Entry order is count, 0x00, address high byte, address low byte;
                        // ProcessData reads only the count.
                        recData.Add(elementCount);
                        recData.Add(0x00);
                        recData.Add(hRecAddr);
                        recData.Add(lRecAddr);
                    }
                    else
                        recData.AddRange(new byte[RecSize]);

                    metaData.AddRange(recData);
                }
            }

            // Padding puts the directory at CtrlLineAddr when the records fit below it.
            data.AddRange(new byte[Math.Max(CtrlLineAddr - data.Count, 0)]);
            data.AddRange(metaData);

            return data.ToArray();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Parses a data set into a collection of records.
        /// </summary>
        /// <param name="data">The data set to parse.</param>
        /// <param name="function">The function of the data set.</param>
        /// <param name="number">The number of the data set.</param>
        /// <returns>The collection os records gathered from the data set.</returns>
        protected virtual IEnumerable<Polon4xxxRecord> ParseRecordData(byte[] data, Polon4xxxFunction function, int number)
        {
            List<Polon4xxxRecord> records = new List<Polon4xxxRecord>();
            ControlRecordParam deacParam = new ControlRecordParam();

            for (int i = 3; i < data.Length; i += 4)
            {
                Polon4xxxRecord record = new Polon4xxxRecord()
                {
                    Number = (ushort)number,
                };
                // Per record, byte 0 holds the Param0 and Param1 LED bits. Byte 1 holds Central -
                // 1 in its high nibble, an output flag at bit 3 and buzzers at bits 2 to 0. Byte 2
                // holds LedNr - 1, and byte 3 holds Param2's LED bits in its low nibble and
                // SubNumber in its high nibble.
                record.LedNr = (ushort)(data[i - 1] + 1);
                record.Central = (byte)((data[i - 2] >> 4) + 1);
                record.SubNumber = GetByteRange(data[i], 4, 7);
                record.Param0 = GetParam(IsBitSet(data[i - 3], 7), IsBitSet(data[i - 3], 6), IsBitSet(data[i - 3], 5), IsBitSet(data[i - 3], 4), IsBitSet(data[i - 2], 2));
                record.Param1 = GetParam(IsBitSet(data[i - 3], 3), IsBitSet(data[i - 3], 2), IsBitSet(data[i - 3], 1), IsBitSet(data[i - 3], 0), IsBitSet(data[i - 2], 1));
                record.Param2 = GetParam(IsBitSet(data[i], 3), IsBitSet(data[i], 2), IsBitSet(data[i], 1), IsBitSet(data[i], 0), IsBitSet(data[i - 2], 0));

                switch (function)
                {
                    case Polon4xxxFunction.AlarmInput:
                        // In the input region, bit 3 of byte 1 makes TechOutput; otherwise a
                        // Param2 differing from the default makes TechInput; otherwise the record
                        // stays AlarmInput.
                        if (IsBitSet(data[i - 2], 3))
                            record.Function = Polon4xxxFunction.TechOutput;
                        else if (!record.Param2.Equals(deacParam))
                            record.Function = Polon4xxxFunction.TechInput;
                        else
                            record.Function = function;
                        break;
                    default:
                        record.Function = function;
                        break;
                }
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// Parses a record into a data set.
        /// </summary>
        /// <param name="record">The record to parse.</param>
        /// <returns>The parsed data set.</returns>
        protected virtual byte[] ParseRecord(Polon4xxxRecord record)
        {
            List<byte> bytes = new List<byte>();
            LedStateVal ledState0 = GetLedStateVal(record.Param0.LedState),
                      ledState1 = GetLedStateVal(record.Param1.LedState),
                      ledState2 = GetLedStateVal(record.Param2.LedState);

            bytes.Add(
                GetByte(
                ledState1.Neg, ledState1.FiveHz, ledState1.OneHz, ledState1.Stat,
                ledState0.Neg, ledState0.FiveHz, ledState0.OneHz, ledState0.Stat));

            // The flag is set for CtrlLine, RelayOutput and TechOutput; ParseRecordData uses it to
            // tell TechOutput apart within the input region.
            bool centralCtrlOut;
            switch (record.Function)
            {
                case Polon4xxxFunction.CtrlLine:
                case Polon4xxxFunction.RelayOutput:
                case Polon4xxxFunction.TechOutput:
                    centralCtrlOut = true;
                    break;
                default:
                    centralCtrlOut = false;
                    break;
            }
            byte byte1 = GetByte(
                    record.Param2.Buzzer, record.Param1.Buzzer, record.Param0.Buzzer, centralCtrlOut);
            // Central is stored minus one in the high nibble, so 1 to 16 fits; Central 3 adds
            // 0x20.
            bytes.Add(byte1 = (byte)(byte1 | (byte)((record.Central - 1) << 4)));

            bytes.Add((byte)(record.LedNr - 1));

            byte byte4 = GetByte(
                    ledState2.Neg, ledState2.FiveHz, ledState2.OneHz, ledState2.Stat);
            // Only TechInput and TechOutput store SubNumber; other functions leave that nibble
            // zero.
            switch (record.Function)
            {
                case Polon4xxxFunction.TechInput:
                case Polon4xxxFunction.TechOutput:
                    bytes.Add(byte4 = (byte)(byte4 | (byte)(record.SubNumber << 4)));
                    break;
                default:
                    bytes.Add(byte4);
                    break;
            }

            return bytes.ToArray();
        }

        #endregion
    }
}
