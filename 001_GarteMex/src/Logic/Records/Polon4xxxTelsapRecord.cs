/*
 * Holds one Polon 4xxx Telsap control entry with a function, a central, a number, a sub number and
 * three LED/buzzer params, alongside the base LED number and description. Equals compares every
 * field, and Clone copies each param so the copy and the source share no mutable state.
 */
using System;

namespace GarteMex.Logic.Records
{
    public class Polon4xxxTelsapRecord
        : ControlRecord
    {
        public Polon4xxxTelsapFunction Function { get; set; }
        public byte Central { get; set; }
        public ushort Number { get; set; }
        public ushort SubNumber { get; set; }

        public ControlRecordParam Param0 { get; set; }
        public ControlRecordParam Param1 { get; set; }
        public ControlRecordParam Param2 { get; set; }

        public Polon4xxxTelsapRecord()
        {
            // Central, Number and SubNumber start at 1. All three params exist from the start, so
            // later Equals and Clone calls need no null checks.
            Central = 1;
            SubNumber = Number = 1;
            Param0 = new ControlRecordParam();
            Param1 = new ControlRecordParam();
            Param2 = new ControlRecordParam();
        }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as Polon4xxxTelsapRecord;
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
            // Each param gets its own copy after the shallow clone, so changing a LED state or
            // buzzer on one record leaves the other unchanged.
            var clone = (Polon4xxxTelsapRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            return clone;
        }
    }
}
