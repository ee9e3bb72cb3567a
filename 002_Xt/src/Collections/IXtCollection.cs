using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Xt.Collections
{
    /// <summary>
    /// Represents an observable list that can also be changed silently, without change notifications.
    /// </summary>
    public interface IXtCollection : IList, INotifyCollectionChanged
    {
        /// <summary>
        /// Adds the range of specified collection's elements.
        /// </summary>
        /// <param name="collection">The collection of elements to add.</param>
        void AddRange(IEnumerable collection);

        /// <summary>
        /// Adds an item without raising change notifications.
        /// </summary>
        /// <param name="item">The item to add.</param>
        void SilentAdd(object item);

        /// <summary>
        /// Removes all items without raising change notifications.
        /// </summary>
        void SilentClear();
    }

    /// <summary>
    /// Represents a strongly typed <see cref="IXtCollection"/>.
    /// </summary>
    /// <typeparam name="T">The type of elements in the collection.</typeparam>
    public interface IXtCollection<T> : IXtCollection, IList<T>
    {
        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        new int Count { get; }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        new void Clear();

        /// <summary>
        /// Adds the range of specified collection's elements.
        /// </summary>
        /// <param name="collection">The collection of elements to add.</param>
        void AddRange(IEnumerable<T> collection);

        /// <summary>
        /// Notifies the listeners that the whole collection has changed.
        /// </summary>
        void Refresh();
    }
}
