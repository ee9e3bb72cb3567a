/*
 * Galaxy printer control built on the generic control: 128 GalaxyRecord entries, reported as
 * ControlType.GalaxyPrinter, the value ControlFactory maps back to this class.
 */
using GarteMex.Logic.Records;
using System.Collections.Generic;

namespace GarteMex.Logic.Controls {
    public class GalaxyControl : Control<GalaxyRecord> {

        protected override ushort RecordCount {
            get { return 0x80; }
        }

        public override ControlType ControlType {
            get { return Controls.ControlType.GalaxyPrinter; }
        }

        public GalaxyControl() : base() { }
        internal GalaxyControl(IEnumerable<GalaxyRecord> records) : base(records) { }
        internal GalaxyControl(IControl control, IEnumerable<GalaxyRecord> records) : base(control, records) { }
    }
}
