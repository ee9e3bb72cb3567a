// Stand-in, not the board: a small Modbus TCP slave on the loopback address for the tests of
// GarteMex's ModbusController. It reads each request frame (7-byte MBAP header: transaction id,
// protocol id, length of unit + PDU, unit; then the PDU) and answers from its own coil table:
// Write Single Coil sets the coil and echoes the request, Read Coils reads the table, and any
// other function gets the exception response for an illegal function.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GarteMex.Stubs
{
	/// <summary>
	/// Modbus TCP slave stand-in listening on the loopback address; dispose it to stop listening.
	/// </summary>
	public class ModbusSlave : IDisposable
	{
		private const byte ReadCoils = 0x01;
		private const byte WriteSingleCoil = 0x05;
		private const byte IllegalFunction = 0x01;

		private readonly TcpListener listener;
		private readonly List<TcpClient> clients = new List<TcpClient>();

		/// <summary>
		/// The slave's coils, one for each 16-bit address.
		/// </summary>
		public bool[] Coils { get; } = new bool[ushort.MaxValue + 1];

		public ModbusSlave(int port = 502)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Stop();
			lock (clients)
				foreach (var client in clients)
					client.Close();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					var client = listener.AcceptTcpClient();
					lock (clients)
						clients.Add(client);
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		/// <summary>
		/// Answers frame after frame until the master closes the connection.
		/// </summary>
		private void Serve(TcpClient client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				var header = new byte[7];
				while (true)
				{
					stream.ReadExactly(header);
					int length = (header[4] << 8) | header[5];
					var pdu = new byte[length - 1];
					stream.ReadExactly(pdu);

					byte[] answer = Answer(pdu);
					var frame = new byte[7 + answer.Length];
					// Same transaction id, protocol id and unit; the length is the unit plus the answer.
					Array.Copy(header, frame, 4);
					frame[4] = (byte)((answer.Length + 1) >> 8);
					frame[5] = (byte)(answer.Length + 1);
					frame[6] = header[6];
					Array.Copy(answer, 0, frame, 7, answer.Length);
					stream.Write(frame, 0, frame.Length);
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			catch (InvalidOperationException) { }
		}

		private byte[] Answer(byte[] pdu)
		{
			switch (pdu[0])
			{
				case WriteSingleCoil:
					// The value is 0xFF00 for on, 0x0000 for off.
					Coils[Word(pdu, 1)] = Word(pdu, 3) == 0xFF00;
					return pdu;
				case ReadCoils:
					int address = Word(pdu, 1), quantity = Word(pdu, 3);
					var answer = new byte[2 + (quantity + 7) / 8];
					answer[0] = ReadCoils;
					answer[1] = (byte)(answer.Length - 2);
					// Coils are packed from the first byte's lowest bit on.
					for (int i = 0; i < quantity; i++)
						if (Coils[address + i])
							answer[2 + i / 8] |= (byte)(1 << (i % 8));
					return answer;
				default:
					return new byte[] { (byte)(pdu[0] | 0x80), IllegalFunction };
			}
		}

		private static int Word(byte[] bytes, int offset) => (bytes[offset] << 8) | bytes[offset + 1];
	}
}
