/*
 * Derives a position counter key from a source resource and a quantity resource.
 */
namespace JaldeMex.ETL.Core
{
    public interface ISourceQuantityPositionCounterKeyRetriever
    {
        string GetPositionCounterKey(DataResource source, DataResource quantity);
    }
}
