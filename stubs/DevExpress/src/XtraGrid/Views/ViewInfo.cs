// Stands in for DevExpress (DevExpress.XtraGrid.Views.Grid.ViewInfo); written from the admin GUI's calls, not from the vendor's library.
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>
    /// The part of a grid a point is over.
    /// </summary>
    public enum GridHitTest
    {
        None,
        Column
    }

    /// <summary>
    /// What lies under a point of the grid (see GridView.CalcHitInfo).
    /// </summary>
    public class GridHitInfo
    {
        internal GridHitInfo(GridHitTest hitTest)
        {
            HitTest = hitTest;
        }

        public GridHitTest HitTest { get; }
    }

    /// <summary>
    /// A data cell being drawn, with its editor's drawing information.
    /// </summary>
    public class GridCellInfo
    {
        internal GridCellInfo(BaseEditViewInfo viewInfo)
        {
            ViewInfo = viewInfo;
        }

        public BaseEditViewInfo ViewInfo { get; }
    }
}
