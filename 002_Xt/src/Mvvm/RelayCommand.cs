using System;
using System.Windows.Input;


namespace Xt.Mvvm
{
	/// <summary>
	/// Represents a command that will raise the <see cref="ICommand.CanExecuteChanged" />
	/// event and will invoke the specified <see cref="Action" /> specified
	/// when the <see cref="ICommand.Execute" /> method is called,
	/// </summary>
	public class RelayCommand : ICommand
	{

		#region Fields

		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		#endregion	// Fields


		/// <summary>
		/// Creates a new instance of <see cref="RelayCommand" /> with the specified
		/// <see cref="_execute" /> action.
		/// </summary>
		public RelayCommand(Action<object> execute) : this(execute, null)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="RelayCommand" /> with the specified
		/// <see cref="_execute" /> and <see cref="_canExecute" /> delegates.
		/// </summary>
		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			// Checked at construction, so Execute never calls a null delegate.
			if (execute == null)
			{
				throw new ArgumentNullException(nameof(execute));
			}

			_execute    = execute;
			_canExecute = canExecute;
		}

		#region Methods

		/// <summary>
		/// Defines the method that determines whether the command can execute in its current state.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			// With no predicate, the command can always execute.
			return _canExecute == null || _canExecute(parameter);
		}

		/// <summary>
		/// Occurs when changes occur that affect whether or not the command should execute.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			// Handlers are forwarded to CommandManager, which keeps them by weak reference and
			// re-queries on input events. Call CommandManager.InvalidateRequerySuggested to force
			// a re-check.
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		/// <summary>
		/// Defines the method to be called when the command is invoked.
		/// </summary>
		public void Execute(object parameter)
		{
			_execute(parameter);
		}
		#endregion	// Methods
	}

}
