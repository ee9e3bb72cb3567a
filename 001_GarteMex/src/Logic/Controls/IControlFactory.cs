/*
 * Builds a control from a control type, from an existing control, or from an existing control with
 * a given set of records.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
    public interface IControlFactory
    {
        IControl CreateControl(ControlType controlType);

        IControl CreateControl(IControl control);

        IControl CreateControl(IControl control, IEnumerable<IControlRecord> records);
    }
}
