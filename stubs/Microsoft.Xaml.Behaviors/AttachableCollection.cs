// Stand-in for the Microsoft.Xaml.Behaviors package: a collection that attaches its items to the
// element it is attached to, including items added after it was attached.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Freezable collection, so that its items get the element's inheritance context (and with it
    /// the DataContext for their bindings).
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject
    {
        /// <summary>
        /// The element the items are attached to; null while detached.
        /// </summary>
        protected DependencyObject AssociatedObject { get; private set; }

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            foreach (var item in this)
                AttachItem(item, obj);
        }

        internal void Detach()
        {
            foreach (var item in this)
                DetachItem(item);
            AssociatedObject = null;
        }

        protected abstract void AttachItem(T item, DependencyObject obj);

        protected abstract void DetachItem(T item);

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AssociatedObject == null) return;

            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    DetachItem(item);
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                    AttachItem(item, AssociatedObject);
        }
    }
}
