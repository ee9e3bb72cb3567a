/*
 * Holds one LED control entry for an Aritech printer FAS. On top of the LED number and description
 * from ControlRecord, it stores a function, a central, a number, a sub number and three LED/buzzer
 * params. Equals compares every one of these, and Clone gives the copy its own param objects.
 */
using System;

namespace GarteMex.Logic.Records
{
    public class AritechPrinterFasRecord
        : ControlRecord
    {
        public AritechPrinterFasFunction Function { get; set; }
        public byte Central { get; set; }
        public ushort Number { get; set; }
        public ushort SubNumber { get; set; }

        public ControlRecordParam Param0 { get; set; }
        public ControlRecordParam Param1 { get; set; }
        public ControlRecordParam Param2 { get; set; }

        public AritechPrinterFasRecord()
        {
            // Central, Number and SubNumber start at 1. The three params are created here, so
            // Equals and Clone can call them without a null check.
            Central = 1;
            SubNumber = Number = 1;
            Param0 = new ControlRecordParam();
            Param1 = new ControlRecordParam();
            Param2 = new ControlRecordParam();
        }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as AritechPrinterFasRecord;
            if(controlRecord == null)
                return false;

            // base.Equals first matches LedNr and Description. The param checks call Equals on
            // this record's params, so those params must not be null.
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
            // MemberwiseClone copies the param references, so each one is replaced by its own
            // copy. Without this, changing a LED state on the clone would also change the
            // original.
            var clone = (AritechPrinterFasRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            return clone;
        }
    }
}
