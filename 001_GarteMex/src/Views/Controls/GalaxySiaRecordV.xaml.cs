using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for GalaxySiaRecordV
    /// </summary>
    public partial class GalaxySiaRecordV : UserControl
    {
        public GalaxySiaRecordV()
        {
            // Loads the XAML layout; named elements are null until it runs.
            InitializeComponent();
        }
    }
}
