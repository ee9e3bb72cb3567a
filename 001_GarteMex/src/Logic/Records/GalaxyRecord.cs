namespace GarteMex.Logic.Records
{
    /// <summary>
    /// Galaxy record; it does not override Equals, so comparison uses only the base LED number and
    /// description.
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

        /// <summary>
        /// The params are copied so the clone can be edited independently of the source.
        /// </summary>
        public override ControlRecord Clone()
        {
            var clone = (GalaxyRecord)MemberwiseClone();
            clone.Param0 = Param0.Clone();
            clone.Param1 = Param1.Clone();
            clone.Param2 = Param2.Clone();
            return clone;
        }
    }
}
