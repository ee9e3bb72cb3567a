/*
 * Aritech printer FAS variant of the generic control, shaped like the plain Aritech one: 128
 * AritechPrinterFasRecord entries, reported as ControlType.AritechPrinterFas, which is the value
 * ControlFactory switches on when it copies the control.
 */
using GarteMex.Logic.Records;
using System.Collections.Generic;

namespace GarteMex.Logic.Controls {
    public class AritechPrinterFasControl : Control<AritechPrinterFasRecord> {
        protected override ushort RecordCount {
            get { return 0x80; }
        }

        public override ControlType ControlType {
            get { return Controls.ControlType.AritechPrinterFas; }
        }

        public AritechPrinterFasControl() : base() { }
        internal AritechPrinterFasControl(IEnumerable<AritechPrinterFasRecord> records) : base(records) { }
        internal AritechPrinterFasControl(IControl control, IEnumerable<AritechPrinterFasRecord> records) : base(control, records) { }
    }
}
