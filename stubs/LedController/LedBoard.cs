// Stand-in for the LED controller board, for the tests: a plain stand-in, not the device and not a
// rebuild of its firmware. It opens the board end of the serial line that stubs/serial-line makes
// (its path is in SERIAL_LINE_BOARD) and answers the frames that GarteMex.Logic.Controllers send.
// Every answer is worked out from the frame and the board's memory; frame layouts and checksums
// are those the controller classes build.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace GarteMex.Stubs
{
	/// <summary>
	/// The protocol the board speaks, one per controller class (Polon4xxxTelsap speaks Polon4xxx, and
	/// V8 is ControllerV8's).
	/// </summary>
	public enum BoardProtocol
	{
		AritechPrinter,
		Galaxy,
		GalaxySia,
		GalaxySiaQuery,
		Polon4xxx,
		Sintony,
		SintonyPelco,
		SintonyGravis,
		V8
	}

	/// <summary>
	/// The board: its memory, the LED it lit last, and the answer to each frame.
	/// </summary>
	public sealed class LedBoard : IDisposable
	{
		/// <summary>
		/// The environment variable that holds the path of the board end of the line.
		/// </summary>
		public const string PortVariable = "SERIAL_LINE_BOARD";

		private const byte Ack = 0x06;
		/// <summary>
		/// A Sintony board sends this when the host sends 0x06, and takes the next 0x06 as receipt.
		/// </summary>
		private static readonly byte[] SintonyModel = { 0x02, 0x00, 0x07, 0x55, 0x11, 0x00, 0x00, 0x00, 0x00, 0x07, 0x00, 0x6D };
		/// <summary>
		/// A Sintony board keeps its model number at this address, above its memory.
		/// </summary>
		private const int SintonyModelAddress = 0xFFFF;
		private const byte SintonyModelNumber = 0x01;

		private readonly BoardProtocol protocol;
		private readonly byte deviceId;
		private readonly SerialPort port;
		private readonly Thread listener;
		private readonly List<byte> received = new List<byte>();
		private volatile bool listening = true;
		private bool modelSent;
		private bool unlocked;

		/// <summary>
		/// Opens the board end of the line; the memory starts erased (0xFF). A V8 board answers only
		/// frames for its device ID.
		/// </summary>
		public LedBoard(BoardProtocol protocol, int memorySize, byte deviceId = 0)
		{
			var path = Environment.GetEnvironmentVariable(PortVariable);
			if (string.IsNullOrEmpty(path))
				throw new InvalidOperationException($"{PortVariable} is not set: run the tests through stubs/serial-line.");
			this.protocol = protocol;
			this.deviceId = deviceId;
			Memory = Enumerable.Repeat((byte)0xFF, memorySize).ToArray();
			port = new SerialPort(path, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 100 };
			port.Open();
			port.DiscardInBuffer();
			listener = new Thread(Listen) { IsBackground = true };
			listener.Start();
		}

		public byte[] Memory { get; }

		/// <summary>
		/// The LED that the last light-up frame lit, or null.
		/// </summary>
		public int? LitLed { get; private set; }

		/// <summary>
		/// How many more frames the board answers before it goes silent; negative: it never does.
		/// A silent board ignores what it gets.
		/// </summary>
		public int AnswersLeft { get; set; } = -1;

		/// <summary>
		/// An address whose cell does not keep what is written to it, or -1.
		/// </summary>
		public int BrokenAddress { get; set; } = -1;

		public void Dispose()
		{
			listening = false;
			listener.Join();
			port.Close();
		}

		private void Listen()
		{
			var buff = new byte[4096];
			while (listening)
			{
				int count;
				try
				{
					count = port.Read(buff, 0, buff.Length);
				}
				catch (TimeoutException)
				{
					continue;
				}
				received.AddRange(buff.Take(count));
				byte[] frame;
				while ((frame = TakeFrame()) != null)
				{
					if (AnswersLeft == 0)
						continue;
					var answer = Answer(frame);
					if (answer == null)
						continue;
					if (AnswersLeft > 0)
						AnswersLeft--;
					port.Write(answer, 0, answer.Length);
				}
			}
		}

		/// <summary>
		/// Takes the next whole frame off the bytes received, dropping bytes that start none.
		/// </summary>
		private byte[] TakeFrame()
		{
			while (received.Count > 0)
			{
				var length = FrameLength();
				if (length == 0)
				{
					received.RemoveAt(0);
					continue;
				}
				if (length < 0 || received.Count < length)
					return null;
				var frame = received.Take(length).ToArray();
				received.RemoveRange(0, length);
				return frame;
			}
			return null;
		}

		/// <summary>
		/// The length of the frame the received bytes start with: 0 when they start none, -1 when
		/// it can't be told yet.
		/// </summary>
		private int FrameLength()
		{
			var first = received[0];
			switch (protocol)
			{
				case BoardProtocol.AritechPrinter:
					return first == 0x5E ? 11 : 0;
				case BoardProtocol.Galaxy:
					return first == 0x23 ? 11 : first == 0x52 || first == 0x57 || first == 0x4C ? 4 : 0;
				case BoardProtocol.GalaxySia:
				case BoardProtocol.GalaxySiaQuery:
					return first == 0xC6 ? 9 : 0;
				case BoardProtocol.Polon4xxx:
					return first == 0x55 ? 10 : 0;
				case BoardProtocol.V8:
					// 0x55, device ID, code, length, sector, page, offset, [data,] two checksum digits;
					// only a write carries its data.
					if (first != 0x55)
						return 0;
					return received.Count < 4 ? -1 : 9 + (received[2] == 0x57 ? received[3] : 0);
				default:
					return first == Ack ? 1 : first == 0x02 ? 10 : 0;
			}
		}

		/// <summary>
		/// What the board sends back for a frame, or null when it sends nothing.
		/// </summary>
		private byte[] Answer(byte[] f)
		{
			switch (protocol)
			{
				case BoardProtocol.AritechPrinter:
					if (!AritechFrame(f[3], Word(f, 5), f[7]).SequenceEqual(f))
						return null;
					return Bytewise(f[3] - 0x90, Word(f, 5), f[7], v => AritechFrame(f[3], Word(f, 5), v));
				case BoardProtocol.Galaxy:
					if (f[0] == 0x23)
						return f.Take(10).All(b => b == 0x23) && f[10] == 0x0A ? new[] { Ack } : null;
					if (f[0] == 0x4C)
						return f[1] == 0x30 && f[2] == 0x30 ? Bytewise(2, f[3] - 1, 0, null) : null;
					return Bytewise(f[0] == 0x52 ? 1 : 0, Word(f, 1), f[3], v => new[] { v, Ack });
				case BoardProtocol.GalaxySia:
				case BoardProtocol.GalaxySiaQuery:
					if (!SiaFrame(f[3], Word(f, 4), f[6]).SequenceEqual(f))
						return null;
					return Bytewise(Operation(f[3]), Word(f, 4), f[6], v => protocol == BoardProtocol.GalaxySia
						? new[] { v, Ack }
						: new[] { Ack }.Concat(SiaFrame(f[3], Word(f, 4), v)).Concat(new[] { Ack }).ToArray());
				case BoardProtocol.Polon4xxx:
					if (!PolonFrame(f[1], Word(f, 3), f[5], 0x01).SequenceEqual(f))
						return null;
					// The byte read goes in place of the frame's 0x01, where the controller takes it.
					return Bytewise(Operation(f[1]), Word(f, 3), f[5], v => new[] { Ack }.Concat(PolonFrame(f[1], Word(f, 3), f[5], v)).ToArray());
				case BoardProtocol.V8:
					return AnswerV8(f);
				default:
					return AnswerSintony(f);
			}
		}

		/// <summary>
		/// The byte-by-byte boards: operation 0 writes, 1 reads (its reply made from the byte read)
		/// and 2 lights the LED at the address; the others are acknowledged with 0x06.
		/// </summary>
		private byte[] Bytewise(int operation, int address, byte argument, Func<byte, byte[]> readReply)
		{
			switch (operation)
			{
				case 0:
					if (address < Memory.Length && address != BrokenAddress)
						Memory[address] = argument;
					return new[] { Ack };
				case 1:
					return readReply(address < Memory.Length ? Memory[address] : (byte)0xFF);
				case 2:
					LitLed = address;
					return new[] { Ack };
				default:
					return null;
			}
		}

		/// <summary>
		/// Galaxy SIA, Polon and Sintony codes: 0x5A writes, 0x4F reads, 0x4C lights.
		/// </summary>
		private static int Operation(byte code) => code == 0x5A ? 0 : code == 0x4F ? 1 : code == 0x4C ? 2 : -1;

		private byte[] AnswerSintony(byte[] f)
		{
			if (f.Length == 1)
			{
				// The host's 0x06 asks a Sintony board for its model; the next one is the receipt.
				modelSent = !modelSent && protocol == BoardProtocol.Sintony;
				return modelSent ? SintonyModel : null;
			}
			if (!SintonyFrame(f[3], Word(f, 4), f[6]).SequenceEqual(f))
				return null;
			var address = Word(f, 4);
			return Bytewise(Operation(f[3]), address, f[6], v => new[] { Ack }
				.Concat(SintonyFrame(0x00, address, address == SintonyModelAddress ? SintonyModelNumber : v)).ToArray());
		}

		/// <summary>
		/// The flash board: 0x4F unlocks the next erase (0x53 a sector, 0x45 all) or write (0x57),
		/// 0x52 reads a packet framed by 0x06, 0x4C lights; the others are acknowledged with 0x06 and
		/// the device ID.
		/// </summary>
		private byte[] AnswerV8(byte[] f)
		{
			var body = f.Skip(1).Take(f.Length - 3);
			var cks = body.Aggregate((x, b) => (byte)(x ^ b)).ToString("X2");
			if (f[1] != deviceId || f[f.Length - 2] != cks[0] || f[f.Length - 1] != cks[1])
				return null;
			var ack = new[] { Ack, deviceId };
			var address = f[4] * 0x10000 + f[5] * 0x100 + f[6];
			switch (f[2])
			{
				case 0x4F:
					unlocked = true;
					return ack;
				case 0x4C:
					LitLed = address;
					return ack;
				case 0x52:
					var length = f[3] == 0 ? 0x100 : f[3];
					return new[] { Ack }.Concat(Memory.Skip(address).Take(length)).Concat(new[] { Ack }).ToArray();
				case 0x53:
				case 0x45:
					if (!unlocked)
						return null;
					unlocked = false;
					var end = f[2] == 0x45 ? Memory.Length : Math.Min(address + 0x10000, Memory.Length);
					for (var i = address; i < end; i++)
						Memory[i] = 0xFF;
					return ack;
				case 0x57:
					if (!unlocked)
						return null;
					unlocked = false;
					// Programming flash only clears bits, so what is written lands as written only
					// on erased cells.
					for (var i = 0; i < f[3]; i++)
						if (address + i < Memory.Length && address + i != BrokenAddress)
							Memory[address + i] &= f[7 + i];
					return ack;
				default:
					return null;
			}
		}

		private static int Sum(params byte[] bytes) => bytes.Sum(b => b);

		private static int Word(byte[] f, int index) => f[index] << 8 | f[index + 1];

		private static byte[] AritechFrame(byte code, int address, byte argument)
		{
			var sum = Sum(code, (byte)(address >> 8), (byte)address, argument, 0x01);
			return new byte[] { 0x5E, 0x00, 0x00, code, 0x04, (byte)(address >> 8), (byte)address, argument, 0x01, (byte)(sum >> 8), (byte)sum };
		}

		private static byte[] SiaFrame(byte code, int address, byte argument)
		{
			var q = new List<byte> { 0xC6, 0x55, 0x05, code, (byte)(address >> 8), (byte)address, argument, 0x01 };
			q.Add(q.Aggregate((byte)0xFF, (x, b) => (byte)(x ^ b)));
			return q.ToArray();
		}

		private static byte[] PolonFrame(byte code, int address, byte argument, byte count)
		{
			var sum = Sum(code, (byte)(address >> 8), (byte)address, argument, count);
			return new byte[] { 0x55, code, code, (byte)(address >> 8), (byte)address, argument, count, 0x03, (byte)(sum >> 8), (byte)sum };
		}

		private static byte[] SintonyFrame(byte code, int address, byte argument)
		{
			var sum = Sum(code, (byte)(address >> 8), (byte)address, argument, 0x01);
			return new byte[] { 0x02, 0x55, 0x05, code, (byte)(address >> 8), (byte)address, argument, 0x01, (byte)(sum >> 8), (byte)sum };
		}
	}
}
