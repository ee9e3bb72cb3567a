/*
 * Holds Sintony records with a record count of 128 and serves both the Sintony and the
 * SintonyGravis types.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class SintonyControl : Control<SintonyRecord>
	{
		protected override ushort RecordCount => 128;

		/// <summary>
		/// Sintony or SintonyGravis, whichever type the control was made for.
		/// </summary>
		public override ControlType ControlType { get; } = ControlType.Sintony;

		public SintonyControl() { }
		/// <summary>
		/// The type passed here replaces the Sintony default from the property initializer.
		/// </summary>
		internal SintonyControl(ControlType controlType) { ControlType = controlType; }
		internal SintonyControl(IEnumerable<SintonyRecord> records, ControlType controlType = ControlType.Sintony) : base(records) { ControlType = controlType; }
		/// <summary>
		/// Copying from another control takes over its type, so a SintonyGravis source stays
		/// SintonyGravis.
		/// </summary>
		internal SintonyControl(IControl control, IEnumerable<SintonyRecord> records) : base(control, records) { ControlType = control.ControlType; }
	}
}
