/*
 * Drives a controller of MEM_SIZE bytes using ten-byte queries that start with 0x02, 0x55, 0x05
 * and end in a two-byte sum. Every query goes through the base WriteQuery together with the fixed
 * init sequence. The identification query is the single byte 0x06, and the expected model reply is
 * a fixed byte string. The constructor calls the virtual EstablishConnection. Here that method
 * adds a handler that writes 0x06 to the port each time ConnectionEstablished is raised;
 * subclasses override it with an empty body.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GarteMex.Logic.Controllers
{
	/// <summary>
	/// Сигнал: Orion8
	/// </summary>
	public class SintonyController : Controller
	{
        public const Int32 MEM_SIZE = 7692;

        /// <summary>
        /// Инициализирующая последовательность
        /// </summary>
        private readonly Byte[] initSequence = new Byte[] { 0x02, 0xff, 0x07, 0x00, 0x00, 0x00, 0x25, 0x80, 0x00, 0xfa, 0x01, 0x9f };

		/// <summary>
		/// The expected model reply is kept as text, one char for each byte (Latin1).
		/// </summary>
		protected override String ModelID => Encoding.Latin1.GetString(new Byte[] { 0x02, 0x00, 0x07, 0x55, 0x11, 0x00, 0x00, 0x00, 0x00, 0x07, 0x00, 0x6D });
		protected override Byte[] QueryIDN => new [] { (Byte)0x06 }; // запрос на получение IDN контроллера подключения

		protected override Int32 MemorySize => MEM_SIZE;

		/// <summary>
		/// C# runs a subclass's field initializers before this constructor, so an override of
		/// EstablishConnection called from here can already use its own fields.
		/// </summary>
		public SintonyController()
		{
			// переопределенный метод подключения
			EstablishConnection();
		}

		protected override Func<IList<Byte>, Boolean> ReadCondition =>
			buff =>
			{
				if (buff.Count >= 11)
				{
					readByte = buff[7];
					return true;
				}
				return false;
			};

		protected override Byte[] CreateReadQuery(Int32 address)
		{
			return CreateQuery(0x4F, address, 0);
		}
		protected override Byte[] CreateWriteQuery(Int32 address, Byte argument)
		{
			return CreateQuery(0x5A, address, argument);
		}
		protected override Byte[] CreateLightUpQuery(UInt16 ledNumber)
		{
			return CreateQuery(0x4C, ledNumber, 0x01);
		}

        protected override Boolean WriteQuery(Byte[] query)
        {
            return WriteQuery(query, initSequence);
        }

        protected virtual void EstablishConnection()
		{
			// Each call adds one more handler, so calling this more than once per instance would
			// send 0x06 several times per connection.
			ConnectionEstablished += () =>
			{
			    var msg = new [] { (Byte)0x06 };
			    com.Write(msg, 0, msg.Length);
			};
		}

        protected Byte[] CreateQuery(Byte code, Int32 address, Byte argument)
		{
			Byte addrHi, addrLo;
			GetHiLoByte(address, out addrHi, out addrLo);
			// The 0x02, 0x55 and 0x05 header bytes are left out of the sum; the five bytes summed
			// give at most 1275, which fits in the two sum bytes.
			Int32 checkSumm = code + addrHi + addrLo + argument + 0x01;
			Byte checkSummHi, checkSummLo;
            GetHiLoByte(checkSumm, out checkSummHi, out checkSummLo);
			return new Byte[] {
				0x02,
				0x55,
				0x05,
				code,
				addrHi,
				addrLo,
				argument,
				0x01,
				checkSummHi,
				checkSummLo
			};
		}
	}
}
