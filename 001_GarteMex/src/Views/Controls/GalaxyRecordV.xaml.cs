using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for GalaxyRecordV
    /// </summary>
    public partial class GalaxyRecordV : UserControl
    {
        public GalaxyRecordV()
        {
            // Creates the XAML-declared elements; call before touching any named element.
            InitializeComponent();
        }
    }
}
