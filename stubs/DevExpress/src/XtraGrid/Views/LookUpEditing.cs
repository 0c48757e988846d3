// Stands in for DevExpress (in-place lookup editing of the grid); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// A cell of a lookup column: shows the display text of its value and edits with a
    /// <see cref="LookUpEditingControl"/>. It derives from DataGridViewCell, as Mono's grid edits every
    /// text box cell with a text box whatever its EditType.
    /// </summary>
    internal sealed class LookUpEditCell : DataGridViewCell
    {
        public override Type EditType => typeof(LookUpEditingControl);

        public override Type FormattedValueType => typeof(string);

        private RepositoryItemGridLookUpEdit Item => (OwningColumn?.Tag as GridColumn)?.ColumnEdit as RepositoryItemGridLookUpEdit;

        /// <summary>
        /// Typing a character opens the editor, as in a text cell.
        /// </summary>
        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            return !e.Control && !e.Alt && (char.IsLetterOrDigit((char)e.KeyCode) || e.KeyCode == Keys.Space || e.KeyCode == Keys.F2);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            var selected = (cellState & DataGridViewElementStates.Selected) != 0;
            using (var brush = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
            {
                graphics.FillRectangle(brush, cellBounds);
            }
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            var textBounds = Rectangle.Inflate(cellBounds, -2, 0);
            TextRenderer.DrawText(graphics, formattedValue as string, cellStyle.Font, textBounds, selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var editor = DataGridView.EditingControl as LookUpEditingControl;
            var item = Item;
            if (editor != null && item != null)
            {
                editor.Visible = true;
                editor.Begin(item, GetValue(rowIndex), initialFormattedValue as string);
            }
        }

        /// <summary>
        /// Hides the editor when the edit ends (Mono's grid leaves a custom editing control in place).
        /// </summary>
        public override void DetachEditingControl()
        {
            var editor = DataGridView?.EditingControl;
            base.DetachEditingControl();
            if (editor != null)
            {
                editor.Visible = false;
            }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            var item = Item;
            return base.GetFormattedValue(item != null ? item.GetDisplayText(value) : value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            object value;
            var item = Item;
            if (item != null && item.TryFindValue(formattedValue as string, out value))
            {
                return value;
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }
    }

    /// <summary>
    /// The lookup editor inside a grid cell. Typed text not in the list goes through the item's
    /// ProcessNewValue when the cell is left; text that is not taken leaves the cell value unchanged.
    /// </summary>
    internal sealed class LookUpEditingControl : GridLookUpEdit, IDataGridViewEditingControl
    {
        private string _initialText = string.Empty;
        private bool _beginning;

        internal void Begin(RepositoryItemGridLookUpEdit item, object value, string text)
        {
            _beginning = true;
            try
            {
                Properties = item;
                EditValue = value;
                _initialText = text ?? string.Empty;
                ShowText(_initialText);
            }
            finally
            {
                _beginning = false;
            }
            EditingControlValueChanged = false;
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            set { Text = value as string ?? string.Empty; }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor => Cursors.Default;

        public bool RepositionEditingControlOnValueChange => false;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.F4:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            if (Text == _initialText)
            {
                return _initialText;
            }
            return CommitText() ? Properties.GetDisplayText(EditValue) ?? string.Empty : _initialText;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll && DropDownStyle == ComboBoxStyle.DropDown)
            {
                SelectAll();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            NotifyChanged();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            NotifyChanged();
        }

        private void NotifyChanged()
        {
            if (IsLoading || _beginning)
            {
                return;
            }
            EditingControlValueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
        }
    }
}
