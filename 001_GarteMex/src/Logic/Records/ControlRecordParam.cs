/*
 * One LED state plus buzzer setting, used as a param slot in the control records. It compares by
 * value and copies itself with a memberwise clone. The XML element name for LedState is set to
 * "LEDState".
 */
using System;
using System.Xml.Serialization;

namespace GarteMex.Logic.Records
{
    public class ControlRecordParam
        : ICloneable
    {
        [XmlElement("LEDState")]
        public LedState LedState { get; set; }
        public bool Buzzer { get; set; }

        public override bool Equals(object obj)
        {
            var controlRecordParam = obj as ControlRecordParam;
            if(controlRecordParam == null)
                return false;

            return LedState == controlRecordParam.LedState
                && Buzzer == controlRecordParam.Buzzer;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The operators go through object.Equals, so two nulls compare equal and a null never
        /// equals an instance.
        /// </summary>
        public static bool operator ==(ControlRecordParam a, ControlRecordParam b)
        {
            return object.Equals(a, b);
        }
        public static bool operator !=(ControlRecordParam a, ControlRecordParam b)
        {
            return !object.Equals(a, b);
        }

        /// <summary>
        /// The records call this for each param slot when they clone themselves.
        /// </summary>
        public ControlRecordParam Clone()
        {
            return (ControlRecordParam)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
