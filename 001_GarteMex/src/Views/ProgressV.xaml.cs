using System.Windows.Controls;

namespace GarteMex.Views
{
    /// <summary>
    /// ProgressV.xaml의 상호 작용 논리
    /// </summary>
    public partial class ProgressV : UserControl
    {
        public ProgressV()
        {
            InitializeComponent();
        }
    }
}
