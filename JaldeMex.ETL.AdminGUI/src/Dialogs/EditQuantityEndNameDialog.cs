using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI.Dialogs
{
    /// <summary>
    /// Asks for a new end name of a quantity, and whether the same quantity of other sources is to
    /// be renamed too and the name kept unique within each source.
    /// </summary>
    public class EditQuantityEndNameDialog : EditDialogBase
    {
        private readonly TextBox _name;
        private readonly CheckBox _enforceUniqueness;
        private readonly CheckBox _scanOtherSources;

        /// <summary>
        /// Creates the dialog for the quantity <paramref name="quantityStartName"/>, whose end name is
        /// <paramref name="currentQuantityEndName"/>, proposing <paramref name="newQuantityEndName"/>.
        /// </summary>
        public EditQuantityEndNameDialog(string currentQuantityEndName, bool isEnforceQuantityEndNameUniquenessWithinEachSourceEnabled,
            string newQuantityEndName, string quantityStartName, bool isScanOtherSourcesForSameQuantityStartNameEnabled)
            : base("Edit Quantity End Name")
        {
            AddRow("Quantity:", new Label { Text = quantityStartName, AutoSize = true });
            AddRow("Current end name:", new Label { Text = currentQuantityEndName, AutoSize = true });
            _name = AddRow("New end name:", new TextBox { Text = newQuantityEndName });
            _enforceUniqueness = AddRow(null, new CheckBox { Text = "Keep quantity end names unique within each source", Checked = isEnforceQuantityEndNameUniquenessWithinEachSourceEnabled, AutoSize = true });
            _scanOtherSources = AddRow(null, new CheckBox { Text = "Look for the same quantity in other sources", Checked = isScanOtherSourcesForSameQuantityStartNameEnabled, AutoSize = true });
        }

        /// <summary>
        /// Gets the new end name.
        /// </summary>
        public string NewQuantityEndName => _name.Text.Trim();

        /// <summary>
        /// Gets whether a name already used by another quantity of the same source is skipped.
        /// </summary>
        public bool IsEnforceQuantityEndNameUniquenessWithinEachSourceEnabled => _enforceUniqueness.Checked;

        /// <summary>
        /// Gets whether other sources holding the same quantity are offered for the rename.
        /// </summary>
        public bool IsScanOtherSourcesForSameQuantityStartNameEnabled => _scanOtherSources.Checked;

        /// <inheritdoc/>
        protected override bool ValidateInput()
        {
            return NewQuantityEndName.Length > 0 || Refuse("Enter an end name.");
        }
    }
}
