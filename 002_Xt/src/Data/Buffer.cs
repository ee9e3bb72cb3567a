using System;
using System.Linq;
using System.Collections.Generic;
using Xt.Helpers;
using System.Collections;

namespace Xt.Data
{
    /// <summary>
    /// A growable byte list. Bytes are read and written at offsets, taken from the front by the
    /// Shift methods and appended by the Push methods. Multi-byte values are big-endian unless
    /// littleEndian is set.
    /// </summary>
    public class Buffer
    {
        #region Fields

        private List<byte> _list;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public int Length { get { return _list.Count; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Buffer"/> class.
        /// </summary>
        public Buffer(IEnumerable<byte> bytes = null)
        {
            // The input sequence is copied, so later changes to the source do not reach the
            // buffer.
            _list = bytes != null ? new List<byte>(bytes) : new List<byte>();
        }

        #endregion

        #region Read Methods

        /// <summary>
        /// Reads the u int8.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public byte ReadUInt8(int offset)
        {
            return _list[offset];
        }

        /// <summary>
        /// Reads the int16.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        /// <returns></returns>
        public ushort ReadUInt16(int offset, bool littleEndian = false)
        {
            // Both bytes must exist, otherwise ArgumentOutOfRangeException is thrown. For example,
            // bytes 12 34 read as 0x1234 big-endian and 0x3412 little-endian.
            ushort b1 = _list[offset];
            ushort b2 = _list[offset + 1];

            ushort ret;
            if (littleEndian)
            {
                ret = (ushort)((b2 << 8) + b1);
            }
            else
            {
                ret = (ushort)((b1 << 8) + b2);
            }

            return ret;
        }

        /// <summary>
        /// Reads the u int32.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        /// <returns></returns>
        public uint ReadUInt32(int offset, bool littleEndian = false)
        {
            // For example, bytes 12 34 56 78 read as 0x12345678 big-endian and 0x78563412
            // little-endian.
            uint b1 = _list[offset];
            uint b2 = _list[offset + 1];
            uint b3 = _list[offset + 2];
            uint b4 = _list[offset + 3];

            uint ret;
            if (littleEndian)
            {
                ret = (b4 << 24) + (b3 << 16) + (b2 << 8) + b1;
            }
            else
            {
                ret = (b1 << 24) + (b2 << 16) + (b3 << 8) + b4;
            }

            return ret;
        }

        /// <summary>
        /// Reads the bytes.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public IEnumerable<byte> ReadBytes(int offset, int count)
        {
            // The sequence is deferred and reads the list only when enumerated. An offset or count
            // past the end yields fewer bytes or none, and never throws.
            return _list.Skip(offset).Take(count);
        }

        /// <summary>
        /// Reads the bits.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public IEnumerable<bool> ReadBits(int offset, int count)
        {
            // Bits are read in whole bytes, so a count of 10 reads 2 bytes and returns 16 bits.
            int byteCount = (int)Math.Ceiling(count / 8.0);
            var bytes = _list.Skip(offset).Take(byteCount).ToArray();

            var ret = new List<bool>();
            foreach (var b in bytes)
            {
                // BitArray lists the least significant bit of each byte first.
                var conv = new BitArray(new[] { b });
                var bools = new bool[conv.Length];
                conv.CopyTo(bools, 0);

                // Each later byte's bits follow the earlier ones, as PushBits packs them.
                ret.AddRange(bools);
            }

            return ret;
        }

        #endregion

        #region Write Methods

        /// <summary>
        /// Writes the u int8.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        public void WriteUInt8(byte value, int offset)
        {
            _list[offset] = value;
        }

        /// <summary>
        /// Writes the int16.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        public void WriteUInt16(ushort value, int offset, bool littleEndian = false)
        {
            // b1 is the low byte and b2 the high byte. For example, 0x1234 gives b1 0x34 and b2
            // 0x12.
            var b1 = (byte)(value & 0xFF);
            var b2 = (byte)((value & 0xFF00) >> 0x08);

            // The target bytes must already exist, because writers overwrite and never grow the
            // list.
            if (littleEndian)
            {
                _list[offset] = b1;
                _list[offset + 1] = b2;
            }
            else
            {
                _list[offset] = b2;
                _list[offset + 1] = b1;
            }
        }

        /// <summary>
        /// Writes the numeric.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        public void WriteUInt32(uint value, int offset, bool littleEndian = false)
        {
            // For example, 0x12345678 gives b1 0x78, b2 0x56, b3 0x34 and b4 0x12.
            var b1 = (byte)(value & 0xFF);
            var b2 = (byte)((value & 0xFF00) >> 0x08);
            var b3 = (byte)((value & 0xFF0000) >> 0x10);
            var b4 = (byte)(value >> 0x18);

            if (littleEndian)
            {
                _list[offset] = b1;
                _list[offset + 1] = b2;
                _list[offset + 2] = b3;
                _list[offset + 3] = b4;
            }
            else
            {
                _list[offset] = b4;
                _list[offset + 1] = b3;
                _list[offset + 2] = b2;
                _list[offset + 3] = b1;
            }
        }

        /// <summary>
        /// Writes the bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="offset">The offset.</param>
        public void WriteBytes(IEnumerable<byte> bytes, int offset)
        {
            // Replaces bytes.Count() existing bytes at offset, and RemoveRange throws if they are
            // not there. The sequence is enumerated twice, so it must yield the same items both
            // times.
            _list.RemoveRange(offset, bytes.Count());
            _list.InsertRange(offset, bytes);
        }

        /// <summary>
        /// Writes the bits.
        /// </summary>
        /// <param name="bits">The bits.</param>
        /// <param name="offset">The offset.</param>
        public void WriteBits(IEnumerable<bool> bits, int offset)
        {
            // Bits are packed least significant first within each byte. For example, 10 bits fill
            // 2 bytes, and the unused high bits of the last byte are zero.
            var conv = new BitArray(bits.ToArray());
            var bytes = new byte[(int)Math.Ceiling(conv.Length / 8.0)];
            conv.CopyTo(bytes, 0);

            _list.RemoveRange(offset, bytes.Length);
            _list.InsertRange(offset, bytes);
        }

        #endregion

        #region Shift Methods

        /// <summary>
        /// Shifts the u int8.
        /// </summary>
        public byte ShiftUInt8()
        {
            // First throws InvalidOperationException on an empty buffer.
            var ret = _list.First();
            _list.RemoveAt(0);

            return ret;
        }

        /// <summary>
        /// Shifts the int16.
        /// </summary>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        /// <returns></returns>
        public ushort ShiftUInt16(bool littleEndian = false)
        {
            // The read happens before the removal, so too few bytes throws from the read and
            // leaves the buffer unchanged.
            var ret = ReadUInt16(0, littleEndian);
            _list.RemoveRange(0, 2);

            return ret;
        }

        /// <summary>
        /// Shifts the u int32.
        /// </summary>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        /// <returns></returns>
        public uint ShiftUInt32(bool littleEndian = false)
        {
            var ret = ReadUInt32(0, littleEndian);
            _list.RemoveRange(0, 4);

            return ret;
        }

        /// <summary>
        /// Shifts the bytes.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public IEnumerable<byte> ShiftBytes(int count)
        {
            // Copied before the removal, as ReadBytes is deferred.
            var ret = ReadBytes(0, count).ToArray();
            // RemoveRange throws when count exceeds Length.
            _list.RemoveRange(0, count);

            return ret;
        }

        /// <summary>
        /// Shifts the bits.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public IEnumerable<bool> ShiftBits(int count)
        {
            var ret = ReadBits(0, count);

            // Bits are consumed in whole bytes, so a count of 9 removes 2 bytes.
            int byteCount = (int)Math.Ceiling(count / 8.0);
            _list.RemoveRange(0, byteCount);

            return ret;
        }

        /// <summary>
        /// Shifts the buffer.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public Buffer ShiftBuffer(int count)
        {
            // The constructor copies the first count bytes into the new buffer before they are
            // removed here.
            var ret = new Buffer(_list.Take(count));
            _list.RemoveRange(0, count);

            return ret;
        }
        #endregion

        #region Push Methods

        /// <summary>
        /// Pushes the u int8.
        /// </summary>
        /// <param name="value">The value.</param>
        public void PushUInt8(byte value)
        {
            _list.Add(value);
        }

        /// <summary>
        /// Pushes the u int16.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        public void PushUInt16(ushort value, bool littleEndian = false)
        {
            // Two zero bytes are appended first so that WriteUInt16 can overwrite them at the old
            // end.
            int offset = _list.Count;
            _list.AddRange(new byte[2]);

            WriteUInt16(value, offset, littleEndian);
        }

        /// <summary>
        /// Pushes the u int32.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="littleEndian">if set to <c>true</c> [little endian].</param>
        public void PushUInt32(uint value, bool littleEndian = false)
        {
            int offset = _list.Count;
            _list.AddRange(new byte[4]);

            WriteUInt32(value, offset, littleEndian);
        }

        /// <summary>
        /// Pushes the bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        public void PushBytes(IEnumerable<byte> bytes)
        {
            int offset = _list.Count;
            // bytes is enumerated here for its count and twice more inside WriteBytes.
            _list.AddRange(new byte[bytes.Count()]);

            WriteBytes(bytes, offset);
        }

        /// <summary>
        /// Pushes the bits.
        /// </summary>
        /// <param name="bits">The bits.</param>
        public void PushBits(IEnumerable<bool> bits)
        {
            int offset = _list.Count;

            // Space is reserved in whole bytes, so 10 bits need 2.
            int byteCount = (int)Math.Ceiling(bits.Count() / 8.0);
            _list.AddRange(new byte[byteCount]);

            WriteBits(bits, offset);
        }

        /// <summary>
        /// Pushes the buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void PushBuffer(Buffer buffer)
        {
            // The other buffer's bytes are copied, so later changes to it do not affect this one.
            _list.AddRange(buffer._list);
        }

        #endregion

        /// <summary>
        /// Gets or sets the <see cref="System.Byte"/> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="System.Byte"/>.
        /// </value>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public byte this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                _list[index] = value;
            }
        }

        public byte[] ToArray()
        {
            return _list.ToArray();
        }

        public override string ToString()
        {
            return _list.ConvertToString();
        }
    }
}
