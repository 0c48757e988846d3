namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// An extract task that reads source/quantity pairs from files.
    /// </summary>
    public interface IFileSQExtractTask : ISourceQuantityTask, ITimestampExtractTask, IFileTask
    {
    }
}
