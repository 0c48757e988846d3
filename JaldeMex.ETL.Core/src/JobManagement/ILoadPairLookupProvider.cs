/*
 * Holds a settable ILoadPairLookup as the load pair lookup manager.
 */
using ValreNex.Tactical.Common.DataUtilities;

namespace JaldeMex.ETL.Core.JobManagement
{
	public interface ILoadPairLookupProvider
	{
		ILoadPairLookup LoadPairLookupManager { get; set; }
	}
}
