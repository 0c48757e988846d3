namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// A task that lists both the sources and the quantities it can work with.
    /// </summary>
    public interface ISourceQuantityTask : ISourceTask, IQuantityTask
    {
    }
}
