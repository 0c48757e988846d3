using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JaldeMex.ETL.Core.Data.TypeEditors
{
    /// <summary>
    /// Drop-down list editor. Its items are filled once, when it is constructed.
    /// </summary>
    public abstract class ComboBoxEditor : UITypeEditor
    {
        private IWindowsFormsEditorService editorService;

        private bool itemChosen;

        private ListBox m_ComboBox;
        protected ListBox ComboBox
        {
            get { return m_ComboBox; }
            set { m_ComboBox = value; }
        }

        /// <summary>
        /// Initialize the combo box options
        /// </summary>
        protected abstract void Initialize();

        public ComboBoxEditor()
        {
            ComboBox = new ListBox();
            ComboBox.BorderStyle = BorderStyle.None;

            // Populate
            Initialize();
        }

        /// <summary>
        /// Gets a dropdown list
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context,
                                        IServiceProvider provider,
                                        object value)
        {
            if (provider != null)
            {
                editorService = provider.GetService(typeof(IWindowsFormsEditorService))
                                        as IWindowsFormsEditorService;
            }

            if (editorService != null)
            {
                // The handler is added on every edit, so it is attached again each time the editor
                // opens.
                ComboBox.SelectedIndexChanged += new System.EventHandler(Cultures_SelectionChangedEventHandler);
                itemChosen = false;
                editorService.DropDownControl(ComboBox);
                // The result is the selected item only if one was chosen while the drop-down was
                // open; otherwise the incoming value is kept.
                if (itemChosen)
                {
                    value = SelectedItem();
                }
                return value;
            }
            else
            {
                return base.EditValue(context, provider, value);
            }
        }

        /// <summary>
        /// Handle the selected index changed event to close the dropdown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Cultures_SelectionChangedEventHandler(object sender,
                                                    System.EventArgs args)
        {
            itemChosen = true;
            if (editorService != null)
            {
                editorService.CloseDropDown();
            }
        }

        /// <summary>
        /// Gets the selected list box item
        /// </summary>
        /// <returns>Currently selected item</returns>
        public virtual object SelectedItem()
        {
            return ComboBox.SelectedItem;
        }
    }
}
