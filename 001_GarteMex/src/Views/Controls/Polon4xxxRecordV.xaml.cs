using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for Polon4xxxRecordV
    /// </summary>
    public partial class Polon4xxxRecordV : UserControl
    {
        public Polon4xxxRecordV()
        {
            // Creates the elements from the XAML; nothing named exists before this.
            InitializeComponent();
        }
    }
}
