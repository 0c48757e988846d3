using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI.Dialogs;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Shows a downstream source and quantity mapping for editing. The edits go into the
    /// <see cref="DownstreamMapping"/>, which the caller adds or commits after OK.
    /// </summary>
    public class SourceAndQuantityAssignmentDialog : EditDialogBase
    {
        /// <summary>
        /// Creates the dialog for <paramref name="downstreamMapping"/> (an empty grid when null).
        /// </summary>
        public SourceAndQuantityAssignmentDialog(DownstreamMapping downstreamMapping)
            : base("Downstream Source and Quantity")
        {
            ClientSize = new System.Drawing.Size(520, 420);
            AddRow(null, new PropertyGrid { SelectedObject = downstreamMapping, ToolbarVisible = false, Height = 360 });
        }
    }
}
