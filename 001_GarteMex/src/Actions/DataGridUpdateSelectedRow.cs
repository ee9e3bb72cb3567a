/*
 * Pushes pending edits in the target DataGrid's selected row to their binding sources by updating
 * that row's BindingGroup. It does nothing when there is no target or no generated row container.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Microsoft.Xaml.Behaviors.Media;

namespace GarteMex.Actions
{
    public class DataGridUpdateSelectedRow : TargetedTriggerAction<DataGrid>
    {
        protected override void Invoke(object parameter)
        {
            if (Target == null) return;
            
            var row = (DataGridRow)Target.ItemContainerGenerator.ContainerFromItem(Target.SelectedItem);
            if (row == null) return;
            row.BindingGroup.UpdateSources();
        }
    }
}
