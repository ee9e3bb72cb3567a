using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarteMex.Logic.Controllers;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Processors;
using GarteMex.Logic.Records;
using GarteMex.Stubs;
using Xt.Events;
using Xunit;

namespace GarteMex.Tests
{
    /// <summary>
    /// The controllers against the board stand-in, as MainVM drives them: made by ControllerFactory,
    /// connected, then one transfer at a time. Run only through stubs/serial-line, and alone, as
    /// their replies are timed.
    /// </summary>
    [Collection(nameof(ControllerTests))]
    public class ControllerTests
    {
        private const byte DeviceId = 0x07;
        private static readonly TimeSpan TransferTimeout = TimeSpan.FromMinutes(10);

        static ControllerTests()
        {
            // A test waits on its thread while the controller's worker and its port's events each
            // take a pool thread; a starved pool would delay replies past the controllers' 1 s.
            ThreadPool.GetMinThreads(out var workers, out var ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 8), ports);
        }

        /// <summary>
        /// Each control type with the protocol its board speaks and the board's memory size.
        /// </summary>
        public static TheoryData<ControlType, BoardProtocol, int> Families => new TheoryData<ControlType, BoardProtocol, int>
        {
            { ControlType.AritechPrinter, BoardProtocol.AritechPrinter, AritechPrinterController.MemSize },
            { ControlType.GalaxyPrinter, BoardProtocol.Galaxy, GalaxyController.MemSize },
            { ControlType.GalaxySia, BoardProtocol.GalaxySia, GalaxySiaController.MEM_SIZE },
            { ControlType.GalaxySiaQuery, BoardProtocol.GalaxySiaQuery, GalaxySiaQueryController.MEM_SIZE },
            { ControlType.Polon4xxx, BoardProtocol.Polon4xxx, Polon4xxxController.MemSize },
            { ControlType.Polon4xxxTelsap, BoardProtocol.Polon4xxx, Polon4xxxController.MemSize },
            { ControlType.Sintony, BoardProtocol.Sintony, SintonyController.MEM_SIZE },
            { ControlType.SintonyPelco, BoardProtocol.SintonyPelco, SintonyPelcoController.MEM_SIZE },
            { ControlType.SintonyGravis, BoardProtocol.SintonyGravis, SintonyController.MEM_SIZE },
            { ControlType.Polon4xxxV8, BoardProtocol.V8, ControllerV8.MemSize }
        };

        [Theory]
        [MemberData(nameof(Families))]
        public void ControlIsWrittenReadBackAndLit(ControlType type, BoardProtocol protocol, int memorySize)
        {
            using (var board = new LedBoard(protocol, memorySize, DeviceId))
            {
                var control = ControlTests.CreateEdited(type);
                // A V8 board is written and read only within Polon4xxxV8Controller.MemoryMask, which
                // holds the first 1024 inputs, 8 control lines and 16 relay outputs.
                if (type == ControlType.Polon4xxxV8)
                    foreach (var record in control.Records.Cast<Polon4xxxRecord>())
                        record.Number = Math.Min(record.Number, (ushort)8);
                var processor = new ProcessorFactory().CreateProcessor(type);
                var image = processor.ProcessControl(control, CancellationToken.None);
                var controller = Connect(type);
                try
                {
                    Assert.Null(Transfer(controller, c => c.WriteDataAsync(image)).Error);
                    var read = Transfer(controller, c => c.ReadDataAsync());
                    Assert.Null(read.Error);
                    Assert.Equal(ControlTests.RecordsXml(control), ControlTests.RecordsXml(processor.ProcessData(read.Result)));

                    var ledNr = control.Records.Last().LedNr;
                    Assert.True(controller.LightUpLed((ushort)(ledNr - 1)));
                    Assert.Equal(ledNr - 1, board.LitLed);
                }
                finally
                {
                    Release(controller);
                }
            }
        }

        /// <summary>
        /// The test writes a pattern over the whole memory and reads it back: it passes on a good
        /// board, names the first address a board does not keep, and V8 boards can't be tested.
        /// </summary>
        [Theory]
        [InlineData(ControlType.GalaxyPrinter, BoardProtocol.Galaxy, GalaxyController.MemSize, -1, null)]
        [InlineData(ControlType.SintonyPelco, BoardProtocol.SintonyPelco, SintonyPelcoController.MEM_SIZE, 42, typeof(BrokenControllerException))]
        [InlineData(ControlType.Polon4xxxV8, BoardProtocol.V8, ControllerV8.MemSize, -1, typeof(NotSupportedException))]
        public void TestControllerChecksTheMemory(ControlType type, BoardProtocol protocol, int memorySize, int brokenAddress, Type error)
        {
            using (var board = new LedBoard(protocol, memorySize, DeviceId) { BrokenAddress = brokenAddress })
            {
                var controller = Connect(type);
                try
                {
                    var test = Transfer(controller, c => c.TestControllerAsync());
                    Assert.Equal(error, test.Error?.GetType());
                    if (test.Error is BrokenControllerException broken)
                    {
                        Assert.Equal((uint)brokenAddress, broken.MemoryAddress);
                        Assert.Equal((byte)(brokenAddress % 211), broken.ByteWritten);
                        Assert.Equal((byte)0xFF, broken.ByteReceived);
                    }
                }
                finally
                {
                    Release(controller);
                }
            }
        }

        /// <summary>
        /// The V8 memory mask lets the alarm-reset mask through at 0x40000, where the processor puts
        /// it, and a sector it leaves out whole (0x10000 to 0x1FFFF) keeps its data.
        /// </summary>
        [Fact]
        public void V8AlarmResetMaskIsWrittenAndReadBack()
        {
            using (var board = new LedBoard(BoardProtocol.V8, ControllerV8.MemSize, DeviceId))
            {
                const int maskAddress = 0x40000;
                board.Memory[0x10000] = 0x5A;
                var image = new ProcessorFactory().CreateProcessor(ControlType.Polon4xxxV8)
                    .ProcessControl(ControlTests.CreateEdited(ControlType.Polon4xxxV8), CancellationToken.None);
                var controller = Connect(ControlType.Polon4xxxV8);
                try
                {
                    Assert.Null(Transfer(controller, c => c.WriteDataAsync(image)).Error);
                    var read = Transfer(controller, c => c.ReadDataAsync());
                    Assert.Null(read.Error);
                    Assert.Equal(image.Skip(maskAddress).Take(0x10), read.Result.Skip(maskAddress).Take(0x10));
                    Assert.Equal(0x5A, board.Memory[0x10000]);
                }
                finally
                {
                    Release(controller);
                }
            }
        }

        [Fact]
        public void NoBoardAnsweringLeavesTheControllerDisconnected()
        {
            using (var board = new LedBoard(BoardProtocol.Galaxy, GalaxyController.MemSize) { AnswersLeft = 0 })
            {
                var controller = new ControllerFactory().CreateController(ControlType.GalaxyPrinter);
                try
                {
                    var connect = WhenConnected(controller);
                    Assert.Null(connect.Error);
                    Assert.False(connect.Connected);
                    Assert.Equal(ControllerState.Disconnected, controller.State);
                }
                finally
                {
                    Release(controller);
                }
            }
        }

        [Fact]
        public void DisconnectDuringATransferLeavesTheControllerDisconnected()
        {
            using (var board = new LedBoard(BoardProtocol.Galaxy, GalaxyController.MemSize, DeviceId))
            {
                var controller = Connect(ControlType.GalaxyPrinter);
                try
                {
                    board.AnswersLeft = 3;
                    Transfer(controller, c =>
                    {
                        c.ReadDataAsync();
                        // Disconnects while the read waits for an answer the board, now silent,
                        // does not give.
                        while (board.AnswersLeft > 0) Thread.Sleep(10);
                        Thread.Sleep(300);
                        c.Disconnect();
                    });

                    Assert.Equal(ControllerState.Disconnected, controller.State);
                }
                finally
                {
                    Release(controller);
                }
            }
        }

        /// <summary>
        /// The board goes silent after some answers of a read; once it answers again, a write on the
        /// same connection goes through.
        /// </summary>
        [Theory]
        [InlineData(ControlType.GalaxyPrinter, BoardProtocol.Galaxy, GalaxyController.MemSize, 10)]
        [InlineData(ControlType.Polon4xxxV8, BoardProtocol.V8, ControllerV8.MemSize, 3)]
        public void BoardGoingSilentMidReadFailsTheReadOnly(ControlType type, BoardProtocol protocol, int memorySize, int answers)
        {
            using (var board = new LedBoard(protocol, memorySize, DeviceId))
            {
                var controller = Connect(type);
                try
                {
                    board.AnswersLeft = answers;
                    Assert.IsType<TransferException>(Transfer(controller, c => c.ReadDataAsync()).Error);

                    board.AnswersLeft = -1;
                    var data = Enumerable.Range(0, 64).Select(i => (byte)(i * 3)).ToArray();
                    Assert.Null(Transfer(controller, c => c.WriteDataAsync(data)).Error);
                    Assert.Equal(data, board.Memory.Take(data.Length));
                }
                finally
                {
                    Release(controller);
                }
            }
        }

        /// <summary>
        /// Makes the controller as MainVM.VerifyController does and connects it.
        /// </summary>
        private static IController Connect(ControlType type)
        {
            var controller = new ControllerFactory().CreateController(type);
            controller.DeviceId = DeviceId;
            var connect = WhenConnected(controller);
            Assert.Null(connect.Error);
            Assert.True(connect.Connected);
            return controller;
        }

        private static ConnectCompletedEventArgs WhenConnected(IController controller)
        {
            // Only inside the harness is /dev/ttyS0 the stand-in's line and not this machine's
            // console.
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable(LedBoard.PortVariable)),
                $"{LedBoard.PortVariable} is not set: run the tests through stubs/serial-line.");
            SynchronizationContext.SetSynchronizationContext(null);
            var done = new TaskCompletionSource<ConnectCompletedEventArgs>();
            controller.ConnectCompleted += (s, e) => done.TrySetResult(e);
            controller.ConnectAsync();
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)), "Connect did not complete.");
            return done.Task.Result;
        }

        /// <summary>
        /// Starts a transfer as TransferVM does and waits for its TransferCompleted.
        /// </summary>
        private static TransferCompletedEventArgs Transfer(IController controller, Action<IController> method)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            var done = new TaskCompletionSource<TransferCompletedEventArgs>();
            TransferCompletedEventHandler completed = (s, e) => done.TrySetResult(e);
            controller.TransferCompleted += completed;
            method(controller);
            Assert.True(done.Task.Wait(TransferTimeout), "Transfer did not complete.");
            controller.TransferCompleted -= completed;
            return done.Task.Result;
        }

        private static void Release(IController controller)
        {
            controller.Disconnect();
            controller.Dispose();
        }
    }

    [CollectionDefinition(nameof(ControllerTests), DisableParallelization = true)]
    public class ControllerTestsCollection
    {
    }
}
