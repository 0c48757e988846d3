/*
 * Writes rows to, and looks rows up in, an IONEnterprise SQL Server schema through SqlUtilities.
 * Most inserts call a stored procedure that hands the new row's ID back in an @ID input/output
 * parameter. Logging a value first finds or creates a DataLogStamp row for a source and timestamp,
 * then attaches the quantity's value to that stamp ID. The bulk variants pack a whole series into
 * delimiter-joined strings or a table-valued parameter and make one procedure call. Recorder,
 * channel, quantity, namespace and source creation each hold their own static lock, and one
 * instance method answers channel-existence questions from an in-memory cache built per connection
 * string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    /// <summary>
    /// Apart from the channel cache, all members are static, so an instance is only needed for
    /// DoesChannelExistUsingCache, and its cache lives as long as that instance.
    /// </summary>
    public class DataLogDao
    {
        const string loc_ExceptionMsg_EmptySourceTypeName = "Cannot create a new source type. The name cannot be empty or null";
        const string loc_ExceptionMsg_EmptyNamespaceName = "Cannot create a new namespace. The name cannot be empty or null.";
        const string loc_DataLogStamp_DefaultErrorMessage = "Could not add a new DataLog entry because no " +
            "matching DataLogStamp record exists and a new one could not be created.";
        /// <summary>
        /// Filled at the DataLogStamp insert failure in AddDatalogInfo with {0} the source ID, {1}
        /// the UTC timestamp and {2} the source-local timestamp.
        /// </summary>
        const string loc_ExceptionMessageFormat_DataLogStamp_InsertError = "Could not add a new DataLogStamp entry for source ID {0}, " +
                    "timestampUTC {1}, and timestampSourceLT {2}";
        const char c_DelimiterChar = '\u0006';

        /// <summary>
        /// Outer key is a connection string; the inner dictionary is used as a set of
        /// "recorderId-quantityId" keys whose values are always null, filled by
        /// PopulateChannelCache.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Object>> m_ChannelsCache = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// These locks are static, so they serialize creation calls across all instances in the
        /// process, but not across processes sharing the database; each kind of row has its own
        /// lock, so a recorder insert does not wait for a channel insert.
        /// </summary>
        private static readonly Object s_NewRecorderLock = new Object();
        private static readonly Object s_NewChannelLock = new Object();
        private static readonly Object s_NewQuantityLock = new Object();
        private static readonly Object s_NewIonNetworkMeasurementLock = new Object();
        private static readonly Object s_NewNamespaceLock = new Object();
        private static readonly Object s_NewSourceLock = new Object();

        #region Must-keep methods

        /// <summary>
        /// Overwrites the value of an existing DataLog row identified by stamp ID and quantity; if
        /// no row matches, the UPDATE simply affects nothing and no error is raised here.
        /// </summary>
        public static void UpdateDatalog(double sqvtDoubleValue, string sqvtQuantityResourceID, int datalogstampID, IDataStoreConnectionInfo databaseConnectionInfo)
        {
            string str = @"UPDATE DataLog SET Value= @Value
                            WHERE DataLogStampID=@DataLogStampID AND
                            QuantityID=@QuantityID";
            var sqlParams = new[]
            {
                new SqlParameter("@Value", sqvtDoubleValue),
                new SqlParameter("@DataLogStampID", datalogstampID),
                new SqlParameter("@QuantityID", sqvtQuantityResourceID)
            };
            SqlUtilities.ExecuteNonQuery(databaseConnectionInfo, str, CommandType.Text, sqlParams);
        }

        /// <summary>
        /// Convenience overload for whole-second timestamps: it passes false and 0.0 for the
        /// fractional part, so the stamp's FractionOfASecond is stored as 0.
        /// </summary>
        public static void AddDatalogInfo(int sourceID, short quantityID, DateTime timestampUTC, DateTime timestampLocal, double datalogValue, IDataStoreConnectionInfo connectionInfo, int commandTimeout)
        {
            AddDatalogInfo(sourceID, quantityID, timestampUTC, timestampLocal, false, 0.0, datalogValue, connectionInfo, commandTimeout);
        }

        /// <summary>
        /// Same as the full overload with the existence check off, so every call inserts a new
        /// DataLogStamp row.
        /// </summary>
        public static void AddDatalogInfo(int sourceID, short quantityID, DateTime timestampUTC, DateTime timestampLocal,
                                            bool hasNonZeroFractionalSeconds, double fractionalSeconds,
                                            double? datalogValue,
                                            IDataStoreConnectionInfo connectionInfo, int commandTimeout)
        {
            AddDatalogInfo(sourceID, quantityID, timestampUTC, timestampLocal, hasNonZeroFractionalSeconds, fractionalSeconds, datalogValue,
                            connectionInfo, commandTimeout, false);
        }

        /// <summary>
        /// Gets a DataLogStamp ID for the source and timestamp, reusing an existing stamp only when
        /// the check flag is set and creating one otherwise, then inserts the value through
        /// InsertDataLog under that stamp and the given quantity.
        /// </summary>
        public static void AddDatalogInfo(int sourceID, short quantityID, DateTime timestampUTC, DateTime timestampLocal,
                                            bool hasNonZeroFractionalSeconds, double fractionalSeconds,
                                            double? datalogValue,
                                            IDataStoreConnectionInfo connectionInfo, int commandTimeout,
                                            bool isDataLogStampExistenceCheckEnabled)
        {

            // Zero means "no stamp yet"; the branches below treat any value of zero or less as
            // needing an insert.
            int dataLogStampID = 0;

            if (isDataLogStampExistenceCheckEnabled)
            {
                // Millisecond precision, invariant culture, so an existing stamp only matches when
                // its TimestampUTC equals this value to the millisecond and FractionOfASecond
                // equals fractionalSeconds exactly.
                String formattedTimeStampUtc = timestampUTC.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                // ORDER BY ID with TOP 1 picks the oldest matching stamp when several exist for
                // the same source and time.
                var selectDataLogStampIdSql = String.Format("SELECT TOP 1 ID FROM DataLogStamp WHERE SourceID = {0} AND TimestampUTC = '{1}' AND FractionOfASecond = {2} ORDER BY ID", sourceID, formattedTimeStampUtc, fractionalSeconds.ToString(CultureInfo.InvariantCulture));

                var resultObject = SqlUtilities.ExecuteScalarQuery(connectionInfo, selectDataLogStampIdSql);

                if (resultObject != null)
                {
                    // A failed parse leaves dataLogStampID at 0, which falls through to creating a
                    // new stamp below rather than failing.
                    Int32.TryParse(resultObject.ToString(), out dataLogStampID);
                }
            }

            // Reached when the check is disabled, finds nothing, or returns an unparsable value.
            if (dataLogStampID <= 0)
            {
                var outputIDParameter = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
                // The fraction is stored only when the caller says it is non-zero; for example,
                // hasNonZeroFractionalSeconds false with fractionalSeconds 0.25 still stores 0.0.
                var fractionOfASecondValue = hasNonZeroFractionalSeconds ? fractionalSeconds : 0.0;
                // Sent as a 4-byte SQL real, so the double is narrowed to single precision in the
                // stamp row.
                var fractionOfASecoundValueAsDouble = new SqlParameter("@FractionOfASecond", SqlDbType.Real, 4) { Value = fractionOfASecondValue };

                var sqlParams = new[]
                {
                    new SqlParameter("@SourceID", sourceID),
                    new SqlParameter("@TimestampUTC", timestampUTC),
                    new SqlParameter("@TimestampSourceLT", timestampLocal),
                    fractionOfASecoundValueAsDouble,
                    outputIDParameter
                };

                // When the procedure call reports failure, the method throws with the source and
                // both timestamps in the message and does not attempt the value insert.
                if (!SqlUtilities.ExecuteStoredProcedureAndReturnIntegerParameterValue("InsertDataLogStamp", connectionInfo, commandTimeout, sqlParams, "@ID", out dataLogStampID))
                {
                    string exceptionMessage = String.Format(loc_ExceptionMessageFormat_DataLogStamp_InsertError, sourceID, timestampUTC, timestampLocal);
                    throw new ApplicationException(exceptionMessage);
                }
            }

            // Even after a reported success, a stamp ID of zero or less is treated as a failure
            // and raises the default DataLogStamp error instead of writing an orphan value.
            if (dataLogStampID > 0)
            {
                // A null value is written as SQL NULL, so a row still exists for this stamp and
                // quantity, just without a value.
                var valueParameter = (datalogValue != null) ? (object)datalogValue : System.DBNull.Value;

                var insertDataLogValuesParam = new SqlParameter[]
                {
                    new SqlParameter("@DataLogStampID", dataLogStampID),
                    new SqlParameter("@Value", valueParameter),
                    new SqlParameter("@QuantityID", quantityID)
                };

                SqlUtilities.ExecuteScalarStoredProcedure("InsertDataLog", connectionInfo, insertDataLogValuesParam);
            }
            else
            {
                throw new ApplicationException(loc_DataLogStamp_DefaultErrorMessage);
            }
        }

        /// <summary>
        /// Sends a whole series for one source and quantity to OverwriteDataLog2Bulk in a single
        /// call, with timestamps carrying seven-digit fractional seconds inside the string. The two
        /// lists must be non-null and of equal length; an empty pair makes no database call.
        /// </summary>
        public static void AddDatalogInfoInBulkAllowOverwrite(int sourceID, short quantityID, IList<DateTime> timestampUtcList, IList<double?> valueList, IDataStoreConnectionInfo databaseConnectionInfo)
        {
            if (timestampUtcList == null)
            {
                throw new ArgumentNullException("timestampUtcList");
            }

            if (valueList == null)
            {
                throw new ArgumentNullException("valueList");
            }

            if (timestampUtcList.Count != valueList.Count)
            {
                throw new ArgumentException("The number of items in the two lists must be the same, but are not.");
            }

            int numTimestampsInEachList = timestampUtcList.Count;
            var timestampStringBuf = new StringBuilder();
            var valueStringBuf = new StringBuilder();

            // Item i of each list forms one point; every item, null or not, adds exactly one
            // delimiter to each buffer, so both strings keep the same item count.
            for (int i = 0; i < numTimestampsInEachList; i++)
            {
                string timestampStr = Utilities.GetISO8601Timestamp(timestampUtcList[i], true, TripleStoreFractionalSecondsStringConfiguration.SevenDigitFractionalSeconds);
                timestampStringBuf.Append(timestampStr);
                timestampStringBuf.Append(c_DelimiterChar);

                double? value = valueList[i];
                if (value != null) {
                    valueStringBuf.Append(value.Value.ToString(CultureInfo.InvariantCulture));
                    valueStringBuf.Append(c_DelimiterChar);
                }
                else {
                  // A null value becomes an empty field between delimiters, e.g. values [1.5,
                  // null, 2] build "1.5␆␆2␆".
                  valueStringBuf.Append(c_DelimiterChar);
                }
            }

            // In oreder to remove the trailing delimiter character, subtract
            // the value by removing 1 from it.
            var timestampStringBufLen = (timestampStringBuf.Length > 0) ? timestampStringBuf.Length - 1 : 0;

            // Only the timestamp string is trimmed, so for N points the timestamps string has N-1
            // delimiters while the values string is passed whole with N, including its trailing
            // one.
            if (timestampStringBufLen > 0)
            {
                var spParameters = new SqlParameter[]
                {
                    new SqlParameter("@SourceID", sourceID)
                    , new SqlParameter("@QuantityID", quantityID)
                    , new SqlParameter("@TimestampUTCs", timestampStringBuf.ToString(0, timestampStringBufLen))
                    , new SqlParameter("@Values", valueStringBuf.ToString(0, valueStringBuf.Length))
                    , new SqlParameter("@DelimiterChar", c_DelimiterChar)
                };

                SqlUtilities.ExecuteNonQuery(databaseConnectionInfo, "OverwriteDataLog2Bulk", CommandType.StoredProcedure, spParameters);
            }
        }

        /// <summary>
        /// Inserts a series for one source and quantity through InsertDataLogBulk, sending
        /// whole-second timestamps and their fractional parts as two parallel packed strings plus
        /// the values. Argument rules match the overwrite variant: non-null, equal-length lists;
        /// empty lists make no call.
        /// </summary>
        public static void AddDatalogInfoInBulk(int sourceID,
                                                short quantityID,
                                                IList<DateTime> timestampUtcList,
                                                IList<double?> valueList,
                                                IDataStoreConnectionInfo databaseConnectionInfo)
        {
            if (timestampUtcList == null) {
              throw new ArgumentNullException("timestampUtcList");
            }
            if (valueList == null) {
              throw new ArgumentNullException("valueList");
            }
            if (timestampUtcList.Count != valueList.Count) {
              throw new ArgumentException("The number of items in the two lists must be the same, but are not.");
            }
            
            int numTimestampsInEachList = timestampUtcList.Count;
            var timestampStringBuf = new StringBuilder();
            var fractionOfASecoundsStringBuf = new StringBuilder();
            var valueStringBuf = new StringBuilder();

            for (int i = 0; i < numTimestampsInEachList; i++) {
                // Fraction of a second will be filled into a separate DataLogStamp column.
                string timestampStr = Utilities.GetISO8601Timestamp(timestampUtcList[i], true, TripleStoreFractionalSecondsStringConfiguration.NoFractionalSeconds);
                // The fraction comes from the same DateTime as the timestamp, formatted with
                // invariant culture so the decimal separator is always a period.
                string fractionalSecondsStr = Utilities.GetFractionalSecondsFromDateTime(timestampUtcList[i]).ToString(CultureInfo.InvariantCulture);
                // Each append adds the item plus one delimiter, keeping the three buffers aligned
                // item for item.
                timestampStringBuf.Append(timestampStr + c_DelimiterChar);
                fractionOfASecoundsStringBuf.Append(fractionalSecondsStr + c_DelimiterChar);
                
                double? value = valueList[i];
                if (value != null) {
                    valueStringBuf.Append(value.Value.ToString(CultureInfo.InvariantCulture) + c_DelimiterChar);
                } else {
                    valueStringBuf.Append(c_DelimiterChar);
                }
            }

            // In oreder to remove the trailing delimiter character, subtract
            // the value by removing 1 from it.
            var timestampStringBufLen = (timestampStringBuf.Length > 0) ? timestampStringBuf.Length - 1 : 0;
            // The fraction buffer is trimmed like the timestamps; the values buffer again keeps
            // its trailing delimiter, e.g. two points give "t1␆t2", "f1␆f2" and "v1␆v2␆".
            var fractionOfASecoundsSringBufLen = (fractionOfASecoundsStringBuf.Length > 0) ? fractionOfASecoundsStringBuf.Length - 1 : 0;

            // Both checks are true or false together, since every loop pass appends to both
            // buffers; with at least one point, each trimmed length is positive.
            if (timestampStringBufLen > 0 && fractionOfASecoundsSringBufLen > 0) {
                var spParameters = new SqlParameter[]
                {
                  new SqlParameter("@SourceID", sourceID)
                  , new SqlParameter("@QuantityID", quantityID)
                  , new SqlParameter("@TimestampUTCs", timestampStringBuf.ToString(0, timestampStringBufLen))
                  , new SqlParameter("@FractionOfASeconds", fractionOfASecoundsStringBuf.ToString(0, fractionOfASecoundsSringBufLen))
                  , new SqlParameter("@Values", valueStringBuf.ToString(0, valueStringBuf.Length))
                  , new SqlParameter("@DelimiterChar", c_DelimiterChar)
                };
                
                SqlUtilities.ExecuteNonQuery(databaseConnectionInfo, "InsertDataLogBulk", CommandType.StoredProcedure, spParameters);
            }
        }


        /// <summary>
        /// Execute the stored procedure InsertDataLog2BulkTable and pass it the DataTable.
        /// 
        /// NOTE: The table has to match the table type dbo.SourceQuantityData expected by the stored procedure,
        /// or this call will fail.
        /// </summary>
        /// <param name="ionDataConnectionInfo"></param>
        /// <param name="sourceQuantityTable"></param>
        public static void InvokeInsertDataLog2BulkTable(IDataStoreConnectionInfo ionDataConnectionInfo, DataTable sourceQuantityTable)
        {
            // A null table is ignored silently rather than raising an error, so callers get no
            // indication that nothing was written.
            if (sourceQuantityTable == null)
            {
                return;
            }

            // Pass the datatable to the stored procedure by wrapping it as a sqlparameter
            var sourceQuantityTableParam = new SqlParameter("@sourceQuantityData", SqlDbType.Structured);
            // A structured parameter must name the server-side table type; the DataTable's columns
            // must line up with dbo.SourceQuantityData, as the summary above warns.
            sourceQuantityTableParam.TypeName = "dbo.SourceQuantityData";
            sourceQuantityTableParam.Value = sourceQuantityTable;

            SqlUtilities.ExecuteNonQuery(ionDataConnectionInfo, "InsertDataLog2BulkTable", CommandType.StoredProcedure, new[] { sourceQuantityTableParam });
        }

        /// <summary>
        /// Creates only the quantity row: ion-network measurement creation is off, the network
        /// connection is null and every MeasurementTripleStoreOptions constructor argument is
        /// false. The measurement-map output is discarded.
        /// </summary>
        public static bool AddNewQuantity(string quantityName, IDataStoreConnectionInfo ionDataDatabaseConnectionInfo, int commandTimeout, out short newIonDataQuantityId)
        {
            const Boolean isCreateMeasurementInIonNetworkEnabled = false;
            short unusedMeasurementMapId = -1;
            var isSetNameEnabled = isCreateMeasurementInIonNetworkEnabled;
            // The options object is non-null, so the triple-store block in the full overload runs
            // its flag checks; which triples it creates depends on what those constructor
            // arguments set.
            return AddNewQuantity(quantityName, ionDataDatabaseConnectionInfo, commandTimeout, out newIonDataQuantityId, isCreateMeasurementInIonNetworkEnabled, null, new MeasurementTripleStoreOptions(false, isSetNameEnabled, isSetNameEnabled), out unusedMeasurementMapId);
        }

        /// <summary>
        /// Inserts a quantity through InsertQuantity and, when enabled, also creates a measurement
        /// map entry and optional triples in the ion-network database, all inside one lock. The
        /// result is the quantity insert combined with the map step only; triple results are
        /// ignored.
        /// </summary>
        public static bool AddNewQuantity(string quantityName,
                                            IDataStoreConnectionInfo ionDataDatabaseConnectionInfo, int commandTimeout, 
                                            out short newIonDataQuantityId,
                                            bool isCreateMeasurementInIonNetworkEnabled,
                                            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo,
                                            MeasurementTripleStoreOptions tripleStoreOptions,
                                            out short newIonNetworkMeasurementMapId)
        {
            // Nothing later in this method assigns this output, so callers always receive -1 here.
            newIonNetworkMeasurementMapId = -1;

            var outputIDParameter = new SqlParameter("@ID", SqlDbType.SmallInt) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
            // Only the name is supplied; every other descriptive column is sent as SQL NULL.
            var sqlParams = new[]
                    {
                        new SqlParameter("@Name", quantityName),
                        new SqlParameter("@Base", DBNull.Value),
                        new SqlParameter("@Unit", DBNull.Value), 
                        new SqlParameter("@Phase", DBNull.Value), 
                        new SqlParameter("@Type", DBNull.Value), 
                        new SqlParameter("@Direction", DBNull.Value), 
                        new SqlParameter("@Misc", DBNull.Value),
                        outputIDParameter
                    };

            lock (s_NewQuantityLock)
            {
                bool didSucceed = SqlUtilities.ExecuteStoredProcedureAndReturnInt16ParameterValue("InsertQuantity", ionDataDatabaseConnectionInfo,
                                                                          commandTimeout,
                                                                          sqlParams, "@ID", out newIonDataQuantityId);

                // The map entry is attempted only after a successful quantity insert, and its
                // result replaces didSucceed, so a map failure makes the method return false even
                // though the quantity row already exists.
                if (didSucceed & isCreateMeasurementInIonNetworkEnabled)
                {
                    var addMapParams = new AddMeasurementMapEntryParameters(quantityName, true);

                    didSucceed = IONNetworkDAO.CreateIonNetworkMeasurementMapEntry(ionNetworkDatabaseConnectionInfo, addMapParams, true, true);
                }

                // It's OK to have the function succeed even if this part doesn't work.
                if (didSucceed && tripleStoreOptions != null)
                {
                    if (tripleStoreOptions.IsSetDescriptiveNameEnabled)
                    {
                        IONNetworkDAO.CreateMeasurementDescriptiveNameTriple(ionNetworkDatabaseConnectionInfo, quantityName, true, quantityName);
                    }
                    if (tripleStoreOptions.IsSetEngineeringNameEnabled)
                    {
                        IONNetworkDAO.CreateMeasurementEngineeringNameTriple(ionNetworkDatabaseConnectionInfo, quantityName, true, quantityName);
                    }
                    // Quantity and aggregation triples also need a non-blank object value; an
                    // enabled flag with a blank string creates nothing.
                    if (tripleStoreOptions.IsSetQuantityEnabled && !String.IsNullOrWhiteSpace(tripleStoreOptions.QuantityObjectValue))
                    {
                        IONNetworkDAO.CreateMeasurementQuantityTriple(ionNetworkDatabaseConnectionInfo, quantityName, true, tripleStoreOptions.QuantityObjectValue);
                    }
                    if (tripleStoreOptions.IsSetCumulativePropertyEnabled)
                    {
                        IONNetworkDAO.CreateMeasurementCumulativeTriple(ionNetworkDatabaseConnectionInfo, quantityName, true);
                    }
                    if (tripleStoreOptions.IsSetAggregationEnabled && !String.IsNullOrWhiteSpace(tripleStoreOptions.AggregationTypeAsString))
                    {
                        IONNetworkDAO.CreateMeasurementAggregationTriple(ionNetworkDatabaseConnectionInfo, quantityName, true, tripleStoreOptions.AggregationTypeAsString);
                    }
                }

                return didSucceed;
            }
        }

        /// <summary>
        /// Inserts a channel under a recorder, labelling it from the quantity's default label or
        /// the given fallback, and returns the InsertChannel result with the new ID in
        /// newChannelID.
        /// </summary>
        public static bool AddNewChannel(int recorderID, string name, short quantityID, 
                                         string defaultLabelIfLookupByQuantityIDFails,
                                         IDataStoreConnectionInfo databaseConnectionInfo, int commandTimeout, 
                                         bool? valueOfIsCurrentConfigurationFlag,
                                         out int newChannelID)
        {
            bool success = false;
            string channelLabel;

            // The fallback is used only when the lookup itself reports failure; the fallback may
            // be null and is passed through as the label.
            if (!IONEnterpriseDAO.GetChannelLabelFromQuantityID(databaseConnectionInfo, quantityID, out channelLabel))
            {
                channelLabel = defaultLabelIfLookupByQuantityIDFails;
            }

            var outputIDParameter = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
            var sqlParams = new[]
                    {
                        new SqlParameter("@RecorderID", recorderID),
                        new SqlParameter("@Name", name),
                        new SqlParameter("@Label", channelLabel),
                        new SqlParameter("@QuantityID", quantityID),
                        outputIDParameter
                    };

            lock (s_NewChannelLock)
            {
              success = SqlUtilities.ExecuteStoredProcedureAndReturnIntegerParameterValue("InsertChannel", databaseConnectionInfo, commandTimeout, sqlParams, "@ID", out newChannelID);
              // Only an explicit false triggers the follow-up update; null or true leave
              // IsCurrentConfiguration as InsertChannel left it.
              if (success && valueOfIsCurrentConfigurationFlag != null 
                      && (valueOfIsCurrentConfigurationFlag.Value == false) 
                      && (newChannelID > 0) )
              {
                // We have to invoke another SQL query to set the value of this column, because SPs can't take DEFAULT 
                // as an input parameter.  
                var resultTable = SqlUtilities.ExecuteSelectQuery(databaseConnectionInfo, "SELECT TOP 1 * FROM Channel ORDER BY ID");
                // The one-row SELECT serves to read the Channel table's columns, so databases
                // whose schema lacks IsCurrentConfiguration skip the update instead of failing on
                // an unknown column.
                if ((resultTable != null) && (resultTable.Columns.Contains("IsCurrentConfiguration")))
                {
                    var sqlStatement = String.Format("UPDATE Channel SET IsCurrentConfiguration = 0 WHERE ID = {0}", newChannelID);
                    SqlUtilities.ExecuteNonQuery(databaseConnectionInfo, sqlStatement);
                } 
              }
            }

            // The update's outcome does not affect the result; success reflects only the
            // InsertChannel call.
            return success;
        }

        /// <summary>
        /// Looks up the default label for a quantity and falls back to the quantity ID as text,
        /// e.g. quantity 42 without a label row returns "42".
        /// </summary>
        public static string GetLabel(short quantityID, string databaseConnectionString)
        {
            var sqlStatement = String.Format("SELECT TOP 1 Label from DefaultLabelQuantity where QuantityID = {0}", quantityID);
            var resultTable = SqlUtilities.ExecuteSelectQuery(databaseConnectionString, sqlStatement);
            // TOP 1 caps the result at one row, so this branch is taken exactly when a label row
            // exists.
            if (resultTable.Rows.Count == 1)
            {
                return resultTable.Rows[0][0].ToString();
            }

            return quantityID.ToString();
        }

        /// <summary>
        /// Inserts a recorder for a source under the recorder lock; the returned bool and
        /// newRecorderID come straight from the InsertRecorder call.
        /// </summary>
        public static bool AddNewRecorder(int sourceID, string recorderName, string recorderLabel,
                                            IDataStoreConnectionInfo connectionInfo, int commandTimeout, out int newRecorderID)
        {
            var outputIDParameter = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
            var sqlParams = new[]
                    {
                        new SqlParameter("@SourceID", sourceID),
                        new SqlParameter("@Name", recorderName),
                        new SqlParameter("@Label", recorderLabel),
                        outputIDParameter
                    };

            lock (s_NewRecorderLock)
            {
              return SqlUtilities.ExecuteStoredProcedureAndReturnIntegerParameterValue("InsertRecorder", connectionInfo, commandTimeout, sqlParams, "@ID", out newRecorderID);
            }
            
        }

        /// <summary>
        /// Inserts many channels with one InsertChannelsBulk call. Item i of every array describes
        /// the same channel, so all six arrays must be the same length, and an empty set makes no
        /// database call.
        /// </summary>
        public static void AddChannels(IDataStoreConnectionInfo connectionInfo,
                                       string[] recorderIds,
                                       string[] names,
                                       string[] labels,
                                       string[] quantityIds,
                                       string[] inputDeviceIDs,
                                       bool[] isCurrentConfigurations)
        {
            if ((recorderIds.Length != names.Length) || (recorderIds.Length != labels.Length) ||
                (recorderIds.Length != quantityIds.Length) || (recorderIds.Length != inputDeviceIDs.Length) ||
                (recorderIds.Length != isCurrentConfigurations.Length)                                                              
                )
            {
                throw new ArgumentException("All array arguments must have the same number of items, but don't.");
            }

            if (recorderIds.Length == 0)
            {
                return;
            }

            // Booleans are sent as "1"/"0" text so they can travel in a packed string like the
            // other fields.
            var convertedTrueFalseValuesList = new String[isCurrentConfigurations.Length];
            for (int k = 0; k < convertedTrueFalseValuesList.Length; k++)
            {
              convertedTrueFalseValuesList[k] = isCurrentConfigurations[k] ? "1" : "0";
            }

            // String.Join puts delimiters only between items, so unlike the data-log bulk strings
            // there is no trailing delimiter, e.g. recorder IDs {"5","7"} become "5␆7".
            var spParameters = new SqlParameter[]
            {
                new SqlParameter("@RecorderIDs", String.Join(c_DelimiterChar.ToString(), recorderIds)),
                new SqlParameter("@Names", String.Join(c_DelimiterChar.ToString(), names)),
                new SqlParameter("@Labels", String.Join(c_DelimiterChar.ToString(), labels)),
                new SqlParameter("@QuantityIDs", String.Join(c_DelimiterChar.ToString(), quantityIds)),
                new SqlParameter("@InputDeviceIDs", String.Join(c_DelimiterChar.ToString(), inputDeviceIDs)),
                new SqlParameter("@IsCurrentConfigurations", String.Join(c_DelimiterChar.ToString(), convertedTrueFalseValuesList)),
                new SqlParameter("@DelimiterChar", c_DelimiterChar)
            };            

            SqlUtilities.ExecuteNonQuery(connectionInfo, "InsertChannelsBulk", CommandType.StoredProcedure, spParameters);
        }

        /// <summary>
        /// Older-schema entry point: no display name is supplied, so the non-PME parameter set is
        /// used and no DisplayName update runs; the derived system name is discarded.
        /// </summary>
        public static bool AddNewSource(string resourceName, short deviceNamespaceID, short sourceTypeId, short timezoneId, string description, 
            IDataStoreConnectionInfo databaseConnectionInfo, int commandTimeout, out int newSourceID) {

              string unusedSystemName = String.Empty;
              return AddNewSourceToIonSpmOrPme(false, resourceName, null, deviceNamespaceID, sourceTypeId, timezoneId, description, databaseConnectionInfo, commandTimeout, out newSourceID, out unusedSystemName);
        }

        /// <summary>
        /// Insert a new Source row into a IONEnterprise database.
        /// This is shared code -- it runs against PME7.x and SPM 2.x.
        /// </summary>
        /// <param name="isTargetSystemPme72OrLater"></param>
        /// <param name="resourceName"></param>
        /// <param name="sourceDisplayName"></param>
        /// <param name="deviceNamespaceId"></param>
        /// <param name="sourceTypeId"></param>
        /// <param name="timezoneId"></param>
        /// <param name="description"></param>
        /// <param name="databaseConnectionInfo"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="newSourceId"></param>
        /// <param name="newSourceSystemName"></param>
        /// <returns></returns>
        public static bool AddNewSourceToIonSpmOrPme(bool isTargetSystemPme72OrLater, string resourceName, string sourceDisplayName, short deviceNamespaceId, short sourceTypeId, short timezoneId, string description, 
            IDataStoreConnectionInfo databaseConnectionInfo, int commandTimeout, out int newSourceId, out string newSourceSystemName) {
            
            // Extract the source system name from the resource string when it contains "//".
            
            string sName;
            
            // Requires "//" after the first character; a name that starts with "//" has IndexOf 0
            // and is used whole.
            if (resourceName.IndexOf("//") > 0)
            {
                string[] resourceParts = new string[2];
                var delimiters = new Char[] { '/', '/' };
                // Both delimiters are '/', so "//" yields an empty middle part and index 2 is the
                // text after it, e.g. "SITE//Meter1" splits to ["SITE", "", "Meter1"] and gives
                // "Meter1", while "a//b/c" gives "b".
                resourceParts = resourceName.Split(delimiters);
                sName = resourceParts[2];
            }
            else
            {
                sName = resourceName;
            }
                        
            var outputIDParameter = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
            newSourceSystemName = sName;
            // Both parameter sets share the same outputIDParameter instance; only the PME
            // 7.2-or-later set sends @DisplayName to InsertSource.
            var sqlParams = isTargetSystemPme72OrLater ? 
                        new[] {
                        new SqlParameter("@Name", sName),
                        new SqlParameter("@NamespaceID", deviceNamespaceId),
                        new SqlParameter("@SourceTypeID", sourceTypeId),
                        new SqlParameter("@TimeZoneID", timezoneId),
                        new SqlParameter("@Description", description),
                        new SqlParameter("@DisplayName", sourceDisplayName),
                        outputIDParameter} : 
                                                 new[] {
                        new SqlParameter("@Name", sName),
                        new SqlParameter("@NamespaceID", deviceNamespaceId),
                        new SqlParameter("@SourceTypeID", sourceTypeId),
                        new SqlParameter("@TimeZoneID", timezoneId),
                        new SqlParameter("@Description", description),
                        outputIDParameter};

            lock (s_NewSourceLock)
            {
              bool didSucceed = SqlUtilities.ExecuteStoredProcedureAndReturnIntegerParameterValue("InsertSource", databaseConnectionInfo,
                    commandTimeout, sqlParams, "@ID", out newSourceId);
              // This runs for either target whenever a display name is given and an ID came back,
              // writing it as a Unicode literal with single quotes escaped; the method's result
              // still reflects only the insert.
              if (!String.IsNullOrEmpty(sourceDisplayName) && (newSourceId > 0)) {
                  // We have to invoke another SQL query to set the value of this column, because SPs can't take DEFAULT 
                  // as an input parameter.  
                  
                  var sqlStatement = String.Format("UPDATE Source SET DisplayName = N'{0}' WHERE ID={1}", SqlUtilities.EscapeSingleQuotes(sourceDisplayName), newSourceId);
                  SqlUtilities.ExecuteNonQuery(databaseConnectionInfo, sqlStatement);
              }
              return didSucceed;
            }
            
        }

        /// <summary>
        /// Rejects a null or empty name with an ApplicationException before touching the database,
        /// then returns the InsertSourceType result with the new small-int ID. Unlike the other
        /// creation methods, no lock is taken here.
        /// </summary>
        public static bool AddNewSourceType(string sourceTypeName, IDataStoreConnectionInfo connectionInfo, 
                                                int commandTimeout, out short newSourceTypeID)
        {
            if (String.IsNullOrEmpty(sourceTypeName))
            {
                throw new ApplicationException(loc_ExceptionMsg_EmptySourceTypeName);
            }

            var outputIDParameter = new SqlParameter("@ID", SqlDbType.SmallInt) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };
            var sqlParams = new[]
                    {
                        new SqlParameter("@Name", sourceTypeName),
                        outputIDParameter
                    };

            return SqlUtilities.ExecuteStoredProcedureAndReturnInt16ParameterValue("InsertSourceType", connectionInfo, commandTimeout, sqlParams,
                                                                    "@ID", out newSourceTypeID);
        }

        /// <summary>
        /// The EXISTS query returns one row when a recorder with this source ID and name exists and
        /// no rows otherwise, so a row count of one means found.
        /// </summary>
        public static bool DoesRecorderExist(string connectionString, int sourceID, string recorderName)
        {
            bool recorderExists = false;

            var sqlStatement = String.Format("SELECT 1 WHERE EXISTS (SELECT * FROM Recorder WHERE SourceID={0} " +
                                                                        "AND Name = N'{1}')", 
                                                                         sourceID, SqlUtilities.EscapeSingleQuotes(recorderName));
            var resultTable = SqlUtilities.ExecuteSelectQuery(connectionString, sqlStatement);
            if (resultTable != null && resultTable.Rows != null && resultTable.Rows.Count == 1)
            {
                recorderExists = true;
            }

            return recorderExists;
        }

        /// <summary>
        /// Look for a recorder matching these criteria.  Return true and provide the RecorderID for the first one found.  
        /// This might return the wrong recorder, because its criteria don't guarantee uniqueness given the feature of IONEnterprise
        /// that allows a Source to have multiple Recorders of the same type that are distinguished from one another only by 
        /// the contents of their Channels.
        /// </summary>
        /// <param name="connectionInfo"></param>
        /// <param name="sourceID"></param>
        /// <param name="quantityID"></param>
        /// <param name="recorderID"></param>
        /// <param name="channelID"></param>
        /// <returns></returns>
        public static bool DoesRecorderExist(IDataStoreConnectionInfo connectionInfo, int sourceID, short quantityID, out int recorderID, out int? channelID)
        {
            // Looks for any recorder of the source that has a channel for the quantity and reports
            // the first joined row; channelID stays null when that row's channel ID is NULL or
            // unparsable.
            bool recorderExists = false;

            channelID = null;
            recorderID = 0;
            var sqlStatement = String.Format("SELECT r.ID as RecorderID, c.ID as ChannelID FROM Recorder r JOIN Channel c ON c.RecorderID = r.id WHERE r.SourceID = {0} and c.QuantityID = {1}", sourceID, quantityID);
            var resultTable = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlStatement);
            // The query has no ORDER BY, so when several rows match, which one is first is up to
            // the server.
            if (resultTable != null && resultTable.Rows != null && resultTable.Rows.Count > 0)
            {
                if (!resultTable.Rows[0].IsNull("RecorderID"))
                {
                  // If RecorderID does not parse, recorderID is left at 0 and the method returns
                  // false even though a row was found.
                  if (Int32.TryParse(resultTable.Rows[0]["RecorderID"].ToString(), out recorderID))
                  {
                    recorderExists = true;
                    int nullableChannelId;
                    if (!resultTable.Rows[0].IsNull("ChannelID") && Int32.TryParse(resultTable.Rows[0]["ChannelID"].ToString(), out nullableChannelId))
                    {
                      channelID = nullableChannelId;
                    }
                  }
                }  
            }
            return recorderExists;
        }


        /// <summary>
        /// Returns whether a channel with the given RecorderID and QuantityID exists. Connection string is used as a cache key.
        /// 
        /// Use this overload when you  
        /// * know you'll have to ask the question multiple times for the same connection, and
        /// * want to avoid having the db server to have to hear that question repeatedly
        /// In that case, after one SQL statement execution, subsequent queries of the same type (issuing the same 
        /// query against the same connection) answered from a local in-memory cache.  
        /// </summary>
        /// <param name="connectionInfo"></param>
        /// <param name="recorderId"></param>
        /// <param name="quantityId"></param>
        /// <returns></returns>
        public bool DoesChannelExistUsingCache(IDataStoreConnectionInfo connectionInfo, int recorderId, short quantityId)
        {
          var csb = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
          // The cache is keyed on this exact string, so two connection strings that differ only in
          // formatting get separate cache entries and separate loads.
          if (String.IsNullOrWhiteSpace(csb.ConnectionString))
          {
              throw new ArgumentException("Could not retrieve a valid connection string from the given connectionInfo object", "connectionInfo");
          }

          PopulateChannelCache(connectionInfo, csb);
          return m_ChannelsCache[csb.ConnectionString].ContainsKey(MakeUniqueChannelKey(recorderId, quantityId));
        }

        /// <summary>
        /// Builds keys such as "12-3" for recorder 12 and quantity 3, using invariant culture so
        /// cache keys stay the same regardless of the thread's culture.
        /// </summary>
        private static string MakeUniqueChannelKey(int recorderId, short quantityId)
        {
            return String.Format("{0}-{1}", recorderId.ToString(CultureInfo.InvariantCulture), quantityId.ToString(CultureInfo.InvariantCulture));
        }

        private void PopulateChannelCache(IDataStoreConnectionInfo connectionInfo, SqlConnectionStringBuilder csb)
        {
          var connectionString = csb.ConnectionString;
          // Only the first call per connection string queries the database; later calls return
          // immediately.
          if (m_ChannelsCache.ContainsKey(connectionString)) {
            return;
          }

          // DISTINCT guarantees each recorder/quantity pair appears once, so the Add below never
          // meets a duplicate key.
          var sqlQuery = "SELECT DISTINCT RecorderID, QuantityID FROM Channel";
          var returnData = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlQuery);
          var cache = new Dictionary<string, Object>(returnData.Rows.Count);

          foreach (DataRow row in returnData.Rows)
          {
            var recorderId = Convert.ToInt32(row[0]);
            var quantityId = Convert.ToInt16(row[1]);
            var key = MakeUniqueChannelKey(recorderId, quantityId);
            cache.Add(key, null);
          }

          m_ChannelsCache.Add(connectionString, cache);
        }

        /// <summary>
        /// TOP 1 1 returns at most one row, so a count of one means a channel for this recorder and
        /// quantity exists.
        /// </summary>
        public static bool DoesChannelExist(IDataStoreConnectionInfo connectionInfo, int recorderID, short quantityID)
        {
            // Do the query that embodies the uniqueness constraint on a channel: RecorderID + QuantityID must be unique.
            var sqlStatement = String.Format("SELECT TOP 1 1 FROM Channel WHERE RecorderID = {0} AND QuantityID = {1}", recorderID, quantityID);
            var resultTable = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlStatement);
            bool channelExists = (resultTable != null && resultTable.Rows != null && resultTable.Rows.Count == 1);
            return channelExists;
        }

        /// <summary>
        /// Also requires a matching name, compared as a Unicode literal with single quotes escaped.
        /// </summary>
        public static bool DoesChannelExist(string connectionString, int recorderID, short quantityID, string channelName)
        {
            bool channelExists = false;

            var sqlStatement = String.Format("SELECT 1 WHERE EXISTS (SELECT * FROM Channel WHERE RecorderID = {0} AND QuantityID = {1} "
                                                + "AND Name = N'{2}')", recorderID, quantityID, SqlUtilities.EscapeSingleQuotes(channelName));
            var resultTable = SqlUtilities.ExecuteSelectQuery(connectionString, sqlStatement);
            if (resultTable != null && resultTable.Rows != null && resultTable.Rows.Count == 1)
            {
                channelExists = true;
            }

            return channelExists;
        }

        /// <summary>
        /// One row from the EXISTS query means a SourceType with this ID exists; no rows means it
        /// does not.
        /// </summary>
        public static bool DoesSourceTypeIDExist(short sourceTypeID, string connectionString)
        {
            bool sourceTypeExists = false;

            var sqlStatement = String.Format("SELECT 1 WHERE EXISTS (SELECT * FROM SourceType WHERE ID={0})", sourceTypeID);
            var resultTable = SqlUtilities.ExecuteSelectQuery(connectionString, sqlStatement);
            if (resultTable != null && resultTable.Rows != null && resultTable.Rows.Count == 1)
            {
                sourceTypeExists = true;
            }

            return sourceTypeExists;
        }

        /// <summary>
        /// Finds a source type by name. An exact single match sets sourceTypeID and returns true,
        /// and zero matches return false with ID 0. Two or more matches also return false, since
        /// only a count of one is accepted.
        /// </summary>
        public static bool DoesSourceTypeExist(string sourceTypeName, IDataStoreConnectionInfo connectionInfo,
                                                out short sourceTypeID)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            sourceTypeID = 0;
            bool sourceTypeExists = false;

            var sqlStatement = String.Format("SELECT ID FROM SourceType WHERE Name=N'{0}'", SqlUtilities.EscapeSingleQuotes(sourceTypeName));
            var resultTable = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlStatement);
            if (resultTable != null && resultTable.Rows != null && resultTable.Rows.Count == 1)
            {
                var sourceIDObject = resultTable.Rows[0][0];
                // A matching row whose ID is null or does not parse as a short is treated as an
                // error rather than as "not found".
                if ((sourceIDObject == null) || (!short.TryParse(sourceIDObject.ToString(), out sourceTypeID)))
                {
                    throw new ApplicationException("Error retrieving source type ID during existence check.");
                }

                sourceTypeExists = true;
            }

            return sourceTypeExists;
        }

        /// <summary>
        /// Same shape as AddNewSourceType: an empty name throws, otherwise InsertNamespace runs
        /// under the namespace lock and the new small-int ID comes back through newNamespaceID.
        /// </summary>
        public static bool AddNewNamespace(string namespaceName, string nameSpaceDescription,
                                          IDataStoreConnectionInfo connectionInfo, int commandTimeout,
                                          out short newNamespaceID)
        {
            if (String.IsNullOrEmpty(namespaceName))
            {
                throw new ApplicationException(loc_ExceptionMsg_EmptyNamespaceName);
            }

            const string storedProcedureName = "InsertNamespace";
            const string outputIDName = "@ID";
            var outputIDParameter = new SqlParameter(outputIDName, SqlDbType.SmallInt) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };

            var sqlParams = new[]
            {
                new SqlParameter("@Name", namespaceName),
                new SqlParameter("@Description", nameSpaceDescription),
                outputIDParameter
            };

            lock (s_NewNamespaceLock)
            {
                return SqlUtilities.ExecuteStoredProcedureAndReturnInt16ParameterValue(storedProcedureName, connectionInfo, commandTimeout, sqlParams, outputIDName, out newNamespaceID);
            }
            
        }

        /// <summary>
        /// Inserts a time zone with the given display name and both biases passed through
        /// unchanged; no lock is taken, and the result and new ID come directly from
        /// InsertTimeZone.
        /// </summary>
        public static bool AddNewTimeZone(string resourceName, short timeZoneBias, short daylightTimeBias, IDataStoreConnectionInfo connectionInfo, int commandTimeout, out short newTimezoneID)
        {
            const string storedProcedureName = "InsertTimeZone";
            const string outputIDName = "@ID";
            var outputIDParameter = new SqlParameter(outputIDName, SqlDbType.SmallInt) { Direction = ParameterDirection.InputOutput, Value = DBNull.Value };

            var sqlParams = new[]
            {
                new SqlParameter("@DisplayName", resourceName),
                new SqlParameter("@Bias", timeZoneBias),
                new SqlParameter("@DaylightBias", daylightTimeBias),
                outputIDParameter
            };

            return SqlUtilities.ExecuteStoredProcedureAndReturnInt16ParameterValue(storedProcedureName, connectionInfo, commandTimeout, sqlParams, outputIDName, out newTimezoneID);
        }
        #endregion
    }
}
