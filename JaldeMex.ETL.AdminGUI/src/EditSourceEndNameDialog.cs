using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI.Dialogs;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Asks for a new end name of a source. A name in use by a source, or one holding a forbidden
    /// character, is refused.
    /// </summary>
    public class EditSourceEndNameDialog : EditDialogBase
    {
        private readonly ICollection<string> _sourceEndNames;
        private readonly List<string> _forbiddenCharacters;
        private readonly TextBox _name;

        /// <summary>
        /// Creates the dialog showing <paramref name="existingEndName"/>.
        /// </summary>
        public EditSourceEndNameDialog(ICollection<string> sourceEndNames, string existingEndName, List<string> restrictedForbiddenCharacters)
            : base("Edit Source End Name")
        {
            _sourceEndNames = sourceEndNames;
            _forbiddenCharacters = restrictedForbiddenCharacters;
            _name = AddRow("New end name:", new TextBox { Text = existingEndName });
        }

        /// <summary>
        /// Gets the end name entered.
        /// </summary>
        public string NewSourceEndNameCandidate => _name.Text.Trim();

        /// <inheritdoc/>
        protected override bool ValidateInput()
        {
            if (NewSourceEndNameCandidate.Length == 0)
            {
                return Refuse("Enter an end name.");
            }
            string forbidden = _forbiddenCharacters.FirstOrDefault(c => NewSourceEndNameCandidate.Contains(c));
            if (forbidden != null)
            {
                return Refuse("The end name may not contain " + forbidden);
            }
            return !_sourceEndNames.Contains(NewSourceEndNameCandidate) || Refuse("A source with that end name already exists.");
        }
    }
}
