/*
 * Holds one Galaxy control entry: a function, a number, a sub number and three LED/buzzer params,
 * on top of the base LED number and description. Equals compares every field, and Clone gives the
 * copy separate param objects, so editing a clone's LED states leaves the source untouched.
 */
namespace GarteMex.Logic.Records
{
    /// <summary>
    /// Galaxy record; its number and sub number start at 1, and the params are always non-null.
    /// </summary>
    public class GalaxyRecord
        : ControlRecord
    {
        public GalaxyFunction Function { get; set; }
        public ushort Number { get; set; }
        public ushort SubNumber { get; set; }

        public ControlRecordParam Param0 { get; set; }
        public ControlRecordParam Param1 { get; set; }
        public ControlRecordParam Param2 { get; set; }

        public GalaxyRecord()
        {
            Number = SubNumber = 1;
            Param0 = new ControlRecordParam();
            Param1 = new ControlRecordParam();
            Param2 = new ControlRecordParam();
        }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as GalaxyRecord;
            if(controlRecord == null)
                return false;

            // The comparison starts with base.Equals, so LedNr and Description must also match.
            // Each param is compared by value through ControlRecordParam.Equals.
            return base.Equals(obj)
                && Function == controlRecord.Function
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
            // Replacing each param after MemberwiseClone is what makes the copy independent. With
            // only the shallow copy, both records would point at the same three param objects.
            var clone = (GalaxyRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            return clone;
        }
    }
}
