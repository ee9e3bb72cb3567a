using Xt.Services;


namespace Xt.Mvvm
{
	/// <summary>
	/// Represents an abstract class to be extended by ViewModel classes.
	/// </summary>
	public abstract class ViewModel : ObservableObject
	{

		/// <summary>
		/// Gets the service with type <typeparamref name="TService" /> registered in the application.
		/// </summary>
		public TService GetService<TService>() where TService : class
		{
			// The service is looked up through the shared container on every call; nothing is
			// cached here.
			return ServiceContainer.Instance.GetService<TService>();
		}
	}
}
