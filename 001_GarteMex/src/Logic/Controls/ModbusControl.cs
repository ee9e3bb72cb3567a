/*
 * Holds Modbus records, reports 128 as its record count and the Modbus control type. The internal
 * constructors forward records and an optional source control to the base.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
	public class ModbusControl : Control<ModbusRecord>
	{
		protected override ushort RecordCount => 128;

		public override ControlType ControlType => ControlType.Modbus;

		public ModbusControl() { }
		internal ModbusControl(IEnumerable<ModbusRecord> records) : base(records) { }
		internal ModbusControl(IControl control, IEnumerable<ModbusRecord> records) : base(control, records) { }
	}
}
