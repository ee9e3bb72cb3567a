using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xt.Collections
{
    public class XtObservableCollection<T> : ObservableCollection<T>, IXtCollection<T>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="XtObservableCollection&lt;T&gt;"/> class.
        /// </summary>
        public XtObservableCollection() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="XtObservableCollection&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public XtObservableCollection(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="XtObservableCollection&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public XtObservableCollection(List<T> list) : base(list) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the range of specified collection's elements.
        /// </summary>
        /// <param name="collection">The collection of elements to add.</param>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            foreach (var item in collection)
            {
                // Adding through Items raises no per-item events, so one Reset event covers the
                // whole range: collection views take no Add event of several items.
                Items.Add(item);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void SilentAdd(T item)
        {
            // Raises no CollectionChanged and no Count or indexer change notification.
            Items.Add(item);
        }

        public void SilentClear()
        {
            Items.Clear();
        }

        public void Refresh()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        #region Interface IXtCollection

        void IXtCollection.AddRange(IEnumerable collection)
        {
            // Cast throws InvalidCastException during enumeration for items that are not T.
            AddRange(collection.Cast<T>());
        }

        void IXtCollection.SilentAdd(object item)
        {
            // The cast throws for an item of another type.
            SilentAdd((T) item);
        }
        #endregion
    }
}
