/*
 * Builds names and namespaces for downstream extract mappings; names come from the upstream source
 * type, source name and quantity name, and namespaces come from the source and quantity
 * namespaces.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
	public interface IDownstreamMappingNameGenerator
	{
		string CreateDownstreamExtractSourceName(string extractSourceType, string extractSourceName,
			string extractQuantityName);
		
		string CreateDownstreamExtractSourceNamespace(string extractSourceNamespace, string extractQuantityNamespace);

		string CreateDownstreamExtractQuantityName(string extractSourceType, string extractSourceName,
			string extractQuantityName);

		string CreateDownstreamExtractQuantityNamespace(string extractSourceNamespace, string extractQuantityNamespace);
	}
}
