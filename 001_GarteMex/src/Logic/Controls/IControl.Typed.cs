/*
 * Narrows IControl's record sequence to a mutable collection of one record type T.
 */
using System.Collections.Generic;
using GarteMex.Logic.Records;

namespace GarteMex.Logic.Controls
{
    public interface IControl<T> : IControl where T : IControlRecord, new()
    {        
        new ICollection<T> Records { get; }
    }
}
