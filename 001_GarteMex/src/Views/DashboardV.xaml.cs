using System.Windows.Controls;

namespace GarteMex.Views
{
    /// <summary>
    /// DashboardV.xaml의 상호 작용 논리
    /// </summary>
    public partial class DashboardV : UserControl
    {
        public DashboardV()
        {
            // Loads the XAML layout; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
