using System.Windows.Controls;

namespace GarteMex.Views
{
    /// <summary>
    /// ChooseControllerV.xaml의 상호 작용 논리
    /// </summary>
    public partial class ChooseControllerV : UserControl
    {
        public ChooseControllerV()
        {
            // Creates the XAML-declared elements; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
