using System.Windows;

namespace GarteMex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Xt.XtApp
    {
    }
}
