using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Property grid editor for a folder path: opens a folder browser starting at the current value.
    /// </summary>
    public class PathSelectionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = value as string ?? string.Empty;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    value = dialog.SelectedPath;
                }
            }

            return value;
        }
    }
}
