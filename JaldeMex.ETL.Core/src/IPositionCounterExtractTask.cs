namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// An extract task that keeps a position counter for each pair it reads.
    /// </summary>
    public interface IPositionCounterExtractTask : ISourceQuantityPositionCounterKeyRetriever, IPositionCounterInitializer
    {
    }
}
