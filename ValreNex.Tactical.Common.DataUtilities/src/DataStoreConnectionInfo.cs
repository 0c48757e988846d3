using System;
using System.Data.SqlClient;
using System.Linq;
using System.Security;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Represents connection info to a Mainline database.
    /// </summary>
    public sealed class DataStoreConnectionInfo : IDataStoreConnectionInfo
    {
        /// <summary>
        /// Instantiates an empty DataStoreConnectionInfo.
        /// </summary>
        public DataStoreConnectionInfo()
        {
        }

        /// <summary>
        /// Instantiates a new DataStoreConnectionInfo from a connection string.
        /// </summary>
        /// <param name="connectionString">A String representing a valid SQLServer connection string to a Mainline database.</param>
        /// <param name="retainCredentials">True to store username and password information, if supplied.</param>
        /// <exception>Raised when the specified parameter 'connectionString' is null or empty.</exception>
        public DataStoreConnectionInfo(String connectionString, bool retainCredentials)
        {
            // Whitespace-only strings are rejected as well. A malformed string makes
            // SqlConnectionStringBuilder throw ArgumentException.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("The connectionString parameter cannot be null or empty.", nameof(connectionString));
            }

            var sqlBuilder = new SqlConnectionStringBuilder(connectionString);

            this.InitialCatalog = sqlBuilder.InitialCatalog;
            this.Server = sqlBuilder.DataSource;
            this.TrustedConnection = sqlBuilder.IntegratedSecurity;
            // Credentials are kept only for SQL authentication, and only when asked for. With
            // Integrated Security the user ID and password are dropped.
            if ((!this.TrustedConnection) && retainCredentials)
            {
                this.Credentials = new SqlCredential(sqlBuilder.UserID, CryptoUtilities.ToSecureString(sqlBuilder.Password));
            }
        }

        /// <summary>
        /// Instantiates a new DataStoreConnectionInfo from server and initial catalog names.
        /// </summary>
        /// <param name="server">The anme of a valid SQLServer instance.</param>
        /// <param name="initialCatalog">The name of a valid SQLServer database within the specified instance.</param>
        /// <exception>Raised when specified parameters 'server' and/or 'initialCatalog' are null or empty.</exception>
        public DataStoreConnectionInfo(String server, String initialCatalog)
            : this(server, initialCatalog, true, String.Empty, new SecureString())
        {
        }

        /// <summary>
        /// Instantiates a new DataStoreConnectionInfo from server and initial catalog names.
        /// </summary>
        /// <param name="server">The anme of a valid SQLServer instance.</param>
        /// <param name="initialCatalog">The name of a valid SQLServer database within the specified instance.</param>
        /// <param name="integratedSecurity">Whether or not to mark the connection info as using SQLServer's "Trusted Connection" security mode.</param>
        /// <param name="sqlUser">The username for the sql user to use.</param>
        /// <param name="sqlCredentialItem">The secure password to use for the user.</param>
        /// <exception>Raised when specified parameters 'serverName' and/or 'initialCatalog' are null or empty.</exception>
        public DataStoreConnectionInfo(String server, String initialCatalog, Boolean integratedSecurity, String sqlUser, SecureString sqlCredentialItem)
        {
            // Whitespace-only values are rejected too, not just null or empty ones.
            if (string.IsNullOrWhiteSpace(server))
            {
                throw new ArgumentException("The server parameter cannot be null or empty.", nameof(server));
            }

            if (string.IsNullOrWhiteSpace(initialCatalog))
            {
                throw new ArgumentException("The initialCatalog parameter cannot be null or empty.", nameof(initialCatalog));
            }

            // The values pass through SqlConnectionStringBuilder and are read back from it, so
            // Server and InitialCatalog hold what the builder stores.
            var sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = server;
            sqlBuilder.InitialCatalog = initialCatalog;
            sqlBuilder.IntegratedSecurity = integratedSecurity;

            this.Server = sqlBuilder.DataSource;
            this.InitialCatalog = sqlBuilder.InitialCatalog;
            this.TrustedConnection = sqlBuilder.IntegratedSecurity;

            // With integrated security the user and password are ignored. This is why the
            // two-argument constructor can pass an empty user and a new SecureString.
            if (!this.TrustedConnection)
            {
                if (sqlCredentialItem == null)
                {
                    throw new ArgumentNullException(nameof(sqlCredentialItem));
                }

                // SqlCredential accepts only a read-only password, so a writable one must not
                // reach it.
                if (sqlCredentialItem.IsReadOnly())
                {
                    this.Credentials = new SqlCredential(sqlUser, sqlCredentialItem);
                }
                else
                {
                    // A copy is made read-only so the caller's SecureString stays writable.
                    SecureString readOnlyPassword = sqlCredentialItem.Copy();
                    readOnlyPassword.MakeReadOnly();
                    this.Credentials = new SqlCredential(sqlUser, readOnlyPassword);
                }
            }
        }

        private string ConnectionInfo { get; set; }

        /// <summary>
        /// Gets or sets the Server property.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the InitialCatalog property.
        /// </summary>
        public string InitialCatalog { get; set; }

        /// <summary>
        /// Gets or sets the TrustedConnection property.
        /// </summary>
        public bool TrustedConnection { get; set; }

        /// <summary>
        /// Gets or sets the Credentials property.
        /// </summary>
        public SqlCredential Credentials { get; set; }

        /// <summary>
        /// Tests the validity of the connection specified by this DataStoreConnectionInfo.
        /// </summary>
        /// <returns>True if the connection is valid, false otherwise.</returns>
        public bool TestConnection()
        {
            // The builder is made from Server, InitialCatalog and TrustedConnection alone, so
            // Credentials must be passed to the test separately.
            SqlConnectionStringBuilder connectionInformation = SqlUtilities.GetSqlConnectionStringBuilder(this.Server, this.InitialCatalog, this.TrustedConnection);
            return this.Credentials == null ? SqlUtilities.TestConnectionString(connectionInformation) : SqlUtilities.TestConnectionString(connectionInformation, this.Credentials);
        }

        /// <summary>
        /// Generates a SqlConnectionStringBuilder instance from this DataStoreConnectionInfo.
        /// </summary>
        public System.Data.SqlClient.SqlConnectionStringBuilder ConnectionStringBuilder
        {
            // This is computed from Server, InitialCatalog and TrustedConnection on each access
            // and never carries Credentials. Callers using SQL authentication must supply
            // Credentials themselves.
            get
            {
                return SqlUtilities.GetSqlConnectionStringBuilder(this.Server, this.InitialCatalog, this.TrustedConnection);
            }
        }

        /// <summary>
        /// Generates an IDataStoreConnectionInfo instance from a valid connection string.
        /// </summary>
        /// <param name="connectionString">The string to use to produce an IDataStoreConnectionInfo instance.</param>
        /// <returns>A new IDataStoreConnectionInfo instance generated from the specified connection string.</returns>
        /// <exception>Raised when the connection string is invalid.</exception>
        public static IDataStoreConnectionInfo FromConnectionString(string connectionString)
        {
            // Always retains any user and password found in the string. Null, empty or whitespace
            // input throws ArgumentException.
            return new DataStoreConnectionInfo(connectionString, true);
        }
    }
}
