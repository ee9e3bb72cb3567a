/*
 * Holds one LED control entry for an Aritech printer, with a function, a number and three
 * LED/buzzer params on top of the base LED number and description. Equality covers all of these,
 * and Clone copies the params deeply.
 */
using System;

namespace GarteMex.Logic.Records
{
    public class AritechPrinterRecord
        : ControlRecord
    {
        public AritechPrinterFunction Function { get; set; }
        public ushort Number { get; set; }

        public ControlRecordParam Param0 { get; set; }
        public ControlRecordParam Param1 { get; set; }
        public ControlRecordParam Param2 { get; set; }

        public AritechPrinterRecord()
        {
            // Number starts at 1, and all three params exist from the start, so Equals and Clone
            // can use them directly.
            Number = 1;
            Param0 = new ControlRecordParam();
            Param1 = new ControlRecordParam();
            Param2 = new ControlRecordParam();
        }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as AritechPrinterRecord;
            if(controlRecord == null)
                return false;

            return base.Equals(obj)
                && Function == controlRecord.Function
                && Number == controlRecord.Number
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
            // Each param is replaced by a fresh copy so the clone and the original never share a
            // param object.
            var clone = (AritechPrinterRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            return clone;
        }
    }
}
