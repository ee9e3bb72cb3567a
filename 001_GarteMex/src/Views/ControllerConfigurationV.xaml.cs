using System.Windows.Controls;

namespace GarteMex.Views
{
    /// <summary>
    /// ControllerConfigurationV.xaml의 상호 작용 논리
    /// </summary>
    public partial class ControllerConfigurationV : UserControl
    {
        public ControllerConfigurationV()
        {
            // Creates the XAML-declared elements; must precede any access to them.
            InitializeComponent();
        }
    }
}
