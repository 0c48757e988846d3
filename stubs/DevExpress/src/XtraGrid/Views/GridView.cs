// Stands in for DevExpress (DevExpress.XtraGrid.Views.Grid); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// How the focused row or cell is outlined.
    /// </summary>
    public enum DrawFocusRectStyle
    {
        /// <summary>
        /// Only stored in FocusRectStyle; nothing here outlines the focus by it, and DevExpress's
        /// other styles are not listed.
        /// </summary>
        RowFocus
    }

    /// <summary>
    /// Where a pop-up menu was asked for: a column header, a data row, or elsewhere in the grid.
    /// </summary>
    public enum GridMenuType
    {
        /// <summary>
        /// Only three of the library's menu types exist here. A right click on the auto-filter row
        /// or outside the cells and headers gives User, and no group or summary menu is ever
        /// raised.
        /// </summary>
        User,
        Row,
        Column
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>
    /// Raised when the grid is right-clicked. <see cref="Menu"/> is the grid's own menu (the column menu
    /// for a header, otherwise null) and opens after the handlers, showing its visible items.
    /// <see cref="Point"/> is in grid-control coordinates.
    /// </summary>
    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(GridMenuType menuType, GridViewMenu menu, Point point)
        {
            MenuType = menuType;
            Menu = menu;
            Point = point;
        }

        public GridMenuType MenuType { get; }

        public GridViewMenu Menu { get; }

        public Point Point { get; }
    }

    /// <summary>
    /// Whether rows may be added or deleted in the grid; the stand-in grid neither adds nor deletes
    /// rows itself.
    /// </summary>
    public class GridOptionsBehavior
    {
        public DefaultBoolean AllowAddRows { get; set; }

        public DefaultBoolean AllowDeleteRows { get; set; }
    }

    /// <summary>
    /// Grouping option (the stand-in grid does not group).
    /// </summary>
    public class GridOptionsCustomization
    {
        public bool AllowGroup { get; set; } = true;
    }

    /// <summary>
    /// Group-panel menu option (the stand-in grid has no group panel).
    /// </summary>
    public class GridOptionsMenu
    {
        public bool EnableGroupPanelMenu { get; set; } = true;
    }

    /// <summary>
    /// Row selection: <see cref="MultiSelect"/> lets several rows be selected.
    /// </summary>
    public class GridOptionsSelection
    {
        /// <summary>
        /// This is read only when the layout is rebuilt: at EndInit, when the grid control is set,
        /// or from ShowColumnFilterEditor. A later change therefore does not take effect at once,
        /// as it would in DevExpress.
        /// </summary>
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Only stored; the focused cell is drawn by the underlying grid as usual.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    /// <summary>
    /// <see cref="ShowAutoFilterRow"/> shows a filter row above the data rows; the group options are
    /// kept only as settings.
    /// </summary>
    public class GridOptionsView
    {
        /// <summary>
        /// Like MultiSelect, this is read only at a layout rebuild, so turning it on or off later
        /// shows or hides nothing until then.
        /// </summary>
        public bool ShowAutoFilterRow { get; set; }

        public bool ShowGroupExpandCollapseButtons { get; set; } = true;

        public bool ShowGroupPanel { get; set; } = true;
    }

    /// <summary>
    /// Filter dialog option (the stand-in grid filters through its auto-filter row).
    /// </summary>
    public class GridOptionsFilter
    {
        public bool UseNewCustomFilterDialog { get; set; }
    }

    /// <summary>
    /// A table view of a grid control's data source. Rows are addressed by row handles: 0 is the first
    /// row shown (after the auto-filter row's filtering and the sort), and negative handles stand for
    /// special rows (the auto-filter row) or for no row.
    /// </summary>
    public class GridView : BaseView
    {
        private const int AutoFilterRowHandle = -999997;
        private static readonly Color AutoFilterRowColor = Color.FromArgb(245, 245, 230);
        private static readonly object AutoFilterCellTag = new object();

        private readonly List<object> _rows = new List<object>();
        private readonly Dictionary<GridColumn, object> _autoFilterValues = new Dictionary<GridColumn, object>();
        private PropertyDescriptorCollection _properties = new PropertyDescriptorCollection(null);
        private GridControl _gridControl;
        private GridColumn _sortColumn;
        private ListSortDirection _sortDirection;
        private bool _autoFilterRowShown;
        private bool _rowModified;
        private bool _refreshPending;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public string Name { get; set; }

        public GridColumnCollection Columns { get; }

        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();

        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();

        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();

        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();

        public DrawFocusRectStyle FocusRectStyle { get; set; }

        /// <summary>
        /// The grid control showing this view; setting it makes this view the control's main view.
        /// </summary>
        public GridControl GridControl
        {
            get { return _gridControl; }
            set
            {
                if (ReferenceEquals(_gridControl, value))
                {
                    return;
                }
                Detach();
                _gridControl = value;
                if (value != null)
                {
                    value.MainView = this;
                    Attach();
                    RebuildLayout();
                }
            }
        }

        /// <summary>
        /// The grid control's data source.
        /// </summary>
        public object DataSource => _gridControl?.DataSource;

        /// <summary>
        /// The in-place editor while a button cell's button is being pressed; null otherwise.
        /// </summary>
        public BaseEdit ActiveEditor { get; private set; }

        /// <summary>
        /// Read-only here, while DevExpress's FocusedRowHandle can also be set to move the focus.
        /// </summary>
        public int FocusedRowHandle
        {
            get
            {
                var cell = Grid?.CurrentCell;
                return cell == null ? GridControl.InvalidRowHandle : ToRowHandle(cell.RowIndex);
            }
        }

        /// <summary>
        /// The column of the focused cell; setting it moves the focus within the focused row (which
        /// posts a pending edit).
        /// </summary>
        public GridColumn FocusedColumn
        {
            get { return Grid?.CurrentCell?.OwningColumn?.Tag as GridColumn; }
            set
            {
                var grid = Grid;
                var gridColumn = FindGridColumn(value);
                if (grid == null || grid.CurrentCell == null || gridColumn == null)
                {
                    return;
                }
                grid.CurrentCell = grid[gridColumn.Index, grid.CurrentCell.RowIndex];
            }
        }

        public int SelectedRowsCount => GetSelectedRows().Length;

        public event RowCellCustomDrawEventHandler CustomDrawCell;

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        /// <summary>
        /// Raised before a cell editor opens; cancel to keep the cell closed.
        /// </summary>
        public event CancelEventHandler ShowingEditor;

        public event EventHandler ShownEditor;

        public event CellValueChangedEventHandler CellValueChanged;

        public event CellValueChangedEventHandler CellValueChanging;

        public event ValidateRowEventHandler ValidateRow;

        public event RowObjectEventHandler RowUpdated;

        /// <summary>
        /// Mouse presses in the grid, in grid-control coordinates.
        /// </summary>
        public event MouseEventHandler MouseDown;

        private DataGridView Grid => _gridControl?.Grid;

        /// <summary>
        /// The handles of the selected data rows, ascending.
        /// </summary>
        public int[] GetSelectedRows()
        {
            var grid = Grid;
            if (grid == null)
            {
                return new int[0];
            }
            return grid.SelectedRows.Cast<DataGridViewRow>()
                .Select(row => ToRowHandle(row.Index))
                .Where(handle => handle >= 0)
                .OrderBy(handle => handle)
                .ToArray();
        }

        /// <summary>
        /// The data-source item shown in the row, or null for special or unknown handles.
        /// </summary>
        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < _rows.Count ? _rows[rowHandle] : null;
        }

        /// <summary>
        /// Writes <paramref name="value"/> to the row's property shown by <paramref name="column"/> (shown
        /// or not) and raises <see cref="CellValueChanged"/>.
        /// </summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null || column == null)
            {
                return;
            }
            SetValue(row, column, value);
            _rowModified = true;
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle));
            Grid?.InvalidateRow(ToGridRowIndex(rowHandle));
        }

        public string GetFocusedDisplayText()
        {
            return GetDisplayText(FocusedColumn, GetRow(FocusedRowHandle));
        }

        public void SelectAll()
        {
            var grid = Grid;
            if (grid == null)
            {
                return;
            }
            grid.SelectAll();
            if (_autoFilterRowShown && grid.RowCount > 0)
            {
                grid.Rows[0].Selected = false;
            }
        }

        /// <summary>
        /// Tells what lies under <paramref name="point"/> (grid-control coordinates).
        /// </summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            var hit = Grid?.HitTest(point.X, point.Y);
            var onHeader = hit != null && hit.Type == DataGridViewHitTestType.ColumnHeader && hit.ColumnIndex >= 0;
            // Only column headers are told apart: cells, rows and the auto-filter row all give
            // None. DevExpress reports row cells and other elements as well.
            return new GridHitInfo(onHeader ? GridHitTest.Column : GridHitTest.None);
        }

        /// <summary>
        /// Reads the rows from the data source again (filtered and sorted); may be called from any thread.
        /// </summary>
        public void RefreshData()
        {
            var control = _gridControl;
            if (control == null || control.IsDisposed)
            {
                return;
            }
            if (!control.IsHandleCreated)
            {
                RefreshRows();
                return;
            }
            if (_refreshPending)
            {
                return;
            }
            // Once the handle exists, the rows are read in a later message even on the UI thread.
            // Right after this call, GetRow and the row handles still refer to the old rows,
            // unlike DevExpress's immediate reload. Calls made before that message runs share one
            // reload.
            _refreshPending = true;
            control.BeginInvoke((Action)RefreshRows);
        }

        /// <summary>
        /// Redraws the grid, raising <see cref="CustomDrawCell"/> again; may be called from any thread.
        /// </summary>
        public void LayoutChanged()
        {
            var grid = Grid;
            if (grid == null || grid.IsDisposed)
            {
                return;
            }
            if (grid.InvokeRequired)
            {
                grid.BeginInvoke((Action)grid.Invalidate);
            }
            else
            {
                grid.Invalidate();
            }
        }

        protected override void OnEndInit()
        {
            RebuildLayout();
        }

        #region Layout and rows

        /// <summary>
        /// Builds the grid's columns from the visible columns and reads the rows again.
        /// </summary>
        internal void RebuildLayout()
        {
            var grid = Grid;
            if (grid == null || IsInitializing || grid.IsDisposed)
            {
                return;
            }
            if (grid.InvokeRequired)
            {
                grid.BeginInvoke((Action)RebuildLayout);
                return;
            }

            var state = CaptureFocus();
            grid.EndEdit();
            _properties = ListBindingHelper.GetListItemProperties(DataSource);
            _autoFilterRowShown = OptionsView.ShowAutoFilterRow;
            grid.MultiSelect = OptionsSelection.MultiSelect;
            grid.Columns.Clear();
            foreach (var column in Columns.Where(column => column.Visible).OrderBy(column => column.VisibleIndex))
            {
                grid.Columns.Add(CreateGridColumn(column));
            }
            RefreshRows(state);
        }

        private DataGridViewColumn CreateGridColumn(GridColumn column)
        {
            DataGridViewColumn gridColumn;
            if (column.ColumnEdit is RepositoryItemCheckEdit)
            {
                gridColumn = new DataGridViewCheckBoxColumn();
            }
            else if (column.ColumnEdit is RepositoryItemGridLookUpEdit)
            {
                gridColumn = new DataGridViewColumn(new LookUpEditCell());
            }
            else
            {
                gridColumn = new DataGridViewTextBoxColumn();
            }
            var property = FindProperty(column);
            gridColumn.Tag = column;
            gridColumn.HeaderText = column.Caption ?? column.FieldName;
            gridColumn.FillWeight = Math.Max(1, Math.Min(column.Width, 1000));
            gridColumn.MinimumWidth = 20;
            gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            gridColumn.ValueType = property != null ? property.PropertyType : typeof(string);
            return gridColumn;
        }

        private void RefreshRows()
        {
            RefreshRows(CaptureFocus());
        }

        /// <summary>
        /// Reads the rows through the auto filter and the sort, then puts the focus and the selection back
        /// on the same items.
        /// </summary>
        private void RefreshRows(FocusState state)
        {
            _refreshPending = false;
            var grid = Grid;
            if (grid == null || IsInitializing || grid.IsDisposed)
            {
                return;
            }

            // Rows are read only here: on a layout rebuild, RefreshData, a sort or a filter
            // change. List-change notifications from the data source are not followed as they are
            // in DevExpress, so RefreshData is needed after the list changes.
            var rows = new List<object>();
            var list = ListBindingHelper.GetList(DataSource) as IEnumerable;
            if (list != null)
            {
                rows.AddRange(list.Cast<object>().Where(PassesAutoFilter));
            }
            if (_sortColumn != null)
            {
                var comparer = Comparer<object>.Create((x, y) => CompareValues(x, y, _sortColumn));
                rows = _sortDirection == ListSortDirection.Ascending
                    ? rows.OrderBy(row => row, comparer).ToList()
                    : rows.OrderByDescending(row => row, comparer).ToList();
            }

            foreach (DataGridViewColumn gridColumn in grid.Columns)
            {
                gridColumn.HeaderCell.SortGlyphDirection = gridColumn.Tag != _sortColumn || _sortColumn == null
                    ? SortOrder.None
                    : _sortDirection == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
            }
            var offset = _autoFilterRowShown ? 1 : 0;
            if (rows.SequenceEqual(_rows) && grid.RowCount == rows.Count + offset)
            {
                grid.Invalidate();
                return;
            }

            if (grid.IsCurrentCellInEditMode)
            {
                grid.EndEdit();
            }
            _rows.Clear();
            _rows.AddRange(rows);
            if (grid.ColumnCount == 0)
            {
                return;
            }
            grid.RowCount = _rows.Count + offset;
            if (_autoFilterRowShown)
            {
                PrepareAutoFilterRow(grid, grid.Rows[0]);
            }
            RestoreFocus(grid, state);
            grid.Invalidate();
        }

        private bool PassesAutoFilter(object row)
        {
            foreach (var filter in _autoFilterValues)
            {
                var column = filter.Key;
                if (filter.Value is CheckState)
                {
                    var value = GetValue(row, column);
                    if ((value is bool && (bool)value) != ((CheckState)filter.Value == CheckState.Checked))
                    {
                        return false;
                    }
                    continue;
                }

                var filterText = Convert.ToString(filter.Value, CultureInfo.CurrentCulture);
                var text = (column.FilterMode == ColumnFilterMode.DisplayText
                    ? GetDisplayText(column, row)
                    : Convert.ToString(GetValue(row, column), CultureInfo.CurrentCulture)) ?? string.Empty;
                // Every condition other than Equals matches text that contains the filter text
                // anywhere, ignoring case. A BeginsWith condition therefore also matches in the
                // middle, unlike DevExpress.
                var matches = column.OptionsFilter.AutoFilterCondition == AutoFilterCondition.Equals
                    ? string.Equals(text, filterText, StringComparison.CurrentCultureIgnoreCase)
                    : text.IndexOf(filterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                if (!matches)
                {
                    return false;
                }
            }
            return true;
        }

        private int CompareValues(object leftRow, object rightRow, GridColumn column)
        {
            var x = GetValue(leftRow, column);
            var y = GetValue(rightRow, column);
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }
            if (x is IComparable && x.GetType() == y.GetType())
            {
                return ((IComparable)x).CompareTo(y);
            }
            return string.Compare(GetDisplayText(column, leftRow), GetDisplayText(column, rightRow), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The auto-filter row stays on top; its cells are text boxes, or three-state check boxes in check
        /// box columns (the middle state means no filter).
        /// </summary>
        private static void PrepareAutoFilterRow(DataGridView grid, DataGridViewRow row)
        {
            row.Frozen = true;
            row.DefaultCellStyle.BackColor = AutoFilterRowColor;
            row.DefaultCellStyle.SelectionBackColor = AutoFilterRowColor;
            row.DefaultCellStyle.SelectionForeColor = grid.DefaultCellStyle.ForeColor;
            for (var index = 0; index < row.Cells.Count; index++)
            {
                if (row.Cells[index].Tag == AutoFilterCellTag)
                {
                    continue;
                }
                DataGridViewCell cell;
                if (grid.Columns[index] is DataGridViewCheckBoxColumn)
                {
                    cell = new DataGridViewCheckBoxCell { ThreeState = true, ValueType = typeof(CheckState) };
                }
                else
                {
                    cell = new DataGridViewTextBoxCell { ValueType = typeof(string) };
                }
                cell.Tag = AutoFilterCellTag;
                // Remove and insert rather than assign: Mono's cell collection inserts on assignment.
                row.Cells.RemoveAt(index);
                row.Cells.Insert(index, cell);
            }
        }

        private FocusState CaptureFocus()
        {
            var grid = Grid;
            var state = new FocusState();
            if (grid == null || grid.CurrentCell == null)
            {
                return state;
            }
            state.ColumnIndex = grid.CurrentCell.ColumnIndex;
            // The focus stays on the auto-filter row only while the user is filtering there.
            state.OnAutoFilterRow = IsAutoFilterRow(grid.CurrentCell.RowIndex) && _autoFilterValues.Count > 0;
            state.FocusedRow = GetRow(ToRowHandle(grid.CurrentCell.RowIndex));
            state.SelectedRows = new HashSet<object>(GetSelectedRows().Select(GetRow));
            return state;
        }

        private void RestoreFocus(DataGridView grid, FocusState state)
        {
            var columnIndex = Math.Max(0, Math.Min(state.ColumnIndex, grid.ColumnCount - 1));
            var focusedIndex = state.FocusedRow == null ? -1 : _rows.IndexOf(state.FocusedRow);
            int gridRowIndex;
            if (state.OnAutoFilterRow)
            {
                gridRowIndex = 0;
            }
            else if (focusedIndex >= 0)
            {
                gridRowIndex = ToGridRowIndex(focusedIndex);
            }
            else
            {
                gridRowIndex = _rows.Count > 0 ? ToGridRowIndex(0) : -1;
            }
            if (gridRowIndex >= 0 && gridRowIndex < grid.RowCount)
            {
                grid.CurrentCell = grid[columnIndex, gridRowIndex];
            }

            if (state.SelectedRows == null || state.SelectedRows.Count == 0)
            {
                return;
            }
            grid.ClearSelection();
            for (var index = 0; index < _rows.Count; index++)
            {
                if (state.SelectedRows.Contains(_rows[index]))
                {
                    grid.Rows[ToGridRowIndex(index)].Selected = true;
                }
            }
        }

        private sealed class FocusState
        {
            public int ColumnIndex;
            public bool OnAutoFilterRow;
            public object FocusedRow;
            public HashSet<object> SelectedRows;
        }

        #endregion

        #region Values

        private PropertyDescriptor FindProperty(GridColumn column)
        {
            return column == null || column.FieldName == null ? null : _properties.Find(column.FieldName, false);
        }

        private object GetValue(object row, GridColumn column)
        {
            var property = FindProperty(column);
            return row == null || property == null ? null : property.GetValue(row);
        }

        /// <summary>
        /// Writes a value to a row's property, converting it to the property's type; a null for a
        /// non-nullable value type is ignored.
        /// </summary>
        private void SetValue(object row, GridColumn column, object value)
        {
            var property = FindProperty(column);
            if (property == null || property.IsReadOnly)
            {
                return;
            }
            if (value == DBNull.Value)
            {
                value = null;
            }
            var type = property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = property.Converter.CanConvertFrom(value.GetType())
                    ? property.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value)
                    : Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.CurrentCulture);
            }
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            {
                return;
            }
            property.SetValue(row, value);
        }

        private string GetDisplayText(GridColumn column, object row)
        {
            if (column == null || row == null)
            {
                return string.Empty;
            }
            var value = GetValue(row, column);
            var lookUp = column.ColumnEdit as RepositoryItemGridLookUpEdit;
            return lookUp != null ? lookUp.GetDisplayText(value) : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private bool IsEditable(GridColumn column)
        {
            var property = FindProperty(column);
            return column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly && property != null && !property.IsReadOnly;
        }

        private static bool IsButtonColumn(GridColumn column)
        {
            return column.ColumnEdit is RepositoryItemButtonEdit && !(column.ColumnEdit is RepositoryItemGridLookUpEdit);
        }

        #endregion

        #region Handles

        private bool IsAutoFilterRow(int gridRowIndex) => _autoFilterRowShown && gridRowIndex == 0;

        private int ToRowHandle(int gridRowIndex)
        {
            if (gridRowIndex < 0)
            {
                return GridControl.InvalidRowHandle;
            }
            return IsAutoFilterRow(gridRowIndex) ? AutoFilterRowHandle : gridRowIndex - (_autoFilterRowShown ? 1 : 0);
        }

        private int ToGridRowIndex(int rowHandle) => rowHandle + (_autoFilterRowShown ? 1 : 0);

        private GridColumn ColumnAt(int gridColumnIndex)
        {
            var grid = Grid;
            return grid == null || gridColumnIndex < 0 || gridColumnIndex >= grid.ColumnCount ? null : grid.Columns[gridColumnIndex].Tag as GridColumn;
        }

        private DataGridViewColumn FindGridColumn(GridColumn column)
        {
            return Grid?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(gridColumn => gridColumn.Tag == column);
        }

        #endregion

        #region Column menu commands

        internal void SortBy(GridColumn column, ListSortDirection direction)
        {
            _sortColumn = column;
            _sortDirection = direction;
            RefreshRows();
        }

        internal void ClearSorting()
        {
            _sortColumn = null;
            RefreshRows();
        }

        internal void BestFitColumn(GridColumn column)
        {
            var gridColumn = FindGridColumn(column);
            if (gridColumn != null)
            {
                // The column keeps sizing itself to the cells on screen from now on, where
                // DevExpress's best fit sizes a column once.
                gridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            }
        }

        internal void ClearColumnFilter(GridColumn column)
        {
            _autoFilterValues.Remove(column);
            RefreshRows();
        }

        /// <summary>
        /// Opens the column's cell of the auto-filter row (showing the row first when hidden).
        /// </summary>
        internal void ShowColumnFilterEditor(GridColumn column)
        {
            if (!OptionsView.ShowAutoFilterRow)
            {
                OptionsView.ShowAutoFilterRow = true;
                RebuildLayout();
            }
            var grid = Grid;
            var gridColumn = FindGridColumn(column);
            if (grid != null && gridColumn != null && grid.RowCount > 0)
            {
                grid.CurrentCell = grid[gridColumn.Index, 0];
                grid.BeginEdit(true);
            }
        }

        #endregion

        #region Grid events

        private void Attach()
        {
            var grid = Grid;
            grid.CellValueNeeded += OnCellValueNeeded;
            grid.CellValuePushed += OnCellValuePushed;
            grid.CellBeginEdit += OnCellBeginEdit;
            grid.EditingControlShowing += OnEditingControlShowing;
            grid.CurrentCellDirtyStateChanged += OnCurrentCellDirtyStateChanged;
            grid.CellMouseClick += OnCellMouseClick;
            grid.CellContentClick += OnCellContentClick;
            grid.CellFormatting += OnCellFormatting;
            grid.CellPainting += OnCellPainting;
            grid.RowLeave += OnRowLeave;
            grid.RowValidating += OnRowValidating;
            grid.DataError += OnDataError;
            grid.MouseDown += OnMouseDown;
            grid.MouseUp += OnMouseUp;
            grid.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
        }

        private void Detach()
        {
            var grid = Grid;
            if (grid == null)
            {
                return;
            }
            grid.CellValueNeeded -= OnCellValueNeeded;
            grid.CellValuePushed -= OnCellValuePushed;
            grid.CellBeginEdit -= OnCellBeginEdit;
            grid.EditingControlShowing -= OnEditingControlShowing;
            grid.CurrentCellDirtyStateChanged -= OnCurrentCellDirtyStateChanged;
            grid.CellMouseClick -= OnCellMouseClick;
            grid.CellContentClick -= OnCellContentClick;
            grid.CellFormatting -= OnCellFormatting;
            grid.CellPainting -= OnCellPainting;
            grid.RowLeave -= OnRowLeave;
            grid.RowValidating -= OnRowValidating;
            grid.DataError -= OnDataError;
            grid.MouseDown -= OnMouseDown;
            grid.MouseUp -= OnMouseUp;
            grid.ColumnHeaderMouseClick -= OnColumnHeaderMouseClick;
        }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (column == null)
            {
                return;
            }
            if (IsAutoFilterRow(e.RowIndex))
            {
                object filter;
                var isCheckColumn = column.ColumnEdit is RepositoryItemCheckEdit;
                e.Value = _autoFilterValues.TryGetValue(column, out filter) ? filter : isCheckColumn ? (object)CheckState.Indeterminate : null;
                return;
            }
            e.Value = GetValue(GetRow(ToRowHandle(e.RowIndex)), column);
        }

        private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (column == null)
            {
                return;
            }
            if (IsAutoFilterRow(e.RowIndex))
            {
                var filter = e.Value is bool ? ((bool)e.Value ? CheckState.Checked : CheckState.Unchecked) : e.Value;
                if (filter == null || filter == DBNull.Value || Equals(filter, CheckState.Indeterminate) || Equals(filter, string.Empty))
                {
                    _autoFilterValues.Remove(column);
                }
                else
                {
                    _autoFilterValues[column] = filter;
                }
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(AutoFilterRowHandle));
                RefreshData();
                return;
            }

            var rowHandle = ToRowHandle(e.RowIndex);
            var row = GetRow(rowHandle);
            if (row == null)
            {
                return;
            }
            SetValue(row, column, e.Value);
            _rowModified = true;
            // The event gives only the row handle, without the column and value that DevExpress's
            // CellValueChanged arguments hold.
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle));
        }

        /// <summary>
        /// Data cells open only in editable columns and when no ShowingEditor handler cancels; button
        /// cells are pressed, not edited.
        /// </summary>
        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (IsAutoFilterRow(e.RowIndex))
            {
                return;
            }
            var column = ColumnAt(e.ColumnIndex);
            if (column == null || !IsEditable(column) || IsButtonColumn(column))
            {
                e.Cancel = true;
                return;
            }
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            e.Cancel = args.Cancel;
        }

        private void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var grid = Grid;
            if (grid.CurrentCell != null && !IsAutoFilterRow(grid.CurrentCell.RowIndex))
            {
                ShownEditor?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An edit in progress raises CellValueChanging; check boxes post their value at once.
        /// </summary>
        private void OnCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            var grid = Grid;
            var cell = grid.CurrentCell;
            if (!grid.IsCurrentCellDirty || cell == null)
            {
                return;
            }
            if (!IsAutoFilterRow(cell.RowIndex))
            {
                // DataGridView raises the dirty-state event only when the cell becomes dirty.
                // CellValueChanging therefore comes once per edit rather than on each change of
                // the editor's value as in DevExpress, and its arguments carry only the row
                // handle.
                CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(ToRowHandle(cell.RowIndex)));
            }
            if (cell is DataGridViewCheckBoxCell)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Clicking a button cell presses its first button: ShowingEditor, ShownEditor (with the button
        /// editor active), then the item's ButtonClick.
        /// </summary>
        private void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.RowIndex < 0 || IsAutoFilterRow(e.RowIndex))
            {
                return;
            }
            var column = ColumnAt(e.ColumnIndex);
            if (column == null || !IsButtonColumn(column) || !column.OptionsColumn.AllowEdit)
            {
                return;
            }
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            var item = (RepositoryItemButtonEdit)column.ColumnEdit;
            var editor = new ButtonEdit(item);
            ActiveEditor = editor;
            try
            {
                ShownEditor?.Invoke(this, EventArgs.Empty);
                item.RaiseButtonClick(editor, item.Buttons.Count > 0 ? item.Buttons[0] : null);
            }
            finally
            {
                ActiveEditor = null;
                editor.Dispose();
            }
            Grid?.InvalidateRow(e.RowIndex);
        }

        /// <summary>
        /// Under Mono a click toggles a check box without raising its dirty state, even when its edit
        /// was refused: an open box posts the toggled value at once, and the box then shows the row's
        /// value.
        /// </summary>
        private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var grid = Grid;
            var checkBox = grid[e.ColumnIndex, e.RowIndex] as DataGridViewCheckBoxCell;
            if (checkBox == null || IsAutoFilterRow(e.RowIndex))
            {
                return;
            }
            if (checkBox.IsInEditMode)
            {
                OnCellValuePushed(grid, new DataGridViewCellValueEventArgs(e.ColumnIndex, e.RowIndex) { Value = checkBox.EditingCellFormattedValue });
                grid.CancelEdit();
            }
            checkBox.EditingCellValueChanged = false;
            grid.InvalidateCell(checkBox);
        }

        private AppearanceObject RaiseCustomDrawCell(int gridRowIndex, GridColumn column, out BaseEditViewInfo viewInfo)
        {
            var rowHandle = ToRowHandle(gridRowIndex);
            viewInfo = column.ColumnEdit?.CreateViewInfo();
            var appearance = new AppearanceObject();
            var args = new RowCellCustomDrawEventArgs(rowHandle, column, appearance, new GridCellInfo(viewInfo), GetDisplayText(column, GetRow(rowHandle)));
            CustomDrawCell?.Invoke(this, args);
            return appearance;
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || IsAutoFilterRow(e.RowIndex))
            {
                return;
            }
            var column = ColumnAt(e.ColumnIndex);
            if (column == null || IsButtonColumn(column))
            {
                return;
            }
            BaseEditViewInfo viewInfo;
            var appearance = RaiseCustomDrawCell(e.RowIndex, column, out viewInfo);
            // Only the fore and back colours a handler sets are used, and the event is raised
            // while the cell is formatted. A handler cannot draw the cell itself or change its
            // text as in DevExpress, whose arguments also give the graphics and a Handled flag.
            if (!appearance.ForeColor.IsEmpty)
            {
                e.CellStyle.ForeColor = appearance.ForeColor;
            }
            if (!appearance.BackColor.IsEmpty)
            {
                e.CellStyle.BackColor = appearance.BackColor;
            }
        }

        /// <summary>
        /// Button cells are drawn here: a button whose caption was set (by a CustomDrawCell handler) fills
        /// the cell; otherwise the text (or the null text) is drawn with the button at the right.
        /// </summary>
        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || IsAutoFilterRow(e.RowIndex))
            {
                return;
            }
            var column = ColumnAt(e.ColumnIndex);
            if (column == null || !IsButtonColumn(column))
            {
                return;
            }

            BaseEditViewInfo viewInfo;
            var appearance = RaiseCustomDrawCell(e.RowIndex, column, out viewInfo);
            var buttons = (viewInfo as ButtonEditViewInfo)?.RightButtons;
            var button = buttons != null && buttons.Count > 0 ? buttons[0].Button : null;
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            var foreColor = !appearance.ForeColor.IsEmpty ? appearance.ForeColor : selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            var backColor = !appearance.BackColor.IsEmpty ? appearance.BackColor : selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;
            using (var brush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(brush, e.CellBounds);
            }
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);

            var bounds = new Rectangle(e.CellBounds.X + 1, e.CellBounds.Y + 1, e.CellBounds.Width - 3, e.CellBounds.Height - 3);
            var buttonBackColor = appearance.BackColor.IsEmpty ? SystemColors.Control : appearance.BackColor;
            var buttonForeColor = appearance.ForeColor.IsEmpty ? e.CellStyle.ForeColor : appearance.ForeColor;
            if (button != null && !string.IsNullOrEmpty(button.Caption))
            {
                DrawButton(e.Graphics, bounds, button.Caption, e.CellStyle.Font, buttonForeColor, buttonBackColor);
            }
            else
            {
                var buttonWidth = button == null ? 0 : Math.Min(bounds.Width, 20);
                var textBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - buttonWidth, bounds.Height);
                var displayText = GetDisplayText(column, GetRow(ToRowHandle(e.RowIndex)));
                var isNull = string.IsNullOrEmpty(displayText);
                TextRenderer.DrawText(e.Graphics, isNull ? ((RepositoryItemButtonEdit)column.ColumnEdit).NullText : displayText, e.CellStyle.Font, textBounds, isNull ? SystemColors.GrayText : foreColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                if (button != null)
                {
                    DrawButton(e.Graphics, new Rectangle(bounds.Right - buttonWidth, bounds.Y, buttonWidth, bounds.Height), button.KindText, e.CellStyle.Font, buttonForeColor, buttonBackColor);
                }
            }
            e.Handled = true;
        }

        private static void DrawButton(Graphics graphics, Rectangle bounds, string caption, Font font, Color foreColor, Color backColor)
        {
            using (var brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, bounds);
            }
            ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.RaisedInner);
            TextRenderer.DrawText(graphics, caption, font, bounds, foreColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void OnRowLeave(object sender, DataGridViewCellEventArgs e)
        {
            LeaveRow(e.RowIndex);
        }

        private void OnRowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            LeaveRow(e.RowIndex);
        }

        /// <summary>
        /// Leaving a changed row validates it (Mono raises RowLeave but not RowValidating; either one
        /// raises ValidateRow and RowUpdated once per change).
        /// </summary>
        private void LeaveRow(int gridRowIndex)
        {
            if (_rowModified && !IsAutoFilterRow(gridRowIndex))
            {
                _rowModified = false;
                // These arguments have no Valid flag or row, so a handler cannot refuse the
                // changed row as it can with DevExpress's ValidateRow.
                ValidateRow?.Invoke(this, new ValidateRowEventArgs());
                RowUpdated?.Invoke(this, new RowObjectEventArgs());
            }
        }

        /// <summary>
        /// Text that does not convert to the column's type keeps the editor open.
        /// </summary>
        private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Refused text is dropped silently, while DevExpress by default shows an error for an
            // invalid value.
            e.ThrowException = false;
            e.Cancel = true;
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            MouseDown?.Invoke(this, e);
        }

        /// <summary>
        /// A right click raises PopupMenuShowing (a click on an unselected row selects it first), then
        /// opens the grid's own menu if the handlers left it one.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            var grid = Grid;
            var hit = grid.HitTest(e.X, e.Y);
            GridMenuType menuType;
            GridViewMenu menu = null;
            if (hit.Type == DataGridViewHitTestType.ColumnHeader && hit.ColumnIndex >= 0)
            {
                menuType = GridMenuType.Column;
                menu = new GridViewColumnMenu(this, ColumnAt(hit.ColumnIndex));
            }
            else if (hit.Type == DataGridViewHitTestType.Cell && !IsAutoFilterRow(hit.RowIndex))
            {
                menuType = GridMenuType.Row;
                if (!grid.Rows[hit.RowIndex].Selected)
                {
                    grid.CurrentCell = grid[hit.ColumnIndex, hit.RowIndex];
                    grid.ClearSelection();
                    grid.Rows[hit.RowIndex].Selected = true;
                }
            }
            else
            {
                menuType = GridMenuType.User;
            }

            var args = new PopupMenuShowingEventArgs(menuType, menu, e.Location);
            PopupMenuShowing?.Invoke(this, args);
            args.Menu?.Show(_gridControl, e.Location);
        }

        /// <summary>
        /// A click on a header sorts by that column, ascending first, then toggling.
        /// </summary>
        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (e.Button != MouseButtons.Left || column == null)
            {
                return;
            }
            // Sorting holds one column only; a Shift click does not add a second sort column as it
            // does in DevExpress.
            _sortDirection = column == _sortColumn && _sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            _sortColumn = column;
            RefreshRows();
        }

        #endregion
    }
}
