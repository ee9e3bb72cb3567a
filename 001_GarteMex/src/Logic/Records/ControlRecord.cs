/*
 * Abstract base for every control record type, holding the LED number and description that all
 * records share. It gives value equality through Equals and the == and != operators, and a virtual
 * Clone that subclasses override when they hold reference members.
 */
using System;
using System.Xml.Serialization;

namespace GarteMex.Logic.Records
{
    /// <summary>
    /// XmlSerializer can only read and write a subclass through a ControlRecord member if the
    /// subclass is listed here, so each new record type needs its own XmlInclude.
    /// </summary>
    [XmlInclude(typeof(Polon4xxxRecord))]
    [XmlInclude(typeof(Polon4xxxTelsapRecord))]
    [XmlInclude(typeof(ModbusRecord))]
    [XmlInclude(typeof(SintonyRecord))]
    [XmlInclude(typeof(SintonyPelcoRecord))]
    [XmlInclude(typeof(GalaxyRecord))]
    [XmlInclude(typeof(GalaxySiaRecord))]
    [XmlInclude(typeof(AritechPrinterRecord))]
    [XmlInclude(typeof(AritechPrinterFasRecord))]
    abstract public class ControlRecord
        : IControlRecord, ICloneable
    {
        [XmlElement("LEDNr")]
        public ushort LedNr { get; set; }

        public string Description { get; set; }

        public override bool Equals(object obj)
        {
            var controlRecord = obj as ControlRecord;
            if(controlRecord == null)
                return false;

            return LedNr == controlRecord.LedNr
                && Description == controlRecord.Description;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false for one null before it calls the
        /// virtual Equals. That is why the `== null` checks inside Equals do not recurse.
        /// </summary>
        public static bool operator ==(ControlRecord a, ControlRecord b)
        {
            return object.Equals(a, b);
        }
        public static bool operator !=(ControlRecord a, ControlRecord b)
        {
            return !object.Equals(a, b);
        }

        /// <summary>
        /// A shallow copy, which is enough only when the subclass holds no mutable reference
        /// members.
        /// </summary>
        public virtual ControlRecord Clone()
        {
            return (ControlRecord)MemberwiseClone();
        }

        /// <summary>
        /// The explicit ICloneable path forwards to the virtual Clone, so subclass overrides run
        /// through either path.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
