/*
 * Holds one Polon 4xxx control entry: a function, a central, a number, a sub number and three
 * LED/buzzer params, on top of the base LED number and description. Equals compares every field,
 * and Clone copies each param so the copy is independent.
 */
using System;

namespace GarteMex.Logic.Records
{
    public class Polon4xxxRecord
        : ControlRecord
    {
        public Polon4xxxFunction Function { get; set; }
        public byte Central { get; set; }
        public ushort Number { get; set; }
        public ushort SubNumber { get; set; }

        public ControlRecordParam Param0 { get; set; }
        public ControlRecordParam Param1 { get; set; }
        public ControlRecordParam Param2 { get; set; }

        public Polon4xxxRecord()
        {
            // Central, Number and SubNumber default to 1. The params are never null after
            // construction, which Equals and Clone rely on.
            Central = 1;
            SubNumber = Number = 1;
            Param0 = new ControlRecordParam();
            Param1 = new ControlRecordParam();
            Param2 = new ControlRecordParam();
        }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as Polon4xxxRecord;
            if(controlRecord == null)
                return false;

            return base.Equals(obj)
                && Function == controlRecord.Function
                && Central == controlRecord.Central
                && Number == controlRecord.Number
                && SubNumber == controlRecord.SubNumber
                && Param0.Equals(controlRecord.Param0)
                && Param1.Equals(controlRecord.Param1)
                && Param2.Equals(controlRecord.Param2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override ControlRecord Clone()
        {
            // MemberwiseClone shares the param objects, so each one is cloned again. Otherwise
            // edits to one record's LED states would show up in the other.
            var clone = (Polon4xxxRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            return clone;
        }
    }
}
