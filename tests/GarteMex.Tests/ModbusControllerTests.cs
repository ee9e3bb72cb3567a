using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using GarteMex.Logic.Controllers;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Processors;
using GarteMex.Stubs;
using Xt.Events;
using Xunit;

namespace GarteMex.Tests
{
	/// <summary>
	/// The Modbus controller as MainVM makes it, against the ModbusSlave stand-in on the loopback
	/// address at the controller's default port.
	/// </summary>
	public class ModbusControllerTests
	{
		private static ConnectCompletedEventArgs Connect(IController controller)
		{
			// The handler is attached before ConnectAsync, so a completion raised during that call
			// is not missed; TrySetResult ignores any second raise instead of throwing.
			var completed = new TaskCompletionSource<ConnectCompletedEventArgs>();
			controller.ConnectCompleted += (s, e) => completed.TrySetResult(e);
			controller.ConnectAsync();
			// Bounded at 5000 ms: on a timeout the assertion fails here rather than blocking on
			// Result below.
			Assert.True(completed.Task.Wait(5000));
			return completed.Task.Result;
		}

		[Fact]
		public void LightUpLed_TurnsTheSlavesCoilOn()
		{
			using (var slave = new ModbusSlave())
			using (var controller = new ControllerFactory().CreateController(ControlType.Modbus))
			{
				Assert.True(Connect(controller).Connected);
				Assert.Equal(ControllerState.Connected, controller.State);

				// The slave's coil 5 must turn on for LED 5 and its neighbour coil 4 must stay
				// off, so the LED number is used as the coil address unchanged.
				Assert.True(controller.LightUpLed(5));

				Assert.True(slave.Coils[5]);
				Assert.False(slave.Coils[4]);
				Assert.True(controller.Disconnect());
				Assert.Equal(ControllerState.Disconnected, controller.State);
			}
		}

		[Fact]
		public void ReadData_GivesTheImageTheProcessorTurnsInto128Records()
		{
			using (var slave = new ModbusSlave())
			using (var controller = new ControllerFactory().CreateController(ControlType.Modbus))
			{
				Assert.True(Connect(controller).Connected);
				var completed = new TaskCompletionSource<TransferCompletedEventArgs>();
				controller.TransferCompleted += (s, e) => completed.TrySetResult(e);

				// The read returns at once; the image arrives later as the Result of
				// TransferCompleted.
				controller.ReadDataAsync();

				Assert.True(completed.Task.Wait(5000));
				IControl control = new ProcessorFactory().CreateProcessor(ControlType.Modbus).ProcessData(completed.Task.Result.Result);
				Assert.Equal(128, control.Records.Count());
				Assert.Equal(ControllerState.Connected, controller.State);
			}
		}

		[Fact]
		public void Connect_WithNoSlaveListening_ReportsNoConnection()
		{
			using (var controller = new ControllerFactory().CreateController(ControlType.Modbus))
			{
				// No ModbusSlave is made here, so the connect fails and its SocketException
				// arrives as the event's Error, with the state left Disconnected.
				ConnectCompletedEventArgs e = Connect(controller);

				Assert.IsType<SocketException>(e.Error);
				Assert.Equal(ControllerState.Disconnected, controller.State);
			}
		}
	}
}
