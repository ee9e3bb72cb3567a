/*
 * Registers an attached boolean IsReadOnly flag, false by default. When a grid has
 * AllowReadOnlyCells on, DataGridHelper reads this flag from the parent of the editing element and
 * cancels the edit if it is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xt.Helpers
{
    public static class DataGridCellHelper
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(DataGridCellHelper));

        public static bool GetIsReadOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsReadOnlyProperty);
        }

        public static void SetIsReadOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(IsReadOnlyProperty, value);
        }
    }
}
