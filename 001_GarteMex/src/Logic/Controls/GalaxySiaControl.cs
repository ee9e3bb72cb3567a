/*
 * Holds GalaxySia records, reports 128 as its record count and identifies itself as GalaxySia. The
 * internal constructors pass records, and optionally a source control, to the generic base.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class GalaxySiaControl : Control<GalaxySiaRecord>
	{
		protected override ushort RecordCount => 128;

		public override ControlType ControlType => ControlType.GalaxySia;

		public GalaxySiaControl() { }
		internal  GalaxySiaControl(IEnumerable<GalaxySiaRecord> records) : base(records) { }
		internal GalaxySiaControl(IControl control, IEnumerable<GalaxySiaRecord> records) : base(control, records) { }
	}
}
