using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for SintonyPelcoRecordV
    /// </summary>
    public partial class SintonyPelcoRecordV : UserControl
    {
        public SintonyPelcoRecordV()
        {
            // Loads the XAML-declared layout; named elements are available only afterwards.
            InitializeComponent();
        }
    }
}
