/*
 * Gives XAML a concrete, non-generic type for an observable list of columns.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Xt.Collections
{
    public class DataGridColumnCollection : ObservableCollection<DataGridColumn>
    {
    }
}
