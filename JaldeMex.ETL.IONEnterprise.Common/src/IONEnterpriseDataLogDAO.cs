/*
 * Builds SQL text for reading logged values from two database layouts and runs it through
 * SqlUtilities, returning a DataTable or a scalar. The first nested class targets the older
 * layout, where timestamps live in DataLogStamp and values live in DataLog, linked by
 * DataLogStampID. The second nested class reads the single DataLog2 table. Queries with parameters
 * are built with string.Format from templates: identifiers arrive as numbers or pass through
 * ToSqlInteger first, and timestamps go in as ISO 8601 text. Incremental reads take a last stamp
 * ID, DataLog2 ID or UTC timestamp and return only the rows past it, in ascending order.
 */
namespace JaldeMex.ETL.IONEnterprise.Common
{
    using System;
    using System.Data;
    using System.Globalization;

    using ValreNex.Tactical.Common;
    using ValreNex.Tactical.Common.DataUtilities;
    using ValreNex.Tactical.Common.DateTimeUtilities;
    using ValreNex.Tactical.Common.StringUtilities;

    public class IONEnterpriseDataLogDAO
    {
        /// <summary>
        /// Rewrites an identifier into canonical invariant-culture digits before it is placed into
        /// SQL text. NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 42
        /// " becomes "42" and "+7" becomes "7". Input such as "4.2" or "1,000", null, or a value
        /// outside the long range throws ArgumentException, tagged with the caller's parameter
        /// name.
        /// </summary>
        private static string ToSqlInteger(string value, string parameterName)
        {
            long number;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException("Not a valid integer identifier: " + value, parameterName);
            }

            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Queries for the layout where each sample has a DataLogStamp row (source and time) and
        /// one DataLog row per quantity value.
        /// </summary>
        public class IonEnterprise60sp1AndEarlierQueries
        {
            #region PUBLIC MEMBERS

            #region COLUMN NAMES

            /// <summary>
            /// These names match the columns and aliases produced by
            /// c_SqlDataLogQueryFormat_60sp1AndEarlier: DataLogStampID and TimeZoneName are aliases
            /// given in its final SELECT.
            /// </summary>
            public const string CDataColumnValue = "Value";
            public const string CDataColumnTimestampUtc = "TimestampUTC";
            public const string CDataColumnTimestampLocalTime = "TimestampSourceLT";
            public const string CDataColumnDataLogStampId = "DataLogStampID";
            public const string CDataColumnTimeZoneName = "TimeZoneName";

            #endregion

            #region SQL QUERIES

            public static readonly string CSqlSelectStatementGetMaxID60sp1AndEarlier =
                "SELECT MAX(ID) FROM DatalogStamp";

            /// <summary>
            /// Substituted into slot {4} of the extraction query, inside each JOIN ... ON
            /// condition. The leading AND chains it onto the QuantityID test, so DataLog rows with
            /// a NULL Value are not matched.
            /// </summary>
            public static readonly string CSqlNullExcluded60sp1AndEarlier = @"AND dl.Value IS NOT NULL ";

            /* 
             * first param is the columns to select
             * second param is source ID
             * third param is quantity ID
             */
            public static readonly
                string CSqlQueryFormatDataWithinTimerange60sp1AndEarlier = @"SELECT {0} FROM DataLogStamp 
		                            WHERE 
			                            ID IN ( SELECT DataLogStampID FROM DataLog WHERE QuantityID = {2} ) 
			                            AND 
			                            SourceID = {1}
			                            AND TimestampUTC >= '{3}' and TimestampUTC <= '{4}'";

            /// <summary>
            /// Fills the column slot with "ID" and re-emits the remaining placeholders shifted down
            /// by one. The result therefore takes {0} source, {1} quantity, {2} start and {3} end.
            /// For example, formatting with (5, 12, start, end) yields SourceID = 5 and QuantityID
            /// = 12. Both time bounds are inclusive. The detailed variant below is built the same
            /// way, with a wider column list.
            /// </summary>
            public static readonly string CSqlQueryFormatDataWithinTimerangeDLSIDs =
                string.Format(
                    CSqlQueryFormatDataWithinTimerange60sp1AndEarlier,
                    "ID",
                    "{0}",
                    "{1}",
                    "{2}",
                    "{3}");

            /* 
             * first param is source ID
             * second param is quantity ID
             */
            public static readonly string c_SqlQueryFormat_DataWithinTimerange_Detailed =
                string.Format(
                    CSqlQueryFormatDataWithinTimerange60sp1AndEarlier,
                    "ID, SourceID, TimestampUTC, FractionOfASecond",
                    "{0}",
                    "{1}",
                    "{2}",
                    "{3}");

            /// <summary>
            /// Joins stamps to DataLog rows, so the count is one per stored value, not one per
            /// stamp. A stamp carrying three quantities counts 3. {0} is the source, and {1} and
            /// {2} are inclusive UTC bounds.
            /// </summary>
            public static readonly string c_SqlSelectStatement_GetRecordCount =
                @"SELECT COUNT(*) 
                FROM DatalogStamp T1
                     JOIN DATALOG T2 ON T1.ID = T2.DataLogStampID
                WHERE SOURCEID = {0} AND (TimestampUTC >= '{1}' AND TimestampUTC <= '{2}')";

            /// <summary>
            /// Slots: {0} batch size N, {1} source, {2} quantity, {3} last processed stamp ID, {4}
            /// null exclusion. The query first loads the next N stamps of the source after {3}. If
            /// any of them has a DataLog row for the quantity, it returns those rows joined to
            /// quantity, source and time-zone names. The LEFT JOIN keeps sources that have no time
            /// zone. Otherwise it slides forward one window of N stamps at a time until a window
            /// matches or reaches the database's highest stamp ID. An empty window makes the max
            /// NULL, which also ends the loop. When nothing matches, no rows are selected.
            /// </summary>
            public static readonly string c_SqlDataLogQueryFormat_60sp1AndEarlier =
                @"-- declare a temp table to hold the log samples for the required device
            declare @DataLogStamp Table
                ( ID int primary key,
                SourceID int,
                TimestampUTC datetime,
                TimestampSourceLT datetime
                )
            -- select into the declared temp table  the records for that particular
            -- device starting at that specified position counter
            insert into @DataLogStamp 
                SELECT TOP {0} ds.ID, ds.SourceID, ds.TimestampUTC , ds.TimestampSourceLT
                FROM
	                DataLogStamp ds
                WHERE ds.SourceID={1}
	                AND ds.ID > {3}
                ORDER BY
	                ds.ID ASC

            -- get the log sample values now
            if exists (SELECT  * from @DataLogStamp )
            begin
                if exists (	SELECT  * 
	                from @DataLogStamp vt
		                JOIN Datalog dl ON vt.ID = dl.DatalogStampID and QuantityID={2} {4} 
	                 )
                begin
	                SELECT TOP {0} vt.ID  as DataLogStampID, vt.TimestampUTC, vt.TimestampSourceLT, d4.Name AS SourceName, 
		                d4.NamespaceID, d4.SourceTypeID, d4.TimeZoneID, dl.QuantityID, 
		                d2.Name AS QuantityName, dl.Value,
		                d5.DisplayName AS TimeZoneName
	                FROM
		                @DataLogStamp vt
		                JOIN Datalog dl ON vt.ID = dl.DataLogStampID and QuantityID={2} {4}  
		                JOIN Quantity d2 on dl.QuantityID=d2.ID
		                JOIN Source d4 on d4.ID = vt.SourceID
		                LEFT OUTER JOIN TimeZone d5 ON d5.ID = d4.TimeZoneID
	                ORDER BY 
		                vt.ID ASC , vt.TimestampUTC ASC 

                end
                else
                begin
	                declare @maxTableVarDLSID int
	                declare @maxDatabaseDLSID int
	                declare @top int
	                declare @found char
            		
	                set @found = 'n'
	                set @top = {0}
	                SELECT  @maxDatabaseDLSID = max(ID) from DataLogStamp
	                SELECT  @maxTableVarDLSID = max(ID) from @DataLogStamp
	                while (@found = 'n' and  @maxTableVarDLSID < @maxDatabaseDLSID)
	                begin
		                delete from @DataLogStamp

		                insert into @DataLogStamp 
			                SELECT TOP (@top) ds.ID, ds.SourceID, ds.TimestampUTC, ds.TimestampSourceLT
			                FROM 
				                DataLogStamp ds 
			                WHERE ds.SourceID={1}
				                AND ds.ID > @maxTableVarDLSID
			                ORDER BY 
				                ds.ID ASC

		                if exists (	SELECT  * 
			                from @DataLogStamp vt
				                JOIN Datalog dl ON vt.ID = dl.DatalogStampID and QuantityID={2} {4}  
			                 )
		                begin
			                SELECT TOP {0} vt.ID as DataLogStampID, vt.TimestampUTC, vt.TimestampSourceLT, d4.Name AS SourceName, 
				                d4.NamespaceID, d4.SourceTypeID, d4.TimeZoneID, dl.QuantityID, 
				                d2.Name AS QuantityName, dl.Value,
				                d5.DisplayName AS TimeZoneName
			                FROM
				                @DataLogStamp vt
				                JOIN Datalog dl ON vt.ID = dl.DataLogStampID and QuantityID={2} {4}  
				                JOIN Quantity d2 on dl.QuantityID=d2.ID
				                JOIN Source d4 on d4.ID = vt.SourceID
				                LEFT OUTER JOIN TimeZone d5 ON d5.ID = d4.TimeZoneID
			                ORDER BY 
				                vt.ID ASC , vt.TimestampUTC ASC 
		                set @found = 'y'
		                end
		                SELECT  @maxTableVarDLSID = max(ID) from @DataLogStamp
	                end
                end
            end";

            #endregion

            #endregion

            #region FUNCTIONS

            public static DataTable RunExtractQuery_60sp1AndEarlier(
                uint numRecordsToExtract,
                string sourceID,
                string quantityID,
                string dataLogStampID,
                IDataStoreConnectionInfo databaseConnectionInfo,
                bool extractNulls,
                string loggerRepository)
            {
                // An empty string leaves the join conditions unchanged, so NULL values are
                // returned as well.
                var nullExclusion = extractNulls ? string.Empty : CSqlNullExcluded60sp1AndEarlier;

                // Accept only integer values for source ID, quantity ID, and data log stamp ID
                sourceID = ToSqlInteger(sourceID, "sourceID");
                quantityID = ToSqlInteger(quantityID, "quantityID");
                dataLogStampID = ToSqlInteger(dataLogStampID, "dataLogStampID");

                // Argument order follows the template slots. For example, (100, "5", "12", "3400")
                // reads up to 100 stamps of source 5 with ID above 3400, looking for quantity 12.
                var sqlQuery = string.Format(
                    c_SqlDataLogQueryFormat_60sp1AndEarlier,
                    numRecordsToExtract,
                    sourceID,
                    quantityID,
                    dataLogStampID,
                    nullExclusion);

                var dataTable = SqlUtilities.ExecuteSelectQuery(databaseConnectionInfo, sqlQuery);
                return dataTable;
            }

            /// <summary>
            /// Counts the DataLog values already stored for a source within an inclusive UTC range,
            /// using c_SqlSelectStatement_GetRecordCount.
            /// </summary>
            public static int RunDuplicateRecordCheck(
                int sourceID,
                DateTime minDateTime,
                DateTime maxDateTime,
                IDataStoreConnectionInfo databaseConnectionInfo,
                string loggerRepository)
            {
                int resultCount;
                // The dates are sent as ISO 8601 text with millisecond precision, so
                // the text SQL Server parses does not depend on the thread culture.
                var sqlQuery = string.Format(c_SqlSelectStatement_GetRecordCount, sourceID, Utilities.GetISO8601Timestamp(minDateTime, 3), Utilities.GetISO8601Timestamp(maxDateTime, 3));

                var recordCount = SqlUtilities.ExecuteScalarQuery(databaseConnectionInfo, sqlQuery);
                // The parse result is not checked. When the scalar's text is not an int, TryParse
                // leaves resultCount at 0, so the method returns 0.
                int.TryParse(recordCount.ToString(), out resultCount);
                return resultCount;
            }

            /// <summary>
            /// Returns the highest DataLogStamp ID across all sources, or 0 when the scalar's text
            /// is not an integer.
            /// </summary>
            public static int ExtractEnterpriseMaxSampleID(IDataStoreConnectionInfo connectionInfo)
            {
                var result = SqlUtilities.ExecuteScalarQuery(connectionInfo, CSqlSelectStatementGetMaxID60sp1AndEarlier);
                if (StringUtilities.IsInteger(result.ToString()))
                {
                    return int.Parse(result.ToString());
                }

                return 0;
            }

            /// <summary>
            /// Selects all rows that contain TimestampUTC values within the specified range.
            /// </summary>
            /// <param name="ionDataConnectionInfo"></param>
            /// <param name="sourceId"></param>
            /// <param name="quantityId"></param>
            /// <param name="startTimeUtc"></param>
            /// <param name="endTimeUtc"></param>
            /// <returns></returns>
            public static DataTable SelectDataWithinTimerange(
                IDataStoreConnectionInfo ionDataConnectionInfo,
                int sourceId,
                int quantityId,
                DateTime startTimeUtc,
                DateTime endTimeUtc)
            {
                var isoStartTimestampUtc = Utilities.GetISO8601Timestamp(startTimeUtc, 3);
                var isoEndTimestampUtc = Utilities.GetISO8601Timestamp(endTimeUtc, 3);
                // The arguments map to the shifted placeholders of the detailed template. The
                // result holds ID, SourceID, TimestampUTC and FractionOfASecond for the source's
                // stamps in the range that have at least one DataLog row for the quantity.
                var sql = string.Format(c_SqlQueryFormat_DataWithinTimerange_Detailed, sourceId, quantityId, isoStartTimestampUtc, isoEndTimestampUtc);
                return SqlUtilities.ExecuteSelectQuery(ionDataConnectionInfo, sql);
            }

            #endregion
        }

        /// <summary>
        /// Queries for the layout where each DataLog2 row holds source, quantity, timestamp and
        /// value together, so no stamp join is needed.
        /// </summary>
        public class StruxureWarePowerMonitoring70Queries
        {
            #region PUBLIC MEMBERS

            #region COLUMN NAMES

            public static readonly string ColumnNameDataLogId = "ID";
            public static readonly string ColumnNameSourceId = "SourceID";
            public static readonly string ColumnNameQuantityId = "QuantityID";
            public static readonly string ColumnNameTimestampUtc = "TimestampUTC";
            public static readonly string ColumnNameValue = "Value";

            #endregion

            #region SQL QUERIES

            /// <summary>
            /// Produces " [ID], [TimestampUTC], [Value] ", the columns incremental reads need to
            /// advance either kind of position counter.
            /// </summary>
            public static readonly string CSqlQueryFieldsTimstampUtcAndValue = string.Format(" [{0}], [{1}], [{2}] ", ColumnNameDataLogId, ColumnNameTimestampUtc, ColumnNameValue);
            
            public static readonly string CSqlOrderByClauseIdAsc = "ORDER BY [ID] ASC";

            public static readonly string CSqlOrderByClauseTimestampUtcAsc = "ORDER BY [TimestampUTC] ASC";

            public static readonly string CSqlQueryFormatGetDataWithinTimerange70AndLater = "SELECT {0} {6} FROM DataLog2 WHERE SourceID = {1} AND QuantityID = {2} AND TimestampUTC >= '{3}' and TimestampUTC <= '{4}' {5}";
            
            public static readonly string CSqlQueryFormatGetDataAfterTimestampUtcExclusive70AndLater = "SELECT {0} {5} FROM DataLog2 WHERE SourceID = {1} AND QuantityID = {2} AND TimestampUTC > '{3}' {4}";
            
            public static readonly string CSqlQueryFormatGetDataAfterTimestampUtcInclusive70AndLater = "SELECT {0} {5} FROM DataLog2 WHERE SourceID = {1} AND QuantityID = {2} AND TimestampUTC >= '{3}' {4}";
            
            /// <summary>
            /// Base templates: {0} is the TOP clause, {1} the source, {2} the quantity, {3} the
            /// lower bound, {4} trailing clauses, and {5} the column list. The bound is strict
            /// (&gt;), so the row at the saved position is not read again.
            /// </summary>
            public static readonly string CBaseSqlQueryFormatGetDataAfterDataLogId70AndLater = "SELECT {0} {5} FROM DataLog2 WHERE [SourceID] = {1} AND [QuantityID] = {2} AND [ID] > {3} {4}";
            
            public static readonly string CBaseSqlQueryFormatGetDataAfterTimestampUTC70AndLater = "SELECT {0} {5} FROM DataLog2 WHERE [SourceID] = {1} AND [QuantityID] = {2} AND [TimestampUTC] > '{3}' {4}";

            /* 
             * Params
             * 0 top MAX X
             * 1 source ID
             * 2 quantity ID (log meas class)
             * 3 last processed DataLogStampID...0 if none
             * 4 optional where clauses
             * 5 sql query fields, which must contain DataLog2 Id and TimestampUTC, in addition to the 'Value' field or other desired fields
             */
            public static readonly string CSqlQueryFormatGetDataAfterDataLogId70AndLater =
                string.Format(
                    CBaseSqlQueryFormatGetDataAfterDataLogId70AndLater,
                    "{0}",
                    "{1}",
                    "{2}",
                    "{3}",
                    "{4}",
                    CSqlQueryFieldsTimstampUtcAndValue);
            
            /// <summary>
            /// Same slot layout as the ID variant, but {3} is an ISO 8601 timestamp placed inside
            /// quotes and compared strictly against TimestampUTC.
            /// </summary>
            public static readonly string CSqlQueryFormatGetDataAfterTimesatmpUtc70AndLater =
                string.Format(
                    CBaseSqlQueryFormatGetDataAfterTimestampUTC70AndLater,
                    "{0}",
                    "{1}",
                    "{2}",
                    "{3}",
                    "{4}",
                    CSqlQueryFieldsTimstampUtcAndValue);

            /// <summary>
            /// Appended after the WHERE conditions. Its leading AND requires the conditions before
            /// it.
            /// </summary>
            public static readonly string CSqlNullExcluded70AndLater = " AND [Value] IS NOT NULL ";

            #endregion

            #endregion

            #region static functions

            public static DataTable RunExtractQuery_70AndLater(
                IDataStoreConnectionInfo connectionInfo,
                int numberOfRecordsToExtract,
                string sourceId,
                string quantityId,
                PositionCounterValue positionCounterValue,
                bool extractNulls)
            {
               // The connection parameters are obtained before any identifier is checked, and they
               // are used by both ExecuteSelectQuery overloads below.
               var connectionParameters = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
                var nullExclusion = extractNulls ? string.Empty : CSqlNullExcluded70AndLater;

                // Accept only integer identifiers
                sourceId = ToSqlInteger(sourceId, "sourceId");
                quantityId = ToSqlInteger(quantityId, "quantityId");

                // For example, 500 gives "TOP 500", which caps the rows returned in one call.
                var topSpecifier = string.Format("TOP {0}", numberOfRecordsToExtract);
                string selectQuery;
                // The ORDER BY column matches the counter column, so the last row of a batch
                // carries the highest ID or timestamp read. For example, DatalogId with counter
                // 3400 yields "... AND [ID] > 3400  AND [Value] IS NOT NULL  ORDER BY [ID] ASC"
                // when nulls are excluded.
                switch (positionCounterValue.PositionCounterStrategy)
                {
                    case PositionCounterStrategy.DatalogId:
                        selectQuery = string.Format(
                            CSqlQueryFormatGetDataAfterDataLogId70AndLater,
                            topSpecifier,
                            sourceId,
                            quantityId,
                            positionCounterValue.PositionCounterAsString,
                            string.Format(" {0} {1} ",nullExclusion, CSqlOrderByClauseIdAsc));
                       break;
                    // PositionCounterAsString gives ISO 8601 text with millisecond precision,
                    // which lands inside the template's quotes.
                    case PositionCounterStrategy.Timestamp:
                        selectQuery = string.Format(
                            CSqlQueryFormatGetDataAfterTimesatmpUtc70AndLater,
                            topSpecifier,
                            sourceId,
                            quantityId,
                            positionCounterValue.PositionCounterAsString,
                            string.Format(" {0} {1} ", nullExclusion, CSqlOrderByClauseTimestampUtcAsc));
                        break;
                    // Any strategy other than the two handled here throws instead of building a
                    // query.
                    default:
                        throw new NotImplementedException();
                }

                // A null Credentials value selects the overload without credentials. Otherwise the
                // credentials are passed alongside the connection parameters.
                return connectionInfo.Credentials == null
                    ? SqlUtilities.ExecuteSelectQuery(connectionParameters, selectQuery)
                    : SqlUtilities.ExecuteSelectQuery(connectionParameters, connectionInfo.Credentials, selectQuery);
            }

            #endregion
        }
    }
}
