/*
 * An exception that carries the raw bytes of the query whose transfer failed, along with the
 * controller type handed to the base.
 */
using System;
using System.Text;

namespace GarteMex.Logic.Controllers
{
	public class TransferException
		: ControllerException
	{
		private readonly Byte[] _query;

		public Byte[] Query { get => _query; }

		public TransferException(Byte[] query, Type controllerType)
			: base(controllerType) => _query = query;
		public TransferException(Byte[] query, Type controllerType, String message)
			: base(controllerType, message) => _query = query;
		public TransferException(Byte[] query, Type controllerType, String message, Exception innerException)
			: base(controllerType, message, innerException) => _query = query;

		public override String ToString()
		{
			var sb = new StringBuilder();
			// Bytes are written as decimal numbers, each followed by a space, so {0x4F, 0x10}
			// gives "79 16 ". A null query makes this loop throw.
			foreach (var q in _query)
				sb.AppendFormat("{0} ", q);
			return String.Format("{0}\r\n\tQuery: {1}", base.ToString(), sb);
		}
	}
}
