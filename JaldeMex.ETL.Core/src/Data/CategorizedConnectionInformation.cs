/*
 * Keeps data store connection details in a string-keyed dictionary that the constructor creates.
 * Callers register entries with AddConnectionInfoByKey and read them back with
 * GetConnectionInfoByKey.
 */
namespace JaldeMex.ETL.Core.Data
{
    using System.Collections.Generic;

    using DataUtilities=ValreNex.Tactical.Common.DataUtilities;

    /// <summary>
	/// Summary description for CategorizedConnectionInformation.
	/// </summary>
	public class CategorizedConnectionInformation
	{
        public CategorizedConnectionInformation()
        {
            ConnectionInformationByKey = new Dictionary<string, DataUtilities.IDataStoreConnectionInfo>();
        }

        // Methods
        public bool AddConnectionInfoByKey(string key, DataUtilities.IDataStoreConnectionInfo connectionInformation)
        {
            bool result = false;

            // The first registration for a key wins: a repeated key leaves the stored entry
            // untouched and returns false. A null connection object is accepted and stored.
            if (ConnectionInformationByKey != null && !ConnectionInformationByKey.ContainsKey(key))
            {
                ConnectionInformationByKey.Add(key, connectionInformation);
                result = true;
            }

            return result;
        }

        public DataUtilities.IDataStoreConnectionInfo GetConnectionInfoByKey(string key)
        {
            DataUtilities.IDataStoreConnectionInfo connectionInformation = null;

            // An unknown key yields null, and so does a key that was registered with a null
            // connection.
            if (ConnectionInformationByKey != null && ConnectionInformationByKey.ContainsKey(key))
            {
                connectionInformation = ConnectionInformationByKey[key];
            }

            return connectionInformation;
        }

        // Members
        private Dictionary<string, DataUtilities.IDataStoreConnectionInfo> ConnectionInformationByKey;
	}
}
