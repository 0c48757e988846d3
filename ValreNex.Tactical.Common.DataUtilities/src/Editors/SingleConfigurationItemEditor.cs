using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValreNex.Tactical.Common.DataUtilities.Editors
{
    /// <summary>
    /// PropertyGrid editor for a <see cref="SingleConfigurationItem"/>: opens the
    /// <see cref="ConfigureSingleItemForm"/> as a modal dialog and, when the user confirms with OK,
    /// returns a new item that holds the entered value. Cancel keeps the current item.
    /// </summary>
    public class SingleConfigurationItemEditor : UITypeEditor
    {
        /// <summary>
        /// The value is edited in a dialog, so the grid shows a "..." button.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Shows the dialog through the grid's editor service when there is one, otherwise on its own.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            using (ConfigureSingleItemForm form = new ConfigureSingleItemForm(value as SingleConfigurationItem))
            {
                DialogResult result = editorService != null ? editorService.ShowDialog(form) : form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    value = new SingleConfigurationItem(form.ConfiguredValue);
                }
            }

            return value;
        }
    }
}
