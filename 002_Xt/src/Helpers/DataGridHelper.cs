/*
 * Adds attached properties to DataGrid for read-only cells, a two-way selected-items collection,
 * bindable column and row-rule lists, and row numbers in the row headers. Each property works
 * through its change callback, which hooks grid events or copies values into the grid. The
 * selection link is kept in a private attached property so that a later change can detach it.
 * Helpers at the end find rows and cells and walk the visual tree for the row-number refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Windows.Media;

using Xt.Behaviors;
using Xt.Collections;

namespace Xt.Helpers
{
    public static class DataGridHelper
    {
        #region AllowReadOnlyCells, IsReadOnly

        public static readonly DependencyProperty AllowReadOnlyCellsProperty =
            DependencyProperty.RegisterAttached("AllowReadOnlyCells", typeof(bool), typeof(DataGridHelper),
                new PropertyMetadata(OnAllowReadOnlyCellsChanged));

        public static bool GetAllowReadOnlyCells(DependencyObject obj)
        {
            return (bool) obj.GetValue(AllowReadOnlyCellsProperty);
        }

        public static void SetAllowReadOnlyCells(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowReadOnlyCellsProperty, value);
        }

        /// <summary>
        /// The callback runs only when the value really changes, so setting true twice adds the
        /// handler once. Setting false or clearing the property removes it.
        /// </summary>
        private static void OnAllowReadOnlyCellsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid != null)
            {
                if ((bool)e.NewValue)
                {
                    grid.PreparingCellForEdit += PreparingCellForEdit;
                }
                else
                {
                    grid.PreparingCellForEdit -= PreparingCellForEdit;
                }
            }
        }

        private static void PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var grid = sender as DataGrid;
            // The editing element's parent is checked for the IsReadOnly flag that
            // DataGridCellHelper defines. If the flag is set, the edit that is starting is
            // cancelled.
            if (grid != null && DataGridCellHelper.GetIsReadOnly(e.EditingElement.Parent))
            {
                grid.CancelEdit();
            }
        }

        #endregion

        #region SelectedItems

        /// <summary>
        /// Holds the live behavior for each grid so that the next change of SelectedItems can
        /// unsubscribe it.
        /// </summary>
        private static readonly DependencyProperty SelectedItemsBehaviorProperty =
            DependencyProperty.RegisterAttached("SelectedItemsBehavior", typeof(SelectedItemsBehavior), typeof(DataGridHelper));

        public static readonly DependencyProperty SelectedItemsProperty = 
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IXtCollection), typeof(DataGridHelper), new PropertyMetadata(OnSelectedItemsChanged));

        private static SelectedItemsBehavior GetSelectedItemsBehavior(DependencyObject obj)
        {
            return (SelectedItemsBehavior)obj.GetValue(SelectedItemsBehaviorProperty);
        }

        private static void SetSelectedItemsBehavior(DependencyObject obj, SelectedItemsBehavior value)
        {
            obj.SetValue(SelectedItemsBehaviorProperty, value);
        }

        public static IXtCollection GetSelectedItems(DependencyObject obj)
        {
            return (IXtCollection)obj.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DependencyObject obj, IXtCollection value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// The old link is always detached first, so a grid never keeps two behaviors. A new
        /// non-null collection creates a behavior that copies the collection into the grid at once.
        /// A null value leaves the old behavior stored but detached.
        /// </summary>
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid == null) return;

            var behavior = GetSelectedItemsBehavior(grid);
            if (behavior != null)
            {
                behavior.Unsubscribe();
            }

            if (e.NewValue != null)
            {
                behavior = new SelectedItemsBehavior(grid, (IXtCollection)e.NewValue);
                SetSelectedItemsBehavior(grid, behavior);
            }
        }

        #endregion

        #region Columns

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.RegisterAttached("Columns", typeof(ObservableCollection<DataGridColumn>), typeof(DataGridHelper),
                new PropertyMetadata(OnColumnsChanged));

        public static ObservableCollection<DataGridColumn> GetColumns(DependencyObject obj)
        {
            return (ObservableCollection<DataGridColumn>)obj.GetValue(ColumnsProperty);
        }

        public static void SetColumns(DependencyObject obj, ObservableCollection<DataGridColumn> value)
        {
            obj.SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// The grid's columns are cleared even when the new value is null. The collection's
        /// contents are copied once, with no change subscription, so columns added to it later
        /// reach the grid only if the property is set again.
        /// </summary>
        private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid == null) return;

            grid.Columns.Clear();

            if (e.NewValue != null)
            {
                foreach (var column in (ObservableCollection<DataGridColumn>)e.NewValue)
                {
                    grid.Columns.Add(column);
                }
            }
        }
        #endregion

        #region RowValidationRules

        public static readonly DependencyProperty RowValidationRulesProperty =
            DependencyProperty.RegisterAttached("RowValidationRules", typeof(ObservableCollection<ValidationRule>), typeof(DataGridHelper),
                new PropertyMetadata(OnRowValidationRulesChanged));

        public static ObservableCollection<ValidationRule> GetRowValidationRules(DependencyObject obj)
        {
            return (ObservableCollection<ValidationRule>)obj.GetValue(RowValidationRulesProperty);
        }

        public static void SetRowValidationRules(DependencyObject obj, ObservableCollection<ValidationRule> value)
        {
            obj.SetValue(RowValidationRulesProperty, value);
        }

        /// <summary>
        /// Works like the Columns callback: the grid's rules are cleared, and the new collection's
        /// current rules are copied once, with later changes to it not tracked.
        /// </summary>
        private static void OnRowValidationRulesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid == null) return;

            grid.RowValidationRules.Clear();

            if (e.NewValue != null)
            {
                foreach (var rule in (ObservableCollection<ValidationRule>)e.NewValue)
                {
                    grid.RowValidationRules.Add(rule);
                }
            }
        }

        #endregion

        #region RowAndCell

        internal static DataGridRow GetRow(this DataGrid grid, object item)
        {
            // ContainerFromItem returns null when no row has been generated for the item, for
            // example when it is scrolled out of a virtualized view.
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(item);
        }

        internal static DataGridCell GetCell(this DataGridRow row, object item)
        {
            // Returns null when no cells presenter is found under the row, so callers must handle
            // a missing cell.
            var presenter = row.FindChild<DataGridCellsPresenter>();
            if (presenter != null)
            {
                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromItem(item);
            }
            return null;
        }

        #endregion

        #region DisplayRowNumber

        public static readonly DependencyProperty DisplayRowNumberProperty =
            DependencyProperty.RegisterAttached("DisplayRowNumber", typeof(bool), typeof(DataGridHelper),
                new PropertyMetadata(OnDisplayRowNumberChanged));

        public static bool GetDisplayRowNumber(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisplayRowNumberProperty);
        }

        public static void SetDisplayRowNumber(DependencyObject obj, bool value)
        {
            obj.SetValue(DisplayRowNumberProperty, value);
        }

        /// <summary>
        /// Turning the property on attaches two handlers. Turning it off does nothing here: each
        /// handler removes itself the next time it fires and finds the property false.
        /// </summary>
        private static void OnDisplayRowNumberChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = target as DataGrid;

            if ((bool)e.NewValue)
            {
                // The handler is declared first as null so that the lambda can refer to itself
                // when it unsubscribes.
                EventHandler<DataGridRowEventArgs> loadedRowHandler = null;
                loadedRowHandler = (sender, ea) =>
                {
                    if (!GetDisplayRowNumber(dataGrid))
                    {
                        dataGrid.LoadingRow -= loadedRowHandler;
                        return;
                    }
                    // Headers are 1-based: the row at index 0 shows 1.
                    ea.Row.Header = ea.Row.GetIndex() + 1;
                };
                dataGrid.LoadingRow += loadedRowHandler;

                ItemsChangedEventHandler itemsChangedHandler = null;
                // LoadingRow fires only for rows being loaded, so after an insert or removal the
                // rows already shown keep stale numbers. This handler renumbers every DataGridRow
                // in the visual tree. For example, with rows showing 1, 2 and 3, removing the
                // first shifts the others to indexes 0 and 1, and they are relabelled 1 and 2.
                itemsChangedHandler = (sender, ea) =>
                {
                    if (!GetDisplayRowNumber(dataGrid))
                    {
                        dataGrid.ItemContainerGenerator.ItemsChanged -= itemsChangedHandler;
                        return;
                    }
                    GetVisualChildCollection<DataGridRow>(dataGrid).ForEach(d =>
                    {
                        d.Header = d.GetIndex() + 1;
                    });
                };
                dataGrid.ItemContainerGenerator.ItemsChanged += itemsChangedHandler;
            }
        }

        private static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Depth-first walk of the visual tree. Each child is collected if it is a T and is then
        /// searched in turn, so T elements nested inside other T elements are found too.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }

                if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        #endregion
    }
}
