using System.Windows.Controls;

namespace GarteMex.Views
{
    /// <summary>
    /// EnterControllerPinV.xaml의 상호 작용 논리
    /// </summary>
    public partial class EnterControllerPinV : UserControl
    {
        public EnterControllerPinV()
        {
            // Builds the elements from the XAML before anything uses them.
            InitializeComponent();
        }
    }
}
