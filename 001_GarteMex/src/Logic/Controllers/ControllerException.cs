/*
 * Abstract base for exceptions that record which controller class raised them. The type is fixed
 * at construction, and ToString adds it on an extra tab-indented line after the standard text.
 */
using System;


namespace GarteMex.Logic.Controllers
{
	public abstract class ControllerException : Exception
	{
		private readonly Type _controllerType;

		public Type ControllerType => _controllerType;


		protected ControllerException(Type controllerType)
		{
			_controllerType = controllerType;
		}
		protected ControllerException(Type controllerType, string message) : base(message)
		{
			_controllerType = controllerType;
		}
		protected ControllerException(Type controllerType, string message, Exception innerException) : base(message, innerException)
		{
			_controllerType = controllerType;
		}

		public override string ToString()
		{
			return $"{base.ToString()}\r\n\tControllerType: {_controllerType}";
		}
	}
}
