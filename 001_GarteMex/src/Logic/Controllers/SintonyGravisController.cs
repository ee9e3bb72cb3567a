/*
 * A variant with an empty connection step, whose expected model reply is the single byte 0x06 and
 * whose identification query is the LED query for LED 129, cached on first use.
 */
using System;
using System.Text;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Сигнал: Gravis.FIBIOS-GR-V3
	/// </summary>
	public class SintonyGravisController : SintonyController
	{
		private Byte[] queryIDN;

		protected override String ModelID => modelID;
		protected override Byte[] QueryIDN => queryIDN ?? (queryIDN = CreateLightUpQuery(129));

        public SintonyGravisController()
			: base()
		{
		}

		protected override void EstablishConnection()
		{
		}		

		private String modelID = Encoding.Latin1.GetString(new Byte[] { 0x06 });
	}
}
