/*
 * Runs a controller operation behind a progress dialog: connect if needed, call the supplied
 * method, then close with the transferred data. Execute starts either ConnectAsync or the method;
 * the controller's completion events then decide the result, and each of them ends through
 * ReleaseClose, which unsubscribes from the controller and sets DialogResult. Cancel asks the
 * controller to stop and waits for the matching completion event instead of closing at once.
 */
namespace GarteMex.ViewModels
{
    using System;
    using System.ComponentModel;
    using Xt;
    using Xt.Events;
    using Logic.Controllers;

    public class TransferVM : ProgressVM, ISubscriber
    {
        #region Fields

        private readonly IController controller;

        /// <summary>
        /// method is called once the controller is connected, and the dialog then waits for
        /// TransferCompleted; caption is shown as Status while it runs.
        /// </summary>
        private readonly Action<IController> method;
        private readonly string caption;
        /// <summary>
        /// Set on cancel so a connect that completes afterwards does not go on to call method.
        /// </summary>
        private bool cancelling;
        #endregion

        #region Binding properties

        public byte[] Data { get; private set; }
        #endregion

        #region Constructors

        public TransferVM(IController controller, Action<IController> method = null, string caption = null)
        {
            if (controller == null) throw new ArgumentNullException(nameof(controller));
            this.controller = controller;
            this.method = method;
            this.caption = caption;
            // These handlers are removed by Unsubscribe, which ReleaseClose calls on each
            // completion path.
            this.controller.ConnectCompleted += controller_ConnectCompleted;
            this.controller.TransferProgressChanged += controller_TransferProgressChanged;
            this.controller.TransferCompleted += controller_TransferCompleted;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// A disconnected controller first shows an indeterminate search status until
        /// ConnectCompleted arrives; a connected one goes straight to the method.
        /// </summary>
        public void Execute()
        {
            if (controller.State == ControllerState.Disconnected)
            {
                IsIndeterminate = true;
                Status = Properties.Resources.SearchingForController;
                controller.ConnectAsync();
            }
            else
            {
                ExecuteMethod();
            }
        }
        #endregion

        #region ProgressVM overrides

        protected override void OnCancelling(CancelEventArgs e)
        {
            base.OnCancelling(e);
            cancelling = true;
            // Before a connection exists only the connect can be stopped, so the cancel call
            // depends on the controller state.
            if (controller.State == ControllerState.Disconnected) controller.CancelConnectAsync();
            else controller.CancelTransferAsync();
            // Setting e.Cancel keeps the dialog open; it closes when the controller reports the
            // cancelled connect or transfer.
            e.Cancel = true;
        }
        #endregion

        #region Private methods

        private void ExecuteMethod()
        {
            if (method != null)
            {
                IsIndeterminate = false;
                Status = caption;
                method(controller);
            }
            else
            {
                // With no method there is nothing to transfer, so the dialog closes as successful
                // with Data left null.
                ReleaseClose(true);
            }
        }
        #endregion

        #region Controller event handlers

        private void controller_ConnectCompleted(object sender, ConnectCompletedEventArgs e)
        {
            // Cancelled is checked before Error, so a cancelled connect shows no message; a connect
            // that completed after the user cancelled ends the same way, without the transfer.
            if (e.Cancelled || cancelling)
            {
                ReleaseClose(false);
            }
            else
            {
                if (e.Error != null)
                {
                    Logger.Error("Connect controller failed", e.Error);
                    msgSrvc.ShowExclamation(Properties.Resources.ErrorDuringControllerConnect);
                    ReleaseClose(false);
                    return;
                }
                if (e.Connected)
                {
                    ExecuteMethod();
                }
                else
                {
                    msgSrvc.ShowExclamation(Properties.Resources.NoControllerDetected);
                    ReleaseClose(false);
                }
            }
        }

        private void controller_TransferProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
        }

        private void controller_TransferCompleted(object sender, TransferCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                ReleaseClose(false);
            }
            else
            {
                if (e.Error != null)
                {
                    Logger.Error("Data transfer failed", e.Error);
                    msgSrvc.ShowError(Properties.Resources.ErrorDuringDataTransfer);
                    ReleaseClose(false);
                    return;
                }
                // Data is set before DialogResult so it is in place when the caller sees the true
                // result.
                Data = e.Result;
                ReleaseClose(true);
            }
        }

        private void ReleaseClose(bool result)
        {
            // Unsubscribe comes first so no further controller event reaches this dialog after its
            // result is set.
            Unsubscribe();
            DialogResult = result;
        }

        public void Unsubscribe()
        {
            controller.ConnectCompleted -= controller_ConnectCompleted;
            controller.TransferProgressChanged -= controller_TransferProgressChanged;
            controller.TransferCompleted -= controller_TransferCompleted;
        }
        #endregion
    }
}
