/*
 * Describes a control by its creation date, type, settable device id and read-only sequence of
 * records.
 */
using System;
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
    public interface IControl
    {
        DateTime CreationDate { get; }

        ControlType ControlType { get; }

        IEnumerable<IControlRecord> Records { get; }

        byte DeviceId { get; set; }
    }
}
