namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// A file extract task that keeps a position counter for each file pair it reads.
    /// </summary>
    public interface IFileSQPositionCounterExtractTask : IFileSQPositionCounterKeyRetriever, IPositionCounterInitializer
    {
    }
}
