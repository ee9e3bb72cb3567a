using Xt.Mvvm;
using System;
using System.Windows;
using System.Windows.Data;

namespace Xt.Windows
{
    /// <summary>
    /// Base class for all Xt windows.
    /// </summary>
    public class XtWindow : Window
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="XtWindow"/> class.
        /// </summary>
        public XtWindow()
        {
            // Sets the window language.
            var binding = new Binding("Language");
            // Every XtWindow binds to the one WindowManager, so a single notification updates the
            // language of all of them.
            binding.Source = WindowManager.Instance;
            SetBinding(LanguageProperty, binding);

            // Sets the binding of DialogCloser.DialogResult that allows closing the DialogBox on observable object DialogViewModel.
            var binding2 = new Binding("DialogResult");
            // With no Source set, this binds to DialogResult on the window's DataContext and
            // follows it when the DataContext changes.
            SetBinding(DialogCloser.DialogResultProperty, binding2);

            // Sets the window close action.
            _requestClose = new Action(() => Close());

            // Adds event handler for DialogViewModel property changes in window DataContext.
            DataContextChanged += OnDataContextChanged;
        }
        #endregion

        #region Fields
        /// <summary>
        /// One delegate instance is kept so the same reference can be removed from the old view
        /// model. A new lambda each time would not unsubscribe.
        /// </summary>
        private readonly Action _requestClose;
        #endregion

        #region Helpers
        /// <summary>
        /// Moving the handler along with the DataContext stops a previous view model from closing
        /// this window.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Remove handler for old view model.
            if (e.OldValue is DialogViewModel)
            {
                ((DialogViewModel)e.OldValue).RequestClose -= _requestClose;
            }

            // Handler for new view model.
            if (e.NewValue is DialogViewModel)
            {
                ((DialogViewModel)e.NewValue).RequestClose += _requestClose;
            }
        }
        #endregion
    }
}
