/*
 * Looks up a data store connection info object by its string key.
 */
using ValreNex.Tactical.Common.DataUtilities;

namespace JaldeMex.ETL.Core.Data.Interfaces
{
    public interface ICategorizedConnectionInformationProvider
    {
        IDataStoreConnectionInfo GetConnectionStringByKey(string key);
    }
}
