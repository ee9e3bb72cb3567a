namespace GarteMex.Logic.Records
{
    /// <summary>
    /// This record has no params and relies on the base Clone.
    /// </summary>
    public class SintonyPelcoRecord
        : ControlRecord
    {
        public ushort Number { get; set; }
        public SintonyPelcoFunction Function { get; set; }

        public SintonyPelcoRecord()
        {
            Number = 1;
        }

        /// <summary>
        /// Equality needs the same type, the same base fields, and the same number and function.
        /// </summary>
        public override bool Equals(object obj)
        {
            var controlRecord = obj as SintonyPelcoRecord;
            if(controlRecord == null)
                return false;

            return base.Equals(obj)
                && Number == controlRecord.Number
                && Function == controlRecord.Function;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
