/*
 * Holds the PIN typed in a dialog and closes it with a true result on OK.
 */
using System.Windows.Input;
using Xt.Mvvm;

namespace GarteMex.ViewModels
{
    /// <summary>
    /// ViewModel of <see cref="Views.EnterControllerPinV"/>
    /// </summary>
    public partial class EnterControllerPinVM : DialogViewModel
    {
        #region Variables

        private readonly RelayCommand okCmd;

        /// <summary>
        /// Stays null until the view writes to it, and is kept as plain text.
        /// </summary>
        private string pin;

        #endregion

        #region Properties

        public string Pin
        {
            get { return pin; }
            set
            {
                pin = value;
                OnPropertyChanged("Pin");
            }
        }


        public ICommand OkCmd => okCmd;

        #endregion

        #region Constructors

        public EnterControllerPinVM() : base()
        {
            okCmd = new RelayCommand(Ok);
        }

        #endregion

        #region Methods

        private void Ok(object parameter)
        {
            // No check is made on Pin, so an empty or null PIN still confirms the dialog.
            DialogResult = true;
        }

        #endregion
    }
}
