/*
 * Two settable flags that turn source type filtering and quantity id filtering on or off.
 */
namespace JaldeMex.ETL.Core.Interfaces
{
    public interface ISimpleConfigurableResourceLookupFilterProvider
    {
		bool IsSourceTypeFilterEnabled { get; set; }

        bool IsQuantityIdFilterEnabled { get; set; }
	}
}
