using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI.Dialogs
{
    /// <summary>
    /// Shows the downstream source and quantity mappings a bulk edit will add, one per selected
    /// quantity; a quantity end name entered above the list is given to all of them on OK.
    /// </summary>
    public class BulkAddDownstreamSourceQuantityMappingsDialog : EditDialogBase
    {
        private readonly BulkEditSourceAndQuantityMappingOperationData _data;
        private readonly TextBox _quantityEndName;

        /// <summary>
        /// Creates the dialog for <paramref name="data"/>, the end name box showing
        /// <paramref name="quantityEndNameText"/>.
        /// </summary>
        public BulkAddDownstreamSourceQuantityMappingsDialog(string quantityEndNameText, BulkEditSourceAndQuantityMappingOperationData data)
            : base("Add Downstream Mappings")
        {
            _data = data;
            ClientSize = new System.Drawing.Size(640, 420);
            _quantityEndName = AddRow("Quantity end name for all:", new TextBox { Text = quantityEndNameText });
            var grid = AddRow(null, new DataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, Height = 320 });
            foreach (var name in new[] { "ParentSourceStartName", "ParentQuantityStartName", "SourceStartName", "SourceEndName", "QuantityEndName" })
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = name, HeaderText = name, ReadOnly = name.StartsWith("Parent") });
            }
            grid.DataSource = data.NewDownstreamSourceQuantityItems;
        }

        /// <inheritdoc/>
        protected override bool ValidateInput()
        {
            string endName = _quantityEndName.Text.Trim();
            if (endName.Length > 0 && endName != BulkEditSourceAndQuantityMappingOperationData.DefaultNewQuantityNameValue)
            {
                foreach (var item in _data.NewDownstreamSourceQuantityItems)
                {
                    item.QuantityEndName = endName;
                }
            }
            return true;
        }
    }
}
