// Stands in for DevExpress (DevExpress.Data); written from the admin GUI's calls, not from the vendor's library.
namespace DevExpress.Data
{
    /// <summary>
    /// The value type a grid column declares for itself. The stand-in grid reads every column from the
    /// bound rows' properties, so this is kept only as the column's setting.
    /// </summary>
    public enum UnboundColumnType
    {
        Bound,
        Boolean,
        String
    }
}
