namespace JaldeMex.ETL.Core.Data.TypeEditors
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Summary description for BaseListBoxEditor.
    /// </summary>
    public abstract class BaseListBoxEditor : UITypeEditor
    {
        /// <summary>
        /// Base for drop-downs that use a list box. The control is reused across edits and refilled
        /// only when needed.
        /// </summary>
        private ListBox m_listBox;
        private bool m_fillOnce;
        private bool m_initialized;
        private IWindowsFormsEditorService m_editorService;
        private ITypeDescriptorContext m_lastContext;

        public BaseListBoxEditor()
        {
            this.m_listBox = new ListBox();
            this.m_listBox.BorderStyle = BorderStyle.None;
            this.m_listBox.Click += new EventHandler(this.List_Click);
            this.m_lastContext = null;
            this.m_initialized = false;
            // By default the list is filled once per context.
            this.m_fillOnce = true;
        }

        public bool FillOnce
        {
            get
            {
                return this.m_fillOnce;
            }
            set
            {
                this.m_fillOnce = value;
            }
        }

        /// <summary>
        /// Gets the List of available values
        /// </summary>
        /// <param name="context">The additional context relative to this call</param>
        /// <param name="provider">The service provider for this design operation</param>
        /// <param name="listBox">An empty list box to fill</param>
        protected abstract void FillInList(ITypeDescriptorContext context, IServiceProvider provider, ListBox listBox);

        /// <summary>
        /// Returns the drop down edit style
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Edits the value of the specified object using the editor style indicated by the GetEditStyle method.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information</param>
        /// <param name="provider">An IServiceProvider that this editor can use to obtain services</param>
        /// <param name="value">The object to edit</param>
        /// <returns> The new value of the object</returns>
        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // The service is cached because List_Click uses it to close the drop-down.
            if (provider != null)
            {
                this.m_editorService = provider.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            }

            if (this.m_editorService != null)
            {
                // A new context may need other items, so the list is cleared and refilled.
                if (context != this.m_lastContext)
                {
                    this.m_initialized = false;
                    this.m_listBox.Items.Clear();
                    this.m_lastContext = context;
                }

                if (!this.m_initialized || !this.m_fillOnce)
                {
                    this.m_listBox.Items.Clear();
                    this.FillInList(context, provider, this.m_listBox);
                    this.m_initialized = true;
                }

                // If value is not in the list, nothing is selected.
                this.m_listBox.SelectedItem = value;

                this.m_editorService.DropDownControl(this.m_listBox);

                // Closing the drop-down without a selection keeps the old value.
                if (this.m_listBox.SelectedItem != null)
                {
                    value = this.m_listBox.SelectedItem;
                }

                return value;
            }
            else
            {
                // No editor service is available, so the value is returned through the base class.
                return base.EditValue(context, provider, value);
            }
        }

        /// <summary>
        /// Handles the event of clicking on the list box
        /// </summary>
        private void List_Click(object sender, EventArgs args)
        {
            if (this.m_editorService != null)
            {
                this.m_editorService.CloseDropDown();
            }
        }
    }
}
