/*
 * Holds Polon4xxxTelsap records, reports 128 as its record count and the Polon4xxxTelsap type. The
 * internal constructors forward records and an optional source control to the generic base.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class Polon4xxxTelsapControl : Control<Polon4xxxTelsapRecord>
	{
		protected override ushort RecordCount => 128;

		public override ControlType ControlType => ControlType.Polon4xxxTelsap;

		public Polon4xxxTelsapControl() { }
		internal Polon4xxxTelsapControl(IEnumerable<Polon4xxxTelsapRecord> records) : base(records) { }
		internal Polon4xxxTelsapControl(IControl control, IEnumerable<Polon4xxxTelsapRecord> records) : base(control, records) { }
	}
}
