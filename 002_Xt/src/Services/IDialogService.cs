using Xt.Services.CommonDialogs;

namespace Xt.Services
{
    /// <summary>
    /// Shows the view of a view model as a window, and creates the common dialogs.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the window of <paramref name="viewModel"/>, owned by the window of <paramref name="ownerViewModel"/>.
        /// </summary>
        void Show(object ownerViewModel, object viewModel);

        /// <summary>
        /// Shows the window of <paramref name="viewModel"/> as a modal dialog, owned by the window of <paramref name="ownerViewModel"/>.
        /// </summary>
        /// <returns>The dialog result.</returns>
        bool? ShowDialog(object ownerViewModel, object viewModel);

        /// <summary>
        /// Creates an open file dialog.
        /// </summary>
        IOpenFileDialog CreateOpenFileDialog();

        /// <summary>
        /// Creates a save file dialog.
        /// </summary>
        ISaveFileDialog CreateSaveFileDialog();

        /// <summary>
        /// Creates a print dialog.
        /// </summary>
        IPrintDialog CreatePrintDialog();
    }
}
