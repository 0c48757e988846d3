/*
 * Starts a lookup of resource mappings; the call itself returns no result.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public interface IResourceMappingLookupManager
	{
		void LookupMappings();
    }
}
