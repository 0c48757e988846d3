// Stands in for Equin.ApplicationFramework (how a list view type is described); written from the admin GUI's calls.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Equin.ApplicationFramework
{
    /// <summary>
    /// Describes a <see cref="BindingListView{T}"/> type by the properties of its rows. A child binding
    /// source bound to "QuantitiesView" while its parent shows no row types its empty list by the member's
    /// type (Mono's BindingSource does so), and a grid bound at that moment keeps the columns it finds
    /// there; so those columns must be the rows' properties.
    /// </summary>
    internal sealed class BindingListViewTypeDescriptionProvider : TypeDescriptionProvider
    {
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            var create = objectType.GetMethod("CreateItemProperties", BindingFlags.NonPublic | BindingFlags.Static);
            return new RowPropertiesDescriptor((PropertyDescriptorCollection)create.Invoke(null, null));
        }

        private sealed class RowPropertiesDescriptor : CustomTypeDescriptor
        {
            private readonly PropertyDescriptorCollection _properties;

            public RowPropertiesDescriptor(PropertyDescriptorCollection properties)
            {
                _properties = properties;
            }

            public override PropertyDescriptorCollection GetProperties() => _properties;

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => _properties;
        }
    }
}
