using System;
using System.Windows.Forms;

namespace Xt.Services.CommonDialogs
{
    /// <summary>
    /// Base class for all Xt common dialogs.
    /// </summary>
    /// <typeparam name="T">A <see cref="CommonDialog"/> type.</typeparam>
    internal abstract class XtCommonDialog<T> : ICommonDialog where T : CommonDialog
    {
        /// <summary>
        /// The dialog.
        /// </summary>
        protected readonly T dialog;

        /// <summary>
        /// Initializes a new instance of the <see cref="XtCommonDialog{T}"/> class.
        /// </summary>
        /// <param name="dialog">The <see cref="CommonDialog"/> type.</param>
        protected XtCommonDialog(T dialog)
        {
            // Every member forwards straight to the wrapped dialog, so it is required up front.
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }
            else
            {
                this.dialog = dialog;
            }
        }

        /// <summary>
        /// Gets or sets an arbitrary object to store user data with the dialog box.
        /// </summary>
        /// <value>
        /// The arbitrary object.
        /// </value>
        public object Tag { get { return dialog.Tag; } set { dialog.Tag = value; } }

        /// <summary>
        /// Resets the options for the dialog back to their default values.
        /// </summary>
        public void Reset()
        {
            // Restores the wrapped dialog's defaults.
            dialog.Reset();
        }

        /// <summary>
        /// Runs a common dialog box.
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowDialog()
        {
            // Blocks until the user closes the dialog. The result comes from the wrapped Windows
            // Forms dialog.
            return dialog.ShowDialog();
        }
    }
}
