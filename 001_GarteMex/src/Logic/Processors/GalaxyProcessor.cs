/*
 * Converts between a raw Galaxy memory image and a GalaxyControl that holds GalaxyRecord objects.
 * ProcessData walks a table of four-byte entries that starts at LineAddr and ends before
 * AlarmRstAddr. Whenever an entry crosses one of the section addresses in memMap, it switches the
 * record function, and it slices record bytes from the start of the image in table order.
 * ProcessControl builds the same layout in reverse: record bytes first, zero padding up to
 * LineAddr, one entry per slot, then a 512-byte alarm reset bitmap. ParseRecordData and
 * ParseRecord decode and encode single records for these two.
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
	/// Processes Galaxy device data.
	/// </summary>
	public class GalaxyProcessor : DataProcessor<GalaxyControl>
	{
		/// <summary>
		/// Each count comes from the byte span between neighbouring section addresses, e.g.
		/// LineAddr 4096 to GroupAddr 6144 is 2048 bytes; ProcessControl writes one table entry for
		/// each counted slot.
		/// </summary>
		public static readonly ushort LineNr = GetRngCount(LineAddr, GroupAddr);
		public static readonly ushort GroupNr = GetRngCount(GroupAddr, MaxAddr);
		public static readonly ushort MaxNr = GetRngCount(MaxAddr, RioAddr);
		public static readonly ushort RioNr = GetRngCount(RioAddr, SystemAddr);
		public static readonly ushort SystemNr = GetRngCount(SystemAddr, AlarmRstAddr);

		/// <summary>
		/// Processes the data from the device.
		/// </summary>
		/// <param name="data">Raw data retrieved from the device.</param>
		/// <returns>Processed data in form of <see cref="GalaxyControl"/> with records.</returns>
		public override GalaxyControl ProcessData(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			var records = new List<GalaxyRecord>();
			var memMapEnumerator = this.memMap.Keys.GetEnumerator();
			var sect = 0;
			var pos = 0;

			// Reading stops at the alarm reset block, or earlier for a short image; an image
			// shorter than LineAddr + 4 yields no records.
			var max = Math.Min(data.Length, AlarmRstAddr);

			var function = GalaxyFunction.None;
			// memMap is sorted, so the first key is the lowest section address, LineAddr; i always
			// points at the last byte of a four-byte entry.
			memMapEnumerator.MoveNext();
			for (var i = memMapEnumerator.Current + 3; i < max; i += 4)
			{
				// After the last section (SystemAddr) is entered the enumerator is dropped, so all
				// later entries stay in the System section.
				if (memMapEnumerator != null && i >= memMapEnumerator.Current)
				{
					function = this.memMap[sect = memMapEnumerator.Current];

					if (!memMapEnumerator.MoveNext())
						memMapEnumerator = null;
				}

				var number = GetNumber(i, sect);
				// The entry's first byte is the record count, the byte ProcessControl writes
				// first; the offset bytes it also writes are not read here.
				var len = data[i - 3] * RecSize;

				var sectData = new byte[len];
				// Records are taken back to back from pos, and the source offset and length are
				// clamped to max, so any part lying past max stays zero in sectData.
				Buffer.BlockCopy(data, Math.Min(pos, max - 1), sectData, 0, Math.Min(sectData.Length, Math.Max(0, max - pos)));
				records.AddRange(ParseRecordData(sectData, function, number));

				pos += sectData.Length;
			}

			return new GalaxyControl(records);
		}
		public override byte[] ProcessControl(GalaxyControl control, CancellationToken cancellationToken)
		{
			if (control == null)
				throw new ArgumentNullException(nameof(control));

			var data = new List<byte>();
			var dataRec = new List<byte>();
			var functions = new[] { GalaxyFunction.Line, GalaxyFunction.Group, GalaxyFunction.Max, GalaxyFunction.Rio, GalaxyFunction.System };
			foreach (var function in functions)
			{
				if (cancellationToken.IsCancellationRequested)
					break;

				ushort num = 0;
				switch (function)
				{
					case GalaxyFunction.Line: num = LineNr; break;
					case GalaxyFunction.Group: num = GroupNr; break;
					case GalaxyFunction.Max: num = MaxNr; break;
					case GalaxyFunction.Rio: num = RioNr; break;
					case GalaxyFunction.System: num = SystemNr; break;
					default: num = 0; break;
				}

				for (var fNum = 0; fNum < num; fNum++)
				{
					if (cancellationToken.IsCancellationRequested)
						break;

					byte count = 0;
					var index = data.Count;
					foreach (var record in control.Records)
					{
						if (cancellationToken.IsCancellationRequested)
							break;

						// System records match every slot of their section, whatever their Number.
						if (record.Function == function && (record.Number == fNum + 1 || record.Function == GalaxyFunction.System))
						{
							data.AddRange(ParseRecord(record));
							count++;
						}
					}

					var temp = new List<byte>();
					// Entry layout is count, zero, offset high byte, offset low byte; e.g. records
					// starting at data offset 300 give 1 and 44. count is a byte, so more than 255
					// matches wrap.
					if (count > 0)
					{
						var indexByte1 = (byte)(index / 256);
						var indexByte2 = (byte)(index % 256);

						temp.Add(count);
						temp.Add((byte)0);
						temp.Add(indexByte1);
						temp.Add(indexByte2);
					}
					else
					{
						// Empty slots get an all-zero entry, which ProcessData reads as a zero
						// count.
						temp.AddRange(new byte[RecSize]);
					}

					dataRec.AddRange(temp);
				}
			}

			// Pads the record area so the table begins at LineAddr; if record bytes already reach
			// 4096, nothing is added.
			data.AddRange(new byte[Math.Max(LineAddr - data.Count, 0)]);
			data.AddRange(dataRec);

			// 512 bytes ending at 6932 + 512 = 7444, the DataCapacity; every bit starts set.
			var arr = new byte[AlarmRstNr];
			for (var i = 0; i < arr.Length; i++)
				arr[i] = 0xFF;
			foreach (var record in control.Records)
			{
				switch (record.Function)
				{
					case GalaxyFunction.Group:
					case GalaxyFunction.None:
						break;

					default:
						// Sixteen bytes (128 bits, one per LedNr) per sub-number; e.g. SubNumber 2
						// with LedNr 10 gives byte 17, bit 1, which is passed false. Group and
						// None records leave the map unchanged.
						var index = (record.SubNumber - 1) * 16 + (record.LedNr - 1) / 8;
						var bit = (byte)((record.LedNr - 1) % 8);
						SetBit(ref arr[index], bit, false);
						break;
				}
			}
			data.AddRange(arr);

			return data.ToArray();
		}

		#region Utility

		/// <summary>
		/// Section start addresses; the sorted order lets ProcessData switch functions as its index
		/// rises.
		/// </summary>
		private readonly IDictionary<int, GalaxyFunction> memMap = new SortedDictionary<int, GalaxyFunction>
		{
			{ LineAddr, GalaxyFunction.Line },
			{ GroupAddr, GalaxyFunction.Group },
			{ MaxAddr, GalaxyFunction.Max },
			{ RioAddr, GalaxyFunction.Rio },
			{ SystemAddr, GalaxyFunction.System }
		};
		private const int LineAddr = 4096;
		private const int GroupAddr = 6144;
		private const int MaxAddr = 6272;
		private const int RioAddr = 6672;
		private const int SystemAddr = 6928;
		private const int AlarmRstAddr = 6932;
		private const int AlarmRstNr = 512;

		public const ushort LedNr = 128;
		protected override int DataCapacity => 7444;

		private IEnumerable<GalaxyRecord> ParseRecordData(byte[] data, GalaxyFunction function, int number)
		{
			var records = new List<GalaxyRecord>();

			// Each 4-byte record holds LED state nibbles in byte 0, a zero-based sub-number for
			// Line and Max in byte 1, flag bits in byte 2 and a zero-based LED number in byte 3.
			for (var i = 3; i < data.Length; i += 4)
			{
				var rec = new GalaxyRecord
				{
					Number = (ushort)number,
					Function = function
				};

				var parseBase = true;
				switch (function)
				{
					case GalaxyFunction.Line:
					case GalaxyFunction.Max:
						rec.SubNumber = (ushort)(data[i - 2] + 1);
						break;

					case GalaxyFunction.Group:
					case GalaxyFunction.System:
						// Group and System read a third parameter from the high nibble of byte 2,
						// with bit 2 as its buzzer flag.
						rec.Param2 = GetParam(
							IsBitSet(data[i - 1], 7),
							IsBitSet(data[i - 1], 6),
							IsBitSet(data[i - 1], 5),
							IsBitSet(data[i - 1], 4),
							IsBitSet(data[i - 1], 2));
						break;

					case GalaxyFunction.Rio:
						break;

					// Any other function yields a record that carries only Number and Function.
					default:
						parseBase = false;
						break;
				}

				if (parseBase)
				{
					rec.LedNr = (ushort)(data[i] + 1);
					// Param0 uses the high nibble of byte 0 plus bit 0 of byte 2; Param1 uses the
					// low nibble plus bit 1.
					rec.Param0 = GetParam(
						IsBitSet(data[i - 3], 7),
						IsBitSet(data[i - 3], 6),
						IsBitSet(data[i - 3], 5),
						IsBitSet(data[i - 3], 4),
						IsBitSet(data[i - 1], 0));
					rec.Param1 = GetParam(
						IsBitSet(data[i - 3], 3),
						IsBitSet(data[i - 3], 2),
						IsBitSet(data[i - 3], 1),
						IsBitSet(data[i - 3], 0),
						IsBitSet(data[i - 1], 1));
				}

				records.Add(rec);
			}

			return records;
		}
		private byte[] ParseRecord(GalaxyRecord record)
		{
			var data = new List<byte>();

			var arg1 = GetLedStateVal(record.Param0.LedState);
			var arg2 = GetLedStateVal(record.Param1.LedState);
			var argRio = GetLedStateVal(record.Param2.LedState);

			// Mirrors the byte order read by ParseRecordData, storing the 1-based SubNumber and
			// LedNr minus one; None produces an empty array.
			switch (record.Function)
			{
				case GalaxyFunction.Line:
				case GalaxyFunction.Max:
					// Param1's state bits are passed before Param0's.
					data.Add(GetByte(
						arg2.Neg, arg2.FiveHz, arg2.OneHz, arg2.Stat,
						arg1.Neg, arg1.FiveHz, arg1.OneHz, arg1.Stat));
					data.Add((byte)(record.SubNumber - 1));
					data.Add(GetByte(
						record.Param0.Buzzer, record.Param1.Buzzer, false, false,
						false, false, false, false));
					data.Add((byte)(record.LedNr - 1));
					break;

				case GalaxyFunction.Group:
				case GalaxyFunction.Rio:
				case GalaxyFunction.System:
					data.Add(GetByte(
						arg2.Neg, arg2.FiveHz, arg2.OneHz, arg2.Stat,
						arg1.Neg, arg1.FiveHz, arg1.OneHz, arg1.Stat));
					data.Add((byte)0);
					data.Add(GetByte(
						record.Param0.Buzzer, record.Param1.Buzzer, record.Param2.Buzzer, false,
						argRio.Neg, argRio.FiveHz, argRio.OneHz, argRio.Stat));
					data.Add((byte)(record.LedNr - 1));
					break;
			}

			return data.ToArray();
		}

		#endregion
	}
}
