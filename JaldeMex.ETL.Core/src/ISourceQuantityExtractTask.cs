namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// An extract task that works on source/quantity pairs.
    /// </summary>
    public interface ISourceQuantityExtractTask : ISourceQuantityTask, ITimestampExtractTask, IPipelineOverrideExtractTask
    {
    }
}
