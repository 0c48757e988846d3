/*
 * Reports whether SQ pairs are processed one per thread or several per thread.
 */
namespace JaldeMex.ETL.Core
{
    public enum SQThreadingMode
    {
        SingleSQPairPerThread,
        MultipleSQPairsPerThread
    }

    public interface ISQThreadingModeConfigurable
    {
        SQThreadingMode ThreadingMode { get; }
    }
}
