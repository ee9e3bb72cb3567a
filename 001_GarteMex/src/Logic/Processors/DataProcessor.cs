using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System.Collections.Generic;
using System.Threading;

namespace GarteMex.Logic.Processors
{
    /// <summary>
    /// Processor of data from controllers.
    /// </summary>
    /// <typeparam name="T">The type of the resulting control.</typeparam>
    public abstract class DataProcessor<T> : IDataProcessor<T>, IDataProcessor where T : IControl
    {
        /// <summary>
        /// The default size of a record.
        /// </summary>
        private const byte DefRecSize = 0x04;

        /// <summary>
        /// The data capacity.
        /// </summary>
        protected abstract int DataCapacity { get; }

        /// <summary>
        /// The size of a record. This value should be a power of two.
        /// </summary>
        protected virtual byte RecSize { get => DefRecSize; }

        /// <summary>
        /// The controller's pin.
        /// </summary>
        public IEnumerable<byte> ControllerPin { get; set; }

        public abstract T ProcessData(byte[] data);
        public abstract byte[] ProcessControl(T control, CancellationToken cancellationToken);

        IControl IDataProcessor.ProcessData(byte[] data) => ProcessData(data);
        byte[] IDataProcessor.ProcessControl(IControl control, CancellationToken cancellationToken) => ProcessControl((T)control, cancellationToken);

        /// <summary>
        /// Gets the number of record based on address of appropriate parts of the data.
        /// </summary>
        /// <param name="from">The start address.</param>
        /// <param name="to">The end address.</param>
        /// <returns>The number of record.</returns>
        protected static ushort GetRngCount(int from, int to) => GetRngCount(from, to, DefRecSize);

        /// <summary>
        /// Integer division drops a partial record. For example, 0x40 bytes with size 4 gives 16.
        /// </summary>
        protected static ushort GetRngCount(int from, int to, byte recSize) => (ushort)((to - from) / recSize);

        /// <summary>
        /// Gets the offset of a specified part of the data.
        /// </summary>
        /// <param name="offset">The offset of a preceeding part of the data.</param>
        /// <param name="recCount">The number of records in the preceeding part.</param>
        /// <returns>The offset of a specified part of the data.</returns>
        protected static int GetAddress(int offset, int recCount)
        {
            // This always uses the default record size, even when a subclass overrides RecSize.
            var byteCount = recCount * DefRecSize;

            return offset + byteCount;
        }

        /// <summary>
        /// Checks if a byte has a specified bit set.
        /// </summary>
        /// <param name="b">The byte.</param>
        /// <param name="n">The bit number.</param>
        /// <returns><c>true</c> if the specified bit is set; otherwise, <c>false</c>.</returns>
        protected static bool IsBitSet(byte b, byte n) => (b & (1 << n)) != 0;

        /// <summary>
        /// Sets a specified bit of a byte.
        /// </summary>
        /// <param name="b">The byte.</param>
        /// <param name="n">The position of the bit.</param>
        /// <param name="val">The value of the bit.</param>
        protected void SetBit(ref byte b, byte n, bool val)
        {
            if (val)
                b |= (byte)(1 << n);
            else
                b &= (byte)~(1 << n);
        }

        /// <summary>
        /// Gets a byte from a range of bits of a byte.
        /// </summary>
        /// <param name="b">The source byte.</param>
        /// <param name="bitFrom">The first bit of the range.</param>
        /// <param name="bitTo">The last bit of the range.</param>
        /// <returns>The value of the range of bits of the source byte.</returns>
        protected static byte GetByteRange(byte b, byte bitFrom, byte bitTo)
        {
            int val = 0;

            for (int i = bitFrom; i <= bitTo; i++)
            {
                // Masked bits are added in place and then shifted down. For example, bits 4 to 7
                // of 0xA3 give 0x0A.
                val += b & (1 << i);
            }

            val >>= bitFrom;

            return (byte)val;
        }

        /// <summary>
        /// Gets a byte based on an array of eight bits.
        /// </summary>
        /// <param name="bits">An array of eight bits.</param>
        /// <returns>A byte based on the <paramref name="bits"/> array.</returns>
        protected static byte GetByte(params bool[] bits)
        {
            byte b = 0;

            // Element i becomes bit i, so fewer than eight values leave the high bits clear. More
            // than eight values are lost in the byte cast.
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i])
                    b |= (byte)(1 << i);
            }

            return b;
        }

        /// <summary>
        /// Gets the appropriate record number.
        /// </summary>
        /// <param name="address">The current record's address.</param>
        /// <param name="offset">The offset of the current record type.</param>
        /// <returns>The appropriate record number.</returns>
        protected int GetNumber(int address, int offset) => ((address - offset) / RecSize) + 1;

        /// <summary>
        /// Creates a new record's parameter based on led states.
        /// </summary>
        /// <param name="stat">A value inicating whether led state <see cref="LedState.Static">is static</see>.</param>
        /// <param name="oneHz">A value inicating whether led state <see cref="LedState.OneHz">is 1 Hz</see>.</param>
        /// <param name="fiveHz">A value inicating whether led state <see cref="LedState.FiveHz">is 5 Hz</see>.</param>
        /// <param name="neg">A value inicating whether led state <see cref="LedState.NegStatic">is negative static</see>.</param>
        /// <param name="buzzer">A value inicating whether sound is on or off.</param>
        /// <returns>The record's parameter.</returns>
        protected static ControlRecordParam GetParam(bool stat, bool oneHz, bool fiveHz, bool neg, bool buzzer)
        {
            var param = new ControlRecordParam
            {
                Buzzer = buzzer,
            };

            // Static takes priority over blinking; neg only matters when stat is set. With no flag
            // set, LedState keeps its default.
            if (stat)
                param.LedState = neg ? LedState.NegStatic : LedState.Static;
            else if (oneHz)
                param.LedState = LedState.OneHz;
            else if (fiveHz)
                param.LedState = LedState.FiveHz;

            return param;
        }

        /// <summary>
        /// Gets values pertained to a led state.
        /// </summary>
        /// <param name="state">The led state.</param>
        /// <returns>Led values pertained to a specified led states.</returns>
        protected static LedStateVal GetLedStateVal(LedState state)
        {
            var lstate = new LedStateVal();

            // A state not listed gives all flags false, so it is written as zero bits.
            switch (state)
            {
                case LedState.Static:
                    lstate.Stat = true;
                    break;
                case LedState.NegStatic:
                    lstate.Stat = true;
                    lstate.Neg = true;
                    break;
                case LedState.OneHz:
                    lstate.OneHz = true;
                    break;
                case LedState.FiveHz:
                    lstate.FiveHz = true;
                    break;
            }

            return lstate;
        }

        protected struct LedStateVal
        {
            public bool Stat;
            public bool OneHz;
            public bool FiveHz;
            public bool Neg;
        }
    }
}
