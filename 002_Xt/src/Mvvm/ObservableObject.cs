using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Xt.Mvvm
{
	/// <summary>
	/// Represents an abstract class to be extended by classes that offer property change notification.
	/// </summary>
	public abstract class ObservableObject : INotifyPropertyChanged
	{

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the <see cref="PropertyChanged" /> event.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// With CallerMemberName, the name defaults to the property that made the call.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Sets the property to the specified value and raises a notification.
		/// </summary>
		protected virtual bool SetProperty<T>(ref T storage, T value,
			[CallerMemberName] string propertyName = null)
		{
			// Equal values under the type's default comparer change nothing and raise no
			// notification. The return value tells the caller which case happened.
			if (EqualityComparer<T>.Default.Equals(storage, value))
			{
				return false;
			}

			storage = value;
			OnPropertyChanged(propertyName);
			return true;
		}
	}
}
