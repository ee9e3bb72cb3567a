/*
 * Wraps a ModbusRecord for editing and offers only the shared LED number list. Increment leaves
 * the record unchanged.
 */
using GarteMex.Logic.Processors;
using GarteMex.Logic.Records;

namespace GarteMex.ViewModels.Controls
{
    public class ModbusRecordVM : ControlRecordVM<ModbusRecord>
    {
        private static readonly ushort[] _ledNrRange = GetRange(ModbusProcessor.LedNr);
        public static ushort[] LedNrRange => _ledNrRange;

        public ModbusRecordVM(ModbusRecord record) : base(record) { }

        public override void Increment()
        {
            // For Modbus no need to check ranges
        }

        /// <summary>
        /// Casts the record's Clone result back to ModbusRecord for a new view model.
        /// </summary>
        public override ControlRecordVM Clone()
        {
            var record = (ModbusRecord)this.record.Clone();
            return new ModbusRecordVM(record);
        }

    }
}
