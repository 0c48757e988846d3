using System.Collections.Generic;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI.Dialogs;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Asks for the grouping prefix of the selected sources' end names, offering the prefixes
    /// already in use. An empty prefix means the prefix is removed.
    /// </summary>
    public class EndNamePrefixDialog : EditDialogBase
    {
        private readonly ComboBox _prefix;

        /// <summary>
        /// Creates the dialog offering <paramref name="existingPrefixes"/>.
        /// </summary>
        public EndNamePrefixDialog(List<string> existingPrefixes)
            : base("End Name Prefix")
        {
            _prefix = AddRow("Prefix:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDown });
            _prefix.Items.AddRange(existingPrefixes.ToArray());
        }

        /// <summary>
        /// Gets whether a prefix was entered.
        /// </summary>
        public bool IsSet => !string.IsNullOrWhiteSpace(_prefix.Text);

        /// <summary>
        /// Gets the prefix entered.
        /// </summary>
        public string Prefix => _prefix.Text.Trim();
    }
}
