using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for SintonyRecordV
    /// </summary>
    public partial class SintonyRecordV : UserControl
    {
        public SintonyRecordV()
        {
            // Builds the XAML elements; must run before any named element is used.
            InitializeComponent();
        }
    }
}
