/*
 * Contract for adding or updating a data store connection info stored under a string key.
 */
using ValreNex.Tactical.Common.DataUtilities;

namespace JaldeMex.ETL.Core.Data.Interfaces
{
    public interface IConfigurableConnectionInformation
    {
        void AddOrUpdateConnectionInformation(string key, IDataStoreConnectionInfo connectionString);
    }
}
