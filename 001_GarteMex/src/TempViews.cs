// TEMP: placeholders so the rest builds until the views and ModbusController land; this file is then deleted.
namespace GarteMex.Logic.Controllers { internal class ModbusController : GalaxyController { } }
