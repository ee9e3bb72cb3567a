/*
 * Converts GalaxySIA query configuration between a control's records and a flat byte image.
 * ProcessControl writes each record's four-byte encoding from ParseRecord at the start of the
 * image. A four-byte directory entry for every group slot in _funcMap goes at GROUP_ADDR, followed
 * by the input-key area and central code, and then a packed bit table of which LEDs each function
 * uses in each LED state. The image is padded to MIN_MAX_ADDR and ends with the start and stop
 * offsets of the Line records. ParseRecordData decodes one group's bytes back into records, using
 * the same bit layout as ParseRecord, which differs for Line, Output and other functions.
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
    /// Provides a GalaxySIA processor for query data.
    /// </summary>
    public class GalaxySiaQueryProcessor : GalaxySiaProcessor
    {
        #region Protected Fields

        /// <summary>
        /// Line input number;
        /// </summary>
        protected const byte RS_LINE_INPUT_NUMBER = 0;

        /// <summary>
        /// Min to max groups;
        /// </summary>
        protected const ushort MIN_MAX_ADDR = 7680;

        /// <summary>
        /// Gets count of bytes that can be stored.
        /// </summary>
        protected override int DataCapacity { get => 7684; }

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Two fixed bytes written right after the LED history bit table; nothing in the control
        /// affects them.
        /// </summary>
        private static readonly byte[] _optimizationAnalysis = new byte[] { 0xFF, 0xFF };

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads as GalaxySia does, into a control that reports GalaxySiaQuery.
        /// </summary>
        public override GalaxySiaControl ProcessData(byte[] data) => new GalaxySiaQueryControl(base.ProcessData(data).Records);

        /// <summary>
        /// Processes a control into a data array.
        /// </summary>
        /// <param name="control">The control to process.</param>
        /// <param name="cancellationToken">The cancellation token where calling it will abort the process.</param>
        /// <returns>The processed data.</returns>
        public override byte[] ProcessControl(GalaxySiaControl control, CancellationToken cancellationToken)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            // data collects encoded records from offset 0, so a group's address is just data.Count
            // when it starts; metaData is appended only after data is padded.
            List<byte> data = new List<byte>();
            List<byte> metaData = new List<byte>();

            // Main data.
            int firstLine = -1, lastLine = -1;
            // Each function in _funcMap gets Value directory slots, filled or not, so a slot's
            // position depends only on the map. Cancellation breaks the loops and a partial image
            // is still returned.
            foreach (KeyValuePair<GalaxySiaFunction, ushort> funcNr in _funcMap)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                for (int nr = 0; nr < funcNr.Value; nr++)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    byte elementCount = 0;
                    int recAddr = data.Count;
                    foreach (GalaxySiaRecord rec in control.Records)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            break;

                        // Record Number is 1-based against the 0-based nr, so records whose Number
                        // exceeds their function's count, or whose function is not in the map, are
                        // not written.
                        if (funcNr.Key == rec.Function && rec.Number == nr + 1)
                        {
                            data.AddRange(ParseRecord(rec));
                            elementCount++;
                        }
                    }

                    List<byte> recData = new List<byte>();
                    if (elementCount > 0)
                    {
                        // The entry is address high byte, address low byte, 0x00, count; records
                        // starting at offset 300 give 0x01, 0x2C, 0x00, n.
                        byte hRecAddr = (byte)(recAddr / 256);
                        byte lRecAddr = (byte)(recAddr % 256);

                        recData.Add(hRecAddr);
                        recData.Add(lRecAddr);
                        recData.Add(0x00);
                        recData.Add(elementCount);

                        // firstLine keeps the offset of the first non-empty Line group; lastLine
                        // is overwritten by each later one, ending as the last such group's start
                        // plus RecSize.
                        if (funcNr.Key == GalaxySiaFunction.Line)
                        {
                            if (firstLine == -1)
                                firstLine = recAddr;
                            lastLine = recAddr + RecSize;
                        }
                    }
                    else
                        recData.AddRange(new byte[RecSize]);

                    metaData.AddRange(recData);
                }
            }
            // With no Line records both pointers are written as 0 rather than -1.
            if (firstLine == -1)
                firstLine = 0;
            if (lastLine == -1)
                lastLine = 0;

            // Meta data.
            metaData.AddRange(new byte[INPUT_KEYS_SIZE]);
            // A null ControllerPin falls back to the default central code.
            metaData.AddRange(ControllerPin ?? _defCentralCode);

            // Assemble.
            data.AddRange(new byte[Math.Max(GROUP_ADDR - data.Count, 0)]);
            // After the zero padding the directory starts at GROUP_ADDR when the records fit below
            // it; otherwise it follows them directly. One 0x00 byte closes the meta area.
            data.AddRange(metaData);
            data.Add(0x00);

            // History.
            List<bool> status = new List<bool>();
            // The order of funcs and of states fixes every bit position in the history table.
            GalaxySiaFunction[] funcs = new GalaxySiaFunction[]
            {
                GalaxySiaFunction.None,
                GalaxySiaFunction.Group,
                GalaxySiaFunction.Line,
                GalaxySiaFunction.Output
            };
            LedState[] states = new LedState[]
            {
                LedState.NegStatic,
                LedState.FiveHz,
                LedState.OneHz,
                LedState.Static,
                LedState.None
            };
            foreach (GalaxySiaFunction func in funcs)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                foreach (LedState state in states)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    // None evaluates only NegStatic, because the break below stops it after the
                    // first state. The other three functions skip NegStatic and use four states,
                    // giving 1 + 3 × 4 = 13 runs of LED_NR bits.
                    if (func != GalaxySiaFunction.None && state == LedState.NegStatic)
                        continue;

                    for (int nr = 1; nr <= LED_NR; nr++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            break;

                        // && binds tighter than ||, so for None every record on this LED is taken;
                        // for other functions, only records of exactly that function.
                        IEnumerable<GalaxySiaRecord> recs = control.Records.Where(r =>
                            r.LedNr == nr &&
                            ((r.Function != GalaxySiaFunction.None) &&
                                (r.Function == func) ||
                                (func == GalaxySiaFunction.None)));
                        // Active means any of the four params has this state. For the None state
                        // it means any buzzer is set instead, and Static is also set by params in
                        // NegStatic.
                        bool isActive = recs.Any(r =>
                            ((state != LedState.None) &&
                                ((r.Param0.LedState == state) ||
                                (r.Param1.LedState == state) ||
                                (r.Param2.LedState == state) ||
                                (r.Param3.LedState == state))) ||
                            ((state == LedState.None) &&
                                (r.Param0.Buzzer ||
                                r.Param1.Buzzer ||
                                r.Param2.Buzzer ||
                                r.Param3.Buzzer)) ||
                            (state == LedState.Static &&
                                (r.Param0.LedState == LedState.NegStatic ||
                                r.Param1.LedState == LedState.NegStatic ||
                                r.Param2.LedState == LedState.NegStatic ||
                                r.Param3.LedState == LedState.NegStatic)));
                        status.Add(isActive);
                    }

                    if (func == GalaxySiaFunction.None)
                        break;
                }
            }

            List<byte> bytes = new List<byte>();
            // b is the last index of each group of eight bits, so bits beyond the last full group
            // are dropped.
            for (int b = 7; b < status.Count; b += 8)
            {
                byte by = GetByte(
                    status[b - 7],
                    status[b - 6], status[b - 5], status[b - 4], status[b - 3],
                    status[b - 2], status[b - 1], status[b - 0]);
                bytes.Add(by);
            }
            data.AddRange(bytes);

            // Optimization Analysis.
            data.AddRange(_optimizationAnalysis);

            // Empty.
            data.AddRange(new byte[Math.Max(0, MIN_MAX_ADDR - data.Count)]);

            // After padding to MIN_MAX_ADDR, the Line start and stop offsets are appended high
            // byte first. That gives 7680 + 4 = 7684 bytes, the DataCapacity, when the earlier
            // sections end by 7680.
            byte hStartPtr = (byte)(firstLine / 256);
            byte lStartPtr = (byte)(firstLine % 256);
            byte hStopPtr = (byte)(lastLine / 256);
            byte lStopPtr = (byte)(lastLine % 256);
            data.AddRange(new byte[]
            {
                hStartPtr,
                lStartPtr,
                hStopPtr,
                lStopPtr,
            });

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
        protected override IEnumerable<GalaxySiaRecord> ParseRecordData(byte[] data, GalaxySiaFunction function, int number)
        {
            List<GalaxySiaRecord> records = new List<GalaxySiaRecord>();

            // i points at the last byte of each four-byte chunk, which holds LedNr - 1. A shorter
            // trailing chunk is ignored, so 10 bytes yield two records.
            for (int i = 3; i < data.Length; i += 4)
            {
                GalaxySiaRecord record = new GalaxySiaRecord()
                {
                    Number = (ushort)number,
                    Function = function,
                };
                record.LedNr = (ushort)(data[i] + 1);

                byte b0Shift;
                byte bNext0Shift, bNext1Shift, bNext2Shift;

                switch (function)
                {
                    case GalaxySiaFunction.Line:
                        // Extract subnumber.
                        byte hAddrBits = GetByteRange(data[i - 1], 4, 5);
                        byte lAddrBits = GetByteRange(data[i - 1], 0, 2);
                        // This reads back what ParseRecord writes: SubNumber - 1 split into value
                        // / 8 shifted to bit 4 and value % 8 in bits 0 to 2. SubNumber 11 is
                        // written as 0x12.
                        record.SubNumber = (ushort)(hAddrBits * 8 + lAddrBits + 1);
                        // The Line third byte carries the subnumber, so its buzzer flags sit at
                        // bits 3, 6 and 7; other functions use bits 0, 1 and 2.
                        bNext0Shift = 3;
                        bNext1Shift = 6;
                        bNext2Shift = 7;
                        break;
                    default:
                        bNext0Shift = 0;
                        bNext1Shift = 1;
                        bNext2Shift = 2;
                        break;
                }

                byte bitShift;
                byte bit0Shift, bit1Shift;

                // Line and Output swap two flag bit positions relative to other functions,
                // mirroring the OneHz/FiveHz argument order in ParseRecord; change both together.
                switch (function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Output:
                        bitShift = 6;
                        b0Shift = 5;
                        bit0Shift = 2;
                        bit1Shift = 1;
                        break;
                    default:
                        bitShift = 5;
                        b0Shift = 6;
                        bit0Shift = 1;
                        bit1Shift = 2;
                        break;
                }

                // The first byte holds Param0 in its high nibble and Param1 in its low one, and
                // the second byte holds Param2 and Param3 likewise. Param3 has no buzzer bit and
                // reads false.
                record.Param0 = GetParam(IsBitSet(data[i - 3], 7), IsBitSet(data[i - 3], b0Shift), IsBitSet(data[i - 3], bitShift), IsBitSet(data[i - 3], 4), IsBitSet(data[i - 1], bNext0Shift));
                record.Param1 = GetParam(IsBitSet(data[i - 3], 3), IsBitSet(data[i - 3], bit1Shift), IsBitSet(data[i - 3], bit0Shift), IsBitSet(data[i - 3], 0), IsBitSet(data[i - 1], bNext1Shift));
                record.Param2 = GetParam(IsBitSet(data[i - 2], 7), IsBitSet(data[i - 2], b0Shift), IsBitSet(data[i - 2], bitShift), IsBitSet(data[i - 2], 4), IsBitSet(data[i - 1], bNext2Shift));
                record.Param3 = GetParam(IsBitSet(data[i - 2], 3), IsBitSet(data[i - 2], bit1Shift), IsBitSet(data[i - 2], bit0Shift), IsBitSet(data[i - 2], 0), false);
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// Parses a record into a data set.
        /// </summary>
        /// <param name="record">The record to parse.</param>
        /// <returns>The parsed data set.</returns>
        protected override byte[] ParseRecord(GalaxySiaRecord record)
        {
            List<byte> bytes = new List<byte>();
            LedStateVal ledState0 = GetLedStateVal(record.Param0.LedState),
                      ledState1 = GetLedStateVal(record.Param1.LedState),
                      ledState2 = GetLedStateVal(record.Param2.LedState),
                      ledState3 = GetLedStateVal(record.Param3.LedState);

            byte byte0, byte1, byte2;
            switch (record.Function)
            {
                // Line and Output put OneHz before FiveHz in each nibble; other functions use the
                // reverse order, matching ParseRecordData.
                case GalaxySiaFunction.Line:
                case GalaxySiaFunction.Output:
                    byte0 = GetByte(
                        ledState1.Neg, ledState1.OneHz, ledState1.FiveHz, ledState1.Stat,
                        ledState0.Neg, ledState0.OneHz, ledState0.FiveHz, ledState0.Stat);
                    byte1 = GetByte(
                        ledState3.Neg, ledState3.OneHz, ledState3.FiveHz, ledState3.Stat,
                        ledState2.Neg, ledState2.OneHz, ledState2.FiveHz, ledState2.Stat);
                    break;
                default:
                    byte0 = GetByte(
                        ledState1.Neg, ledState1.FiveHz, ledState1.OneHz, ledState1.Stat,
                        ledState0.Neg, ledState0.FiveHz, ledState0.OneHz, ledState0.Stat);
                    byte1 = GetByte(
                        ledState3.Neg, ledState3.FiveHz, ledState3.OneHz, ledState3.Stat,
                        ledState2.Neg, ledState2.FiveHz, ledState2.OneHz, ledState2.Stat);
                    break;
            }
            bytes.Add(byte0);
            bytes.Add(byte1);

            switch (record.Function)
            {
                case GalaxySiaFunction.Line:
                    // For SubNumber 11, subNumber is 10, split into 1 and 2, giving 0x12 before
                    // buzzer bits 3, 6 and 7 are added.
                    int subNumber = record.SubNumber - 1;
                    byte hAddrBits = (byte)(subNumber / 8);
                    byte lAddrBits = (byte)(subNumber % 8);
                    byte2 =
                        (byte)(
                        lAddrBits |
                        GetByte(record.Param0.Buzzer) << 3 |
                        hAddrBits << 4 |
                        GetByte(record.Param1.Buzzer, record.Param2.Buzzer) << 6);
                    break;
                // Output stores no buzzer flags, so they read back as false.
                case GalaxySiaFunction.Output:
                    // Empty.
                    byte2 = 0x00;
                    break;
                default:
                    byte2 = GetByte(record.Param0.Buzzer, record.Param1.Buzzer, record.Param2.Buzzer);
                    break;
            }
            bytes.Add(byte2);
            bytes.Add((byte)(record.LedNr - 1));

            return bytes.ToArray();
        }

        #endregion
    }
}
