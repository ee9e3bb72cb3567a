using Xt.Services.Internal;

namespace Xt.Services
{
    /// <summary>
    /// Provides the classes that implements <see cref="Services"/> into the <see cref="ServiceContainer"/>.
    /// </summary>
    public static class ServiceInjector
    {
        /// <summary>
        /// Injects the services into the <see cref="ServiceContainer"/>.
        /// </summary>
        public static void InjectServices()
        {
            // Adds a new instance of DialogService.
            ServiceContainer.Instance.AddService<IDialogService>(new DialogService());

            // Adds a new instance of MessageService.
            ServiceContainer.Instance.AddService<IMessageService>(new MessageService());
        }
    }
}
