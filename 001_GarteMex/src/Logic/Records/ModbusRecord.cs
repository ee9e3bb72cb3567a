/*
 * Control record for Modbus that adds no fields of its own. Equality and cloning depend only on
 * the base LED number and description, and type matters, so a ModbusRecord never equals a record
 * of another type.
 */
using System;

namespace GarteMex.Logic.Records
{
    public class ModbusRecord
        : ControlRecord
    {
        public ModbusRecord()
        {
        }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as ModbusRecord;
            if(controlRecord == null)
                return false;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override ControlRecord Clone()
        {
            return (ModbusRecord)MemberwiseClone();
        }
    }
}
