using System.Windows.Controls;

namespace GarteMex.Views.Controls
{
    /// <summary>
    /// Interaction logic for ModbusRecordV
    /// </summary>
    public partial class ModbusRecordV : UserControl
    {
        public ModbusRecordV()
        {
            // Builds the XAML-declared elements; must precede any use of them.
            InitializeComponent();
        }
    }
}
