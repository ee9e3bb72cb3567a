namespace GarteMex.Logic.Records
{
    /// <summary>
    /// This record has no params and relies on the base Equals and Clone.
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
    }
}
