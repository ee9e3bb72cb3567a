using System;

namespace GarteMex.Logic.Controllers
{
    /// <summary>
    /// Полон-4####: Актер / Регент с гейтом Актера и плата Полон-4####
    /// Также: Триколор-СГ. Движок: Телсап
    /// </summary>
    public class Polon4xxxTelsapController : Polon4xxxController
	{
		/// <summary>
		/// Same protocol as the base model, only at 2400 baud.
		/// </summary>
		private const Int32 baudRate = 2400;
		protected override Int32 BaudRate => baudRate;
	}
}
