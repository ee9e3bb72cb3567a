using System;
using System.Windows;

using Xt.Services;


namespace Xt.Mvvm
{
	/// <summary>
	/// Represents an abstract class to be extended by any ViewModel opened as a dialog.
	/// </summary>
	public abstract class DialogViewModel : ViewModel
	{

		/// <summary>
		/// Gets a value indicating the result of the <see cref="DialogViewModel"/>
		/// being shown, to be used when the DialogViewModel is being shown.
		/// </summary>
		public bool? DialogResult
		{
			get { return _dialogResult; }
			set
			{
				// The notification is raised only on an actual change, so a bound DialogCloser
				// sees each new value once.
				if (_dialogResult != value)
				{
					_dialogResult = value;
					OnPropertyChanged("DialogResult");
				}
			}
		}
		
		private bool? _dialogResult;


		/// <summary>
		/// Occurs when the <see cref="DialogViewModel" /> requests to be closed.
		/// </summary>
		public event System.Action RequestClose;



		/// <summary>
		/// Raises the <see cref="RequestClose"/> event.
		/// </summary>
		protected void Close()
		{
			// Does nothing when no view has subscribed.
			RequestClose?.Invoke();
		}
	}
}
