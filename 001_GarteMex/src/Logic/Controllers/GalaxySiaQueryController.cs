/*
 * Keeps the base queries but uses a larger MEM_SIZE and a longer reply: eleven or more bytes,
 * starting with 0x06, with the data byte at index 7.
 */
using System;
using System.Collections.Generic;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Галактика: SiaGateway с запросом на обновление кадра
	/// </summary>
	public class GalaxySiaQueryController : GalaxySiaController
	{
		public new const Int32 MEM_SIZE = 7684;

		protected override Int32 MemorySize => MEM_SIZE;

		protected override Func<IList<Byte>, Boolean> ReadCondition =>
			buff =>
			{
				if ((buff.Count >= 11)
						&& (buff[0] == 0x06))
				{
					readByte = buff[7];
					return true;
				}
				return false;
			};
	}
}
