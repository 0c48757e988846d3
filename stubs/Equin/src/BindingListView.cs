// Stands in for Equin.ApplicationFramework (BindingListView); written from the admin GUI's calls, not from the library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Equin.ApplicationFramework
{
    /// <summary>
    /// A bindable view over a source list: shows the items that pass the filter given to
    /// <see cref="ApplyFilter"/>, in source order or sorted by a grid column (<see cref="IBindingList"/> sorting).
    /// Rows are <see cref="ObjectView{T}"/> wrappers; edits through a bound grid go to the source items.
    /// Removing a row (or an item) through the view removes the item from the source list.
    /// </summary>
    /// <typeparam name="T">The type of the source items.</typeparam>
    [TypeDescriptionProvider(typeof(BindingListViewTypeDescriptionProvider))]
    public class BindingListView<T> : IBindingList, ITypedList
    {
        private readonly IList<T> _source;
        private readonly List<ObjectView<T>> _rows = new List<ObjectView<T>>();
        private readonly PropertyDescriptorCollection _itemProperties;
        private Predicate<T> _filter;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;
        private int _sourceCount;

        /// <summary>
        /// Creates a view showing every item of <paramref name="list"/>.
        /// </summary>
        public BindingListView(IList<T> list)
        {
            _source = list;
            _itemProperties = CreateItemProperties();
            Rebuild();
        }

        /// <summary>
        /// The properties the rows show: the browsable ones of <typeparamref name="T"/> (as a grid lists them
        /// for a list of T) and, for each one holding an
        /// <see cref="IList{U}"/>, a view of that list named after it with "View" appended.
        /// </summary>
        internal static PropertyDescriptorCollection CreateItemProperties()
        {
            var properties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(T), new Attribute[] { BrowsableAttribute.Yes }))
            {
                properties.Add(new ObjectViewPropertyDescriptor<T>(property));
                var listType = new[] { property.PropertyType }.Concat(property.PropertyType.GetInterfaces())
                    .FirstOrDefault(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>));
                if (listType != null)
                {
                    properties.Add(new ProvidedViewPropertyDescriptor<T>(property, listType.GetGenericArguments()[0]));
                }
            }
            return new PropertyDescriptorCollection(properties.ToArray(), true);
        }

        /// <summary>
        /// Raised with <see cref="ListChangedType.Reset"/> whenever the filter or the sort changes.
        /// </summary>
        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Shows only the source items for which <paramref name="includeItem"/> returns true; replaces any
        /// earlier filter.
        /// </summary>
        public void ApplyFilter(Predicate<T> includeItem)
        {
            _filter = includeItem;
            Rebuild();
            OnReset();
        }

        /// <summary>
        /// Re-reads the source through the filter and the sort.
        /// </summary>
        private void Rebuild()
        {
            IEnumerable<T> items = _filter == null ? _source : _source.Where(item => _filter(item));
            IEnumerable<ObjectView<T>> rows = items.Select(item => new ObjectView<T>(item));
            if (_sortProperty != null)
            {
                rows = rows.OrderBy(row => row, Comparer<ObjectView<T>>.Create(CompareRows));
            }
            var rebuilt = rows.ToList();
            _rows.Clear();
            _rows.AddRange(rebuilt);
            _sourceCount = _source.Count;
        }

        /// <summary>
        /// Items added to or removed from the source since the last rebuild are picked up when the view is
        /// read next (a bound source's ResetBindings reads it again).
        /// </summary>
        private void EnsureCurrent()
        {
            if (_source.Count != _sourceCount)
            {
                Rebuild();
            }
        }

        private int CompareRows(ObjectView<T> left, ObjectView<T> right)
        {
            var x = _sortProperty.GetValue(left);
            var y = _sortProperty.GetValue(right);
            int result;
            if (x == null || y == null)
            {
                result = x == null ? (y == null ? 0 : -1) : 1;
            }
            else if (x is IComparable && x.GetType() == y.GetType())
            {
                result = ((IComparable)x).CompareTo(y);
            }
            else
            {
                result = string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
            return _sortDirection == ListSortDirection.Descending ? -result : result;
        }

        private void OnReset()
        {
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        #region IBindingList

        public bool AllowNew => false;

        public bool AllowEdit => true;

        public bool AllowRemove => true;

        public bool SupportsChangeNotification => true;

        public bool SupportsSearching => false;

        public bool SupportsSorting => true;

        public bool IsSorted => _sortProperty != null;

        public PropertyDescriptor SortProperty => _sortProperty;

        public ListSortDirection SortDirection => _sortDirection;

        public object AddNew()
        {
            throw new NotSupportedException("Items are added to the source list, not to the view.");
        }

        public void AddIndex(PropertyDescriptor property)
        {
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;
            _sortDirection = direction;
            Rebuild();
            OnReset();
        }

        public int Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException("The view does not support searching.");
        }

        public void RemoveIndex(PropertyDescriptor property)
        {
        }

        public void RemoveSort()
        {
            _sortProperty = null;
            Rebuild();
            OnReset();
        }

        #endregion

        #region IList

        public object this[int index]
        {
            get
            {
                EnsureCurrent();
                return _rows[index];
            }
            set { throw new NotSupportedException("The view is changed through its source list."); }
        }

        public bool IsReadOnly => false;

        public bool IsFixedSize => false;

        public int Count
        {
            get
            {
                EnsureCurrent();
                return _rows.Count;
            }
        }

        public object SyncRoot => this;

        public bool IsSynchronized => false;

        public int Add(object value)
        {
            throw new NotSupportedException("Items are added to the source list, not to the view.");
        }

        public void Clear()
        {
            throw new NotSupportedException("The view is changed through its source list.");
        }

        public bool Contains(object value) => _rows.Contains(value as ObjectView<T>);

        public int IndexOf(object value) => _rows.IndexOf(value as ObjectView<T>);

        public void Insert(int index, object value)
        {
            throw new NotSupportedException("Items are added to the source list, not to the view.");
        }

        /// <summary>
        /// Removes the item of the row <paramref name="value"/> (or the item <paramref name="value"/>
        /// itself) from the source list, and its row from the view.
        /// </summary>
        public void Remove(object value)
        {
            EnsureCurrent();
            var row = value as ObjectView<T> ?? _rows.FirstOrDefault(shown => value is T && Equals(shown.Object, (T)value));
            var item = row != null ? row.Object : value is T ? (T)value : default(T);
            if ((row == null && !(value is T)) || !_source.Remove(item))
            {
                return;
            }
            _sourceCount = _source.Count;
            var index = _rows.IndexOf(row);
            if (index >= 0)
            {
                _rows.RemoveAt(index);
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
        }

        public void RemoveAt(int index)
        {
            Remove(this[index]);
        }

        public void CopyTo(Array array, int index)
        {
            EnsureCurrent();
            ((ICollection)_rows).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            EnsureCurrent();
            return _rows.GetEnumerator();
        }

        #endregion

        #region ITypedList

        public string GetListName(PropertyDescriptor[] listAccessors) => typeof(T).Name;

        /// <summary>
        /// The rows show the properties of <typeparamref name="T"/>; with list accessors (a child binding
        /// source's DataMember), the properties of the items of the list (or list view) the last accessor
        /// returns.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (listAccessors == null || listAccessors.Length == 0)
            {
                return _itemProperties;
            }

            var listType = listAccessors[listAccessors.Length - 1].PropertyType;
            if (listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(BindingListView<>))
            {
                return TypeDescriptor.GetProperties(listType);
            }
            var itemType = new[] { listType }.Concat(listType.GetInterfaces())
                .Where(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(type => type.GetGenericArguments()[0])
                .FirstOrDefault();
            return itemType == null ? new PropertyDescriptorCollection(null) : TypeDescriptor.GetProperties(itemType);
        }

        #endregion
    }
}
