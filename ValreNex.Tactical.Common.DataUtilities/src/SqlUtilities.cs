using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Security;
using System.Text;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Static helpers for SQL Server and OLE DB access. Every method opens its own connection and
    /// disposes it before returning, so no connection outlives a call.
    /// </summary>
    public static class SqlUtilities
    {
        /// <summary>
        /// Command timeout in seconds, used by every overload that takes no timeout: 3600 seconds
        /// is one hour. ADO.NET treats 0 as no limit, so passing 0 to an overload that takes a
        /// timeout waits indefinitely.
        /// </summary>
        private const int c_DefaultCommandTimeout = 3600;

        /// <summary>
        /// The smallest date the SQL Server datetime type accepts. Earlier DateTime values,
        /// including DateTime.MinValue, are rejected when sent as datetime.
        /// </summary>
        public static DateTime GetSQLServer2005MinDateTime()
        {
            return new DateTime(1753, 1, 1);
        }

        public static string EscapeSingleQuotes(string stringToEscape)
        {
            // Doubles each single quote, so "O'Brien" becomes "O''Brien" and can sit inside a
            // T-SQL string literal. A null input returns null rather than throwing.
            return stringToEscape?.Replace("'", singleQuoteEscape);
        }

        /// <summary>
        /// Executes a select query given in <paramref name="query"/> and fills it into a new <see cref="DataTable"/> and returns it. The <paramref name="connectionString"/> is used to 
        /// connect to the database in which the <paramref name="query"/> is executed.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static DataTable ExecuteSelectQuery(string connectionString, string query)
        {
            // Delegates with the one-hour default timeout.
            return ExecuteSelectQuery(connectionString, query, c_DefaultCommandTimeout);
        }

        public static DataTable ExecuteSelectQuery(IDataStoreConnectionInfo connectionInfo, string query)
        {
            // The connection info is validated and turned into a builder before its credentials
            // are read.
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            return ExecuteSelectQuery(query, csb, connectionInfo.Credentials);
        }

        public static DataTable ExecuteSelectQuery(string query, SqlConnectionStringBuilder csb, SqlCredential credentials)
        {
            // A null credential means the connection string carries its own authentication.
            // Otherwise the credential is passed separately from the connection string.
            return credentials == null
                ? ExecuteSelectQuery(csb, query)
                : ExecuteSelectQuery(csb, credentials, query);
        }

        /// <summary>
        /// Executes a select query given in <paramref name="query"/> and fills it into a new <see cref="DataTable"/> and returns it. The <paramref name="connectionString"/> is used to 
        /// connect to the database in which the <paramref name="query"/> is executed.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static DataTable ExecuteSelectQuery(string connectionString, string query, int commandTimeoutSeconds)
        {
            // The table is created before the connection, so an empty result still returns a table
            // with the result schema and no rows.
            DataTable dt = new DataTable();
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    using (SqlCommand select = new SqlCommand())
                    {
                        select.Connection = cn;
                        select.CommandText = query;
                        select.CommandTimeout = commandTimeoutSeconds;
                        da.SelectCommand = select;
                        // Fill opens the connection if it is closed and closes it again
                        // afterwards, so no explicit Open is needed here.
                        da.Fill(dt);
                    }
                }
            }
            return dt;
        }
        public static DataTable ExecuteSelectQuery(IDataStoreConnectionInfo connectionInfo, string query, int commandTimeoutSeconds)
        {
            DataTable dt = new DataTable();
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            // Chooses the SqlConnection constructor by whether credentials are present, because
            // the two-argument constructor is meant for SQL authentication with a SqlCredential.
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    using (SqlCommand select = new SqlCommand())
                    {
                        select.Connection = cn;
                        select.CommandText = query;
                        select.CommandTimeout = commandTimeoutSeconds;
                        da.SelectCommand = select;
                        da.Fill(dt);
                    }
                }

            return dt;
        }

        /// <summary>
        /// Produces a SqlConnectionStringBuilder from the information given.  Will set set Initial Catalog and Data Source.
        /// </summary>
        /// <param name="server">Data Source</param>
        /// <param name="initialCatalog">Initial Catalog</param>
        /// <param name="setIntegratedSecurityTrue">If true, trusted, integrated or windows security will be set with the connection string builder. 
        /// If false, integrated will not be set and SQL Server credentials will need to be added to the connection string.</param>
        /// <returns></returns>
        public static SqlConnectionStringBuilder GetSqlConnectionStringBuilder(string server, string initialCatalog, bool setIntegratedSecurityTrue)
        {
            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder();
            // The check runs before any property is set, so a blank server or catalog never
            // produces a partly built builder.
            if (string.IsNullOrWhiteSpace(server) || string.IsNullOrWhiteSpace(initialCatalog))
            {
                throw new ArgumentException("The given server or initial catalog was null or empty.");
            }
            scsb.DataSource = server;
            scsb.InitialCatalog = initialCatalog;
            // When the flag is false, IntegratedSecurity is left at the builder's default rather
            // than explicitly set to false.
            if (setIntegratedSecurityTrue)
            {
                scsb.IntegratedSecurity = true;
            }
            return scsb;
        }

        /// <summary>
        /// Provides the ability to supply a connection string builder from which a connection string will be extracted. The extracted connection string will be used to 
        /// connect to the database in which the <paramref name="query"/> is executed.
        /// </summary>
        /// <param name="connectionStringBuilder"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable ExecuteSelectQuery(SqlConnectionStringBuilder connectionStringBuilder, string query)
        {
            return ExecuteSelectQuery(connectionStringBuilder, query, c_DefaultCommandTimeout);
        }

        /// <summary>
        /// Provides the ability to supply a connection string builder from which a connection string will be extracted. The extracted connection string will be used to 
        /// connect to the database in which the <paramref name="query"/> is executed.
        /// </summary>
        /// <param name="connectionStringBuilder"></param>
        /// <param name="query"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static DataTable ExecuteSelectQuery(SqlConnectionStringBuilder connectionStringBuilder, string query, int commandTimeoutSeconds)
        {
            DataTable dt = new DataTable();
            // Validation runs before the connection is built, so bad input fails with an argument
            // exception instead of a connection error.
            if (connectionStringBuilder == null)
            {
                throw new ArgumentNullException(nameof(connectionStringBuilder));
            }
            else if (string.IsNullOrWhiteSpace(connectionStringBuilder.ConnectionString))
            {
                throw new ArgumentException("A connection could not be established because the given connection information was empty or null.");
            }
            using (SqlConnection cn = new SqlConnection(connectionStringBuilder.ConnectionString))
            {
                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    using (SqlCommand select = new SqlCommand())
                    {
                        select.Connection = cn;
                        select.CommandText = query;
                        select.CommandTimeout = commandTimeoutSeconds;
                        da.SelectCommand = select;
                        da.Fill(dt);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Provides the ability to supply a connection string builder and a <see cref="System.Data.SqlClient.SqlCredential"/> are extracted. 
        /// The extracted connection string and credentials be used to connect to the database in which the <paramref name="query"/> is executed.
        /// </summary>
        /// <param name="connectionStringBuilder"></param>
        /// <param name="query"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static DataTable ExecuteSelectQuery(SqlConnectionStringBuilder connectionStringBuilder, SqlCredential credential, string query)
        {
            return ExecuteSelectQuery(connectionStringBuilder, credential, query, c_DefaultCommandTimeout);
        }

        /// <summary>
        /// Provides the ability to supply a connection string builder and a <see cref="System.Data.SqlClient.SqlCredential"/> are extracted. 
        /// The extracted connection string and credentials be used to connect to the database in which the <paramref name="query"/> is executed.
        /// </summary>
        /// <param name="connectionStringBuilder"></param>
        /// <param name="query"></param>
        /// <param name="credential"></param>
        /// <param name="commandTimeoutSeconds"></param>
        /// <returns></returns>
        public static DataTable ExecuteSelectQuery(SqlConnectionStringBuilder connectionStringBuilder, SqlCredential credential, string query, int commandTimeoutSeconds)
        {
            DataTable dt = new DataTable();
            if (connectionStringBuilder == null)
            {
                throw new ArgumentNullException(nameof(connectionStringBuilder));
            }
            else if (string.IsNullOrWhiteSpace(connectionStringBuilder.ConnectionString))
            {
                throw new ArgumentException("A connection could not be established because the given connection information was empty or null.");
            }
            // The credential is passed alongside the connection string. SqlClient rejects this
            // combination if the string also names a user, password or integrated security.
            using (SqlConnection cn = new SqlConnection(connectionStringBuilder.ConnectionString, credential))
            {
                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    using (SqlCommand select = new SqlCommand())
                    {
                        select.Connection = cn;
                        select.CommandText = query;
                        select.CommandTimeout = commandTimeoutSeconds;
                        da.SelectCommand = select;
                        da.Fill(dt);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedureAndReturnInt16ParameterValue(string sprocName,
            IDataStoreConnectionInfo connectionInfo, SqlParameter[] sqlParameters, string outputParameterName, out short returnID)
        {
            return ExecuteStoredProcedureAndReturnInt16ParameterValue(sprocName, connectionInfo, c_DefaultCommandTimeout, 
                sqlParameters, outputParameterName, out returnID);
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedureAndReturnInt16ParameterValue(string sprocName,
            IDataStoreConnectionInfo connectionInfo, int commandTimeout, SqlParameter[] sqlParameters, string outputParameterName, out short returnID)
        {
            bool success = false;
            // An out parameter must be assigned on every path. 0 is what callers see whenever the
            // method returns false.
            returnID = 0; // Ensure a valid value in the event of a failure and the method never sets returnID
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
                using (SqlCommand cmd = new SqlCommand(sprocName))
                {
                    cmd.Connection = cn;
                    // The connection is opened here, before the parameters are added, because
                    // ExecuteNonQuery does not open it. The using block closes it.
                    cmd.Connection.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = commandTimeout;
                    // Each caller-owned SqlParameter is attached to this command. A SqlParameter
                    // can belong to only one collection at a time, so the same array cannot be
                    // reused on another command while this one is alive. A null array throws here.
                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        SqlParameter sqlParameter = sqlParameters[i];
                        cmd.Parameters.Add(sqlParameter);
                    }
                    // Output parameters are populated only after execution completes.
                    cmd.ExecuteNonQuery();
                    // The value goes through ToString and TryParse, so a DBNull or an out-of-range
                    // output yields false rather than an exception. For example, a value of 40000
                    // does not fit a short and returns false.
                    if (cmd.Parameters.Contains(outputParameterName) && cmd.Parameters[outputParameterName] != null 
                        && cmd.Parameters[outputParameterName].Value != null)
                    {
                        success = short.TryParse(cmd.Parameters[outputParameterName].Value.ToString(), out returnID);
                    }
                }
            return success;
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedureAndReturnIntegerParameterValue(string sprocName,
            IDataStoreConnectionInfo connectionInfo, SqlParameter[] sqlParameters, string outputParameterName, out int returnID)
        {
            return ExecuteStoredProcedureAndReturnIntegerParameterValue(sprocName, connectionInfo, c_DefaultCommandTimeout,
                        sqlParameters, outputParameterName, out returnID);
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public static bool ExecuteStoredProcedureAndReturnIntegerParameterValue(string sprocName,
            IDataStoreConnectionInfo connectionInfo, int commandTimeout, SqlParameter[] sqlParameters, string outputParameterName, out int returnID)
        {
            bool success = false;
            returnID = 0; // Ensure a valid value in the event of a failure and the method never sets returnID
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
                using (SqlCommand cmd = new SqlCommand(sprocName))
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = commandTimeout;
                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        SqlParameter sqlParameter = sqlParameters[i];
                        cmd.Parameters.Add(sqlParameter);
                    }
                    cmd.ExecuteNonQuery();
                    // Unlike the Int16 version, this is a direct cast. A DBNull or non-int output
                    // value throws InvalidCastException instead of returning false.
                    if (cmd.Parameters.Contains(outputParameterName))
                    {
                        // Success is reported as soon as the parameter name exists in the
                        // collection. The value is not inspected beyond the cast.
                        returnID = (int)cmd.Parameters[outputParameterName].Value;
                        success = true;
                    }
                }
            return success;
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static bool ExecuteStoredProcedureAndReturnInt16ParameterValue(string sprocName, 
            string connectionString, SqlParameter[] sqlParameters, string outputParameterName, out short returnID)
        {
            return ExecuteStoredProcedureAndReturnInt16ParameterValue(sprocName, connectionString, c_DefaultCommandTimeout, sqlParameters,
                outputParameterName, out returnID);
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static bool ExecuteStoredProcedureAndReturnInt16ParameterValue(string sprocName,
            string connectionString, int commandTimeout, SqlParameter[] sqlParameters, string outputParameterName, out short returnID)
        {
            bool success = false;
            returnID = 0; // Ensure a valid value in the event of a failure and the method never sets returnID

            // This overload takes the raw connection string and does no validation of it.
            using (SqlConnection cn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(sprocName))
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = commandTimeout;
                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        SqlParameter sqlParameter = sqlParameters[i];
                        cmd.Parameters.Add(sqlParameter);
                    }
                    cmd.ExecuteNonQuery();
                    if (cmd.Parameters.Contains(outputParameterName) && cmd.Parameters[outputParameterName] != null 
                        && cmd.Parameters[outputParameterName].Value != null)
                    {
                        success = short.TryParse(cmd.Parameters[outputParameterName].Value.ToString(), out returnID);
                    }
                }
            return success;
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static bool ExecuteStoredProcedureAndReturnIntegerParameterValue(string sprocName, string connectionString,
                                                                        SqlParameter[] sqlParameters, string outputParameterName, out int returnID)
        {
            return ExecuteStoredProcedureAndReturnIntegerParameterValue(sprocName, connectionString, c_DefaultCommandTimeout, 
                                        sqlParameters, outputParameterName, out returnID);
        }

        /// <summary>
        /// Executes the specified Stored Procedure and provides returnID, the value of the parameter specified by outputParameterName. 
        /// Returns true if successful, otherwise returns false.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static bool ExecuteStoredProcedureAndReturnIntegerParameterValue(string sprocName, string connectionString,
                                                                        int commandTimeout, SqlParameter[] sqlParameters, string outputParameterName, out int returnID)
        {
            bool success = false;
            returnID = 0; // Ensure a valid value in the event of a failure and the method never sets returnID
            using (var cn = new SqlConnection(connectionString))
                using (var cmd = new SqlCommand(sprocName))
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = commandTimeout;
                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        SqlParameter sqlParameter = sqlParameters[i];
                        cmd.Parameters.Add(sqlParameter);
                    }
                    cmd.ExecuteNonQuery();
                    // A direct cast, as in the connection-info overload, so a null result or a
                    // type mismatch throws.
                    if (cmd.Parameters.Contains(outputParameterName))
                    {
                        returnID = (int)cmd.Parameters[outputParameterName].Value;
                        success = true;
                    }
                }
            return success;
        }

        /// <summary>
        /// Executes the Stored Procedure constructed from <paramref name="sprocName"/> and called using the given <paramref name="sqlParameters"/> with the values given. The 
        /// returned values from the sproc are assigned to a new <see cref="DataTable"/> which is returned.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static DataTable ExecuteStoredProcedure(string sprocName, string connectionString, SqlParameter[] sqlParameters)
        {
            return ExecuteStoredProcedure(sprocName, connectionString, c_DefaultCommandTimeout, sqlParameters);
        }

        /// <summary>
        /// Executes the Stored Procedure constructed from <paramref name="sprocName"/> and called using the given <paramref name="sqlParameters"/> with the values given. The 
        /// returned values from the sproc are assigned to a new <see cref="DataTable"/> which is returned.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static DataTable ExecuteStoredProcedure(string sprocName, string connectionString, int commandTimeout, SqlParameter[] sqlParameters)
        {
            // The connection is left closed. The adapter's Fill opens and closes it around the
            // read.
            using (var cn = new SqlConnection(connectionString))
            {
                DataTable dt = new DataTable();

                using (var cmd = GetStoredProcedureSqlCommand(sprocName, cn, commandTimeout, sqlParameters))
                {
                    // This adapter is not disposed, unlike in the connection-info overload.
                    var da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                return dt;
            }
        }

        /// <summary>
        /// Executes the Stored Procedure constructed from <paramref name="sprocName"/> and called using the given <paramref name="sqlParameters"/> with the values given and 
        /// returns an object which can be case to the proper scalar type. Use when expecting only a single value from the given Stored Procedure.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionString"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static object ExecuteScalarStoredProcedure(string sprocName, string connectionString, SqlParameter[] sqlParameters)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(sprocName))
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = c_DefaultCommandTimeout;
                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        SqlParameter sqlParameter = sqlParameters[i];
                        cmd.Parameters.Add(sqlParameter);
                    }
                    // Returns the first column of the first row, or null when there are no rows.
                    return cmd.ExecuteScalar();
                }
        }

        /// <summary>
        /// This method is intended to execute a query that returns a single value.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static object ExecuteScalarQuery(string connectionString, string query)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
                using (SqlCommand select = new SqlCommand())
                {
                    select.Connection = cn;
                    select.Connection.Open();
                    select.CommandText = query;
                    select.CommandTimeout = c_DefaultCommandTimeout;
                    return select.ExecuteScalar();
                }
        }

        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static int ExecuteNonQuery(string connectionString, string commandText)
        {
            // A null parameter array is allowed here. The AddRange guard skips it.
            return ExecuteNonQuery(connectionString, commandText, CommandType.Text, null);
        }

        [System.Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static int ExecuteNonQuery(string connectionString, string query, CommandType commandType,
                                   SqlParameter[] parameters)
        {
            using (var cn = new SqlConnection(connectionString))
                using (var cmd = new SqlCommand())
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandText = query;
                    cmd.CommandType = commandType;
                    cmd.CommandTimeout = c_DefaultCommandTimeout;
                    // A null or empty parameter array simply adds no parameters.
                    if (parameters != null && parameters.Length > 0)
                        {
                            cmd.Parameters.AddRange(parameters);
                        }
                        return cmd.ExecuteNonQuery();
                }
        }

        /// <summary>
        /// Executes the Stored Procedure constructed from <paramref name="sprocName"/> and called using the given <paramref name="sqlParameters"/> with the values given. The 
        /// returned values from the sproc are assigned to a new <see cref="DataTable"/> which is returned.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        public static DataTable ExecuteStoredProcedure(string sprocName, IDataStoreConnectionInfo connectionInfo, SqlParameter[] sqlParameters)
        {
            return ExecuteStoredProcedure(sprocName, connectionInfo, c_DefaultCommandTimeout, sqlParameters);
        }

        /// <summary>
        /// Executes the Stored Procedure constructed from <paramref name="sprocName"/> and called using the given <paramref name="sqlParameters"/> with the values given. The 
        /// returned values from the sproc are assigned to a new <see cref="DataTable"/> which is returned.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        public static DataTable ExecuteStoredProcedure(string sprocName, IDataStoreConnectionInfo connectionInfo, int commandTimeout, SqlParameter[] sqlParameters)
        {
            // The caller's command timeout applies only to this overload. The scalar and non-query
            // paths below always use the default timeout.
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
            {
                DataTable dt = new DataTable();

                // The helper returns an unopened command that the caller owns and disposes. Fill
                // manages the open and close of the connection.
                using (var cmd = GetStoredProcedureSqlCommand(sprocName, cn, commandTimeout, sqlParameters))
                {
                    using (var da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }
                }
                return dt;
            }
        }

        /// <summary>
        /// Helper method which sets up a SqlCommand instance using the given <paramref name="sprocName"/> and <paramref name="connection"/>, setting it up to 
        /// call a stored procedure.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connection"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        private static SqlCommand GetStoredProcedureSqlCommand(string sprocName, SqlConnection connection, int commandTimeout, SqlParameter[] sqlParameters)
        {
            // The connection is not opened here. Callers must either open it themselves or rely on
            // a data adapter to do so.
            SqlCommand cmd = new SqlCommand(sprocName);
            cmd.Connection = connection;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = commandTimeout;
            // A null sqlParameters throws here. Pass an empty array when there are no parameters.
            for (int i = 0; i < sqlParameters.Length; i++)
            {
                SqlParameter sqlParameter = sqlParameters[i];
                cmd.Parameters.Add(sqlParameter);
            }
            return cmd;
        }

        /// <summary>
        /// Executes the Stored Procedure constructed from <paramref name="sprocName"/> and called using the given <paramref name="sqlParameters"/> with the values given and 
        /// returns an object which can be case to the proper scalar type. Use when expecting only a single value from the given Stored Procedure.
        /// </summary>
        /// <param name="sprocName"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="sqlParameters"></param>
        /// <returns></returns>
        public static object ExecuteScalarStoredProcedure(string sprocName, IDataStoreConnectionInfo connectionInfo, SqlParameter[] sqlParameters)
        {
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
                using (SqlCommand cmd = new SqlCommand(sprocName))
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The default timeout is fixed here. This overload has no timeout parameter.
                    cmd.CommandTimeout = c_DefaultCommandTimeout;
                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        SqlParameter sqlParameter = sqlParameters[i];
                        cmd.Parameters.Add(sqlParameter);
                    }
                    return cmd.ExecuteScalar();
                }
        }

        /// <summary>
        /// This method is intended to execute a query that returns a single value.
        /// </summary>
        /// <param name="connectionInfo"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static object ExecuteScalarQuery(IDataStoreConnectionInfo connectionInfo, string query)
        {
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
                using (SqlCommand select = new SqlCommand())
                {
                    select.Connection = cn;
                    select.Connection.Open();
                    select.CommandText = query;
                    select.CommandTimeout = c_DefaultCommandTimeout;
                    return select.ExecuteScalar();
                }
        }
        public static int ExecuteNonQuery(IDataStoreConnectionInfo connectionInfo, string commandText)
        {
            // Text command with no parameters. The null array is tolerated by the guard below.
            return ExecuteNonQuery(connectionInfo, commandText, CommandType.Text, null);
        }

        public static int ExecuteNonQuery(IDataStoreConnectionInfo connectionInfo, string commandText, CommandType commandType,
                                   SqlParameter[] parameters)
        {
            var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            using (var cn = connectionInfo.Credentials == null ? new SqlConnection(csb.ConnectionString) : new SqlConnection(csb.ConnectionString, connectionInfo.Credentials))
                using (var cmd = new SqlCommand())
                {
                    cmd.Connection = cn;
                    cmd.Connection.Open();
                    cmd.CommandText = commandText;
                    cmd.CommandType = commandType;
                    cmd.CommandTimeout = c_DefaultCommandTimeout;
                    if (parameters != null && parameters.Length > 0)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    return cmd.ExecuteNonQuery();
                }
        }

        /// <summary>
        /// Test the given connection string by connecting to it and returning true if the connection actually succeeds.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static bool TestConnectionString(string connectionString)
        {
            // Starts as true and becomes false only if Open throws. A null or empty string makes
            // Open throw and so returns false.
            bool connectionTestSuccessful = true;
            using (SqlConnection cn = new SqlConnection())
            {

                try
                {
                    // Any exception, whether a bad format, a network failure or a login failure,
                    // counts as a failed test. The exception details are discarded.
                    cn.ConnectionString = connectionString;
                    cn.Open();
                }
                catch (Exception)
                {
                    connectionTestSuccessful = false;
                }

            }
            return connectionTestSuccessful;
        }

        /// <summary>
        /// Test the given connection string by connecting to it and returning true if the connection actually succeeds.
        /// </summary>
        /// <param name="connectionStringBuilder"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool TestConnectionString(SqlConnectionStringBuilder connectionStringBuilder, SqlCredential credential)
        {
            var success = false;
            // A null or blank builder returns false without attempting to connect.
            if (connectionStringBuilder != null && !string.IsNullOrWhiteSpace(connectionStringBuilder.ConnectionString))
            {
                using (SqlConnection cn = new SqlConnection(connectionStringBuilder.ConnectionString, credential))
                {
                    try
                    {
                        cn.Open();
                        success = true;
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Test the given connection string by connecting to it and returning true if the connection actually succeeds.
        /// </summary>
        /// <param name="connectionStringBuilder"></param>
        /// <returns></returns>
        public static bool TestConnectionString(SqlConnectionStringBuilder connectionStringBuilder)
        {
            bool success = false;
            if (connectionStringBuilder != null && !string.IsNullOrWhiteSpace(connectionStringBuilder.ConnectionString))
            {
                using (SqlConnection cn = new SqlConnection(connectionStringBuilder.ConnectionString))
                {
                    try
                    {
                        cn.Open();
                        success = true;
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Queries a data source specified in the connection string with the query text
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="queryText"></param>
        /// <returns></returns>
        public static DataTable QueryDataSource(string connectionString, string queryText)
        {
            // This goes through OLE DB, so the connection string must name an OLE DB provider. It
            // is not limited to SQL Server.
            using (var cn = new OleDbConnection())
            {
                using (var command = new OleDbCommand())
                {
                    try
                    {
                        cn.ConnectionString = connectionString;

                        command.CommandText = queryText;
                        command.CommandType = CommandType.Text;
                        command.CommandTimeout = c_DefaultCommandTimeout;
                        command.Connection = cn;

                        var da = new OleDbDataAdapter(command);
                        var dt = new DataTable();
                        // Fill opens and closes the connection itself. The adapter is not
                        // disposed.
                        da.Fill(dt);
                        return dt;
                    }
                    catch (Exception ex)
                    {
                        // The wrapped message includes the full query text, so the query can
                        // surface in logs or messages. The original exception is kept as the inner
                        // exception.
                        var message = string.Format("Error executing query. \r\nQuery was:\r\n{0}\r\n\r\nException was: {1}", queryText, ex.Message);
                        throw new ApplicationException(message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether or not the string passed in is a SQL connection string.  If the string is null or empty, this method will return false
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static bool IsPlainTextSqlConnectionString(string connectionString)
        {
            bool isValid = false;
            try
            {
                // Assigning an unparseable string throws ArgumentException, which is caught and
                // reported as false. Null or empty parses to an empty builder and fails the first
                // check.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                // Both Data Source and Initial Catalog must be present. Text that merely parses as
                // key=value pairs still counts as plain text under this test.
                if (!string.IsNullOrEmpty(builder.ConnectionString) && builder.TryGetValue("Data Source", out var value) && 
                    builder.TryGetValue("Initial Catalog", out var value2))
                {
                    isValid = true;
                }
            }
            catch (ArgumentException)
            { }
            return isValid;
        }

        /// <summary>
        /// Returns the connection string with the password redacted by replacing the password value with a bullet string.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetConnectionStringWithPasswordRedacted(string connectionString)
        {
            if (connectionString == null)
                return null;

            var redactedConnectionString = new StringBuilder();
            // Splitting on ';' ignores quoting, so a password whose value contains ';' or '='
            // inside quotes is only partly redacted.
            var arrParts = connectionString.Split(';');
            foreach (var part in arrParts)
            {
                // Splits into at most two pieces, so an '=' inside a value stays in the value.
                // RemoveEmptyEntries drops an empty value, so "Password=" is kept as written.
                var partKeyValuePair = part.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (partKeyValuePair.Length == 2)
                {
                    if (partKeyValuePair[0].Trim().Equals("password", StringComparison.InvariantCultureIgnoreCase) ||
                        partKeyValuePair[0].Trim().Equals("pwd", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The key is appended exactly as written, keeping its original case and
                        // spacing. Only the value is replaced with a fixed-length mask, which
                        // hides the password's length.
                        redactedConnectionString.Append(partKeyValuePair[0]);
                        redactedConnectionString.Append('=');
                        redactedConnectionString.Append("••••••••");
                    }
                    else
                    {
                        redactedConnectionString.Append(part);
                    }
                }
                else
                {
                    redactedConnectionString.Append(part);
                }
                // A ';' is appended after every part, and the last one is trimmed below. For
                // example, "a=1;" splits into "a=1" and "", so the result is "a=1;" with the
                // original trailing semicolon kept. An empty input yields an empty string.
                redactedConnectionString.Append(';');

            }
            // At least one part always exists, so the length is at least 1 and the trim never goes
            // negative.
            return redactedConnectionString.ToString(0, redactedConnectionString.Length - 1);
        }        

        /// <summary>
        /// Two sequential single quotes, used to escape a single quote.
        /// </summary>
        private const string singleQuoteEscape = "''";

        /// <summary>
        /// Single Quote
        /// </summary>
        private const string singleQuote = "'";
    }
}
