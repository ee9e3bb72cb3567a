/*
 * Holds SintonyPelco records and reports the SintonyPelco type. Unlike the other controls shown,
 * its record count is 256, and its constructors forward to the base.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class SintonyPelcoControl : Control<SintonyPelcoRecord>
	{
		protected override ushort RecordCount => 256;

		public override ControlType ControlType => ControlType.SintonyPelco;

		public SintonyPelcoControl() { }
		internal SintonyPelcoControl(IEnumerable<SintonyPelcoRecord> records) : base(records) { }
		internal SintonyPelcoControl(IControl control, IEnumerable<SintonyPelcoRecord> records) : base(control, records) { }
	}
}
