/*
 * A variant with a smaller memory and no connection handler that identifies the device at address
 * 0xFFFF. QueryIDN is a read of that address, cached on first use. The expected ModelID is 0x06
 * followed by a code-0 query to that address with argument 1, held as Latin1 text.
 */
using System;
using System.Linq;
using System.Text;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Сигнал: Orion8-PC + Теслар3
	/// </summary>
	public class SintonyPelcoController : SintonyController
	{
		private const Int32 ADDR_ID = (Int32)UInt16.MaxValue; // максимальное значение двухбайтового числа
		
		public new const Int32 MEM_SIZE = 5952;

		private Byte[] queryIDN;
		private String modelID;

		protected override Int32 MemorySize => MEM_SIZE;
		protected override String ModelID
		{
			get
			{
				// Built again only while the cached text is null or whitespace.
				if (String.IsNullOrWhiteSpace(modelID))
				{
				    var res = new[] { (Byte)0x06 }
				        .Concat(CreateQuery(0x0, ADDR_ID, 1))
				        .ToArray();
				    modelID = Encoding.Latin1.GetString(res);
				}
				return modelID;
			}
		}

		protected override Byte[] QueryIDN => queryIDN ?? (queryIDN = CreateReadQuery(ADDR_ID));

		public SintonyPelcoController() :
			base()
		{
		}

		protected override void EstablishConnection()
		{
		}
	}
}
