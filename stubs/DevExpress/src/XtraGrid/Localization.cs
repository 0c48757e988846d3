// Stands in for DevExpress (DevExpress.XtraGrid.Localization); written from the admin GUI's calls, not from the vendor's library.
namespace DevExpress.XtraGrid.Localization
{
    /// <summary>
    /// Names of the grid's user-interface texts.
    /// </summary>
    public enum GridStringId
    {
        MenuColumnUnsort,
        MenuColumnBestFit,
        MenuColumnFilterEditor,
        MenuColumnClearFilter
    }

    /// <summary>
    /// Gives the grid's user-interface texts (English).
    /// </summary>
    public class GridLocalizer
    {
        /// <summary>
        /// The localizer the grid's menus take their captions from.
        /// </summary>
        public static GridLocalizer Active { get; } = new GridLocalizer();

        public virtual string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.MenuColumnUnsort:
                    return "Clear Sorting";
                case GridStringId.MenuColumnBestFit:
                    return "Best Fit";
                case GridStringId.MenuColumnFilterEditor:
                    return "Filter Editor...";
                case GridStringId.MenuColumnClearFilter:
                    return "Clear Filter";
                default:
                    return id.ToString();
            }
        }
    }
}
