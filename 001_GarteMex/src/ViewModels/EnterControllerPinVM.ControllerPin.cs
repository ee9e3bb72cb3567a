using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteMex.ViewModels
{
    /// <summary>
    /// Dialog that collects the device PIN as bytes; OK only closes it with a true result.
    /// </summary>
    public partial class EnterControllerPinVM
    {
        /// <summary>
        /// The PIN typed in hex, one byte per digit: "543210" gives { 5, 4, 3, 2, 1, 0 }.
        /// </summary>
        public IEnumerable<byte> ControllerPin => pin?.Select(digit => Convert.ToByte(digit.ToString(), 16)).ToArray();
    }
}
