/*
 * Checks Xt's Modbus master and IpTransport without a network: FakeConnection records every frame
 * the master writes and pushes bytes back through OnDataReceived as if a slave had sent them. The
 * request tests compare whole frames byte for byte. Exchange feeds answers in two pieces to
 * exercise reassembly, parsing, exception responses and rejected answers. Retries and single
 * completion are checked through the transaction's timeout and OnComplete. The remaining tests
 * cover Buffer's byte order and shifting, reopening a real TcpConnection on loopback, closing it
 * from its own read handler, and coil bit packing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xt.Protocols.Modbus;
using Xt.Protocols.Modbus.Connections;
using Xt.Protocols.Modbus.Errors;
using Xt.Protocols.Modbus.Messages;
using Xt.Protocols.Modbus.Transports;
using Xunit;
using Buffer = Xt.Data.Buffer;

namespace GarteMex.Tests
{
	/// <summary>
	/// Xt's Modbus master over an IpTransport: the frames it sends and how it parses what comes back.
	/// </summary>
	public class ModbusTests
	{
		/// <summary>
		/// Test connection: keeps a copy of each frame written and hands the transport bytes as if
		/// a slave had sent them.
		/// </summary>
		private class FakeConnection : Connection
		{
			/// <summary>
			/// Locked in Write because the retry test polls the count from another thread while the
			/// master may still be sending.
			/// </summary>
			public readonly List<byte[]> Written = new List<byte[]>();
			/// <summary>
			/// Sends each frame straight back, as a slave answers Write Single Coil.
			/// </summary>
			public bool Echo;
			public override bool IsOpen => true;
			public override Task OpenAsync() => Task.CompletedTask;
			public override void Close() { }
			public override void Dispose() { }
			/// <summary>
			/// With Echo set, Receive runs inside Write itself, so the answer is fed back during
			/// the send.
			/// </summary>
			public override void Write(in Buffer buffer)
			{
				lock (Written) Written.Add(buffer.ToArray());
				if (Echo) Receive(buffer.ToArray());
			}
			public void Receive(params byte[] bytes) => OnDataReceived(new Buffer(bytes));
		}

		private static Master CreateMaster(FakeConnection connection) =>
			new Master(new MasterOptions { Transport = new IpTransport(connection) });

		/// <summary>
		/// WriteSingleCoil 0x0103 on gives length 6 = unit 1 + function 1 + address 2 + value 2,
		/// and 0xFF 0x00 for on. WriteMultipleRegisters gives 11 = 1 + 1 + address 2 + count 2 +
		/// byte count 1 + four data bytes.
		/// </summary>
		public static TheoryData<Func<Master, TransactionOptions, Transaction>, byte[]> Requests => new TheoryData<Func<Master, TransactionOptions, Transaction>, byte[]>
		{
			// Transaction id 1, protocol 0, length (unit + PDU), default unit 1, then the PDU.
			{ (m, o) => m.WriteSingleCoil(0x0103, true, o), new byte[] { 0, 1, 0, 0, 0, 6, 1, 0x05, 0x01, 0x03, 0xFF, 0x00 } },
			{ (m, o) => m.ReadCoils(0x13, 10, o), new byte[] { 0, 1, 0, 0, 0, 6, 1, 0x01, 0x00, 0x13, 0x00, 0x0A } },
			{ (m, o) => m.ReadInputRegisters(8, 2, o), new byte[] { 0, 1, 0, 0, 0, 6, 1, 0x04, 0x00, 0x08, 0x00, 0x02 } },
			{ (m, o) => m.WriteMultipleRegisters(1, new ushort[] { 0x000A, 0x0102 }, o),
				new byte[] { 0, 1, 0, 0, 0, 11, 1, 0x10, 0x00, 0x01, 0x00, 0x02, 0x04, 0x00, 0x0A, 0x01, 0x02 } },
		};

		[Theory]
		[MemberData(nameof(Requests))]
		public void Request_IsSentAsOneFrame(Func<Master, TransactionOptions, Transaction> request, byte[] frame)
		{
			var connection = new FakeConnection();
			using (var master = CreateMaster(connection))
			{
				// No answer is fed back; only the frame written is checked, and Assert.Single also
				// fails if the master sent it twice.
				request(master, new TransactionOptions { Timeout = TimeSpan.FromSeconds(5) });

				Assert.Equal(frame, Assert.Single(connection.Written));
			}
		}

		[Fact]
		public void Retry_ResendsTheFrameUnderTheNextTransactionId()
		{
			var connection = new FakeConnection();
			using (var master = CreateMaster(connection))
			{
				// No answer comes, so after 50 ms the single allowed retry writes a second frame.
				master.WriteSingleCoil(3, true, new TransactionOptions { Timeout = TimeSpan.FromMilliseconds(50), MaxRetries = 1 });

				Assert.True(SpinWait.SpinUntil(() => connection.Written.Count == 2, 5000));
				// Only the first two bytes, the transaction id, may differ: 0,1 becomes 0,2, while
				// protocol, length, unit and PDU stay the same.
				Assert.Equal(new byte[] { 0, 2 }, connection.Written[1].Take(2));
				Assert.Equal(connection.Written[0].Skip(2), connection.Written[1].Skip(2));
			}
		}

		[Fact]
		public void AnswerComingAtOnce_CompletesTheTransactionOnce()
		{
			// A slave answers Write Single Coil with the request's own bytes, so echoing is a
			// valid answer.
			var connection = new FakeConnection { Echo = true };
			using (var master = CreateMaster(connection))
			{
				int completions = 0;
				master.WriteSingleCoil(3, true, new TransactionOptions
				{
					Timeout = TimeSpan.FromMilliseconds(50),
					OnComplete = (e, r) => Interlocked.Increment(ref completions)
				});

				// Long past the timeout: a timer still running would fail and resend it.
				Thread.Sleep(300);
				Assert.Equal(1, completions);
				Assert.Single(connection.Written);
			}
		}

		/// <summary>
		/// Sends Write Single Coil 3 on and feeds the transport the slave's frame in two pieces, as
		/// TCP may deliver it; returns how the transaction completed.
		/// </summary>
		private static (Exception, Response) Exchange(params byte[] answer)
		{
			// A fresh master per call, so every answer here must carry transaction id 1.
			var connection = new FakeConnection();
			using (var master = CreateMaster(connection))
			using (var completed = new ManualResetEventSlim())
			{
				(Exception, Response) result = (null, null);
				// MaxRetries 0 and a 5 s timeout, so any error seen comes from parsing the answer
				// and not from a resend.
				master.WriteSingleCoil(3, true, new TransactionOptions
				{
					Timeout = TimeSpan.FromSeconds(5),
					MaxRetries = 0,
					OnComplete = (e, r) => { result = (e, r); completed.Set(); }
				});
				// The first five bytes end inside the MBAP header (transaction id, protocol and
				// only the high byte of the length), so the transport has to wait for the rest
				// before it can frame the answer.
				connection.Receive(answer.Take(5).ToArray());
				connection.Receive(answer.Skip(5).ToArray());
				Assert.True(completed.Wait(5000));
				return result;
			}
		}

		[Fact]
		public void Response_IsParsedIntoTheRequestsResponse()
		{
			// The same bytes as the request: address 0x0003 and 0xFF00, so the response should
			// read back as coil 3 on.
			var (error, response) = Exchange(0, 1, 0, 0, 0, 6, 1, 0x05, 0x00, 0x03, 0xFF, 0x00);

			Assert.Null(error);
			var coil = Assert.IsType<WriteSingleCoilResponse>(response);
			Assert.Equal(3, coil.Address);
			Assert.True(coil.State);
		}

		[Fact]
		public void ExceptionResponse_CarriesFunctionAndExceptionCode()
		{
			// Function 0x85 is 0x05 with its high bit set, marking an exception response, followed
			// by exception code 1.
			var (error, response) = Exchange(0, 1, 0, 0, 0, 3, 1, 0x85, 0x01);

			Assert.Null(error);
			var exception = Assert.IsType<ExceptionResponse>(response);
			Assert.True(exception.IsException);
			Assert.Equal(5, exception.FunctionCode);
			Assert.Equal(1, exception.ExceptionCode);
		}

		[Theory]
		// Too short for a Write Single Coil response.
		[InlineData(typeof(ArgumentException), new byte[] { 0, 1, 0, 0, 0, 3, 1, 0x05, 0x00 })]
		// Answered by another unit than the one asked.
		[InlineData(typeof(InvalidResponseDataException), new byte[] { 0, 1, 0, 0, 0, 6, 2, 0x05, 0x00, 0x03, 0xFF, 0x00 })]
		public void BadResponse_EndsTheTransactionWithAnError(Type errorType, byte[] answer)
		{
			// Each bad answer comes back as the error with no Response, not as a throw from
			// Exchange.
			var (error, response) = Exchange(answer);

			Assert.IsType(errorType, error);
			Assert.Null(response);
		}

		[Theory]
		[InlineData(false, new byte[] { 0xAA, 0x12, 0x34 })]
		[InlineData(true, new byte[] { 0xAA, 0x34, 0x12 })]
		public void Buffer_WritesAndReadsUInt16AtTheOffset(bool littleEndian, byte[] bytes)
		{
			// Byte 0 is a marker that must survive, showing that the write lands at offset 1 only.
			var buffer = new Buffer(new byte[] { 0xAA, 0, 0 });

			// 0x1234 big-endian gives 0x12 then 0x34; little-endian swaps them.
			buffer.WriteUInt16(0x1234, 1, littleEndian);

			Assert.Equal(bytes, buffer.ToArray());
			Assert.Equal(0x1234, buffer.ReadUInt16(1, littleEndian));
		}

		[Fact]
		public void Buffer_ShiftBytesGivesTheBytesItRemoves()
		{
			var buffer = new Buffer(new byte[] { 1, 2, 3, 4 });

			// The two leading bytes are returned and removed, so the buffer keeps only 3 and 4.
			Assert.Equal(new byte[] { 1, 2 }, buffer.ShiftBytes(2).ToArray());
			Assert.Equal(new byte[] { 3, 4 }, buffer.ToArray());
		}

		/// <summary>
		/// A TcpConnection opens again after an open that failed and after a close.
		/// </summary>
		[Fact]
		public void TcpConnection_OpensAgainAfterAFailedOpenAndAfterAClose()
		{
			// Port 0 lets the OS pick a free port; stopping the listener leaves that port with
			// nothing listening, so the first open must fail.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			using (var connection = new TcpConnection("localhost", port))
			{
				Assert.ThrowsAny<SocketException>(() => connection.OpenAsync().GetAwaiter().GetResult());

				// A new listener on the same port lets the same connection object try again after
				// its failed open.
				listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
				try
				{
					connection.OpenAsync().Wait(5000);
					Assert.True(connection.IsOpen);
					// Close and then open again on the same object, to check it can be reused
					// after a close.
					connection.Close();
					Assert.False(connection.IsOpen);
					connection.OpenAsync().Wait(5000);
					Assert.True(connection.IsOpen);
				}
				finally
				{
					listener.Stop();
				}
			}
		}

		/// <summary>
		/// Close called by a DataReceived handler, on the connection's read thread, returns and
		/// closes.
		/// </summary>
		[Fact]
		public void TcpConnection_ClosesFromItsDataReceivedHandler()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var connection = new TcpConnection("localhost", (ushort)((IPEndPoint)listener.LocalEndpoint).Port);
				var closed = new ManualResetEventSlim();
				// Close is called from the DataReceived handler, on the thread that delivered the
				// data.
				connection.DataReceived += (s, e) => connection.Close();
				connection.Closed += (s, e) => closed.Set();
				connection.OpenAsync().Wait(5000);
				using (var peer = listener.AcceptTcpClient())
				{
					peer.GetStream().Write(new byte[] { 1 }, 0, 1);

					// The bounded wait turns a Close that never returns on its own read thread
					// into a failure instead of a hung run.
					Assert.True(closed.Wait(5000), "Close did not return.");
					Assert.False(connection.IsOpen);
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void CoilStates_ArePackedFromTheFirstBytesLowestBitAndReadBack()
		{
			// Ten states: state 0 and state 2 set bits 0 and 2 of the first byte (0x05), and state
			// 9 sets bit 1 of the second byte (0x02).
			var states = new[] { true, false, true, false, false, false, false, false, false, true };

			Buffer buffer = new ReadCoilsResponse(states).ToBuffer();

			// Function 0x01 and byte count 2 come before the two packed bytes.
			Assert.Equal(new byte[] { 0x01, 2, 0x05, 0x02 }, buffer.ToArray());
			// The two bytes carry 16 bit positions, so only the first ten states are compared.
			Assert.Equal(states, new ReadCoilsResponse(buffer).States.Take(states.Length));
		}
	}
}
