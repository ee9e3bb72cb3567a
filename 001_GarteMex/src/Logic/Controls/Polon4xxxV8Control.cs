/*
 * A Polon4xxx control that reports the Polon4xxxV8 type. It inherits the record type and the count
 * of 128 from Polon4xxxControl.
 */
using GarteMex.Logic.Records;
using System.Collections.Generic;

namespace GarteMex.Logic.Controls
{
	public class Polon4xxxV8Control : Polon4xxxControl
	{
		public override ControlType ControlType => ControlType.Polon4xxxV8;

		public Polon4xxxV8Control() { }
		internal Polon4xxxV8Control(IEnumerable<Polon4xxxRecord> records) : base(records) { }
		internal Polon4xxxV8Control(IControl control, IEnumerable<Polon4xxxRecord> records) : base(control, records) { }
	}
}
