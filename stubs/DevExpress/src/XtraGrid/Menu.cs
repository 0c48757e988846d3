// Stands in for DevExpress (DevExpress.XtraGrid.Menu); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>
    /// A grid's own pop-up menu; PopupMenuShowing handlers may hide its items before it opens.
    /// </summary>
    public class GridViewMenu : DXSubMenuItem
    {
        internal GridViewMenu()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Opens the menu with its visible items at <paramref name="point"/> of <paramref name="control"/>;
        /// nothing opens when no item is visible.
        /// </summary>
        internal void Show(Control control, Point point)
        {
            var visibleItems = Items.Where(item => item.Visible).ToList();
            if (visibleItems.Count == 0)
            {
                return;
            }
            var strip = new ContextMenuStrip();
            foreach (var item in visibleItems)
            {
                var click = item.Click;
                strip.Items.Add(item.Caption, null, (sender, e) => click?.Invoke());
            }
            strip.Closed += (sender, e) => control.BeginInvoke((Action)strip.Dispose);
            strip.Show(control, point);
        }
    }

    /// <summary>
    /// The menu of a column header: sort ascending or descending by the column, clear sorting, best fit,
    /// clear the column's filter, and edit the column's filter (in the auto-filter row).
    /// </summary>
    public class GridViewColumnMenu : GridViewMenu
    {
        internal GridViewColumnMenu(GridView view, GridColumn column)
        {
            var localizer = GridLocalizer.Active;
            Items.Add(new DXMenuItem("Sort Ascending", () => view.SortBy(column, System.ComponentModel.ListSortDirection.Ascending)));
            Items.Add(new DXMenuItem("Sort Descending", () => view.SortBy(column, System.ComponentModel.ListSortDirection.Descending)));
            Items.Add(new DXMenuItem(localizer.GetLocalizedString(GridStringId.MenuColumnUnsort), view.ClearSorting));
            Items.Add(new DXMenuItem(localizer.GetLocalizedString(GridStringId.MenuColumnBestFit), () => view.BestFitColumn(column)));
            Items.Add(new DXMenuItem(localizer.GetLocalizedString(GridStringId.MenuColumnClearFilter), () => view.ClearColumnFilter(column)));
            Items.Add(new DXMenuItem("Show " + localizer.GetLocalizedString(GridStringId.MenuColumnFilterEditor), () => view.ShowColumnFilterEditor(column)));
        }
    }
}
