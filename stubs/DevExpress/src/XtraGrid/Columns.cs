// Stands in for DevExpress (DevExpress.XtraGrid.Columns); written from the admin GUI's calls, not from the vendor's library.
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// A grid column showing the row property named <see cref="FieldName"/>, edited with
    /// <see cref="ColumnEdit"/> (a check box, a lookup, a button editor, or a text box when null).
    /// Shown when <see cref="Visible"/>, in <see cref="VisibleIndex"/> order; <see cref="Width"/> is the
    /// column's share of the grid width.
    /// </summary>
    public class GridColumn
    {
        private string _caption;
        private RepositoryItem _columnEdit;
        private string _fieldName;
        private bool _visible;
        private int _visibleIndex = -1;
        private int _width = 75;

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnChanged();
            }
        }

        public RepositoryItem ColumnEdit
        {
            get { return _columnEdit; }
            set
            {
                _columnEdit = value;
                OnChanged();
            }
        }

        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                _fieldName = value;
                OnChanged();
            }
        }

        public string Name { get; set; }

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        /// <summary>
        /// The column's declared value type; the stand-in reads the type from the bound property.
        /// </summary>
        public UnboundColumnType UnboundType { get; set; }

        public ColumnFilterMode FilterMode { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnChanged();
            }
        }

        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set
            {
                _visibleIndex = value;
                OnChanged();
            }
        }

        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnChanged();
            }
        }

        internal GridView View { get; set; }

        private void OnChanged()
        {
            View?.RebuildLayout();
        }
    }

    /// <summary>
    /// Edit permissions and column-menu options of a column.
    /// </summary>
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool AllowShowHide { get; set; } = true;

        public bool AllowIncrementalSearch { get; set; } = true;
    }

    /// <summary>
    /// Auto-filter options of a column.
    /// </summary>
    public class OptionsColumnFilter
    {
        public AutoFilterCondition AutoFilterCondition { get; set; }
    }

    /// <summary>
    /// The columns of a view; the string indexer finds a column by its field name (null when none).
    /// </summary>
    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView _view;

        internal GridColumnCollection(GridView view)
        {
            _view = view;
        }

        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(column => column.FieldName == fieldName); }
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns)
            {
                Add(column);
            }
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = _view;
            base.InsertItem(index, item);
            _view.RebuildLayout();
        }
    }
}
