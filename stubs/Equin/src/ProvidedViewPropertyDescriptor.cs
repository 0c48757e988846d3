// Stands in for Equin.ApplicationFramework (child list views of ObjectView rows); written from the admin GUI's calls.
using System;
using System.ComponentModel;

namespace Equin.ApplicationFramework
{
    /// <summary>
    /// The "<c>NameView</c>" property of the <see cref="ObjectView{T}"/> rows for a property <c>Name</c> of
    /// <typeparamref name="T"/> holding a list: a <see cref="BindingListView{T}"/> over that list, so a child
    /// binding source (DataMember "QuantitiesView") shows the current row's items as ObjectView rows too.
    /// </summary>
    internal sealed class ProvidedViewPropertyDescriptor<T> : PropertyDescriptor
    {
        private readonly PropertyDescriptor _list;
        private readonly Type _viewType;

        public ProvidedViewPropertyDescriptor(PropertyDescriptor list, Type itemType)
            : base(list.Name + "View", null)
        {
            _list = list;
            _viewType = typeof(BindingListView<>).MakeGenericType(itemType);
        }

        public override Type ComponentType => typeof(ObjectView<T>);

        public override bool IsReadOnly => true;

        public override Type PropertyType => _viewType;

        public override bool CanResetValue(object component) => false;

        /// <summary>
        /// A new view over the row's list (null when the row holds no list).
        /// </summary>
        public override object GetValue(object component)
        {
            var view = component as ObjectView<T>;
            var list = _list.GetValue(view != null ? (object)view.Object : component);
            return list == null ? null : Activator.CreateInstance(_viewType, list);
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            throw new NotSupportedException("The view is changed through its source list.");
        }

        public override bool ShouldSerializeValue(object component) => false;
    }
}
