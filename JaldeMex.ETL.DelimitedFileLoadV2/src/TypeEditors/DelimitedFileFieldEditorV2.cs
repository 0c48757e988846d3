/*
 * Property-grid collection editor for lists of fields. It finds the FieldBase plugin types in the
 * application's base directory and offers them as the types that can be added. It labels list
 * entries by header, or by the field's DisplayName when there is no header, and titles the dialog
 * with a resource string.
 */
using JaldeMex.ETL.Core;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace JaldeMex.ETL.DelimitedFileLoadV2.TypeEditors
{
    public class DelimitedFileFieldEditorV2 : System.ComponentModel.Design.CollectionEditor
    {
        private Type[] types;
        public DelimitedFileFieldEditorV2(Type type) : base(type)
        {
            // Keeps types already loaded by CreateNewItemTypes during base construction, so the
            // plugin directory is scanned once per editor.
            this.types = this.types ?? LoadFieldTypes();
        }

        private static Type[] LoadFieldTypes()
        {
            var pm = new PluginManager(typeof(FieldBase));
            pm.Load(AppDomain.CurrentDomain.BaseDirectory);
            return pm.GetTypes();
        }
        protected override string GetDisplayText(object value)
        {
            String retVal = base.GetDisplayText(value);
            // FieldBase.ToString returns the Header, so a field without a header would otherwise
            // show a blank entry; its DisplayName is shown instead.
            if (String.IsNullOrEmpty(retVal) && value != null)
            {
                FieldBase field = value as FieldBase;
                if (field != null)
                {
                    retVal = field.DisplayName;
                }
            }
            return retVal;
        }

        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            var cform = base.CreateCollectionForm();
            cform.Text = DelimitedFileLoadV2Resources.FieldEditorFormTitle;
            return cform;
        }
        protected override Type[] CreateNewItemTypes()
        {
            // Mono's CollectionEditor asks for the new item types from its own constructor, before
            // the constructor above has loaded them, so they are loaded here in that case.
            return types ?? (types = LoadFieldTypes());
        }
    }
}
