/*
 * Base for progress dialogs: holds Status, Progress and IsIndeterminate for binding, plus a Cancel
 * command. Cancelling runs the overridable OnCancelling, which can stop the immediate close by
 * setting e.Cancel.
 */
namespace GarteMex.ViewModels
{
    using Xt.Mvvm;
    using Xt.Services;

    public abstract class ProgressVM : DialogViewModel
    {
        #region Fields

        protected readonly IMessageService msgSrvc;

        private readonly RelayCommand cancelCmd;
        #endregion

        #region Binding properties

        public System.Windows.Input.ICommand CancelCmd => cancelCmd;

        private string status = string.Empty;
        public string Status
        {
            get { return status; }
            protected set
            {
                // Setters skip the notification when the value is unchanged.
                if (value == status) return;
                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        private int progress;
        public int Progress
        {
            get { return progress; }
            protected set
            {
                if (value == progress) return;
                progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        private bool isIndeterminate = false;
        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            protected set
            {
                if (value == isIndeterminate) return;
                isIndeterminate = value;
                OnPropertyChanged(nameof(IsIndeterminate));
            }
        }
        #endregion

        #region Constructors

        public ProgressVM()
        {
            msgSrvc = GetService<IMessageService>();
            // CanCancel reads canCancel, which starts true and is cleared on the first cancel.
            cancelCmd = new RelayCommand(Cancel, CanCancel);
        }
        #endregion

        #region Protected methods

        protected virtual void OnCancelling(System.ComponentModel.CancelEventArgs e)
        {
            canCancel = false;      // To avoid double-cancel
            Status = Xt.Properties.Resources.Cancelling;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Closes at once unless an override of OnCancelling set e.Cancel, in which case the
        /// subclass must close the dialog itself later.
        /// </summary>
        private void Cancel(object parameter)
        {
            var e = new System.ComponentModel.CancelEventArgs();
            OnCancelling(e);
            if (!e.Cancel) Close();
        }

        private bool CanCancel(object parameter) => canCancel;
        private bool canCancel = true;
        #endregion
    }
}
