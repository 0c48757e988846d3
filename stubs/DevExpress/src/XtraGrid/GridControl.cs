// Stands in for DevExpress (DevExpress.XtraGrid); written from the admin GUI's calls, not from the vendor's library.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// What a column's auto-filter text is compared with: the cell value or its display text.
    /// </summary>
    public enum ColumnFilterMode
    {
        Value,
        DisplayText
    }

    /// <summary>
    /// How a column's auto-filter text must match a cell (ignoring case).
    /// </summary>
    public enum AutoFilterCondition
    {
        Contains,
        Equals
    }

    /// <summary>
    /// A grid control: hosts a DataGridView that its <see cref="MainView"/> (a <see cref="GridView"/>)
    /// fills from <see cref="DataSource"/>. Changes of a data source that reports them (IBindingList) are
    /// shown without further calls.
    /// </summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        /// <summary>
        /// The row handle that stands for "no row".
        /// </summary>
        public const int InvalidRowHandle = int.MinValue;

        private object _dataSource;
        private IBindingList _boundList;
        private BaseView _mainView;

        public GridControl()
        {
            Grid = new SelectionKeepingDataGridView
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                RowHeadersWidth = 24,
                BackgroundColor = SystemColors.Window
            };
            Controls.Add(Grid);
        }

        /// <summary>
        /// The grid the main view shows its rows in.
        /// </summary>
        internal DataGridView Grid { get; }

        /// <summary>
        /// The rows: a list, an IListSource or an IBindingList (whose changes are followed).
        /// </summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (ReferenceEquals(_dataSource, value))
                {
                    RefreshDataSource();
                    return;
                }
                UnhookList();
                _dataSource = value;
                _boundList = ListBindingHelper.GetList(value) as IBindingList;
                if (_boundList != null)
                {
                    _boundList.ListChanged += OnListChanged;
                }
                (MainView as GridView)?.RebuildLayout();
            }
        }

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                if (ReferenceEquals(_mainView, value))
                {
                    return;
                }
                var oldView = _mainView as GridView;
                _mainView = value;
                if (oldView != null && oldView.GridControl == this)
                {
                    oldView.GridControl = null;
                }
                var view = value as GridView;
                if (view != null)
                {
                    view.GridControl = this;
                }
            }
        }

        /// <summary>
        /// The editors owned by the grid (its columns' ColumnEdit items).
        /// </summary>
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        /// <summary>
        /// The views owned by the grid.
        /// </summary>
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        /// <summary>
        /// Reads the rows from the data source again.
        /// </summary>
        public void RefreshDataSource()
        {
            (MainView as GridView)?.RefreshData();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            (MainView as GridView)?.RebuildLayout();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshDataSource();
        }

        private void UnhookList()
        {
            if (_boundList != null)
            {
                _boundList.ListChanged -= OnListChanged;
                _boundList = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnhookList();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A right click on a selected row keeps the selection (Mono's grid would select only that row), so
        /// a pop-up menu acts on every selected row.
        /// </summary>
        private sealed class SelectionKeepingDataGridView : DataGridView
        {
            protected override void OnMouseDown(MouseEventArgs e)
            {
                var hit = HitTest(e.X, e.Y);
                if (e.Button == MouseButtons.Right && hit.RowIndex >= 0 && Rows[hit.RowIndex].Selected)
                {
                    return;
                }
                base.OnMouseDown(e);
            }
        }
    }
}
