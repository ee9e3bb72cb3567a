/*
 * Creates an IController for a given ControlType.
 */
using GarteMex.Logic.Controls;

namespace GarteMex.Logic.Controllers
{
    public interface IControllerFactory
    {
        IController CreateController(ControlType controlType);
    }
}
