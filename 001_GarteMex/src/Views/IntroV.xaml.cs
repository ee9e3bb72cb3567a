using System.Windows.Controls;

namespace GarteMex.Views
{
    /// <summary>
    /// IntroV.xaml의 상호 작용 논리
    /// </summary>
    public partial class IntroV : UserControl
    {
        public IntroV()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
