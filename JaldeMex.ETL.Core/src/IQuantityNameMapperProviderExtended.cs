/*
 * Returns the extended quantity name mapper for a given extract task name.
 */
namespace JaldeMex.ETL.Core
{
    public interface IQuantityNameMapperProviderExtended
    {
        IQuantityNameMapperExtended GetQuantityNameMapper(string extractTaskName);
    }
}
