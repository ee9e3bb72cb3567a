/*
 * A cloneable record that pairs an LED number with a text description.
 */
using System;

namespace GarteMex.Logic.Records
{
    public interface IControlRecord : ICloneable
    {
        ushort LedNr { get; set; }
        
        string Description { get; set; }
    }
}
