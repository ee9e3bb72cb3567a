/*
 * Lists the connection states a controller reports through IController.State.
 */
namespace GarteMex.Logic.Controllers
{
    public enum ControllerState
    {
        Disconnected,
        Connected,
        Transfering
    }
}
