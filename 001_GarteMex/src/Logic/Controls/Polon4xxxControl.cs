/*
 * Holds Polon4xxx records, reports 128 as its record count and the Polon4xxx type. The internal
 * constructors forward records and an optional source control to the base.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class Polon4xxxControl : Control<Polon4xxxRecord>
	{
		protected override ushort RecordCount => 128;

		public override ControlType ControlType => ControlType.Polon4xxx;

		public Polon4xxxControl() { }
		internal Polon4xxxControl(IEnumerable<Polon4xxxRecord> records) : base(records) { }
		internal Polon4xxxControl(IControl control, IEnumerable<Polon4xxxRecord> records) : base(control, records) { }
	}
}
