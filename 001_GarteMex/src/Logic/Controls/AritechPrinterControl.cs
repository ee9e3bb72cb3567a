/*
 * Aritech printer variant of the generic control: it fixes the record type to
 * AritechPrinterRecord, reports ControlType.AritechPrinter, and sets a record count of 0x80 (128),
 * which the base class uses when it creates or completes records numbered 1 to 128.
 */
using GarteMex.Logic.Records;
using System.Collections.Generic;

namespace GarteMex.Logic.Controls {
    public class AritechPrinterControl : Control<AritechPrinterRecord> {
        protected override ushort RecordCount {
            get { return 0x80; }
        }

        public override ControlType ControlType {
            get { return Controls.ControlType.AritechPrinter; }
        }

        public AritechPrinterControl() : base() { }
        internal AritechPrinterControl(IEnumerable<AritechPrinterRecord> records) : base(records) { }
        internal AritechPrinterControl(IControl control, IEnumerable<AritechPrinterRecord> records) : base(control, records) { }
    }
}
