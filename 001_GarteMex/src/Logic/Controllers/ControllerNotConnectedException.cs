/*
 * Thrown by Controller when a read, write or test is requested before a connection has been made.
 */
using System;


namespace GarteMex.Logic.Controllers
{
	public class ControllerNotConnectedException : Exception
	{
		public ControllerNotConnectedException() { }
		public ControllerNotConnectedException(string message) : base(message) { }
		public ControllerNotConnectedException(string message, Exception innerException) : base(message, innerException) { }
	}
}
