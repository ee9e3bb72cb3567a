/*
 * Keeps a DataGrid's selection and an IXtCollection in step in both directions. The constructor
 * first copies the collection into the grid, then listens to both sides. Each handler rewrites the
 * other side completely, and the busy flag stops the echo that the write would otherwise cause.
 * Unsubscribe detaches both handlers; DataGridHelper calls it before it replaces the behavior.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Controls;

using Xt.Collections;

namespace Xt.Behaviors
{
    /// <summary>
    /// Link selected items property from grid view.
    /// </summary>
    internal class SelectedItemsBehavior : ISubscriber
    {
        // Fields.
        private readonly DataGrid _grid;
        private readonly IXtCollection _selectedItems;

        /// <summary>
        /// Set while one side is being rewritten. Changing the grid's SelectedItems raises
        /// SelectionChanged, which would otherwise clear and refill the collection in the middle of
        /// the copy.
        /// </summary>
        private bool busy;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedItemsBehavior"/> class.
        /// </summary>
        public SelectedItemsBehavior(DataGrid grid, IXtCollection selectedItems)
        {
            if (grid == null) throw new ArgumentNullException("grid");
            if (selectedItems == null) throw new ArgumentNullException("selectedItems");

            _grid = grid;
            _selectedItems = selectedItems;

            // Update WPF grid.
            selectedItems_CollectionChanged(grid, null);

            // Attached only after the initial copy, so that copy does not echo back into the
            // collection.
            grid.SelectionChanged += grid_SelectionChanged;
            selectedItems.CollectionChanged += selectedItems_CollectionChanged;
        }

        #region Event Handlers

        void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selection changes in controls inside cells
            // bubble up here and must be ignored.
            if (e.OriginalSource != _grid) return;

            if (busy) return;
            busy = true;

            // In XtObservableCollection the silent methods go through Items, so no
            // CollectionChanged is raised while the collection is rebuilt from the grid.
            _selectedItems.SilentClear();
            foreach (var item in _grid.SelectedItems)
            {
                _selectedItems.SilentAdd(item);
            }
            busy = false;
        }

        void selectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (busy) return;
            busy = true;

            // Any pending cell edit is committed before the selection is cleared and rebuilt.
            _grid.CommitEdit();
            _grid.SelectedItems.Clear();
            _grid.UpdateLayout();

            for (var i = 0; i < _selectedItems.Count; i++)
            {
                // Only items the grid currently holds are selected; any others stay in the
                // collection but are not shown as selected.
                if (_grid.Items.Contains(_selectedItems[i]))
                {
                    _grid.SelectedItems.Add(_selectedItems[i]);
                }
            }
            busy = false;
        }

        #endregion

        public void Unsubscribe()
        {
            _grid.SelectionChanged -= grid_SelectionChanged;
            _selectedItems.CollectionChanged -= selectedItems_CollectionChanged;
        }
    }
}
