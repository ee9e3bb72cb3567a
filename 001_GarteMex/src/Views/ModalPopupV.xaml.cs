using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Xt.Windows;

namespace GarteMex.Views
{
    /// <summary>
    /// ModalPopup.xaml의 상호 작용 논리
    /// </summary>
    public partial class ModalPopupV : XtWindow
    {
        /// <summary>
        /// Gap in device-independent units between the popup top and the owner or screen top.
        /// </summary>
        private const double TOP_OFFSET = 20.0;

        private bool closeCompleted = false;
        private bool closeStarted = false;
        private bool? dlgResult;

        public ModalPopupV()
        {
            InitializeComponent();
        }

        private void XtWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A maximized owner's Left and Top are not its on-screen position, so the popup is
            // centred on the primary screen.
            if (Owner.WindowState == WindowState.Maximized)
            {
                Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2.0;
                Top = TOP_OFFSET;
            }
            else
            {
                Left = Owner.Left + (Owner.Width - this.Width) / 2.0;
                Top = Owner.Top + TOP_OFFSET;
            }
        }

        private void XtWindow_Closing(object sender, CancelEventArgs e)
        {
            // The first close is vetoed so the OnClosing storyboard can play; the Completed
            // handler sets the flag and closes again, and that close passes. A close requested
            // while the storyboard plays is vetoed and keeps the first result.
            if (!closeCompleted && closeStarted)
            {
                e.Cancel = true;
            }
            else if (!closeCompleted)
            {
                closeStarted = true;
                Storyboard storyboard = FindResource("OnClosing") as Storyboard;
                storyboard.Completed += (s, a) =>
                {
                    closeCompleted = true;

                    if (dlgResult.HasValue)
                        DialogResult = dlgResult;
                    else
                        Close();
                };
                storyboard.Begin();

                // Captured before vetoing; setting it again in Completed closes the dialog with
                // the same result, otherwise plain Close is used.
                dlgResult = DialogResult;
                e.Cancel = true;
            }
        }
    }
}
