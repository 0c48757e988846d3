// Stands in for Equin.ApplicationFramework (property access through ObjectView); written from the admin GUI's calls.
using System;
using System.ComponentModel;

namespace Equin.ApplicationFramework
{
    /// <summary>
    /// Exposes a property of <typeparamref name="T"/> on the <see cref="ObjectView{T}"/> rows, so grid columns
    /// and child binding sources (DataMember) reach the wrapped item's properties.
    /// </summary>
    internal sealed class ObjectViewPropertyDescriptor<T> : PropertyDescriptor
    {
        private readonly PropertyDescriptor _inner;

        public ObjectViewPropertyDescriptor(PropertyDescriptor inner)
            : base(inner)
        {
            _inner = inner;
        }

        public override Type ComponentType => typeof(ObjectView<T>);

        public override bool IsReadOnly => _inner.IsReadOnly;

        public override Type PropertyType => _inner.PropertyType;

        public override bool CanResetValue(object component) => false;

        public override object GetValue(object component) => _inner.GetValue(Unwrap(component));

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            _inner.SetValue(Unwrap(component), value);
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component) => false;

        private static object Unwrap(object component)
        {
            var view = component as ObjectView<T>;
            return view != null ? view.Object : component;
        }
    }
}
