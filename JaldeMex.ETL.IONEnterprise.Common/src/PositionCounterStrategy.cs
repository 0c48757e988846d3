/*
 * Declares a two-member enum: DatalogId is 0 and Timestamp is 1.
 */
namespace JaldeMex.ETL.IONEnterprise.Common
{
    public enum PositionCounterStrategy
    {
        DatalogId,
        Timestamp
    }
}
