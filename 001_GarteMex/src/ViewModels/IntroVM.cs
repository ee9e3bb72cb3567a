/*
 * Start screen view model with three commands (new, open and read from a controller) that pass
 * their command parameter on to matching events. The owner subscribes to those events and does the
 * work, and a command whose event has no subscriber does nothing.
 */
using System;
using Xt.Collections;
using Xt.Mvvm;

using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using GarteMex.Logic.Controls;
using GarteMex.Properties;
using GarteMex.Logic.Records;
using GarteMex.ViewModels.Controls;
using GarteMex.Logic;

namespace GarteMex.ViewModels
{
    public class IntroVM : ViewModel
    {
        private readonly RelayCommand newCmd;
        private readonly RelayCommand openCmd;
        private readonly RelayCommand readControlCmd;

        public ICommand NewCmd => newCmd;

        public ICommand OpenCmd => openCmd;

        public ICommand ReadControlCmd => readControlCmd;

        public event Action<object> RequestNew;
        public event Action<object> RequestOpen;
        public event Action<object> RequestReadControl;

        public IntroVM()
        {
            // The lambdas route each command to a protected method, so a subclass can override
            // nothing but can call these methods directly.
            newCmd = new RelayCommand((object p) => New(p));
            openCmd = new RelayCommand((object p) => Open(p));
            readControlCmd = new RelayCommand((object p) => ReadControl(p));
        }

        protected void New(object param)
        {
            // The parameter is passed on unchanged, whatever the binding sends.
            RequestNew?.Invoke(param);
        }

        protected void Open(object param)
        {
            RequestOpen?.Invoke(param);
        }

        protected void ReadControl(object param)
        {
            RequestReadControl?.Invoke(param);
        }
    }
}
