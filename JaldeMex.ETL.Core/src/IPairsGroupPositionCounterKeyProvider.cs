/*
 * Derives a position counter key string for a given pairs group.
 */
namespace JaldeMex.ETL.Core
{
    public interface IPairsGroupPositionCounterKeyProvider
    {
        string GetPositionCounterKey(SQPairsGroup pairsGroup);
    }

}
