using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for AritechPrinterRecordV
    /// </summary>
    public partial class AritechPrinterRecordV : UserControl
    {
        public AritechPrinterRecordV()
        {
            // Builds the elements declared in the XAML; named elements exist only after this.
            InitializeComponent();
        }
    }
}
