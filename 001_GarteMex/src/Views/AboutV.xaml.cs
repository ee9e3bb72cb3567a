using System.Windows;

namespace GarteMex.Views
{
    /// <summary>
    /// About window.xaml의 상호 작용 논리
    /// </summary>
    public partial class AboutV : Window
    {
        public AboutV()
        {
            // Builds the window's XAML elements; must run before anything uses them.
            InitializeComponent();
        }
    }
}
