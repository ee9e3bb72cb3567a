/*
 * Keeps the GalaxySia record type and the same count of 128 but reports GalaxySiaQuery, which the
 * factory maps to its own controller.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class GalaxySiaQueryControl : GalaxySiaControl
	{
		protected override ushort RecordCount => 128;

		public override ControlType ControlType => ControlType.GalaxySiaQuery;

		public GalaxySiaQueryControl() { }
		internal GalaxySiaQueryControl(IEnumerable<GalaxySiaRecord> records) : base(records) { }
		internal GalaxySiaQueryControl(IControl control, IEnumerable<GalaxySiaRecord> records) : base(control, records) { }
	}
}
