// Stands in for Equin.ApplicationFramework (ObjectView); written from the admin GUI's calls, not from the library.
namespace Equin.ApplicationFramework
{
    /// <summary>
    /// Wraps one item shown by a <see cref="BindingListView{T}"/>. A grid bound to the view holds these as
    /// its rows' bound items; <see cref="Object"/> gives the item back.
    /// </summary>
    /// <typeparam name="T">The type of the wrapped item.</typeparam>
    public class ObjectView<T>
    {
        internal ObjectView(T item)
        {
            Object = item;
        }

        /// <summary>
        /// Gets the wrapped item.
        /// </summary>
        public T Object { get; }
    }
}
