using System.Collections.Generic;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI.Dialogs;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Asks for a new start name of a source; a name another source already has is refused.
    /// </summary>
    public class EditSourceStartNameDialog : EditDialogBase
    {
        private readonly Dictionary<string, object> _existingSources;
        private readonly TextBox _name;
        private readonly CheckBox _updatePositionCounterKeys;

        /// <summary>
        /// Creates the dialog; the keys of <paramref name="existingSources"/> are the start names in
        /// use.
        /// </summary>
        public EditSourceStartNameDialog(Dictionary<string, object> existingSources)
            : base("Edit Source Start Name")
        {
            _existingSources = existingSources;
            _name = AddRow("New start name:", new TextBox());
            _updatePositionCounterKeys = AddRow(null, new CheckBox { Text = "Move the position counters to the new name", Checked = true });
        }

        /// <summary>
        /// Gets the new start name.
        /// </summary>
        public string NewSourceStartName => _name.Text.Trim();

        /// <summary>
        /// Gets whether the source's position counters are to be moved to the new name.
        /// </summary>
        public bool IsUpdatePositionCounterKeysEnabled => _updatePositionCounterKeys.Checked;

        /// <inheritdoc/>
        protected override bool ValidateInput()
        {
            if (NewSourceStartName.Length == 0)
            {
                return Refuse("Enter a start name.");
            }
            return !_existingSources.ContainsKey(NewSourceStartName) || Refuse("A source with that start name already exists.");
        }
    }
}
