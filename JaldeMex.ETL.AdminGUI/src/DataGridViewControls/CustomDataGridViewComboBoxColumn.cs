using System.Windows.Forms;

namespace ValreNex.Tactical.Common.SolutionTemplate.Components.DataGridViewControls
{
    /// <summary>
    /// A combo box column whose cells also take typed text, not only the items of the list. The
    /// grid's CellValidating handler adds a typed value to the column's data source before the
    /// cell keeps it.
    /// </summary>
    public class CustomDataGridViewComboBoxColumn : DataGridViewComboBoxColumn
    {
        /// <summary>
        /// Creates the column with editable combo box cells.
        /// </summary>
        public CustomDataGridViewComboBoxColumn()
        {
            CellTemplate = new CustomDataGridViewComboBoxCell();
        }
    }

    /// <summary>
    /// A combo box cell whose editing control lets the user type a value.
    /// </summary>
    public class CustomDataGridViewComboBoxCell : DataGridViewComboBoxCell
    {
        /// <summary>
        /// Sets up the editing combo box to take typed text and shows the cell's current value.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var comboBox = DataGridView.EditingControl as ComboBox;
            if (comboBox != null)
            {
                comboBox.DropDownStyle = ComboBoxStyle.DropDown;
                comboBox.Text = initialFormattedValue as string;
            }
        }
    }
}
