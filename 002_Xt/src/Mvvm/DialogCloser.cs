using System.Windows;


namespace Xt.Mvvm
{
	/// <summary>
	/// Provides an attached property to set the <see cref="Window.DialogResult" /> automatically.
	/// </summary>
	public static class DialogCloser
	{
		/// <summary>
		/// Gets or sets an attached property to allow to bind the DialogClosure done
		/// within a ViewModel with the <see cref="Window.DialogResult" /> property.
		/// </summary>
		public static readonly DependencyProperty DialogResultProperty =
			DependencyProperty.RegisterAttached(
				"DialogResult",
				typeof(bool?),
				typeof(DialogCloser),
				new PropertyMetadata(DialogResultChanged));


		private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is Window window)
			{
				// Setting DialogResult closes a window shown with ShowDialog, and throws
				// InvalidOperationException on one that was not. Targets that are not windows are
				// ignored.
				window.DialogResult = e.NewValue as bool?;
			}
		}

		/// <summary>
		/// Sets the state of the <see cref="DialogResultProperty" /> attached property.
		/// </summary>
		public static void SetDialogResult(DependencyObject obj, bool? value)
		{
			obj.SetValue(DialogResultProperty, value);
		}
	}
}
