using Xt.Mvvm;

namespace GarteMex.Views
{
    /// <summary>
    /// MainV.xaml의 상호 작용 논리
    /// </summary>
    public partial class MainV : Xt.Windows.XtWindow
    {
        public MainV()
        {
            InitializeComponent();
        }
    }
}
