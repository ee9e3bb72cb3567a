using System.Collections.Generic;
using System.Windows.Input;
using Xt.Mvvm;

namespace GarteMex.ViewModels
{
    /// <summary>
    /// Dialog that collects the device PIN as bytes; OK only closes it with a true result.
    /// </summary>
    public class EnterControllerPinVM : DialogViewModel
    {
        private readonly RelayCommand okCmd;
        private IEnumerable<byte> controllerPin;

        public ICommand OkCmd => okCmd;

        public IEnumerable<byte> ControllerPin
        {
            get { return controllerPin; }
            set { controllerPin = value; OnPropertyChanged(nameof(ControllerPin)); }
        }

        public EnterControllerPinVM()
        {
            okCmd = new RelayCommand(Ok);
        }

        private void Ok(object parameter)
        {
            // The PIN is not checked here; the caller reads ControllerPin after the dialog returns
            // true.
            DialogResult = true;
        }
    }
}
