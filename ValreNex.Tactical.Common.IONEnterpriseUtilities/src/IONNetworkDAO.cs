using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using ValreNex.Tactical.Common.StringUtilities;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    /// <summary>
    /// Data access object for ION_Network database.
    /// </summary>
    public class IONNetworkDAO
    {
        /// <summary>
        /// SQL query to get IonData TimeZone DisplayName (as a string), given a PerSite TimeZone ID as a parameter.
        /// </summary>
        private const string c_SqlQuery_GetIonDataTimeZoneDisplayName = "SELECT DisplayName from TimeZone WHERE ID = {0}";

        /// <summary>
        /// SQL query to get the IONNetwork TimeZone Id, given a IONNetwork TimeZone DisplayName as a parameter.
        /// </summary>
        private const string c_SqlQuery_GetIonNetworkTimeZoneId = "SELECT * FROM SRC_TimeZone WHERE DisplayName = N'{0}'";

        /// <summary>
        /// Extended property key for the device name column of an ION Network devices table.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IONNetworkDevices_DeviceNameColumn = "DeviceNameColumn";

        /// <summary>
        /// Extended property key for the source identifier column of an ION Network source table.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IONNetworkSource_SourceID = "SourceIDColumn";

        /// <summary>
        /// Extended property key for the IAS_MeasurementAddress Segment2 column.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2 = "Segment2";

        /// <summary>
        /// Extended property key for the IAS_MeasurementAddress SourceID column.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IASMeasurementAddress_SourceID = "SourceID";

        /// <summary>
        /// Extended property key for the IAS_MeasurementAddress MeasurementID column.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IASMeasurementAddress_MeasurementID = "MeasurementID";

        /// <summary>
        /// Extended property key for the IAS_MeasurementAddress Segment1 column.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IASMeasurementAddress_Segment1 = "Segment1";

        /// <summary>
        /// Extended property key for the IAS_MeasurementAddress Segment3 column.
        /// </summary>
        public const string c_ExtendedPropertiesKey_IASMeasurementAddress_Segment3 = "Segment3";

        /// <summary>
        /// Name of the calculated column holding the ION handle derived from the Segment2 hex address.
        /// </summary>
        public const string c_DerivedColumnName_IASMeasurementAddress_IONHandle = "IONHandle";

        private const string MeasurementModel = "http://rddl.vendor.example/ValreNex/configuration/measurement/1/#";
        private const string MeasurementSubjectNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/1/#";
        private const string MeasurementPredicateNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/qualifier/1/#";
        private const string MeasurementDescriptiveNamePredicate = "CDM/descriptivename";
        private const string MeasurementEngineeringNamePredicate = "CDM/engineeringname";
        private const string MeasurementDescriptiveAndEngineeringNameObjectNamespace = "";
        private const string MeasurementCumulativePredicate = "cumulative";
        private const string MeasurementCumulativeObjectNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/1/#";
        private const string MeasurementCumulativeNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/qualifier/1/#";
        private const string MeasurementAggregatePredicate = "aggregation";
        private const string MeasurementAggregationPredicateNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/qualifier/1/#";
        private const string MeasurementAggregateObjectNamespace = "";
        private const string MeasurementQuantityPredicate = "quantity";
        private const string MeasurementQuantityObjectNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/qualifier/1/#";
        private const string MeasurementQuantityPredicateNamespace = "http://rddl.vendor.example/ValreNex/configuration/measurement/qualifier/1/#";
        private const string QuantityObjectPrefix = "quantity/";

        /// <summary>
        /// Command timeout (in seconds) used for measurement hierarchy and metadata queries.
        /// </summary>
        private const int DefaultCommandTimeout = 3600;

        /// <summary>
        /// Private SQL select query to get IASMeasurementAddress records by Device Name.
        /// </summary>
        private static readonly string c_SqlSelect_GetIASMeasurementAddressBySegment2DeviceNamePrefix =
            "SELECT [Segment2], [SourceID], [MeasurementID], [Segment1], [Segment3] FROM IAS_MeasurementAddress WHERE [Segment2] like '{0}%'";

        /// <summary>
        /// Columns to select in an SQL query on the ION_Network DB's vPMCDeviceBase view.
        /// </summary>
        private static readonly string c_SqlSelect_vPMCDeviceBase =
              @"SELECT [Device_ID]
                ,[Device_Name]
                ,[DeviceType_DisplayName]
                ,[Port_Name]
                ,[Gate_Address]
                ,[Gate_Type]
                ,[Port_Address]
                ,[Device_Address]
                ,[Device_Enabled]
                ,[PortState_State]
                ,[Machine_Name]
                ,[Device_EntityClassID]
                ,[Protocol_Name]
                ,[Device_Description]
            FROM [ION_Network].[dbo].[vPMCDeviceBase] ";

        /// <summary>
        /// Where clause for an SQL query on the ION_Network DB's vPMCDeviceBase view, to get results by Modbus Unit ID and IP Address.
        /// </summary>
        private static readonly string c_WhereClause_vPMCDeviceBase_ByUnitIDAndGateIPAddress =
            " WHERE Device_Address=N'{0}' AND Gate_Address=N'{1}' ";

        /// <summary>
        /// SQL select statement to get results by Modbus Unit ID and IP Address for the ION_Network DB's vPMCDeviceBase view.
        /// </summary>
        private static readonly string c_SqlSelect_vPMCDeviceBase_ByModbusUnitIDAndGateIPAddress =
            string.Format("{0}{1}", c_SqlSelect_vPMCDeviceBase, c_WhereClause_vPMCDeviceBase_ByUnitIDAndGateIPAddress);

        /// <summary>
        /// SQL string that sets the system name of an SRC_Source row.
        /// </summary>
        private static string c_Sql_IonNetwork_UpdateSourceSystemName = "UPDATE SRC_Source SET Name = N'{0}' WHERE SourceID = {1}";

        /// <summary>
        /// SQL query to get the distinct aggregation metadata values from the Triple Store.
        /// </summary>
        private static readonly string GetDistinctAggregationMetadataValuesQueryWithNamespaceCondition = string.Format(
            CultureInfo.InvariantCulture,
            "SELECT DISTINCT [Object] FROM [vTS_Triples] WHERE Predicate = 'aggregation' AND PredicateNamespace = '{0}'",
            MeasurementAggregationPredicateNamespace);

        /// <summary>
        /// SQL query to get the distinct quantity metadata values from the Triple Store.
        /// </summary>
        private static readonly string GetDistinctQuantityMetadataValuesQueryWithNamespaceCondition = string.Format(
            CultureInfo.InvariantCulture,
            "SELECT DISTINCT [Object] FROM [vTS_Triples] WHERE Predicate = 'quantity' AND PredicateNamespace = '{0}'",
            MeasurementQuantityPredicateNamespace);

        /// <summary>
        /// Name of the stored procedure that returns the measurement hierarchy nodes.
        /// </summary>
        public static readonly string GetMeasurementHierarchyItemsSprocName = "spDAL_GetMeasurementHierarchyNodes";

        /// <summary>
        /// Name of the stored procedure in the ION_Network DB to add a measurement source.
        /// </summary>
        private const string c_ION_Network_Stored_Proc_Source_Add = "spSRC_Source_Add";

        /// <summary>
        /// Name of the stored procedure in the ION_Network DB to add a measurement source that also sets other SRC_Source column values.
        /// </summary>
        private const string c_ION_Network_Stored_Proc_Source_Add_Extended = "spSRC_Source_Add_Extended";

        /// <summary>
        /// Name of the stored procedure in the ION_Network DB to add an SRC_Namespace value.
        /// </summary>
        private const string c_StoredProcName_SRC_Namespace_Add = "spSRC_Namespace_Add";

        /// <summary>
        /// SQL string that will set the Active flag (1 == active, 0 = inactive) in an SRC_Source row.
        /// </summary>
        private const string c_SqlUpdate_SRC_Source_ActiveFlag = "UPDATE SRC_Source SET Active = {0} WHERE SourceID = {1}";

        /// <summary>
        /// Add a source to the network database
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">IONNetworkDATabase Connection Info</param>
        /// <param name="commandTimeout">Command Timeout</param>
        /// <param name="sourceName">Source Name</param>
        /// <param name="namespaceID">Namespace ID</param>
        /// <param name="timezoneID">Timezone ID</param>
        /// <param name="newSourceID">New Source ID value to be output</param>
        /// <returns>
        /// True if the source was added
        /// False if a source with the given name and namespace identifier already exists.
        /// </returns>
        public static bool AddSource(IDataStoreConnectionInfo ionNetworkConnectionInfo, int commandTimeout, string sourceName,
            Int16 namespaceID, Int16 timezoneID, out int newSourceID)
        {
            string newSourceSystemName;
            // Pre-7.2 behaviour: the Name column is not rewritten and the system name output is
            // discarded.
            return AddSource(ionNetworkConnectionInfo, commandTimeout, sourceName, namespaceID, timezoneID, false, out newSourceSystemName, out newSourceID);
        }

        public static bool AddSource(IDataStoreConnectionInfo ionNetworkConnectionInfo, int commandTimeout, 
            string sourceName, Int16 namespaceID, Int16 timezoneID, bool isTargetSystemPme72OrLater,
            out string newSourceSystemName, out int newSourceID)
        {
            SqlParameter[] parms = new SqlParameter[4];

            SqlParameter parm = new SqlParameter("@aName", SqlDbType.NVarChar);
            parm.Value = sourceName;
            parms[0] = parm;

            parm = new SqlParameter("@aNamespaceID", SqlDbType.SmallInt);
            parm.Value = namespaceID;
            parms[1] = parm;

            parm = new SqlParameter("@aTimeZoneID", SqlDbType.SmallInt);
            parm.Value = timezoneID;
            parms[2] = parm;

            parm = new SqlParameter("@ID", SqlDbType.Int);
            parm.Direction = ParameterDirection.InputOutput;
            // @ID is sent as DBNull and read back as the identifier the procedure assigns to the
            // new source.
            parm.Value = System.DBNull.Value;
            parms[3] = parm;

            bool returnStatus = SqlUtilities.ExecuteStoredProcedureAndReturnIntegerParameterValue(
                c_ION_Network_Stored_Proc_Source_Add, ionNetworkConnectionInfo, commandTimeout, parms, "@ID",
                out newSourceID);

            newSourceSystemName = sourceName;

            // From PME 7.2 on, the system Name column is written directly after the add. Both
            // branches report the given source name as the system name.
            if (isTargetSystemPme72OrLater)
            {
                string sourceSystemName = sourceName;
                // The new source ID comes from the @ID output of the add procedure.
                string sql = string.Format(c_Sql_IonNetwork_UpdateSourceSystemName, SqlUtilities.EscapeSingleQuotes(sourceSystemName), newSourceID);
                SqlUtilities.ExecuteNonQuery(ionNetworkConnectionInfo, sql);
                newSourceSystemName = sourceSystemName;
            }

            return returnStatus;
        }

        public static void SetSourceActiveFlag(IDataStoreConnectionInfo ionNetworkConnectionInfo, int ionNetworkSrcSourceId, bool isActive)
        {
            // Non-positive IDs are ignored, so no row is updated for them.
            if (ionNetworkSrcSourceId > 0)
            {
                // The flag is written as the literal 1 or 0.
                var sql = string.Format(CultureInfo.InvariantCulture, c_SqlUpdate_SRC_Source_ActiveFlag, isActive ? "1" : "0", ionNetworkSrcSourceId);
                SqlUtilities.ExecuteNonQuery(ionNetworkConnectionInfo, sql);
            }
        }

        /// <summary>
        /// Add a source to the network database
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">IONNetworkDatabase Connection Info</param>
        /// <param name="commandTimeout">Command Timeout</param>
        /// <param name="sourceName">Source Name</param>
        /// <param name="namespaceID">Namespace ID</param>
        /// <param name="timezoneID">Timezone ID</param>
        /// <param name="sourceCategoryID">Source Category identifier</param>
        /// <param name="sourceTypeID">Source Type identifier</param>
        /// <param name="utilityTypeID">Utility Type identifier</param>
        /// <param name="loadTypeID">Load Type identifier</param>
        /// <param name="importEnabled">Whether import is enabled for the source</param>
        /// <param name="hidden">Whether the source is hidden</param>
        /// <param name="newSourceID">New Source ID value to be output</param>
        /// <returns>
        /// True if the source was added
        /// False if a source with the given name and namespace identifier already exists.
        /// </returns>
        public static bool AddSourceExtended(IDataStoreConnectionInfo ionNetworkConnectionInfo, int commandTimeout, string sourceName,
            Int16 namespaceID, Int16 timezoneID, Int16 sourceCategoryID, Int16 sourceTypeID, Int16 utilityTypeID, Int16 loadTypeID,
            bool importEnabled, bool hidden, out int newSourceID)
        {
            SqlParameter[] parms = new SqlParameter[10];

            SqlParameter parm = new SqlParameter("@aName", SqlDbType.NVarChar);
            parm.Value = sourceName;
            parms[0] = parm;

            parm = new SqlParameter("@aNamespaceID", SqlDbType.SmallInt);
            parm.Value = namespaceID;
            parms[1] = parm;

            parm = new SqlParameter("@aTimeZoneID", SqlDbType.SmallInt);
            parm.Value = timezoneID;
            parms[2] = parm;

            parm = new SqlParameter("@aSourceCategoryID", SqlDbType.SmallInt);
            parm.Value = sourceCategoryID;
            parms[3] = parm;

            parm = new SqlParameter("@aSourceTypeID", SqlDbType.SmallInt);
            parm.Value = sourceTypeID;
            parms[4] = parm;

            parm = new SqlParameter("@aUtilityTypeID", SqlDbType.SmallInt);
            parm.Value = utilityTypeID;
            parms[5] = parm;

            parm = new SqlParameter("@aLoadTypeID", SqlDbType.SmallInt);
            parm.Value = loadTypeID;
            parms[6] = parm;

            parm = new SqlParameter("@aImportEnabled", SqlDbType.Bit);
            parm.Value = importEnabled;
            parms[7] = parm;

            parm = new SqlParameter("@aHidden", SqlDbType.Bit);
            parm.Value = hidden;
            parms[8] = parm;

            parm = new SqlParameter("@ID", SqlDbType.Int);
            parm.Direction = ParameterDirection.InputOutput;
            // @ID is sent as DBNull and read back as the identifier the procedure assigns to the
            // new source.
            parm.Value = System.DBNull.Value;
            parms[9] = parm;

            return SqlUtilities.ExecuteStoredProcedureAndReturnIntegerParameterValue(
                c_ION_Network_Stored_Proc_Source_Add_Extended, ionNetworkConnectionInfo, commandTimeout, parms, "@ID",
                out newSourceID);
        }

        /// <summary>
        /// Add a source namespace to the network database.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">IONNetworkDatabase Connection Info</param>
        /// <param name="commandTimeout">Command Timeout</param>
        /// <param name="namespaceName">Name of the source namespace</param>
        /// <param name="description">Description of the source namespace</param>
        /// <param name="newNamespaceId">New namespace identifier will be output here.</param>
        /// <returns>True if the namespace was added. False if the namespace was not added due to a name conflict.</returns>
        public static bool AddSourceNamespace(IDataStoreConnectionInfo ionNetworkConnectionInfo, int commandTimeout,
            string namespaceName, string description, out Int16 newNamespaceId)
        {
            SqlParameter[] parms = new SqlParameter[3];

            SqlParameter parm = new SqlParameter("@aName", SqlDbType.NVarChar);
            parm.Value = namespaceName;
            parms[0] = parm;

            parm = new SqlParameter("@aDescription", SqlDbType.NVarChar);
            parm.Value = description;
            parms[1] = parm;

            parm = new SqlParameter("@ID", SqlDbType.SmallInt);
            parm.Direction = ParameterDirection.InputOutput;
            // The namespace ID is a SmallInt, so it is read back through the Int16 helper rather
            // than the integer one.
            parm.Value = System.DBNull.Value;
            parms[2] = parm;

            return SqlUtilities.ExecuteStoredProcedureAndReturnInt16ParameterValue(c_StoredProcName_SRC_Namespace_Add,
                ionNetworkConnectionInfo, commandTimeout, parms, "@ID", out newNamespaceId);
        }

        /// <summary>
        /// Does a source already exist?
        /// </summary>
        /// <param name="networkDatabaseConnectionInfo">The ION_Network access information.</param>
        /// <param name="source">The source to check.</param>
        /// <returns>True if the source already exists; otherwise false.</returns>
        public static bool DoesSourceExist(IDataStoreConnectionInfo networkDatabaseConnectionInfo, IONEnterpriseSourceEx source)
        {
            return DoesSourceExist(networkDatabaseConnectionInfo, source, false);
        }

        public static bool DoesSourceExist(IDataStoreConnectionInfo networkDatabaseConnectionInfo, IONEnterpriseSourceEx source,
            bool isTargetPme72OrLater)
        {
            bool exists = false;

            // A null source is never looked up and counts as not existing.
            if (source != null)
            {
                // Both values go into N'' literals, so single quotes are doubled before the
                // strings are formatted in.
                var sourceNameString = SqlUtilities.EscapeSingleQuotes(source.SourceName);
                var namespaceString = SqlUtilities.EscapeSingleQuotes(source.SourceNamespace);

                // From PME 7.2 on, a source is matched by DisplayName alone and the namespace is
                // ignored. Earlier targets match the system Name together with the namespace name.
                var queryString = isTargetPme72OrLater
                    ? $"SELECT COUNT(*) as SourceCount FROM SRC_Source s WHERE s.[DisplayName] = N'{sourceNameString}'"
                    : $"SELECT COUNT(*) as SourceCount FROM SRC_Source s JOIN SRC_Namespace ns on s.NamespaceID = ns.NamespaceID WHERE s.[Name] = N'{sourceNameString}' AND ns.[Name] = N'{namespaceString}'";

                var dataTable = SqlUtilities.ExecuteSelectQuery(
                    networkDatabaseConnectionInfo, queryString);

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // A null count, a missing row or a null table all leave the result as false.
                    if (!dataTable.Rows[0].IsNull("SourceCount"))
                    {
                        Int32 sourceCount = Convert.ToInt32(dataTable.Rows[0]["SourceCount"]);

                        exists = sourceCount > 0;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Get the ION Network TimeZone Id given a TimeZone Id from ION Data using separate database connections for each database.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">The connection info for the ION Network database.</param>
        /// <param name="ionDataConnectionInfo">The connection info for the ION Data database.</param>
        /// <param name="timezoneIdFromIonData">The TimeZone Id from the ION Data database</param>
        /// <returns>
        /// The IONNetwork TimeZone Id if an appropriate TimeZone Id was found for the DisplayName of the Id from IONData; otherwise, null.
        /// </returns>
        public static short? GetIONNetworkTimeZoneID(
            IDataStoreConnectionInfo ionNetworkConnectionInfo, IDataStoreConnectionInfo ionDataConnectionInfo,
            int timezoneIdFromIonData)
        {
            // Null is the only signal that no matching ION_Network time zone was found. Callers
            // cannot tell which of the lookups failed.
            short? resultTimeZoneId;

            resultTimeZoneId = null;
            var sqlQueryIonData = string.Format(
                IONNetworkDAO.c_SqlQuery_GetIonDataTimeZoneDisplayName, timezoneIdFromIonData);

            //
            // Query the timezone info from IONData. This tells us what time zone the meter is in.
            //
            var tzDataTableIonData = SqlUtilities.ExecuteSelectQuery(ionDataConnectionInfo, sqlQueryIonData);

            // Exactly one non-null display name is required. No row or several rows for the ID
            // give a null result without querying ION_Network.
            if (tzDataTableIonData != null &&
                ((tzDataTableIonData.Rows.Count == 1) &&
                !tzDataTableIonData.Rows[0].IsNull(0)
                ))
            {
                string ionDataTimeZoneDisplayName = tzDataTableIonData.Rows[0][0].ToString();

                if (!string.IsNullOrEmpty(ionDataTimeZoneDisplayName))
                {
                    var escapdTimeZoneDisplayName = SqlUtilities.EscapeSingleQuotes(ionDataTimeZoneDisplayName);
                    string sqlQueryIonNetwork = string.Format(
                        IONNetworkDAO.c_SqlQuery_GetIonNetworkTimeZoneId, escapdTimeZoneDisplayName);

                    //
                    // Query the time zone info from IONNetwork.
                    //
                    DataTable dtTzIonNetwork = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionInfo, sqlQueryIonNetwork);

                    Int16 timeZoneId;

                    // Column 0 of SRC_TimeZone is read as the ID and must parse as Int16. A
                    // missing, duplicated or out-of-range value falls through to the
                    // alternate-name lookup.
                    if (dtTzIonNetwork != null && dtTzIonNetwork.Rows.Count == 1 && !dtTzIonNetwork.Rows[0].IsNull(0) && Int16.TryParse(
                            dtTzIonNetwork.Rows[0][0].ToString(), out timeZoneId))
                    {
                        resultTimeZoneId = timeZoneId;
                    }
                    else
                    {
                        // If no match found, try an alternative matching process.
                        var alternativeDisplayName = IONTimeZoneBase.GetAlternateDisplayName(ionDataTimeZoneDisplayName);
                        var escapedAlternativeName = 
                            SqlUtilities.EscapeSingleQuotes(alternativeDisplayName);
                        var sqlQueryIonNetwork2 = string.Format(
                            IONNetworkDAO.c_SqlQuery_GetIonNetworkTimeZoneId, escapedAlternativeName);
                        var tzTableIonNetwork2 = SqlUtilities.ExecuteSelectQuery(
                            ionNetworkConnectionInfo, sqlQueryIonNetwork2);
                        Int16 alternativeTimeZoneId;
                        // The same one-row, Int16-parsable rule applies as for the first lookup.
                        if (tzTableIonNetwork2 != null && tzTableIonNetwork2.Rows.Count == 1 &&
                            !tzTableIonNetwork2.Rows[0].IsNull(0) && Int16.TryParse(
                            tzTableIonNetwork2.Rows[0][0].ToString(), out alternativeTimeZoneId))
                        {
                            resultTimeZoneId = alternativeTimeZoneId;
                        }
                    }
                }
            }

            return resultTimeZoneId;
        }

        /// <summary>
        /// Get the IAS_MeasurementAddress record given its Device Name.
        /// </summary>
        /// <param name="ionNetworkConnectionString">ION_Network DB connection string</param>
        /// <param name="deviceName">The Device Name to search for in the IAS_MeasurementAddress Segment2 column.</param>
        /// <returns>DataTable containing the matching data, or an empty DataTable if no data found, or null if an error occurred.
        ///          returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_Segment2] contains the column name for the 
        ///          "Segment2" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_SourceID] contains the column 
        ///          name for the "SourceID" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_MeasurementID]
        ///          contains the column name for the "MeasurementID" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_Segment1]
        ///          contains the column name for the "Segment1" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_Segment3] contains
        ///          the column name for the "Segment3" column; the returned DataTable will contain a calculated "IONHandle" column, containing the IAS_MeasurementAddress
        ///          Segment2 hex value that has been converted to an int.
        /// </returns>
        [Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static DataTable GetIASMeasurementAddressInfoByDeviceName(string ionNetworkConnectionString, string deviceName)
        {
            // The device name is matched as a prefix of Segment2 through LIKE; the rows of other
            // devices whose names begin with the given text are removed afterwards.
            string sql = string.Format(c_SqlSelect_GetIASMeasurementAddressBySegment2DeviceNamePrefix, SqlUtilities.EscapeSingleQuotes(deviceName));
            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionString, sql);
            RemoveRowsOfOtherDevices(dt, deviceName);

            // The derived column is added after the query, so every row starts at -1 and only rows
            // that parse cleanly are overwritten.
            DataColumn dcHandle = new DataColumn(c_DerivedColumnName_IASMeasurementAddress_IONHandle, typeof(int));
            dcHandle.DefaultValue = -1;  // default to -1 which is not a valid int handle for an ION_Data Delog
            dt.Columns.Add(dcHandle);

            // add a value to the calculated IONHandle field
            foreach (DataRow row in dt.Rows)
            {
                string segment2Sansdevice = GetMeasurementAddress(row[c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2].ToString());
                int address = 0;

                if (string.IsNullOrEmpty(segment2Sansdevice))
                {
                    continue;
                }

                // if the hex address is in the 0xF4E2 format, need to chop off the leading 0x
                if (segment2Sansdevice.StartsWith("0x"))
                {
                    // Only a lowercase "0x" prefix is removed. HexNumber parsing does not accept
                    // any prefix, so a value written with "0X" fails to parse and the row keeps
                    // -1.
                    segment2Sansdevice = segment2Sansdevice.Substring(2);
                }

                // Parsing is hexadecimal with invariant culture. "0CEE" parses to 3310. A value
                // that is not hex, or that is larger than an int can hold, leaves the default -1
                // in the row.
                if (!int.TryParse(segment2Sansdevice, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address))
                {
                    // Unexpected, but not fatal. ION_Data oddity?
                    continue;
                }

                row[c_DerivedColumnName_IASMeasurementAddress_IONHandle] = address;
            }

            // caller needs to know how to access each relevant data column by name, since they don't know what data
            // source this came from or what the actual column names are.
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2, c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_SourceID, c_ExtendedPropertiesKey_IASMeasurementAddress_SourceID);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_MeasurementID, c_ExtendedPropertiesKey_IASMeasurementAddress_MeasurementID);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_Segment1, c_ExtendedPropertiesKey_IASMeasurementAddress_Segment1);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_Segment3, c_ExtendedPropertiesKey_IASMeasurementAddress_Segment3);

            return dt;
        }

        /// <summary>
        /// Get the IAS_MeasurementAddress record given its Device Name.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">ION_Network DB connection info</param>
        /// <param name="deviceName">The Device Name to search for in the IAS_MeasurementAddress Segment2 column.</param>
        /// <returns>DataTable containing the matching data, or an empty DataTable if no data found, or null if an error occurred.
        ///          returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_Segment2] contains the column name for the 
        ///          "Segment2" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_SourceID] contains the column 
        ///          name for the "SourceID" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_MeasurementID]
        ///          contains the column name for the "MeasurementID" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_Segment1]
        ///          contains the column name for the "Segment1" column; returned DataTable.ExtendedProperties[c_ExtendedPropertyName_IASMeasurementAddress_Segment3] contains
        ///          the column name for the "Segment3" column; the returned DataTable will contain a calculated "IONHandle" column, containing the IAS_MeasurementAddress
        ///          Segment2 hex value that has been converted to an int.
        /// </returns>
        public static DataTable GetIASMeasurementAddressInfoByDeviceName(IDataStoreConnectionInfo ionNetworkConnectionInfo, string deviceName)
        {
            // The device name is matched as a prefix of Segment2 through LIKE; the rows of other
            // devices whose names begin with the given text are removed afterwards.
            string sql = string.Format(c_SqlSelect_GetIASMeasurementAddressBySegment2DeviceNamePrefix, SqlUtilities.EscapeSingleQuotes(deviceName));
            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionInfo, sql);
            RemoveRowsOfOtherDevices(dt, deviceName);

            // The derived column is added after the query, so every row starts at -1 and only rows
            // that parse cleanly are overwritten.
            DataColumn dcHandle = new DataColumn(c_DerivedColumnName_IASMeasurementAddress_IONHandle, typeof(int));
            dcHandle.DefaultValue = -1;  // default to -1 which is not a valid int handle for an ION_Data Delog
            dt.Columns.Add(dcHandle);

            // add a value to the calculated IONHandle field
            foreach (DataRow row in dt.Rows)
            {
                string segment2Sansdevice = GetMeasurementAddress(row[c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2].ToString());
                int address = 0;

                if (string.IsNullOrEmpty(segment2Sansdevice))
                {
                    continue;
                }

                // if the hex address is in the 0xF4E2 format, need to chop off the leading 0x
                if (segment2Sansdevice.StartsWith("0x"))
                {
                    // Only a lowercase "0x" prefix is removed. HexNumber parsing does not accept
                    // any prefix, so a value written with "0X" fails to parse and the row keeps
                    // -1.
                    segment2Sansdevice = segment2Sansdevice.Substring(2);
                }

                // Parsing is hexadecimal with invariant culture. "0CEE" parses to 3310. A value
                // that is not hex, or that is larger than an int can hold, leaves the default -1
                // in the row.
                if (!int.TryParse(segment2Sansdevice, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address))
                {
                    // Unexpected, but not fatal. ION_Data oddity?
                    continue;
                }

                row[c_DerivedColumnName_IASMeasurementAddress_IONHandle] = address;
            }

            // caller needs to know how to access each relevant data column by name, since they don't know what data
            // source this came from or what the actual column names are.
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2, c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_SourceID, c_ExtendedPropertiesKey_IASMeasurementAddress_SourceID);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_MeasurementID, c_ExtendedPropertiesKey_IASMeasurementAddress_MeasurementID);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_Segment1, c_ExtendedPropertiesKey_IASMeasurementAddress_Segment1);
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IASMeasurementAddress_Segment3, c_ExtendedPropertiesKey_IASMeasurementAddress_Segment3);

            return dt;
        }

        /// <summary>
        /// Get the measurement name for a given measurement identifier.
        /// </summary>
        /// <param name="ionNetworkConnectionString">The ION Network connection string</param>
        /// <param name="measurementID">The measurement identifier from the ION Network.</param>
        /// <returns>The measurement name for the given measurement identifier; returns null if none was found.</returns>
        [Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static string GetMeasurementNameByID(string ionNetworkConnectionString, int measurementID)
        {
            string measurementName = null;
            string sql = string.Format(
                "SELECT TOP 1 StandardName FROM MM_MeasurementMap WHERE ID={0} ORDER BY ID DESC", measurementID);

            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionString, sql);

            // since we ordered by ID descending and only want the top 1 record, 
            // either there should be 0 or 1 row.
            if (dt != null && dt.Rows.Count == 1 && !dt.Rows[0].IsNull("StandardName"))
            {
                measurementName = Convert.ToString(dt.Rows[0]["StandardName"], CultureInfo.InvariantCulture);
            }

            return measurementName;
        }

        /// <summary>
        /// Get the measurement name for a given measurement identifier.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">The ION Network connection info</param>
        /// <param name="measurementID">The measurement identifier from the ION Network.</param>
        /// <returns>The measurement name for the given measurement identifier; returns null if none was found.</returns>
        public static string GetMeasurementNameByID(IDataStoreConnectionInfo ionNetworkConnectionInfo, int measurementID)
        {
            string measurementName = null;
            string sql = string.Format(
                "SELECT TOP 1 StandardName FROM MM_MeasurementMap WHERE ID={0} ORDER BY ID DESC", measurementID);

            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionInfo, sql);

            // since we ordered by ID descending and only want the top 1 record, 
            // either there should be 0 or 1 row.
            if (dt != null && dt.Rows.Count == 1 && !dt.Rows[0].IsNull("StandardName"))
            {
                measurementName = Convert.ToString(dt.Rows[0]["StandardName"], CultureInfo.InvariantCulture);
            }

            return measurementName;
        }

        /// <summary>
        /// Get the source name for a given source identifier.
        /// </summary>
        /// <param name="ionNetworkConnectionString">The ION Network connection string</param>
        /// <param name="sourceID">The source identifier from the ION Network DB.</param>
        /// <param name="sourceName">
        /// The source name for the given source identifier.
        /// If the sourceID was not found in the DB, an empty string will be returned here.
        /// </param>
        /// <returns>True if the source ID was found in the DB; false if not.</returns>
        [Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static bool GetSourceNameByID(string ionNetworkConnectionString, int sourceID, out string sourceName)
        {
            sourceName = string.Empty;
            bool found = false;
            string sql = string.Format(
                "SELECT [Name] FROM SRC_Source WHERE SourceID = {0}", sourceID);

            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionString, sql);

            // Only the first row is read. A null Name is reported as not found, and sourceName
            // stays empty.
            if (dt != null && dt.Rows.Count > 0 && !dt.Rows[0].IsNull(0))
            {
                sourceName = Convert.ToString(dt.Rows[0][0], CultureInfo.InvariantCulture);
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Get the source name for a given source identifier.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">The IONNetwork connection information</param>
        /// <param name="sourceID">The source identifier from the ION Network DB.</param>
        /// <param name="sourceName">
        /// The source name for the given source identifier.
        /// If the sourceID was not found in the DB, an empty string will be returned here.
        /// </param>
        /// <returns>True if the source ID was found in the DB; false if not.</returns>
        public static bool GetSourceNameByID(IDataStoreConnectionInfo ionNetworkConnectionInfo, int sourceID, out string sourceName)
        {
            sourceName = string.Empty;
            bool found = false;
            string sql = string.Format(
                "SELECT [Name] FROM SRC_Source WHERE SourceID = {0}", sourceID);

            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionInfo, sql);

            // Only the first row is read. A null Name is reported as not found, and sourceName
            // stays empty.
            if (dt != null && dt.Rows.Count > 0 && !dt.Rows[0].IsNull(0))
            {
                sourceName = Convert.ToString(dt.Rows[0][0], CultureInfo.InvariantCulture);
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Get the IONNetwork device records for a given ModbusUnitID address and gateway (e.g., "IP ADDRESS:PORT VALUE") address.
        /// </summary>
        /// <param name="ionNetworkConnectionString">The ION Network DB connection string.</param>
        /// <param name="modbusUnitID">The Modbus Unit ID value</param>
        /// <param name="ipAddress">The Gate (e.g., "IP ADDRESS:PORT Value")</param>
        /// <returns>A DataTable with matching results from the ION_Network DB's vPMCDeviceBase view.</returns>
        [Obsolete("Use the overload that accepts an IDataStoreConnectionInfo parameter instead.")]
        public static DataTable GetIonNetworkDevicesByDeviceAddressAndGateAddress(string ionNetworkConnectionString, 
            string modbusUnitID, string ipAddress)
        {
            // Both values go into N'' literals, with single quotes doubled. The device address and
            // gate address must match exactly.
            string sql = string.Format(c_SqlSelect_vPMCDeviceBase_ByModbusUnitIDAndGateIPAddress,
                SqlUtilities.EscapeSingleQuotes(modbusUnitID), SqlUtilities.EscapeSingleQuotes(ipAddress));
            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionString, sql);

            // caller needs to know how to access each relevant data column by name, since they don't know what data
            // source this came from or what the actual column names are.
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IONNetworkDevices_DeviceNameColumn, "Device_Name");

            return dt;
        }

        /// <summary>
        /// Get the IONNetwork device records for a given ModbusUnitID address and gateway (e.g., "IP ADDRESS:PORT VALUE") address.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">The ION Network DB connection info.</param>
        /// <param name="modbusUnitID">The Modbus Unit ID value</param>
        /// <param name="ipAddress">The Gate (e.g., "IP ADDRESS:PORT Value")</param>
        /// <returns>A DataTable with matching results from the ION_Network DB's vPMCDeviceBase view.</returns>
        public static DataTable GetIonNetworkDevicesByDeviceAddressAndGateAddress(IDataStoreConnectionInfo ionNetworkConnectionInfo, 
            string modbusUnitID, string ipAddress)
        {
            string sql = string.Format(c_SqlSelect_vPMCDeviceBase_ByModbusUnitIDAndGateIPAddress,
                SqlUtilities.EscapeSingleQuotes(modbusUnitID), SqlUtilities.EscapeSingleQuotes(ipAddress));
            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionInfo, sql);

            // caller needs to know how to access each relevant data column by name, since they don't know what data
            // source this came from or what the actual column names are.
            dt.ExtendedProperties.Add(c_ExtendedPropertiesKey_IONNetworkDevices_DeviceNameColumn, "Device_Name");

            return dt;
        }

        /// <summary>
        /// Get all of the device information from ION Network, but not any associated registry values.
        /// </summary>
        /// <param name="ionNetworkConnectionString">ION_Network DB connection string.</param>
        /// <returns>A DataTable with matching results from the ION_Network DB's vPMCDeviceBase view.</returns>
        public static DataTable GetIonNetworkDevices(string ionNetworkConnectionString)
        {
            // No filter is applied, so every row in the view is returned.
            string sql = c_SqlSelect_vPMCDeviceBase;
            DataTable dt = SqlUtilities.ExecuteSelectQuery(ionNetworkConnectionString, sql);

            return dt;
        }

        /// <summary>
        /// Removes the rows whose Segment2, "[DEVICE NAME]/[MEASUREMENT HEX ADDRESS]", names another
        /// device.
        /// </summary>
        private static void RemoveRowsOfOtherDevices(DataTable dt, string deviceName)
        {
            foreach (DataRow row in dt.Select())
            {
                if (!row[c_ExtendedPropertiesKey_IASMeasurementAddress_Segment2].ToString().StartsWith(deviceName + "/", StringComparison.OrdinalIgnoreCase))
                {
                    dt.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Extract the measurement address for an IAS_MeasurementAddress.Segment2 value.
        /// </summary>
        /// <param name="segment2Value">The IAS_MeasurementAddress.Segment2 value.</param>
        /// <returns>The measurement address portion of the Segment2 string, or an empty
        ///          string if Segment2 was null or empty string, or couldn't find the portion.</returns>
        public static string GetMeasurementAddress(string segment2Value)
        {
            // input will be "[DEVICE NAME]/[MEASUREMENT HEX ADDRESS]", eg:
            //      "Gateway_120/0x0CEE"
            // we only want the '0x0CEE' part.
            string address = string.Empty;

            if (!string.IsNullOrEmpty(segment2Value))
            {
                // The device name comes before the '/', so a device name that itself contains '/'
                // yields more than two parts and therefore no address.
                string[] addressParts = segment2Value.Split(new char[] { '/' });

                // Exactly one '/' is required. "Gateway_120/0x0CEE" gives "0x0CEE". A value with
                // no '/' or with more than one '/' gives an empty string, and the caller then
                // leaves IONHandle at -1.
                if (addressParts.Length == 2)
                {
                    address = addressParts[1];
                }
            }

            return address;
        }

        /// <summary>
        /// Creates a new measurement map entry in the IONNetwork database.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionInfo">The IONNetwork database connection (required).</param>
        /// <param name="parameters">The data to save in the new row (required).</param>
        /// <param name="checkLength">If specified as true, the measurment name must be 99 characters or less in length.</param>
        /// <param name="throwIfParametersAreInvalid">Optionally specify whether to throw exception if the passed parameters are invalid.</param>
        /// <returns>True if a new measurement was created; otherwise false.</returns>
        public static bool CreateIonNetworkMeasurementMapEntry(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo,
            AddMeasurementMapEntryParameters parameters,
            bool checkLength,
            bool throwIfParametersAreInvalid)
        {
            bool status = false;

            // Invalid connection info or null parameters return false without throwing, even when
            // throwIfParametersAreInvalid is true.
            if (!DataStoreConnectionUtils.IsConnectionInfoValid(ionNetworkDatabaseConnectionInfo) || parameters == null)
            {
                return status;
            }

            SqlParameter[] parms = new SqlParameter[3];

            // When the names are invalid and throwIfParametersAreInvalid is false, nothing is
            // written and false is returned.
            if (parameters.AreMeasurementNamesValid(checkLength))
            {
                SqlParameter parm = new SqlParameter("@fullname", SqlDbType.NVarChar);
                parm.Value = parameters.MeasurementFullName;
                parms[0] = parm;

                parm = new SqlParameter("@standardname", SqlDbType.NVarChar);
                parm.Value = parameters.MeasurementStandardName;
                parms[1] = parm;

                // The measurement ID is a SmallInt. This matches the Int16 type used by
                // GetMeasurementIdByName.
                parm = new SqlParameter("@ID", SqlDbType.SmallInt);
                parm.Direction = ParameterDirection.InputOutput;
                parm.Value = System.DBNull.Value;
                parms[2] = parm;

                var ionNetworkCsb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(ionNetworkDatabaseConnectionInfo);

                DataTable dt = SqlUtilities.ExecuteStoredProcedure(
                    "spMM_AddMapEntry", ionNetworkDatabaseConnectionInfo, parms);

                // Success is decided only by whether the procedure filled the @ID output. The
                // returned table is not consulted.
                status = parms.Length > 2 && parms[2] != null && parms[2].Value != null && (parms[2].Value != System.DBNull.Value);

                // Relationships are added only after the map entry exists. Null entries in the
                // list are skipped, and the remaining ones are added in list order.
                if (status && parameters.MeasurementStandardRelationships != null)
                {
                    foreach (var param in parameters.MeasurementStandardRelationships)
                    {
                        if (param == null)
                        {
                            continue;
                        }

                        AddMeasurementStandardRelationship(ionNetworkDatabaseConnectionInfo, param.MeasurementName, param.QualifierName, param.QualifierValue, param.QualifierType);
                    }
                }
            }
            else if (throwIfParametersAreInvalid)
            {
                var exceptionMessage = string.Format("Could not create a new measurement in ION_Network. The following names are not valid as full or standard names in the measurement repository: Full=[{0}], Standard = [{1}]", parameters.MeasurementFullName, parameters.MeasurementStandardName);

                throw new ApplicationException(exceptionMessage);
            }

            return status;
        }

        /// <summary>
        /// Add a measurement standard relationship to the repository.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionInfo">The IONNetwork database connection (required).</param>
        /// <param name="measurementName">Name of the measurement (required).</param>
        /// <param name="qualifierName">The name of the qualifier (required).</param>
        /// <param name="qualifierValue">The value of the qualifier (required).</param>
        /// <param name="qualifierType">The qualifier type (data type) (required).</param>
        public static void AddMeasurementStandardRelationship(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string measurementName, string qualifierName, string qualifierValue,
            char qualifierType)
        {
            SqlParameter[] parms = new SqlParameter[4];

            SqlParameter parm = new SqlParameter("@aMeasurementName", SqlDbType.NVarChar);
            parm.Value = measurementName;
            parms[0] = parm;

            parm = new SqlParameter("@aQualifierName", SqlDbType.NVarChar);
            parm.Value = qualifierName;
            parms[1] = parm;

            parm = new SqlParameter("@aQualifierValue", SqlDbType.NVarChar);
            parm.Value = qualifierValue;
            parms[2] = parm;

            parm = new SqlParameter("@aQualifierType", SqlDbType.Char);
            parm.Value = qualifierType;
            parms[3] = parm;

            // The qualifier type goes to the procedure as a Char parameter, the one non-text
            // parameter.
            SqlUtilities.ExecuteStoredProcedure(
                "spTS_StandardRelationship_Add", ionNetworkDatabaseConnectionInfo, parms);
        }

        /// <summary>
        /// Assert a triple in the Triple Store, detailing that a given measurement is a quantity of the specified type.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionInfo">The connection information for the Triple Store (required)</param>
        /// <param name="measurementName">The name of the measurement (required)</param>
        /// <param name="escapeMeasurementName">Whether or not to url-encode the measurement name before creating the triple.</param>
        /// <param name="measurementQuantityText">The quantity type (e.g., "VoltageRMS", "CurrentRMS", etc.) of the measurement (required)</param>
        public static void CreateMeasurementQuantityTriple(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string measurementName, bool escapeMeasurementName,
            string measurementQuantityText)
        {
            // The quantity object namespace is set here, while the object text is passed through
            // unchanged. Callers decide whether to apply the "quantity/" prefix.
            CreateMeasurementTriple(
                ionNetworkDatabaseConnectionInfo, escapeMeasurementName, measurementName, MeasurementQuantityPredicate, 
                MeasurementQuantityObjectNamespace, measurementQuantityText);
        }

        /// <summary>
        /// Create a new quantity in ION_Data and the ION Enterprise Triple Store.
        /// </summary>
        /// <param name="ionDataConnectionInfo">The ION_Data connection info (required).</param>
        /// <param name="commandTimeout">The command timeout to use when running the sproc against ION_Data (required).</param>
        /// <param name="quantityToCreate">The quantity to create (required).</param>
        /// <param name="isCreateMeasurementInIonNetworkEnabled">If specified as true, will create measurement in ION_Network.</param>
        /// <param name="ionNetworkDatabaseConnectionInfo">Required if param isCreateMeasurementInIonNetworkEnabled is true.</param>
        /// <param name="tripleStoreOptions">Required if param isCreateMeasurementInIonNetworkEnabled is true.</param>
        /// <param name="newIonNetworkMeasurementId">Outputs the measurement ID created in ION_Network.</param>
        /// <returns>An instance of PmeCreateQuantityAndMeasurementResults holding the new measurement and quantity identifiers.</returns>
        public static PmeCreateQuantityAndMeasurementResults CreateQuantityAndMeasurement(
            IDataStoreConnectionInfo ionDataConnectionInfo,
            int commandTimeout,
            IONEnterpriseQuantity quantityToCreate,
            bool isCreateMeasurementInIonNetworkEnabled,
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo,
            MeasurementTripleStoreOptions tripleStoreOptions,
            out Int16 newIonNetworkMeasurementId)
        {
            short newQuantityId;

            bool status = DataLogDao.AddNewQuantity(
                quantityToCreate.QuantityName,
                ionDataConnectionInfo,
                commandTimeout,
                out newQuantityId,
                isCreateMeasurementInIonNetworkEnabled,
                ionNetworkDatabaseConnectionInfo,
                tripleStoreOptions,
                out newIonNetworkMeasurementId);

            // QuantityID on the input is updated only on success. The results object carries
            // whatever IDs the add returned, even on failure.
            if (status)
            {
                quantityToCreate.QuantityID = newQuantityId;
            }

            PmeCreateQuantityAndMeasurementResults results = new PmeCreateQuantityAndMeasurementResults
            {
                MeasurementId = newIonNetworkMeasurementId,
                QuantityId = newQuantityId
            };

            return results;
        }

        /// <summary>
        /// The object of the cumulative triple is the measurement name as passed in. It is never
        /// escaped, even when the subject is escaped.
        /// </summary>
        public static void CreateMeasurementCumulativeTriple(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string measurementName, bool escapeMeasurementName)
        {
            CreateMeasurementTriple(
                ionNetworkDatabaseConnectionInfo, escapeMeasurementName, measurementName, MeasurementCumulativePredicate, 
                MeasurementCumulativeObjectNamespace, measurementName);
        }

        public static void CreateMeasurementAggregationTriple(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string measurementName, bool escapeMeasurementName,
            string aggregationObjectValue)
        {
            CreateMeasurementTriple(
                ionNetworkDatabaseConnectionInfo, escapeMeasurementName, measurementName, MeasurementAggregatePredicate, 
                MeasurementAggregateObjectNamespace, aggregationObjectValue);
        }

        public static void CreateMeasurementDescriptiveNameTriple(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string measurementName, bool escapeMeasurementName,
            string measurementDescriptiveName)
        {
            CreateMeasurementTriple(
                ionNetworkDatabaseConnectionInfo, escapeMeasurementName, measurementName, MeasurementDescriptiveNamePredicate, 
                MeasurementDescriptiveAndEngineeringNameObjectNamespace, measurementDescriptiveName);
        }

        public static void CreateMeasurementEngineeringNameTriple(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string measurementName, bool escapeMeasurementName,
            string measurementEngineeringName)
        {
            CreateMeasurementTriple(
                ionNetworkDatabaseConnectionInfo, escapeMeasurementName, measurementName, MeasurementEngineeringNamePredicate, 
                MeasurementDescriptiveAndEngineeringNameObjectNamespace, measurementEngineeringName);
        }

        /// <summary>
        /// Writes one triple. The model, subject namespace and predicate namespace are always this
        /// class's constants; only the subject, predicate, object namespace and object vary by
        /// caller.
        /// </summary>
        public static void CreateMeasurementTriple(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, bool escapeMeasurementName, string measurementName,
            string predicate, string objectNamespace, string objectText)
        {
            SqlParameter[] parms = new SqlParameter[7];

            SqlParameter parm = new SqlParameter("@model", SqlDbType.NVarChar);
            parm.Value = MeasurementModel;
            parms[0] = parm;

            parm = new SqlParameter("@subject_namespace", SqlDbType.NVarChar);
            parm.Value = MeasurementSubjectNamespace;
            parms[1] = parm;

            // Escape the measurement name during conversion to URL.
            if (escapeMeasurementName)
            {
                // The escaped name replaces the subject. An empty or whitespace result means the
                // name could not be turned into a fragment, so no triple is written for it.
                measurementName = GetEscapedMeasurementName(measurementName);
                if (String.IsNullOrWhiteSpace(measurementName))
                {
                    throw new System.ArgumentException("The given measurement name could not be encoded as requested.");
                }
            }

            parm = new SqlParameter("@subject", SqlDbType.NVarChar);
            parm.Value = measurementName;
            parms[2] = parm;

            parm = new SqlParameter("@predicate_namespace", SqlDbType.NVarChar);
            parm.Value = MeasurementPredicateNamespace;
            parms[3] = parm;

            parm = new SqlParameter("@predicate", SqlDbType.NVarChar);
            parm.Value = predicate;
            parms[4] = parm;

            parm = new SqlParameter("@object_namespace", SqlDbType.NVarChar);
            parm.Value = objectNamespace;
            parms[5] = parm;

            parm = new SqlParameter("@object", SqlDbType.NVarChar);
            parm.Value = objectText;
            parms[6] = parm;

            SqlUtilities.ExecuteStoredProcedure("spTS_Triples_Create", ionNetworkDatabaseConnectionInfo, parms);
        }

        /// <summary>
        /// Public static method that returns NDR measurement name escaped with "#" as the grouping qualifiers as required.
        /// </summary>
        /// <param name="measurementName">Original measurement name.</param>
        /// <returns>Measurement name escaped with "#" as the grouping qualifiers.</returns>
        public static string GetEscapedMeasurementName(string measurementName)
        {
            // The name is appended to the measurement model so that Uri escapes it as a fragment.
            // For example, "Voltage A-B" becomes "...measurement/1/#Voltage%20A-B", and the text
            // after "/#" is "Voltage%20A-B".
            var mmrMeasurement = MeasurementModel + measurementName;

            // Create a URI object from given measurement name.
            var uri = new Uri(mmrMeasurement);

            // Get URI string from the URI object which is the same as NDR measurement name.
            var escapedAbsoluteUri = uri.AbsoluteUri;

            // Manipulate the escaped absolute URI to remove keywords "http" and 
            // "/#".
            var transformedEscapedAbsoluteUrl = string.Empty;
            if (!string.IsNullOrWhiteSpace(escapedAbsoluteUri))
            {
                // The name's "/#" separator produces the split, so exactly two parts are expected.
                // If the escaped name itself contains "/#", there are more than two parts and the
                // result is empty. A null or empty name leaves nothing after the separator and
                // also gives an empty result.
                string[] urlSplits = escapedAbsoluteUri.Split(new[] { "/#" }, StringSplitOptions.None);
                if ((urlSplits != null) && urlSplits.Length == 2 && !string.IsNullOrWhiteSpace(urlSplits[1]))
                {
                    // Only the escaped fragment is returned; the scheme and model path are
                    // removed. CreateMeasurementTriple treats an empty return as a failure and
                    // throws.
                    transformedEscapedAbsoluteUrl = urlSplits[1];
                }
            }

            return transformedEscapedAbsoluteUrl;
        }

        [Obsolete("Use GetEscapedMeasurementName instead")]
        public static string ManuallyEscapeWhitespace(string measurementName)
        {
            // Only spaces are replaced. For example, "Voltage A-B" gives "Voltage%20A-B". Other
            // characters that GetEscapedMeasurementName would escape are left as they are.
            return string.IsNullOrEmpty(measurementName) ? string.Empty :
                        measurementName.Replace(" ", "%20");
        }

        public static DataTable GetMeasurementHierarchyItemsTable(string connectionString)
        {
            // The command runs with DefaultCommandTimeout, which is 3600 seconds, one hour.
            SqlParameter parm1 = new SqlParameter("@HierarchyId", SqlDbType.SmallInt);
            parm1.Value = 1;

            DataTable dataTable = SqlUtilities.ExecuteStoredProcedure(
                GetMeasurementHierarchyItemsSprocName, connectionString, DefaultCommandTimeout, new[] { parm1 });

            return dataTable;
        }

        public static DataTable GetDistinctQuantityMetadataValuesTable(IDataStoreConnectionInfo tripleStoreConnectionInfo)
        {
            // The query is fixed at type load with the qualifier namespace, so only quantity
            // triples in that namespace are returned.
            var dataTable = SqlUtilities.ExecuteSelectQuery(
                tripleStoreConnectionInfo, GetDistinctQuantityMetadataValuesQueryWithNamespaceCondition, DefaultCommandTimeout);

            return dataTable;
        }

        public static IEnumerable<string> GetDistinctQuantityMetadataValues(
            IDataStoreConnectionInfo tripleStoreConnectionInfo)
        {
            var dataTable = GetDistinctQuantityMetadataValuesTable(tripleStoreConnectionInfo);
            // The prefix is always trimmed here, so callers get bare quantity names. Use
            // AddQuantityObjectPrefix to turn them back into objects.
            var list = ConvertQuantityMetadataTableToList(true, dataTable);
            return list;
        }

        public static IEnumerable<string> ConvertQuantityMetadataTableToList(
            bool trimPrefix,
            DataTable values)
        {
            var list = new List<string>();

            if ((values != null) && (values.Rows != null))
            {
                foreach (var row in values.Rows)
                {
                    if ((row == null) || (((DataRow)row).IsNull(0)))
                    {
                        continue;
                    }

                    // Column 0 must hold strings; null cells were already skipped above.
                    var value = (string)((DataRow)row)[0];
                    if (trimPrefix)
                    {
                        // The "quantity/" prefix is removed when present. For example,
                        // "quantity/VoltageRMS" becomes "VoltageRMS".
                        if (DoesNameStartWithQuantityObjectPrefix(value))
                        {
                            value = value.Substring(QuantityObjectPrefix.Length);
                        }
                    }

                    // Blank values are dropped. This includes a stored value that was exactly
                    // "quantity/", which is empty once the prefix is trimmed.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        list.Add(value);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Add the quantity object prefix to the given input, unless it is blank or already has the prefix.
        /// </summary>
        /// <param name="input">Input value.</param>
        /// <returns>The input value with the quantity object prefix.</returns>
        public static string AddQuantityObjectPrefix(string input)
        {
            // Adding the prefix is idempotent: "VoltageRMS" and "quantity/VoltageRMS" both give
            // "quantity/VoltageRMS". Blank input is returned unchanged.
            return (string.IsNullOrWhiteSpace(input) || DoesNameStartWithQuantityObjectPrefix(input))
                        ? input
                        : string.Format(CultureInfo.InvariantCulture, "{0}{1}", QuantityObjectPrefix, input);
        }

        public static bool DoesNameStartWithQuantityObjectPrefix(string input)
        {
            // The prefix check is case-sensitive, so "Quantity/" is not treated as prefixed.
            return (!string.IsNullOrWhiteSpace(input)
                    && input.StartsWith(QuantityObjectPrefix, StringComparison.InvariantCulture));
        }

        /// <summary>
        /// Get the measurement identifier from the measurement's fully qualified name.
        /// </summary>
        /// <param name="ionNetworkConnectionInfo">The connection info for the ION Network DB.</param>
        /// <param name="measurementName">The name of the measurement, in three part notation ("Folder/Category/Type")</param>
        /// <param name="measurementId">A value of -1 if the measurement name could not be found in the repository; otherwise, the corresponding measurement identifier.</param>
        /// <returns>True on success, false on failure.</returns>
        public static bool GetMeasurementIdByName(
            IDataStoreConnectionInfo ionNetworkConnectionInfo, string measurementName, out Int16 measurementId)
        {
            bool status = false;
            measurementId = -1;

            SqlParameter[] parms = new SqlParameter[2];

            SqlParameter parm = new SqlParameter("@name", SqlDbType.NVarChar);
            parm.Value = measurementName;
            parms[0] = parm;

            parm = new SqlParameter("@ID", SqlDbType.SmallInt);
            parm.Value = System.DBNull.Value;
            parm.Direction = ParameterDirection.InputOutput;
            parms[1] = parm;

            DataTable dt = SqlUtilities.ExecuteStoredProcedure(
                "spMM_GetIDByName", ionNetworkConnectionInfo, parms);

            // A DBNull output means the name is not in the repository. In that case the ID stays
            // -1 and false is returned.
            if (parm.Value != null && parm.Value != System.DBNull.Value)
            {
                // This unboxing cast requires the output value to be exactly Int16, which the
                // SmallInt parameter type provides.
                measurementId = (Int16)parm.Value;
                status = true;
            }

            return status;
        }
    }
}
