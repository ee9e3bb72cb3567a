/*
 * Serializable copy of a control, written under a Control XML root. The public parameterless
 * constructor and the concrete List let XmlSerializer read it back.
 */
using GarteMex.Logic.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace GarteMex.Logic.Controls.Helpers
{
	[XmlRoot("Control")]
	public class ControlXmlWrapper : IControl
	{
		public DateTime CreationDate { get; set; }
		public ControlType ControlType { get; set; }
		public List<ControlRecord> Records { get; set; }
		public byte DeviceId { get; set; }

		IEnumerable<IControlRecord> IControl.Records => Records;


		public ControlXmlWrapper() { }
		public ControlXmlWrapper(IControl control)
		{
			CreationDate = control.CreationDate;
			ControlType = control.ControlType;
			// Throws InvalidCastException if any source record is not a ControlRecord.
			Records = new List<ControlRecord>(control.Records.Cast<ControlRecord>());
			DeviceId = control.DeviceId;
		}
	}
}
