/*
 * Converts between a raw GalaxySia memory image and a GalaxySiaControl made of GalaxySiaRecord
 * objects. ProcessData reads four-byte entries from GROUP_ADDR up to INPUT_KEYS_ADDR and switches
 * function at each _memMap section address. It cuts record bytes in sequence from the start of the
 * image. ProcessControl writes the records, pads to GROUP_ADDR, and appends the entry table, the
 * zeroed input keys and a default code. Record decoding and encoding are virtual, so subclasses
 * can change them.
 */
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GarteMex.Logic.Processors
{
	/// <summary>
	/// Processes GalaxySia device data.
	/// </summary>
	public class GalaxySiaProcessor : DataProcessor<GalaxySiaControl>
	{
		public static readonly ushort GroupCount = GetRngCount(GROUP_ADDR, LINE_ADDR);
		public static readonly ushort LineCount = GetRngCount(LINE_ADDR, OUTPUT_ADDR);
		public static readonly ushort OutputCount = GetRngCount(OUTPUT_ADDR, INPUT_KEYS_ADDR);

		/// <summary>
		/// Processes the data from the device.
		/// </summary>
		/// <param name="data">Raw data retrieved from the device.</param>
		/// <returns>Processed data in form of <see cref="GalaxySiaControl"/> with records.</returns>
		public override GalaxySiaControl ProcessData(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			var records = new List<GalaxySiaRecord>();
			var memMapEnumerator = _memMap.Keys.GetEnumerator();
			var sect = 0;
			var pos = 0;

			// The table ends at the input keys block, which is never parsed into records.
			var max = Math.Min(data.Length, INPUT_KEYS_ADDR);

			var function = GalaxySiaFunction.None;
			memMapEnumerator.MoveNext();
			for (var i = memMapEnumerator.Current + 3; i < max; i += 4)
			{
				// _memMap is sorted, so sections are entered in rising address order; after Output
				// the enumerator is dropped and the function stays Output.
				if (memMapEnumerator != null && i >= memMapEnumerator.Current)
				{
					_memMap.TryGetValue(sect = memMapEnumerator.Current, out function);

					if (!memMapEnumerator.MoveNext())
						memMapEnumerator = null;
				}

				var number = GetNumber(i, sect);
				// Unlike GalaxyProcessor, the count sits in the entry's last byte, matching what
				// ProcessControl writes.
				var len = data[i] * RecSize;

				var sectData = new byte[len];
				// Records are read back to back from pos; offset and length are clamped to max, so
				// anything past it stays zero.
				Buffer.BlockCopy(data, Math.Min(pos, max - 1), sectData, 0, Math.Min(sectData.Length, Math.Max(0, max - pos)));
				records.AddRange(ParseRecordData(sectData, function, number));

				pos += sectData.Length;
			}

			return new GalaxySiaControl(records);
		}
		public override byte[] ProcessControl(GalaxySiaControl control, CancellationToken cancellationToken)
		{
			if (control == null)
				throw new ArgumentNullException(nameof(control));

			var data = new List<byte>();
			var dataRec = new List<byte>();
			// Sections are emitted in _funcMap's enumeration order, which must follow the address
			// order in _memMap for the entries to match ProcessData's section switching.
			foreach (var funcNum in _funcMap)
			{
				if (cancellationToken.IsCancellationRequested)
					break;

				for (var fNum = 0; fNum < funcNum.Value; fNum++)
				{
					if (cancellationToken.IsCancellationRequested)
						break;

					byte count = 0;
					var index = data.Count;
					foreach (var record in control.Records)
					{
						if (cancellationToken.IsCancellationRequested)
							break;

						// A record is counted only in the slot equal to its Number; Numbers
						// outside 1 to the section count are never written.
						if (funcNum.Key == record.Function && record.Number == fNum + 1)
						{
							data.AddRange(ParseRecord(record));
							count++;
						}
					}

					var temp = new List<byte>();
					if (count > 0)
					{
						// Entry layout is offset high byte, offset low byte, zero, count; e.g.
						// offset 520 gives 2 and 8.
						var indexByte1 = (byte)(index / 256);
						var indexByte2 = (byte)(index % 256);

						temp.Add(indexByte1);
						temp.Add(indexByte2);
						temp.Add(0);
						temp.Add(count);
					}
					else
					{
						temp.AddRange(new byte[RecSize]);
					}

					dataRec.AddRange(temp);
				}
			}
			// After the entries come nine zero bytes for input keys and then the default code,
			// which lands at CODE_ADDR because 0x1CB0 + 9 = 0x1CB9.
			dataRec.AddRange(new byte[INPUT_KEYS_SIZE]);
			dataRec.AddRange(_defCentralCode);

			// Pads the record area so the table starts at GROUP_ADDR; no padding once record bytes
			// reach 0x1000.
			data.AddRange(new byte[Math.Max(GROUP_ADDR - data.Count, 0)]);
			data.AddRange(dataRec);

			return data.ToArray();
		}

		#region Utility

		protected const ushort GROUP_ADDR = 0x1000;
		protected const ushort LINE_ADDR = 0x1080;
		protected const ushort OUTPUT_ADDR = 0x18A0;
		protected const ushort INPUT_KEYS_ADDR = 0x1CB0;
		protected const ushort CODE_ADDR = 0x1CB9;

		protected const ushort INPUT_KEYS_SIZE = 9;

		protected static readonly byte[] _defCentralCode = new byte[] { 5, 4, 3, 2, 1, 0 };
		protected static readonly IDictionary<int, GalaxySiaFunction> _memMap = new SortedDictionary<int, GalaxySiaFunction>
		{
			{ GROUP_ADDR, GalaxySiaFunction.Group },
			{ LINE_ADDR, GalaxySiaFunction.Line },
			{ OUTPUT_ADDR, GalaxySiaFunction.Output }
		};

		public const ushort LED_NR = 128;
		protected override int DataCapacity => 7376;

		/// <summary>
		/// Slot count per section, used by ProcessControl to decide how many entries each function
		/// gets.
		/// </summary>
		protected static readonly IDictionary<GalaxySiaFunction, ushort> _funcMap = new Dictionary<GalaxySiaFunction, ushort>
		{
			{ GalaxySiaFunction.Group, GroupCount },
			{ GalaxySiaFunction.Line, LineCount },
			{ GalaxySiaFunction.Output, OutputCount }
		};

		protected virtual IEnumerable<GalaxySiaRecord> ParseRecordData(byte[] data, GalaxySiaFunction function, int number)
		{
			var records = new List<GalaxySiaRecord>();

			for (var i = 3; i < data.Length; i += 4)
			{
				var rec = new GalaxySiaRecord
				{
					Number = (ushort)number,
					Function = function
				};

				// For every function, byte 3 holds the zero-based LED number.
				rec.LedNr = (ushort)(data[i] + 1);

				byte buzzer0Bit, buzzer1Bit, buzzer2Bit;
				switch (function)
				{
					case GalaxySiaFunction.Line:
						// Line records keep their zero-based sub-number in the low bits of byte 2
						// and their buzzer flags in its high bits; other functions use its low bits
						// for buzzers.
						rec.SubNumber = (ushort)(GetByteRange(data[i - 1], 0, 3) + 1);
						buzzer0Bit = 7; buzzer1Bit = 6; buzzer2Bit = 5;
						break;

					default:
						buzzer0Bit = 0; buzzer1Bit = 1; buzzer2Bit = 2;
						break;
				}

				// Param0 and Param1 take the high and low nibbles of byte 0, and Param2 and Param3
				// those of byte 1; Param3 has no buzzer flag.
				rec.Param0 = GetParam(
					IsBitSet(data[i - 3], 7),
					IsBitSet(data[i - 3], 6),
					IsBitSet(data[i - 3], 5),
					IsBitSet(data[i - 3], 4),
					IsBitSet(data[i - 1], buzzer0Bit));
				rec.Param1 = GetParam(
					IsBitSet(data[i - 3], 3),
					IsBitSet(data[i - 3], 2),
					IsBitSet(data[i - 3], 1),
					IsBitSet(data[i - 3], 0),
					IsBitSet(data[i - 1], buzzer1Bit));
				rec.Param2 = GetParam(
					IsBitSet(data[i - 2], 7),
					IsBitSet(data[i - 2], 6),
					IsBitSet(data[i - 2], 5),
					IsBitSet(data[i - 2], 4),
					IsBitSet(data[i - 1], buzzer2Bit));
				rec.Param3 = GetParam(
					IsBitSet(data[i - 2], 3),
					IsBitSet(data[i - 2], 2),
					IsBitSet(data[i - 2], 1),
					IsBitSet(data[i - 2], 0),
					false);

				records.Add(rec);
			}

			return records;
		}
		protected virtual byte[] ParseRecord(GalaxySiaRecord record)
		{
			var data = new List<byte>();

			var arg1 = GetLedStateVal(record.Param0.LedState);
			var arg2 = GetLedStateVal(record.Param1.LedState);
			var arg3 = GetLedStateVal(record.Param2.LedState);
			var arg4 = GetLedStateVal(record.Param3.LedState);

			// Param1's state bits come before Param0's, and below Param3's before Param2's.
			data.Add(GetByte(
				arg2.Neg, arg2.FiveHz, arg2.OneHz, arg2.Stat,
				arg1.Neg, arg1.FiveHz, arg1.OneHz, arg1.Stat));
			data.Add(GetByte(
				arg4.Neg, arg4.FiveHz, arg4.OneHz, arg4.Stat,
				arg3.Neg, arg3.FiveHz, arg3.OneHz, arg3.Stat));

			byte buzzerByte;
			switch (record.Function)
			{
				case GalaxySiaFunction.Line:
					// << binds tighter than |, so the shifted buzzer flags are ORed over the
					// zero-based sub-number; e.g. SubNumber 3 contributes 2 to the low bits.
					buzzerByte = (byte)((record.SubNumber - 1) | GetByte(false, record.Param2.Buzzer, record.Param1.Buzzer, record.Param0.Buzzer) << 4);
					break;

				default:
					buzzerByte = GetByte(record.Param0.Buzzer, record.Param1.Buzzer, record.Param2.Buzzer);
					break;
			}
			data.Add(buzzerByte);
			// LedNr is 1-based in records and stored minus one, the inverse of ParseRecordData.
			data.Add((byte)(record.LedNr - 1));

			return data.ToArray();
		}

		#endregion
	}
}
