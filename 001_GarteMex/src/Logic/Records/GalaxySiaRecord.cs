/*
 * Holds one Galaxy SIA control entry. It is the only record here with four LED/buzzer params,
 * Param0 to Param3, alongside a function, a number and a sub number. Equals compares every field,
 * and Clone copies all four params so the copy shares none of them with the source.
 */
namespace GarteMex.Logic.Records
{
    public class GalaxySiaRecord
        : ControlRecord
    {
        public GalaxySiaFunction Function { get; set; }
        public ushort Number { get; set; }
        public ushort SubNumber { get; set; }

        public ControlRecordParam Param0 { get; set; }
        public ControlRecordParam Param1 { get; set; }
        public ControlRecordParam Param2 { get; set; }
        public ControlRecordParam Param3 { get; set; }

        public GalaxySiaRecord()
        {
            // Number and SubNumber start at 1. All four params are created here because Equals and
            // Clone call each one without a null check.
            Number = SubNumber = 1;
            Param0 = new ControlRecordParam();
            Param1 = new ControlRecordParam();
            Param2 = new ControlRecordParam();
            Param3 = new ControlRecordParam();
        }

        /// <summary>
        /// Equality needs the same type, the same base fields, the same function and numbers, and
        /// all four params equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var controlRecord = obj as GalaxySiaRecord;
            if(controlRecord == null)
                return false;

            return base.Equals(obj)
                && Function == controlRecord.Function
                && Number == controlRecord.Number
                && SubNumber == controlRecord.SubNumber
                && Param0.Equals(controlRecord.Param0)
                && Param1.Equals(controlRecord.Param1)
                && Param2.Equals(controlRecord.Param2)
                && Param3.Equals(controlRecord.Param3);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override ControlRecord Clone()
        {
            // Param3 must be copied along with the other three. If it were left out, the clone
            // would share that param object with the original.
            var clone = (GalaxySiaRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            clone.Param3 = Param3.Clone();
            return clone;
        }
    }
}
