/*
 * Enumerates SQ metadata keys, of which only ExtractStartAndEndInfo is defined.
 */
namespace JaldeMex.ETL.Core
{
    public enum SQMetadataKeys
    {
        ExtractStartAndEndInfo
    }
}
