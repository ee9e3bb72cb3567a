/*
 * Lists every ControlType value for the user to choose from and confirms the dialog with a true
 * result on OK; the chosen value is not kept in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GarteMex.Logic.Controls;
using Xt.Mvvm;

namespace GarteMex.ViewModels
{
    /// <summary>
    /// ViewModel of <see cref="Views.ChooseControllerV"/>
    /// </summary>
    public class ChooseControllerVM : DialogViewModel
    {
        #region Variables

        /// <summary>
        /// Enum.GetValues yields the members sorted by their underlying numeric values, so the list
        /// follows that order, not the declaration order.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<ControlType> controlTypes = Enum.GetValues(typeof(ControlType)).Cast<ControlType>();

        private readonly RelayCommand okCmd;

        #endregion

        #region Properties


        public IEnumerable<ControlType> ControlTypes => controlTypes;

        public ICommand OkCmd => okCmd;

        #endregion

        #region Constructors

        public ChooseControllerVM() : base()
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
