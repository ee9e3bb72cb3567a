using System;

namespace Xt.Protocols.Modbus
{
    /// <summary>
    /// Provides data for the <see cref="Master.Connected"/> event.
    /// </summary>
    public class ConnectedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectedEventArgs"/> class.
        /// </summary>
        /// <param name="counter">The number of connected clients.</param>
        public ConnectedEventArgs(int counter)
        {
            // Counter is fixed at construction. Handlers can read it but not change it.
            Counter = counter;
        }

        /// <summary>
        /// Gets the counter of connected clients.
        /// </summary>
        public int Counter { get; private set; }
    }
}
