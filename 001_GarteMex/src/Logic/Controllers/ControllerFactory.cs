/*
 * Maps each control type to a new instance of the controller that talks to it, so every call
 * returns a fresh object.
 */
using GarteMex.Logic.Controls;
using GarteMex.Logic.Resources;
using System;


namespace GarteMex.Logic.Controllers
{
	public class ControllerFactory : IControllerFactory
	{
		public IController CreateController(ControlType controlType)
		{
			switch (controlType)
			{
				// AritechPrinterFas gets the Polon4xxxV8 controller, not the AritechPrinter one.
				case ControlType.AritechPrinterFas:
				case ControlType.Polon4xxxV8:
					return new Polon4xxxV8Controller();
				case ControlType.AritechPrinter:
					return new AritechPrinterController();
				case ControlType.GalaxyPrinter:
					return new GalaxyController();
				case ControlType.GalaxySia:
					return new GalaxySiaController();
				case ControlType.GalaxySiaQuery:
					return new GalaxySiaQueryController();
				case ControlType.Modbus:
					return new ModbusController();
				case ControlType.Polon4xxx:
					return new Polon4xxxController();
				case ControlType.Polon4xxxTelsap:
					return new Polon4xxxTelsapController();
				case ControlType.Sintony:
					return new SintonyController();
				case ControlType.SintonyPelco:
					return new SintonyPelcoController();
				case ControlType.SintonyGravis:
					return new SintonyGravisController();
				// Any value not listed, including an unnamed number cast to ControlType, throws
				// ArgumentException with the Strings.UnknownControlType message.
				default:
					throw new ArgumentException(Strings.UnknownControlType);
			}
		}
	}
}
