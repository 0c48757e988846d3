namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// One mapper for each extract task, looked up by that task's name.
    /// </summary>
    public interface IQuantityNameMapperProvider
    {
        /// <summary>
        /// IQuantityNameMapper returned by a provider must match the ETL task that requested it. 
        /// </summary>
        IQuantityNameMapper GetQuantityNameMapper(string extractTaskName);
    }
}
