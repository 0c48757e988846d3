using System;
using System.Data.SqlClient;
using System.Linq;
using System.Security;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Utility methods to assist with commonly-performed tasks involving connection information.
    /// </summary>
    public static class DataStoreConnectionUtils
    {
        /// <summary>
        /// Retrieves a connection string builder from the supplied connection info, but only
        /// if it represents a valid connection.
        /// </summary>
        /// <param name="connectionInfo">An IDataStoreConnectionInfo instance containing a valid connection.</param>
        /// <returns>A valid SqlConnectionStringBuilder from the supplied connection info.</returns>
        public static SqlConnectionStringBuilder GetConnectionStringBuilderIfValid(IDataStoreConnectionInfo connectionInfo)
        {

            // Valid here means only that ConnectionStringBuilder is non-null. No connection is
            // attempted.
            if (connectionInfo == null)
            {
                throw new ArgumentNullException(nameof(connectionInfo));
            }

            SqlConnectionStringBuilder builder = connectionInfo.ConnectionStringBuilder;

            if (builder == null)
            {
                throw new ArgumentException("The provided connection information was not valid.", nameof(connectionInfo));
            }

            return builder;

        }

        /// <summary>
        /// This is the non-throwing counterpart of GetConnectionStringBuilderIfValid. It returns
        /// false for null info or a null builder.
        /// </summary>
        public static bool IsConnectionInfoValid(IDataStoreConnectionInfo connectionInfo)
        {
            return connectionInfo != null && connectionInfo.ConnectionStringBuilder != null;
        }

    }


}
