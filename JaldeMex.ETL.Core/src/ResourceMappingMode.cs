/*
 * Resource mapping is either manual or automatic by source discovery or by pair discovery.
 */
namespace JaldeMex.ETL.Core
{
	public enum ResourceMappingMode
	{
		Manual,
		AutoSourceDiscovery,
		AutoPairDiscovery
	}
}
