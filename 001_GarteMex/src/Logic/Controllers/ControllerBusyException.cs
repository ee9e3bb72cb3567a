/*
 * Thrown by Controller when a transfer starts while its state is neither Disconnected nor
 * Connected.
 */
using System;


namespace GarteMex.Logic.Controllers
{
    public class ControllerBusyException : Exception
    {
		public ControllerBusyException() { }
		public ControllerBusyException(string message) : base(message) { }
		public ControllerBusyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
