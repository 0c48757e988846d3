namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Source name counterpart of IQuantityNameMapperProvider, looked up by extract task name.
    /// </summary>
    public interface ISourceNameMapperProvider
    {
        /// <summary>
        /// ISourceNameMapper returned by a provider must match the ETL task that requested it. 
        /// </summary>
        ISourceNameMapper GetSourceNameMapper(string extractTaskName);

    }
}
