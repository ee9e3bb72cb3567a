/*
 * Holds a device id edited in a dialog and closes it with a true result on OK.
 */
using System.Windows.Input;
using Xt.Mvvm;

namespace GarteMex.ViewModels
{
    public class ControllerConfigurationVM : DialogViewModel
    {
        #region Variables

        private readonly RelayCommand okCmd;

        /// <summary>
        /// A byte, so the value is limited to 0 through 255.
        /// </summary>
        private byte deviceId;

        #endregion

        #region Properties

        public ICommand OkCmd => okCmd;

        public byte DeviceId
        {
            get { return deviceId; }
            set
            {
                deviceId = value;
                // The name passed here must match the property name, or bound views stop updating
                // after a rename.
                OnPropertyChanged("DeviceId");
            }
        }

        #endregion

        #region Constructors

        public ControllerConfigurationVM() : base()
        {
            okCmd = new RelayCommand(Ok);
        }

        #endregion

        #region Methods

        private void Ok(object parameter)
        {
            DialogResult = true;
        }

        #endregion
    }
}
