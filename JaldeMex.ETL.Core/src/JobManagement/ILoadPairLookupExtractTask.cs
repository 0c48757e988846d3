/*
 * Lets an extract task hold a settable provider of load pair lookups.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
	public interface ILoadPairLookupExtractTask
	{
		ILoadPairLookupProvider LoadPairLookupProvider { get; set; }
	}
}
