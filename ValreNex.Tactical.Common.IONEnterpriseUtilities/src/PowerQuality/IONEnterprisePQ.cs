/*
 * Reads power-quality records from an ION:E SQL Server database and writes PQ events and their
 * waveforms back into it. Each read picks one of two schemas through an isSpm7OrLater flag. The
 * older Waveformlog rows carry separate fraction-of-a-second and source-local time columns, while
 * Waveformlog2 rows lack them. Reads fill SQL text from format constants, run it through
 * SqlUtilities, check that the expected columns came back and turn each row into a source,
 * quantity or IONEnterpriseWaveform, dropping rows that fail conversion. Writes call the
 * InsertEventLog and InsertWaveformLog stored procedures, and waveforms above the driver's sample
 * limit are split into parts that are inserted separately.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.StringUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;

using JaldeMex.Tactical.Common.Waveforms;
using JaldeMex.Tactical.Common.PQEvents;

using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.PowerQuality
{
    /// <summary>
    /// Every member is static or const and there is no instance state, so each call stands alone
    /// and must carry its own connection and schema flag. The protected helpers let derived classes
    /// reuse the row conversion and insert steps.
    /// </summary>
    public class IONEnterprisePQ
    {
        #region Public member constants

        /// <summary>
        /// Public names for the four voltage and four current waveform quantities, following the
        /// pattern 'V1 Waveform' through 'I4 Waveform'.
        /// </summary>
        public const string c_IONE_QuantityName_V1Waveform = "V1 Waveform";
        public const string c_IONE_QuantityName_V2Waveform = "V2 Waveform";
        public const string c_IONE_QuantityName_V3Waveform = "V3 Waveform";
        public const string c_IONE_QuantityName_V4Waveform = "V4 Waveform";
        public const string c_IONE_QuantityName_I1Waveform = "I1 Waveform";
        public const string c_IONE_QuantityName_I2Waveform = "I2 Waveform";
        public const string c_IONE_QuantityName_I3Waveform = "I3 Waveform";
        public const string c_IONE_QuantityName_I4Waveform = "I4 Waveform";

        // The ION:E driver can't handle waveform arrays longer than 'c_IONE_MaximumBufferSize_ForWaveforms' samples.
        // Arrays longer than this number must be split up into a collection of smaller subwaveforms
        private const UInt32 c_IONE_MaximumBufferSize_ForWaveforms = 15360;

        #endregion

        #region Private member constants
        
        /// <summary>
        /// The name of the column returned in the DataTable from an SQL query for a list of SourceIDs.
        /// </summary>
        private const string c_ColumnName_SourceIdQuery_SourceId = "SourceID";

        /// <summary>
        /// Built once at type initialization from const parts. The result is 'SELECT s.ID, s.Name,
        /// ... WHERE s.ID IN ( SELECT DISTINCT SourceID FROM Waveformlog )', where the trailing '
        /// )' in the format closes the parenthesis the base select leaves open. The parts are
        /// const, so their later position in the class does not matter; a static readonly part
        /// declared further down would still be null at this point.
        /// </summary>
        private static readonly string c_SqlQuery_WaveformSourceNames_60sp1AndEarlier = String.Format("{0}{1} )", c_SqlQueryPart_WaveformSourceNames_BaseQuerySelect, c_SqlQuery_WaveformSourceIds_60sp1AndEarlier);
        /// <summary>
        /// Same composition for 7.0 and later, taking the source IDs from Waveformlog2, so only
        /// sources that have waveforms in the newer table are listed.
        /// </summary>
        private static readonly string c_SqlQuery_WaveformSourceNames_70AndLater = String.Format ("{0}{1} )", c_SqlQueryPart_WaveformSourceNames_BaseQuerySelect, c_SqlQuery_WaveformSourceIds_70AndLater);

        /// <summary>
        /// Plain distinct source-ID lists, one per schema. GetWaveformSourceIDs runs them directly,
        /// and the same texts are also embedded as subqueries in the waveform source-name queries.
        /// </summary>
        private const string c_SqlQuery_WaveformSourceIds_60sp1AndEarlier = "SELECT DISTINCT SourceID FROM Waveformlog";
        private const string c_SqlQuery_WaveformSourceIds_70AndLater = "SELECT DISTINCT SourceID FROM Waveformlog2";
        /// <summary>
        /// Event source-ID subqueries. Only the EventLog2 text is composed into an event
        /// source-name query, which matches GetEventSources refusing older databases.
        /// </summary>
        private const string c_SqlQuery_EventSourceIds_60sp1AndEarlier = "SELECT DISTINCT SourceID FROM EventLog";
        private const string c_SqlQuery_EventSourceIds_70AndLater = "SELECT DISTINCT SourceID FROM EventLog2";
        
        /// <summary>
        /// The column GetWaveformQuantityIDs checks for and reads in the result of a DISTINCT
        /// QuantityID query.
        /// </summary>
        private const string c_ColumnName_QuantityIDQuery_QuantityID = "QuantityID";
        /// <summary>
        /// Distinct quantity IDs found in each schema's waveform table. The same texts become the
        /// subqueries of the quantity-name queries further down.
        /// </summary>
        private const string c_SqlQuery_WaveformQuantityIDs_60sp1AndEarlier = "SELECT DISTINCT QuantityID FROM Waveformlog";
        private const string c_SqlQuery_WaveformQuantityIDs_70AndLater = "SELECT DISTINCT QuantityID FROM Waveformlog2";

        //-------------------------------------------------------------------------------------------------------
        // Query used to list all Sources associated with waveforms.
        //-------------------------------------------------------------------------------------------------------
        private const string c_SqlQueryPart_WaveformSourceNames_BaseQuerySelect = "SELECT s.ID, s.Name, ns.ID as NamespaceID, ns.Name as NamespaceName, s.TimeZoneID FROM Source s JOIN Namespace ns ON s.NamespaceID=ns.ID WHERE s.ID IN ( ";

        //-------------------------------------------------------------------------------------------------------
        // Query used to list all Sources associated with events.
        //-------------------------------------------------------------------------------------------------------
        private static readonly string c_SqlQueryFormat_EventSourceNames_70AndLater = String.Format("{0}{1} )", c_SqlQueryPart_EventSourceNames_BaseQuerySelect, c_SqlQuery_EventSourceIds_70AndLater);
        /// <summary>
        /// Text identical to the waveform base select. It is a separate constant, so editing one of
        /// them leaves the other unchanged.
        /// </summary>
        private const string c_SqlQueryPart_EventSourceNames_BaseQuerySelect = "SELECT s.ID, s.Name, ns.ID as NamespaceID, ns.Name as NamespaceName, s.TimeZoneID FROM Source s JOIN Namespace ns ON s.NamespaceID=ns.ID WHERE s.ID IN ( ";
        
        /// <summary>
        /// Column names produced by the source-name queries, matching the aliases in the base
        /// selects. The source listing methods require all five before reading any row, and
        /// GetIONEnterpriseSourceFromRow reads all five from each row.
        /// </summary>
        private const string c_ColumnName_SourceNameQuery_SourceID = "ID";
        private const string c_ColumnName_SourceNameQuery_SourceName = "Name";
        private const string c_ColumnName_SourceNameQuery_SourceNamespaceID = "NamespaceID";
        private const string c_ColumnName_SourceNameQuery_SourceNamespaceName = "NamespaceName";
        private const string c_ColumnName_SourceNameQuery_SourceTimeZoneID = "TimeZoneID";

        /// <summary>
        /// Gives 'SELECT Name, ID FROM Quantity WHERE ID IN ( SELECT DISTINCT QuantityID FROM
        /// Waveformlog )', so only quantities with at least one logged waveform in that table are
        /// returned.
        /// </summary>
        private static readonly string c_SqlQuery_WaveformQuantityNames_60sp1AndEarlier = String.Format("{0}{1} )", c_SqlQueryPart_WaveformQuantityNames_OuterSelect, c_SqlQuery_WaveformQuantityIDs_60sp1AndEarlier);

        /// <summary>
        /// Same quantity-name query, with the subquery reading Waveformlog2.
        /// </summary>
        private static readonly string c_SqlQuery_WaveformQuantityNames_70AndLater = String.Format("{0}{1} )", c_SqlQueryPart_WaveformQuantityNames_OuterSelect, c_SqlQuery_WaveformQuantityIDs_70AndLater);

        /// <summary>
        /// Left open with '( ' on purpose; the String.Format calls above append the subquery and
        /// the closing ' )'.
        /// </summary>
        private const string c_SqlQueryPart_WaveformQuantityNames_OuterSelect = "SELECT Name, ID FROM Quantity WHERE ID IN ( ";

        /// <summary>
        /// Column names of the quantity-name query. Both ID and Name must be present before any row
        /// is converted.
        /// </summary>
        private const string c_ColumnName_QuantityTable_QuantityID = "ID";
        private const string c_ColumnName_QuantityTable_QuantityName = "Name";

        #endregion

        #region Waveform Lookup Query Constants 

        /// <summary>
        /// Query format string for retrieving logged waveforms from the ION:E database 
        /// when that database is at version ION:E 6.0sp1 or earlier.
        /// Each waveform returned should have the following properties:
        ///     ID
        ///     SourceID
        ///     TimestampUTC
        ///     TimestampSourceLT
        ///     FractionOfASecond
        ///     QuantityID
        ///     TimeOfTriggerUTC
        ///     TriggerFracOfASec
        ///     TimeOfFirstPointUTC
        ///     FirstFracOfASec
        ///     SamplingFrequency
        ///     Scale
        ///     Offset
        ///     DataPointType
        ///     Samples
        /// </summary>
        private const string c_SqlQueryFormat_WaveformsBySourceID_Ion60sp1OrEarlier =
                                @"SELECT TOP {0} 
                                    ID, SourceID, TimestampUTC, TimestampSourceLT, FractionOfASecond, QuantityID,
                                    TimeOfTriggerUTC, TriggerFracOfASec, TimeOfFirstPointUTC, FirstFracOfASec,
                                    SamplingFrequency, Scale, Offset, DataPointType, Samples
                                FROM 
                                    WaveformLog 
                                WHERE 
                                    SourceID={1} 
                                    {2} ";

        /// <summary>
        /// Query format string for retrieving logged waveforms from the ION:E database
        /// when that database is at version SPM 7.0 or later.
        /// Each waveform returned should have the following properties:
        ///     ID
        ///     SourceID
        ///     TimestampUTC
        ///     QuantityID
        ///     TimeOfTriggerUTC
        ///     TimeOfFirstPointUTC
        ///     SamplingFrequency
        ///     Scale
        ///     Offset
        ///     DataPointType
        ///     Samples
        /// </summary>
        private const string c_SqlQueryFormat_WaveformsBySourceID_Spm7OrLater =
                                @"SELECT TOP {0} 
                                    ID, SourceID, TimestampUTC, QuantityID,
                                    TimeOfTriggerUTC, TimeOfFirstPointUTC, 
                                    SamplingFrequency, Scale, Offset, DataPointType, Samples
                                FROM
                                    WaveformLog2
                                WHERE
                                    SourceID={1} 
                                    {2} ";

        /// <summary>
        /// Returns whole waveform groups rather than single records. The inner query picks the
        /// first {0} distinct (TimestampUTC, FractionOfASecond) pairs for source {1} that lie
        /// strictly after {3} and {4}. A row at exactly '{3}' counts only if its fraction exceeds
        /// {4}, so passing the last group's timestamp and fraction resumes after that group without
        /// repeating it. The join then returns every row that shares one of those timestamps. The
        /// quantity filter {2} applies only to these outer rows, so a group counts toward {0} even
        /// when none of its rows match the filter.
        /// </summary>
        private const string c_SqlQueryFormat_WaveformGroupsBySourceID_Ion60sp1OrEarlier =
                            @"SELECT
                                w.ID, w.SourceID, w.TimestampUTC, w.TimestampSourceLT, w.FractionOfASecond, w.QuantityID,
                                w.TimeOfTriggerUTC, w.TriggerFracOfASec, w.TimeOfFirstPointUTC, w.FirstFracOfASec,
                                w.SamplingFrequency, w.Scale, w.Offset, w.DataPointType, w.Samples
                            FROM 
                                WaveformLog w
		                            JOIN
		                (
		                        SELECT TOP ({0})
			                            SourceID, TimestampUTC, FractionOfASecond 
		                        FROM 
			                            WaveformLog 
		                        WHERE 
			                            SourceID = {1}
			                            AND ((TimestampUTC = '{3}' AND FractionOfASecond > {4}) OR (TimestampUTC > '{3}'))
		                        GROUP BY 
			                            TimestampUTC, FractionOfASecond, SourceID
		                        ORDER BY
			                            TimestampUTC ASC, FractionOfASecond ASC
	                    ) vt
			                        ON w.TimestampUTC = vt.TimestampUTC AND w.FractionOfASecond = vt.FractionOfASecond	
                            WHERE 
                                w.SourceID = {1}
	                            {2}";

        /// <summary>
        /// The 7.0-and-later form of the group query. Groups are keyed by TimestampUTC alone and
        /// the comparison is simply TimestampUTC &gt; '{3}'. {4} does not appear in this text, so
        /// the fraction argument given to string.Format has no effect here.
        /// </summary>
        private const string c_SqlQueryFormat_WaveformGroupsBySourceID_Spm7OrLater =
                            @"SELECT
                                w.ID, w.SourceID, w.TimestampUTC, w.QuantityID,
                                w.TimeOfTriggerUTC, w.TimeOfFirstPointUTC, 
                                w.SamplingFrequency, w.Scale, w.Offset, w.DataPointType, w.Samples
                            FROM 
                                WaveformLog2 w
		                            JOIN
		                (
		                        SELECT TOP ({0})
			                            SourceID, TimestampUTC
		                        FROM 
			                            WaveformLog2
		                        WHERE 
			                            SourceID = {1}
			                            AND (TimestampUTC > '{3}')
		                        GROUP BY 
			                            TimestampUTC, SourceID
		                        ORDER BY
			                            TimestampUTC ASC
	                    ) vt
			                        ON w.TimestampUTC = vt.TimestampUTC
                            WHERE 
                                w.SourceID = {1}
	                            {2}";

        /// <summary>
        /// Appends ' AND ID &gt; {3}' and ' ORDER BY ID ASC ' to the record query. The placeholders
        /// become {0} TOP count, {1} SourceID, {2} quantity filter and {3} the last waveform ID
        /// seen. Together with TOP this returns the lowest IDs above {3}, so passing a batch's
        /// highest ID returns the next batch.
        /// </summary>
        private static readonly string c_SqlQueryFormat_WaveformsBySourceAndWaveformID_60sp1AndEarlier =
                String.Format("{0}{1}{2}", c_SqlQueryFormat_WaveformsBySourceID_Ion60sp1OrEarlier, " AND ID > {3}", " ORDER BY ID ASC ");

        /// <summary>
        /// Same ID-paging composition over the WaveformLog2 record query.
        /// </summary>
        private static readonly string c_SqlQueryFormat_WaveformsBySourceAndWaveformID_Spm70AndLater =
                String.Format("{0}{1}{2}", c_SqlQueryFormat_WaveformsBySourceID_Spm7OrLater, " AND ID > {3}", " ORDER BY ID ASC ");

        /// <summary>
        /// The middle part is empty, so no filter is added. The ORDER BY sorts rows by timestamp,
        /// then fraction, then quantity, so the rows of one group sit next to each other with their
        /// quantities in ascending order.
        /// </summary>
        private static readonly string c_SqlQueryFormat_WaveformGroupsBySourceIDAndFullAccuracyTimestampUTC_Ion60sp1OrEarlier =
                String.Format("{0}{1}{2}", 
                                c_SqlQueryFormat_WaveformGroupsBySourceID_Ion60sp1OrEarlier, 
                                string.Empty, 
                                " ORDER BY w.TimestampUTC ASC, w.FractionOfASecond ASC, w.QuantityID ASC");

        /// <summary>
        /// Same ordering without the fraction column, which the newer table does not have.
        /// </summary>
        private static readonly string c_SqlQueryFormat_WaveformGroupsBySourceIDAndFullAccuracyTimestampUTC_Spm7OrLater =
                String.Format("{0}{1}{2}",
                                c_SqlQueryFormat_WaveformGroupsBySourceID_Spm7OrLater,
                                string.Empty,
                                " ORDER BY w.TimestampUTC ASC, w.QuantityID ASC");

        //-------------------------------------------------------------------------------------------------------
        // Waveform query constants
        //-------------------------------------------------------------------------------------------------------
        private const string c_ColumnName_WaveformLookup_ID = "ID";
        /// <summary>
        /// Column names read from each waveform row. GetRequiredColumnNames picks the subset a
        /// schema must return, and CreateWaveformFromDataRow reads them through the error-recording
        /// wrappers.
        /// </summary>
        private const string c_ColumnName_WaveformLookup_SourceID = "SourceID";
        private const string c_ColumnName_WaveformLookup_TimestampUTC = "TimestampUTC";
        /// <summary>
        /// Present only in the older schema, like FractionOfASecond, TriggerFracOfASec and
        /// FirstFracOfASec. Reads of these four are skipped on 7.0 and later.
        /// </summary>
        private const string c_ColumnName_WaveformLookup_TimestampSourceLT = "TimestampSourceLT";
        private const string c_ColumnName_WaveformLookup_FractionOfASecond = "FractionOfASecond";
        private const string c_ColumnName_WaveformLookup_QuantityID = "QuantityID";
        private const string c_ColumnName_WaveformLookup_TimeOfTriggerUTC = "TimeOfTriggerUTC";
        private const string c_ColumnName_WaveformLookup_TriggerFracOfASec = "TriggerFracOfASec";
        private const string c_ColumnName_WaveformLookup_TimeOfFirstPointUTC = "TimeOfFirstPointUTC";
        private const string c_ColumnName_WaveformLookup_FirstFracOfASec = "FirstFracOfASec";
        private const string c_ColumnName_WaveformLookup_SamplingFrequency = "SamplingFrequency";
        private const string c_ColumnName_WaveformLookup_Scale = "Scale";
        private const string c_ColumnName_WaveformLookup_Offset = "Offset";
        private const string c_ColumnName_WaveformLookup_DataPointType = "DataPointType";
        private const string c_ColumnName_WaveformLookup_Samples = "Samples";
 
        #endregion 

        #region Public Interface

        /// <summary>
        /// Older overload that takes a raw connection string and otherwise follows the same steps
        /// as the IDataStoreConnectionInfo overload. A null result or a missing column returns an
        /// empty list instead of throwing, and rows that fail conversion are dropped one at a time.
        /// </summary>
        [Obsolete("This method has been deprecated. Use the overload that accepts a IDataStoreConnectionInfo parameter instead.")]
        public static List<IONEnterpriseSource> GetWaveformSources(
                        string connectionString,
                        Boolean isSpm70AndLater)
        {
            List<IONEnterpriseSource> sources = new List<IONEnterpriseSource>();
            // The flag only changes which waveform table the subquery reads. The outer
            // Source/Namespace select is the same for both schemas.
            string sqlQuery = isSpm70AndLater ? c_SqlQuery_WaveformSourceNames_70AndLater : c_SqlQuery_WaveformSourceNames_60sp1AndEarlier;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionString, sqlQuery);
            string[] requiredColumns = new[] 
                                            { 
                                                c_ColumnName_SourceNameQuery_SourceID, c_ColumnName_SourceNameQuery_SourceName,
                                                c_ColumnName_SourceNameQuery_SourceNamespaceID, c_ColumnName_SourceNameQuery_SourceNamespaceName,
                                                c_ColumnName_SourceNameQuery_SourceTimeZoneID
                                            };

            // A null table leaves the list empty, so callers cannot tell a failed query from a
            // database with no waveform sources.
            if (results != null)
            {
                // If all columns were present in the results, then add each returned result to the list
                if (!DataTransformationUtilities.IsAnyColumnMissing(results, requiredColumns))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        IONEnterpriseSource source = null;
                        // GetIONEnterpriseSourceFromRow sets source only when it returns true, so
                        // the extra null check does not filter out any further rows.
                        if (GetIONEnterpriseSourceFromRow(row, out source) && source != null)
                        {
                            sources.Add(source);
                        }
                    }
                }
            }

            return sources;
        }

        /// <summary>
        /// Preferred overload. It differs from the one above only in passing the connection info
        /// object to SqlUtilities instead of a string.
        /// </summary>
        public static List<IONEnterpriseSource> GetWaveformSources(
                            IDataStoreConnectionInfo connectionInfo,
                            Boolean isSpm70AndLater)
        {
            List<IONEnterpriseSource> sources = new List<IONEnterpriseSource>();
            // Same per-schema choice of source-name query as the string overload.
            string sqlQuery = isSpm70AndLater ? c_SqlQuery_WaveformSourceNames_70AndLater : c_SqlQuery_WaveformSourceNames_60sp1AndEarlier;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlQuery);
            string[] requiredColumns = new[] 
                                            { 
                                                c_ColumnName_SourceNameQuery_SourceID, c_ColumnName_SourceNameQuery_SourceName,
                                                c_ColumnName_SourceNameQuery_SourceNamespaceID, c_ColumnName_SourceNameQuery_SourceNamespaceName,
                                                c_ColumnName_SourceNameQuery_SourceTimeZoneID
                                            };

            if (results != null)
            {
                // If all columns were present in the results, then add each returned result to the list
                if (!DataTransformationUtilities.IsAnyColumnMissing(results, requiredColumns))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        IONEnterpriseSource source = null;
                        if (GetIONEnterpriseSourceFromRow(row, out source) && source != null)
                        {
                            sources.Add(source);
                        }
                    }
                }
            }

            return sources;
        }

        /// <summary>
        /// Lists the sources that have events in EventLog2, with names and namespaces. Older
        /// databases are not handled: the method throws ApplicationException before any query runs,
        /// so callers must check the version first or catch the exception.
        /// </summary>
        public static List<IONEnterpriseSource> GetEventSources(
                        string connectionString,
                        Boolean isSpm70AndLater)
        {
            List<IONEnterpriseSource> sources = new List<IONEnterpriseSource>();
            if (!isSpm70AndLater)
            {
                throw new ApplicationException("ION Enterprise 6.0 SP1 and earlier are not currently supported by this task.");
            }

            // This text has no placeholders. It already contains the EventLog2 subquery and runs
            // unchanged.
            string sqlQuery = c_SqlQueryFormat_EventSourceNames_70AndLater;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionString, sqlQuery);
            string[] requiredColumns = new[] 
                                            {   c_ColumnName_SourceNameQuery_SourceID, c_ColumnName_SourceNameQuery_SourceName,
                                                c_ColumnName_SourceNameQuery_SourceNamespaceID, c_ColumnName_SourceNameQuery_SourceNamespaceName,
                                                c_ColumnName_SourceNameQuery_SourceTimeZoneID
                                            };

            // As in the waveform listing, a null table or a missing column produces an empty list
            // rather than an error.
            if (results != null)
            {
                // If all columns were present in the results, then add each returned result to the list
                if (!DataTransformationUtilities.IsAnyColumnMissing(results, requiredColumns))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        IONEnterpriseSource source = null;
                        if (GetIONEnterpriseSourceFromRow(row, out source) && source != null)
                        {
                            sources.Add(source);
                        }
                    }
                }
            }

            return sources;
        }

        /// <summary>
        /// Returns only the distinct source IDs found in the chosen waveform table, without names.
        /// A null result or a missing SourceID column gives an empty list. A row whose SourceID
        /// GetInt32FromRow cannot convert is skipped.
        /// </summary>
        public static List<int> GetWaveformSourceIDs(
                                string connectionString,
                                Boolean isSpm70AndLater)
        {
            List<int> sourceIDs = new List<int>();
            // The flag chooses between Waveformlog and Waveformlog2.
            string sqlQuery = isSpm70AndLater ? c_SqlQuery_WaveformSourceIds_70AndLater : c_SqlQuery_WaveformSourceIds_60sp1AndEarlier;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionString, sqlQuery);
            if (results != null)
            {
                // If the returned results contained the proper columns, then attempt to add each returned result to the list.
                if (results.Columns.Contains(c_ColumnName_SourceIdQuery_SourceId))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        int sourceID;
                        if (DataTransformationUtilities.GetInt32FromRow(row, c_ColumnName_SourceIdQuery_SourceId, out sourceID))
                        {
                            sourceIDs.Add(sourceID);
                        }
                    }
                }
            }

            return sourceIDs;
        }

        /// <summary>
        /// Determine what quantity IDs are present in the database.
        /// </summary>
        public static List<short> GetWaveformQuantityIDs(
                                    string connectionString,
                                    Boolean isSpm7OrLater)
        {
            // IDs are kept as short, the same width used for @QuantityID on insert. A row that
            // GetInt16FromRow cannot convert is skipped.
            List<short> quantityIDs = new List<short>();
            string sqlQuery = isSpm7OrLater ? c_SqlQuery_WaveformQuantityIDs_70AndLater : c_SqlQuery_WaveformQuantityIDs_60sp1AndEarlier;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionString, sqlQuery);
            if (results != null)
            {
                // If the returned results contained the proper columns, then attempt to add each returned result to the list.
                if (results.Columns.Contains(c_ColumnName_QuantityIDQuery_QuantityID))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        short quantityID;
                        if (DataTransformationUtilities.GetInt16FromRow(row, c_ColumnName_QuantityIDQuery_QuantityID, out quantityID))
                        {
                            quantityIDs.Add(quantityID);
                        }
                    }
                }
            }

            return quantityIDs;
        }

        /// <summary>
        /// Older string-connection overload. It returns an IONEnterpriseQuantity for each quantity
        /// that has waveforms in the chosen table, and gives an empty list on a null result or when
        /// the ID or Name column is missing.
        /// </summary>
        [Obsolete("This method has been deprecated. Use the overload that accepts a IDataStoreConnectionInfo parameter instead.")]
        public static List<IONEnterpriseQuantity> GetWaveformQuantities(
                                        string connectionString,
                                        Boolean isSpm7OrLater)
        {
            List<IONEnterpriseQuantity> quantities = new List<IONEnterpriseQuantity>();
            // The flag chooses which waveform table the ID subquery scans.
            string sqlQuery = isSpm7OrLater ? c_SqlQuery_WaveformQuantityNames_70AndLater : c_SqlQuery_WaveformQuantityNames_60sp1AndEarlier;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionString, sqlQuery);
            var requiredColumns = new[] { c_ColumnName_QuantityTable_QuantityID, c_ColumnName_QuantityTable_QuantityName };

            if (results != null)
            {
                // If all columns were present in the results, then add each returned result to the list
                if (!DataTransformationUtilities.IsAnyColumnMissing(results, requiredColumns))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        IONEnterpriseQuantity quantity = null;
                        if (GetIONEnterpriseQuantityFromRow(row, out quantity) && quantity != null)
                        {
                            quantities.Add(quantity);
                        }
                    }
                }
            }

            return quantities;
        }

        /// <summary>
        /// Preferred overload, identical to the one above except that SqlUtilities receives the
        /// connection info object.
        /// </summary>
        public static List<IONEnterpriseQuantity> GetWaveformQuantities(
                                        IDataStoreConnectionInfo connectionInfo,
                                        Boolean isSpm7OrLater)
        {
            List<IONEnterpriseQuantity> quantities = new List<IONEnterpriseQuantity>();
            string sqlQuery = isSpm7OrLater ? c_SqlQuery_WaveformQuantityNames_70AndLater : c_SqlQuery_WaveformQuantityNames_60sp1AndEarlier;

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlQuery);
            var requiredColumns = new[] { c_ColumnName_QuantityTable_QuantityID, c_ColumnName_QuantityTable_QuantityName };

            if (results != null)
            {
                // If all columns were present in the results, then add each returned result to the list
                if (!DataTransformationUtilities.IsAnyColumnMissing(results, requiredColumns))
                {
                    foreach (DataRow row in results.Rows)
                    {
                        IONEnterpriseQuantity quantity = null;
                        if (GetIONEnterpriseQuantityFromRow(row, out quantity) && quantity != null)
                        {
                            quantities.Add(quantity);
                        }
                    }
                }
            }

            return quantities;
        }

        #endregion

        #region ION:E Driver Support Methods

        /// <summary>
        /// Converts one source-name row. All five reads run before the check, so each is attempted
        /// even after an earlier one fails. If any read fails, source stays null and the method
        /// returns false. NamespaceID and TimeZoneID are read as Int16, so their columns must
        /// convert to that width.
        /// </summary>
        protected static bool GetIONEnterpriseSourceFromRow(DataRow row, out IONEnterpriseSource source)
        {
            Boolean wasConversionSuccessful = false;
            source = null;

            Int32 sourceID; string sourceName;
            Int16 sourceNamespaceID; string sourceNamespaceName;
            Int16 sourceTimeZoneID;
            

            bool success1 = DataTransformationUtilities.GetInt32FromRow(row, c_ColumnName_SourceNameQuery_SourceID, out sourceID);
            bool success2 = DataTransformationUtilities.GetStringFromRow(row, c_ColumnName_SourceNameQuery_SourceName, out sourceName);
            bool success3 = DataTransformationUtilities.GetInt16FromRow(row, c_ColumnName_SourceNameQuery_SourceNamespaceID, out sourceNamespaceID);
            bool success4 = DataTransformationUtilities.GetStringFromRow(row, c_ColumnName_SourceNameQuery_SourceNamespaceName, out sourceNamespaceName);
            bool success5 = DataTransformationUtilities.GetInt16FromRow(row, c_ColumnName_SourceNameQuery_SourceTimeZoneID, out sourceTimeZoneID);

            if (success1 && success2 && success3 && success4 && success5)
            {
                source = new IONEnterpriseSource(sourceID, sourceName, sourceNamespaceID, sourceNamespaceName, sourceTimeZoneID);
                wasConversionSuccessful = true;
            }

            return wasConversionSuccessful;
        }

        /// <summary>
        /// Same pattern for a quantity row: ID is read as Int16 and Name as a string. Both must
        /// succeed or quantity stays null and the method returns false.
        /// </summary>
        protected static bool GetIONEnterpriseQuantityFromRow(DataRow row, out IONEnterpriseQuantity quantity)
        {
            Boolean wasConversionSuccessful = false;
            quantity = null;

            Int16 quantityID;
            string quantityName;

            bool success1 = DataTransformationUtilities.GetInt16FromRow(row, c_ColumnName_QuantityTable_QuantityID, out quantityID);
            bool success2 = DataTransformationUtilities.GetStringFromRow(row, c_ColumnName_QuantityTable_QuantityName, out quantityName);

            if (success1 && success2)
            {
                quantity = new IONEnterpriseQuantity(quantityID, quantityName);
                wasConversionSuccessful = true;
            }

            return wasConversionSuccessful;
        }

        /// <summary>
        /// Reads up to numberOfRecords waveform records for one source with IDs above waveformID,
        /// across all quantities, in ascending ID order. Calling it again with the largest ID
        /// received pages forward through the log.
        /// </summary>
        public static List<IWaveform> GetWaveforms(
                    IDataStoreConnectionInfo connectionInfo, 
                    Boolean isTargetDatabaseSpm7OrLater,
                    Boolean allowConvertUtcToLocal,
                    IONTimeZoneBase tz,
                    UInt32 numberOfRecords,
                    int sourceID, 
                    int waveformID,
                    IWaveformAdapter waveformAdapter)
        {
            // Converts the record-paging query's table using the same schema flag, so the expected
            // columns match what was selected.
            DataTable results = RunWaveformQuery(connectionInfo, isTargetDatabaseSpm7OrLater, numberOfRecords, sourceID, waveformID);
            
            return ConvertDataTableToWaveformList(results, isTargetDatabaseSpm7OrLater, allowConvertUtcToLocal, tz, waveformAdapter);
        }

        /// <summary>
        /// Same ID-paged read restricted to the given quantity IDs. A null or empty list means no
        /// quantity filter.
        /// </summary>
        public static List<IWaveform> GetWaveforms(
                            IDataStoreConnectionInfo connectionInfo,
                            bool isTargetDatabaseSpm7OrLater,
                            bool allowConvertUtcToLocal,
                            IONTimeZoneBase tz,
                            UInt32 numberOfRecords,
                            int sourceID,
                            List<short> quantityIDs,
                            int waveformID,
                            IWaveformAdapter waveformAdapter)
        {
            DataTable results = RunWaveformQuery(
                connectionInfo, 
                isTargetDatabaseSpm7OrLater, 
                numberOfRecords, 
                sourceID, 
                quantityIDs, 
                waveformID);

            return ConvertDataTableToWaveformList(results, isTargetDatabaseSpm7OrLater, allowConvertUtcToLocal, tz, waveformAdapter);
        }

        /// <summary>
        /// Group-based read. It returns every waveform in up to numberOfWaveformGroups timestamp
        /// groups strictly after timestampUtc, and on older schemas also after fractionOfASecond.
        /// The count limits timestamps, not rows, so one group can add several waveforms to the
        /// list.
        /// </summary>
        public static List<IWaveform> GetWaveforms(
                                    IDataStoreConnectionInfo connectionInfo,
                                    Boolean isTargetDatabaseSpm7OrLater,
                                    Boolean allowConvertUtcToLocal,
                                    IONTimeZoneBase tz,
                                    UInt32 numberOfWaveformGroups,
                                    int sourceID,
                                    DateTime timestampUtc,
                                    double fractionOfASecond,
                                    IWaveformAdapter waveformAdapter)
        {
            DataTable results = RunWaveformQuery(
                connectionInfo,
                isTargetDatabaseSpm7OrLater,
                numberOfWaveformGroups,
                sourceID,
                timestampUtc, 
                fractionOfASecond);

            return ConvertDataTableToWaveformList(results, isTargetDatabaseSpm7OrLater, allowConvertUtcToLocal, tz, waveformAdapter);
        }

        /// <summary>
        /// Group read restricted to the given quantities. Groups are counted before the quantity
        /// filter applies, so fewer groups can come back than were requested.
        /// </summary>
        public static List<IWaveform> GetWaveforms(
                                   IDataStoreConnectionInfo connectionInfo,
                                   Boolean isTargetDatabaseSpm7OrLater,
                                   Boolean allowConvertUtcToLocal,
                                   IONTimeZoneBase tz,
                                   UInt32 numberOfWaveformGroups,
                                   int sourceID,
                                   List<short> quantityIDs,
                                   DateTime timestampUtc,
                                   double fractionOfASecond,
                                   IWaveformAdapter waveformAdapter)
        {
            DataTable results = RunWaveformQuery(
                connectionInfo,
                isTargetDatabaseSpm7OrLater,
                numberOfWaveformGroups,
                sourceID,
                quantityIDs,
                timestampUtc,
                fractionOfASecond);

            return ConvertDataTableToWaveformList(results, isTargetDatabaseSpm7OrLater, allowConvertUtcToLocal, tz, waveformAdapter);
        }

        /// <summary>
        /// Shared final step of all four GetWaveforms overloads. A null table, or one missing any
        /// column the schema needs, gives an empty list. Each row that converts is added to the
        /// list. If an adapter was supplied, ConvertWaveform is then called with the waveform and
        /// its source ID, after the waveform is already in the list. Rows that fail are left out,
        /// and their error text goes to erroneousFieldsBuilder.
        /// </summary>
        private static List<IWaveform> ConvertDataTableToWaveformList(
                                        DataTable results, 
                                        bool isTargetDatabaseSpm7OrLater, 
                                        bool allowConvertUtcToLocal, 
                                        IONTimeZoneBase tz,
                                        IWaveformAdapter waveformAdapter)
        {
            List<IWaveform> waveforms = new List<IWaveform>();

            if (results != null)
            {
                if (AreAllWaveformColumnsPresent(results, isTargetDatabaseSpm7OrLater))
                {
                    StringBuilder erroneousFieldsBuilder = new StringBuilder();
                    foreach (DataRow row in results.Rows)
                    {
                        IONEnterpriseWaveform wf = null;
                        string errorMessage;
                        // Both the boolean result and a non-null waveform are required before the
                        // row is accepted.
                        if (CreateWaveformFromDataRow(row, isTargetDatabaseSpm7OrLater, allowConvertUtcToLocal, tz, out wf, out errorMessage) && wf != null)
                        {
                            waveforms.Add(wf);

                            if (waveformAdapter != null)
                            {
                                waveformAdapter.ConvertWaveform(wf, wf.SourceID);
                            }
                        }
                        else
                        {
                            erroneousFieldsBuilder.Append(errorMessage);
                        }
                    }
                }
            }

            return waveforms;
        }

        #region Run Waveform Lookup Queries

        #region No QuantityIDs specified
        /// <summary>
        /// Record-paging query with no quantity filter. It forwards an empty list, which the next
        /// overload turns into an empty {2}.
        /// </summary>
        private static DataTable RunWaveformQuery(
                                    IDataStoreConnectionInfo connectionInfo,
                                    Boolean isTargetDatabaseSpm7OrLater,
                                    UInt32 numberOfRecords,
                                    int sourceId,
                                    int waveformId)
        {
            var emptyQuantityIDs = new List<short>();
            return RunWaveformQuery(connectionInfo, isTargetDatabaseSpm7OrLater, numberOfRecords, sourceId, emptyQuantityIDs, waveformId);
        }
        #endregion

        #region Quantity IDs Specified

        /// <summary>
        /// Retrieve a list of waveforms by SourceID and QuantityID 
        /// </summary>
        private static DataTable RunWaveformQuery(
                                    IDataStoreConnectionInfo connectionInfo,
                                    Boolean isTargetDatabaseSpm7OrLater,
                                    UInt32 numberOfRecords,
                                    int sourceId,
                                    List<short> quantityIDs,
                                    int waveformId)
        {
            // Stays empty unless IDs are given, so with no filter the {2} slot adds nothing to the
            // query. With IDs 3 and 7 and CSV output '3,7', {2} becomes 'AND QuantityID IN (3,7)'.
            string strQuantityIDs = string.Empty;
            if (quantityIDs != null && quantityIDs.Count > 0)
            {
                string csv = StringUtilities.StringUtilities.CSV(quantityIDs.ToArray());
                if (!string.IsNullOrEmpty(csv))
                {
                    strQuantityIDs = string.Format("AND QuantityID IN ({0})", csv);
                }
            }

            // The argument order must match {0} to {3} in the format. With numberOfRecords 100,
            // sourceId 5 and waveformId 42 on 7.0 and later, the query reads 'SELECT TOP 100 ...
            // FROM WaveformLog2 WHERE SourceID=5 ... AND ID > 42 ORDER BY ID ASC'.
            string sqlQuery = string.Format(
                                GetWaveformQueryFormatString(isTargetDatabaseSpm7OrLater),
                                numberOfRecords,
                                sourceId,
                                strQuantityIDs,
                                waveformId);

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlQuery);
            return results;
        }

        /// <summary>
        /// Chooses between the ID-paged record formats; both expect the same four placeholders.
        /// </summary>
        private static string GetWaveformQueryFormatString(Boolean isTargetDatabaseSpm7OrLater)
        {
            return isTargetDatabaseSpm7OrLater ?
                c_SqlQueryFormat_WaveformsBySourceAndWaveformID_Spm70AndLater :
                c_SqlQueryFormat_WaveformsBySourceAndWaveformID_60sp1AndEarlier;
        }

        #endregion

        #region Get Waveforms based on Timestamp

        /// <summary>
        /// Group query with no quantity filter. It delegates with an empty list, so every quantity
        /// in each group is returned.
        /// </summary>
        private static DataTable RunWaveformQuery(
                                    IDataStoreConnectionInfo connectionInfo,
                                    Boolean isTargetDatabaseSpm7OrLater,
                                    UInt32 numberOfWaveformGroups,
                                    int sourceID,
                                    DateTime timestampUTC,
                                    double fractionsOfASecond)
        {
            var emptyQuantityIDs = new List<short>();
            return RunWaveformQuery(connectionInfo, isTargetDatabaseSpm7OrLater, numberOfWaveformGroups, sourceID, emptyQuantityIDs, timestampUTC, fractionsOfASecond);
        }

        private static DataTable RunWaveformQuery(
                                    IDataStoreConnectionInfo connectionInfo,
                                    Boolean isTargetDatabaseSpm7OrLater,
                                    UInt32 numberOfWaveformGroups,
                                    int sourceID,
                                    List<short> quantityIDs,
                                    DateTime timestampUTC,
                                    double fractionOfASecond)
        {
            // Same filter construction as the ID-paged query. An empty or null list leaves {2}
            // blank.
            string strQuantityIDs = string.Empty;
            if (quantityIDs != null && quantityIDs.Count > 0)
            {
                string csv = StringUtilities.StringUtilities.CSV(quantityIDs.ToArray());
                if (!string.IsNullOrEmpty(csv))
                {
                    strQuantityIDs = string.Format("AND QuantityID IN ({0})", csv);
                }
            }

            // Both group formats order the rows so that the rows of one group are next to each
            // other.
            string sqlQueryFormatString = isTargetDatabaseSpm7OrLater ?
                c_SqlQueryFormat_WaveformGroupsBySourceIDAndFullAccuracyTimestampUTC_Spm7OrLater :
                c_SqlQueryFormat_WaveformGroupsBySourceIDAndFullAccuracyTimestampUTC_Ion60sp1OrEarlier;

            // {3} is timestampUTC rendered by GetISO8601Timestamp and placed inside the quotes in
            // the format. {4} is the fraction rendered with the invariant culture, so the decimal
            // separator is a period in every locale; under a comma-decimal culture 0.5 would
            // otherwise become '0,5' and break the SQL. On 7.0 and later {4} has no slot in the
            // format.
            string sqlQuery = string.Format(
                sqlQueryFormatString,
                numberOfWaveformGroups,
                sourceID,
                strQuantityIDs,
                DateTimeUtilities.Utilities.GetISO8601Timestamp(timestampUTC, true, 3),
                fractionOfASecond.ToString(CultureInfo.InvariantCulture));

            DataTable results = SqlUtilities.ExecuteSelectQuery(connectionInfo, sqlQuery);
            return results;
        }

        #endregion

        #endregion         

        /// <summary>
        /// True when IsAnyColumnMissing finds none of the schema's required columns absent from the
        /// result.
        /// </summary>
        private static bool AreAllWaveformColumnsPresent(DataTable results, bool isTargetDatabaseSpm7OrLater)
        {
            string[] requiredColumns = GetRequiredColumnNames(isTargetDatabaseSpm7OrLater);
            return !DataTransformationUtilities.IsAnyColumnMissing(results, requiredColumns);
        }

        #region Get a list of required columns on a per database version basis.

        /// <summary>
        /// Returns eleven columns for 7.0 and later and fifteen for older schemas. The older set
        /// adds FirstFracOfASec, FractionOfASecond, TimestampSourceLT and TriggerFracOfASec. Each
        /// set matches exactly the columns that the record and group queries for that schema
        /// select.
        /// </summary>
        private static string[] GetRequiredColumnNames(bool isTargetDatabaseSpm7OrLater)
        {
            string[] requiredColumns;

            if (isTargetDatabaseSpm7OrLater)
            {
                requiredColumns =
                    new[] 
                            { 
                                c_ColumnName_WaveformLookup_DataPointType, c_ColumnName_WaveformLookup_ID, c_ColumnName_WaveformLookup_Offset, 
                                c_ColumnName_WaveformLookup_QuantityID, c_ColumnName_WaveformLookup_Samples, c_ColumnName_WaveformLookup_SamplingFrequency,
                                c_ColumnName_WaveformLookup_Scale, c_ColumnName_WaveformLookup_SourceID, c_ColumnName_WaveformLookup_TimeOfFirstPointUTC, 
                                c_ColumnName_WaveformLookup_TimeOfTriggerUTC, c_ColumnName_WaveformLookup_TimestampUTC
                            };
            }
            else
            {
                requiredColumns =
                    new[]
                            { 
                                c_ColumnName_WaveformLookup_DataPointType, c_ColumnName_WaveformLookup_FirstFracOfASec, c_ColumnName_WaveformLookup_FractionOfASecond, c_ColumnName_WaveformLookup_ID, c_ColumnName_WaveformLookup_Offset,                                 
                                c_ColumnName_WaveformLookup_QuantityID, c_ColumnName_WaveformLookup_Samples, c_ColumnName_WaveformLookup_SamplingFrequency,                                
                                c_ColumnName_WaveformLookup_Scale, c_ColumnName_WaveformLookup_SourceID, c_ColumnName_WaveformLookup_TimeOfFirstPointUTC, c_ColumnName_WaveformLookup_TimeOfTriggerUTC, 
                                c_ColumnName_WaveformLookup_TimestampSourceLT, c_ColumnName_WaveformLookup_TimestampUTC, c_ColumnName_WaveformLookup_TriggerFracOfASec 
                            };
            }

            return requiredColumns;
        }
        #endregion        

        /// <summary>
        /// Builds one IONEnterpriseWaveform from a waveform row. Each column is read in its own
        /// statement, so every failing column is recorded, not just the first. errorMessage then
        /// lists them in read order, for example 'Offset,Scale,'. A null row returns false with an
        /// empty errorMessage.
        /// </summary>
        protected static bool CreateWaveformFromDataRow(
                                    DataRow row,
                                    Boolean isTargetDatabaseSpm7OrLater,
                                    Boolean allowConvertUtcToLocal,
                                    IONTimeZoneBase tz,
                                    out IONEnterpriseWaveform waveform,
                                    out string errorMessage)
        {
            Boolean wasConversionSuccessful = false;
            waveform = null;
            errorMessage = string.Empty;

            StringBuilder erroneousFieldsBuilder = new StringBuilder();

            //Read values from the row in the retrieved data table. If failure, then report the erroneous fields in the error message. 
            if (row != null)
            {
                //Create the waveform
                Boolean areAllConversionsSuccessful = false;

                Int32 waveformIDValue; Int32 sourceID; Int16 quantityIDValue; string dataPointType;
                // These start at 0 because on 7.0 and later the reads below are skipped and their
                // out arguments are never assigned. The initializers satisfy definite assignment
                // and supply the values passed to the constructor.
                float firstFracOfASec = 0; float triggerFracOfASec = 0; float fractionOfASecond = 0;                

                double offset, sampleFrequency, scale;
                byte[] samples;

                DateTime timeOfFirstPoint, timeOfTrigger, timestampUTC;

                // Default to 1/1/1980 in case all else fails. Can't use DateTime.MinValue, this will cause problems for some ION:E clients.
                DateTime timestampSourceLT = new DateTime(1980, 1, 1);
                
                // The ID is read as Int32 and the quantity ID as Int16, the same widths used by
                // the listing methods.
                Boolean successIdVal = GetInt32FromRow(row, c_ColumnName_WaveformLookup_ID, erroneousFieldsBuilder, out waveformIDValue);
                Boolean successSID = GetInt32FromRow(row, c_ColumnName_WaveformLookup_SourceID, erroneousFieldsBuilder, out sourceID);
                Boolean successQID = GetInt16FromRow(row, c_ColumnName_WaveformLookup_QuantityID, erroneousFieldsBuilder, out quantityIDValue);
                Boolean successDPT = GetStringFromRow(row, c_ColumnName_WaveformLookup_DataPointType, erroneousFieldsBuilder, out dataPointType);
                // On 7.0 and later the left operand is true, so || short-circuits. The column,
                // which WaveformLog2 rows do not have, is never read and the flag is true. On
                // older schemas the read alone decides the flag.
                Boolean successFFrac = isTargetDatabaseSpm7OrLater || GetFloatFromRow(row, c_ColumnName_WaveformLookup_FirstFracOfASec, erroneousFieldsBuilder, out firstFracOfASec);
                Boolean successFrac = isTargetDatabaseSpm7OrLater || GetFloatFromRow(row, c_ColumnName_WaveformLookup_FractionOfASecond, erroneousFieldsBuilder, out fractionOfASecond);
                Boolean successTFrac = isTargetDatabaseSpm7OrLater || GetFloatFromRow(row, c_ColumnName_WaveformLookup_TriggerFracOfASec, erroneousFieldsBuilder, out triggerFracOfASec);
                Boolean successOffset = GetDoubleFromRow(row, c_ColumnName_WaveformLookup_Offset, erroneousFieldsBuilder, out offset);
                Boolean successSamples = GetByteArrayFromRow(row, c_ColumnName_WaveformLookup_Samples, erroneousFieldsBuilder, out samples);
                Boolean successSF = GetDoubleFromRow(row, c_ColumnName_WaveformLookup_SamplingFrequency, erroneousFieldsBuilder, out sampleFrequency);
                Boolean successScale = GetDoubleFromRow(row, c_ColumnName_WaveformLookup_Scale, erroneousFieldsBuilder, out scale);
                Boolean successTOTToPF = GetDateTimeFromRow(row, c_ColumnName_WaveformLookup_TimeOfFirstPointUTC, erroneousFieldsBuilder, out timeOfFirstPoint);
                Boolean successTOTofTrig = GetDateTimeFromRow(row, c_ColumnName_WaveformLookup_TimeOfTriggerUTC, erroneousFieldsBuilder, out timeOfTrigger);
                Boolean successTSUTC = GetDateTimeFromRow(row, c_ColumnName_WaveformLookup_TimestampUTC, erroneousFieldsBuilder, out timestampUTC);
                // Same short-circuit. On 7.0 and later timestampSourceLT keeps its 1980-01-01
                // default.
                Boolean successTSLT = isTargetDatabaseSpm7OrLater || GetDateTimeFromRow(row, c_ColumnName_WaveformLookup_TimestampSourceLT, erroneousFieldsBuilder, out timestampSourceLT);

                // Every flag must be true. One failed column rejects the whole row, and its name
                // is already in the builder.
                areAllConversionsSuccessful =
                        successIdVal &&
                        successSID && successQID && successDPT &&
                        successFFrac && successFrac && successTFrac &&
                        successOffset && successSamples && successSF &&
                        successScale && successTOTToPF && successTOTofTrig &&
                        successTSUTC && successTSLT;                    
                    
                if (!areAllConversionsSuccessful)
                {
                    errorMessage = erroneousFieldsBuilder.ToString();
                }
                else
                {
                    // The fractions and source-local time are passed as read on older schemas; on
                    // 7.0 and later they are 0 and 1980-01-01. The quantity ID also serves as the
                    // name suffix (ID 5 gives '5'), and an empty string is passed as the
                    // quantity-name override.
                    waveform = new IONEnterpriseWaveform(
                            isTargetDatabaseSpm7OrLater,
                            waveformIDValue,
                            sourceID,
                            allowConvertUtcToLocal,
                            tz,
                            /* representativeVal= */ timestampUTC,               
                            /* timestampSourceLocal */ timestampSourceLT,              
                            /* fractionOfASecond */ fractionOfASecond, 
                            quantityIDValue,
                            /* triggerDateTime */ timeOfTrigger,
                            /* triggerFracOfASec */ triggerFracOfASec,
                            /* firstPointDateTime */ timeOfFirstPoint,
                            /* firstFracOfASec */ firstFracOfASec,
                            sampleFrequency,
                            scale,
                            offset,
                            /* IONE DataType */ dataPointType,
                            /* rawData */ samples,
                            /*  =nameSuffix */quantityIDValue.ToString(),
                            /* =quantityNameOverride */ string.Empty);

                    wasConversionSuccessful = true;
                }
            }

            return wasConversionSuccessful;
        }

        /// <summary>
        /// Inserts the given PQEvent into the ION:E database according to the user preferences
        /// provided.
        /// </summary>
        public static void AddPQEvent(
                            string connectionString,
                            IONEnterprisePQEventV2 pqEvent,
                            Boolean addRelatedWaveforms,
                            Dictionary<PQPhaseType, Int16> quantitiesByPhaseType)
        {
            //Build the query that adds the event into the ION:E data store
            SqlParameter param1 = new SqlParameter("@SourceID", SqlDbType.SmallInt);
            // The event's DeviceID is sent as the source ID and is typed SmallInt.
            param1.Value = pqEvent.DeviceID;

            SqlParameter param2 = new SqlParameter("@TimestampUTC", SqlDbType.DateTime);
            // The procedure takes the time in two parts: a millisecond-free value here and the
            // sub-second part in @FractionOfASecond.
            param2.Value = Utilities.GetDateTimeNoMilliseconds(pqEvent.EventTimestampUTC);

            SqlParameter param3 = new SqlParameter("@TimestampSourceLT", SqlDbType.DateTime);
            // The source-local time also loses its milliseconds, and no separate fraction is sent
            // for it.
            param3.Value = Utilities.GetDateTimeNoMilliseconds(pqEvent.EventTimestampLocal);

            SqlParameter param4 = new SqlParameter("@FractionOfASecond", SqlDbType.Real);
            // The fraction is taken from the UTC timestamp and narrowed to single precision to
            // match the Real parameter type.
            param4.Value = Convert.ToSingle(Utilities.GetFractionalSecondsFromDateTime(pqEvent.EventTimestampUTC));

            SqlParameter param5 = new SqlParameter("@Priority", SqlDbType.TinyInt);
            param5.Value = pqEvent.Priority;

            // Cause, effect and their values are sent as VarChar with no explicit size, so ADO.NET
            // sizes each parameter from its value.
            SqlParameter param6 = new SqlParameter("@Cause", SqlDbType.VarChar);
            param6.Value = pqEvent.Cause;

            SqlParameter param7 = new SqlParameter("@CauseValue", SqlDbType.VarChar);
            param7.Value = pqEvent.CauseValue;

            SqlParameter param8 = new SqlParameter("@Effect", SqlDbType.VarChar);
            param8.Value = pqEvent.Effect;

            SqlParameter param9 = new SqlParameter("@EffectValue", SqlDbType.VarChar);
            param9.Value = pqEvent.EffectValue;

            SqlParameter param11 = new SqlParameter("@ID", SqlDbType.Int);
            param11.Direction = ParameterDirection.Output;

            SqlParameter[] sqlParams = { param1, param2, param3, param4, param5, param6, param7, param8, param9, param11 };
            // One hour, in seconds: 60 × 60 = 3600.
            int commandTimeoutInSeconds = 60 * 60;
            // The event row is inserted first; waveforms are added only after this call returns.
            SqlUtilities.ExecuteStoredProcedure("InsertEventLog", connectionString, commandTimeoutInSeconds, sqlParams);

            // Use the same connection (target database) parameters to insert the related waveforms into the target database. 
            if (addRelatedWaveforms)
            {
                // The waveforms go through the same connection string but each one is a separate
                // procedure call.
                AddWaveformsToDatabase(connectionString, pqEvent, quantitiesByPhaseType);
            }
        }

        /// <summary>
        /// Some waveforms might be too long to be handled by the driver and as a result need to be chunked into smaller portions. This function determines
        /// if the waveform is indeed too large to be managed and in that case these smaller 'chunks' are returned as part of a 'multipart waveform'.
        /// </summary>
        public static Boolean CheckForLongWaveform(IWaveform wf, out MultipartWaveform mpw)
        {
            Boolean wasMultiPartWaveformCreated = false;

            mpw = null;
            // The comparison is strictly greater. A waveform of exactly 15360 samples is inserted
            // whole, while one of 15361 becomes multipart. MultipartWaveform, given 15360 as the
            // limit, decides how the samples are divided.
            if (wf.WaveformData.NumberOfSamples > c_IONE_MaximumBufferSize_ForWaveforms)
            {
                mpw = new MultipartWaveform(wf, c_IONE_MaximumBufferSize_ForWaveforms);
                wasMultiPartWaveformCreated = true;
            }

            return wasMultiPartWaveformCreated;
        }

        /// <summary>
        /// Inserts an IWaveform into the target database.
        /// </summary>
        public static void AddWaveformToDatabase(string connectionString, IWaveform waveform, Dictionary<PQPhaseType, Int16> quantityIDDictionaryForWaveforms)
        {
            // Delegates to the overload that takes only the waveform and the phase-to-quantity
            // map, with no event or override arguments.
            RunInsertWaveformStoredProc(connectionString, waveform, quantityIDDictionaryForWaveforms);
        }

        /// <summary>
        /// Inserts an IWaveformCollection into the target database.
        /// </summary>
        public static void AddWaveformsToDatabase(
                                string connectionString,
                                IWaveformCollection waveformCollection,
                                Dictionary<PQPhaseType, Int16> quantityIDDictionaryForWaveforms)
        {
            // A null collection does nothing. Otherwise each waveform the collection returns is
            // passed on one at a time.
            if (waveformCollection != null)
            {
                List<IWaveform> waveforms = waveformCollection.GetWaveforms(true, null, false);
                foreach (IWaveform wf in waveforms)
                {
                    // Insert each waveform into the target database.
                    AddWaveformToDatabase(connectionString, wf, quantityIDDictionaryForWaveforms);
                }
            }
        }

        /// <summary>
        /// Add waveforms to target database.
        /// </summary>
        public static void AddWaveformsToDatabase(
                                    string connectionString,
                                    IPQEventV2 pqEvent,
                                    Dictionary<PQPhaseType, Int16> quantitiesByPhaseType)
        {
            // The event supplies the waveforms here and, in the insert, the source ID. A null list
            // or null entries are skipped without error.
            List<IWaveform> waveformsForEvent = pqEvent.Waveforms;
            if (waveformsForEvent != null)
            {
                foreach (IWaveform wf in waveformsForEvent)
                {
                    // It is essential to have a valid waveform to add to the database.
                    if (wf != null)
                    {
                        // The ION driver only handles waveforms that are 'c_IONE_MaximumBufferSize_ForWaveforms' samples long. Any waveform larger than this number must 
                        // be split up into several smaller 'c_IONE_MaximumBufferSize_ForWaveforms' portions.

                        MultipartWaveform multiPartWaveform = null;
                        // Long waveforms go through the multipart overload, which inserts one
                        // record per part. Short ones are inserted whole with both overrides off,
                        // so the new DateTime() and null passed with them are never read.
                        if (CheckForLongWaveform(wf, out multiPartWaveform))
                        {
                            RunInsertWaveformStoredProc(connectionString, pqEvent, quantitiesByPhaseType, wf, multiPartWaveform);
                        }
                        else
                        {
                            // Waveforms that are short enough are inserted as a whole, without any overrides.
                            RunInsertWaveformStoredProc(connectionString, pqEvent, quantitiesByPhaseType, wf, false, new DateTime(), false, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a long waveform as several records, one per subwaveform. Each part reuses the
        /// whole waveform's timestamp, trigger time, quantity, scale, offset and sampling
        /// frequency. Only the time of first point and the sample bytes differ from part to part.
        /// </summary>
        protected static void RunInsertWaveformStoredProc(
                                    string connectionString,
                                    IPQEventV2 pqEvent,
                                    Dictionary<PQPhaseType, Int16> quantitiesByPhaseType,
                                    IWaveform wf,
                                    MultipartWaveform multiPartWaveform)
        {
            // GetSubwaveformDetails fills these three through ref on each pass, and the same
            // variables are reused across iterations.
            IWaveformDataTable subwaveformDataTable = null;
            StartIndexLengthPair subwaveformLengthOverride = default(StartIndexLengthPair);
            DateTime subwaveformTimeOfFirstPoint = default(DateTime);

            // Parts are inserted in index order from 0 to NumberOfSubwaveforms - 1.
            for (int subwaveformIndex = 0; subwaveformIndex < multiPartWaveform.NumberOfSubwaveforms; subwaveformIndex++)
            {
                // A false return ends the loop with an exception. Parts inserted in earlier
                // iterations are not removed here.
                if (!multiPartWaveform.GetSubwaveformDetails(
                                        subwaveformIndex,
                                        ref subwaveformDataTable,
                                        ref subwaveformLengthOverride,
                                        ref subwaveformTimeOfFirstPoint))
                {
                    throw new ApplicationException("Error retrieving subwaveform because index/length overrides were out of bounds.");
                }

                // A part without a data table is skipped and produces no record.
                if (subwaveformDataTable != null)
                {
                    // The part's table, the waveform's sample type and the start/length pair from
                    // GetSubwaveformDetails are passed together, so the bytes are built from the
                    // part's values rather than from the whole waveform.
                    byte[] partDataAsByteArray = 
                        WaveformUtilities.GetNonTransformedDataAsByteArray(
                                                                subwaveformDataTable, 
                                                                wf.SampleDataType, 
                                                                true, 
                                                                subwaveformLengthOverride); 

                    // Both overrides are on, so the part's first-point time and bytes replace the
                    // waveform's own. Because the first-point override is on, the insert goes
                    // ahead even if the waveform's own first-point time cannot be read.
                    RunInsertWaveformStoredProc(
                        connectionString,
                        pqEvent,
                        quantitiesByPhaseType,
                        wf,
                        true,   // Override isTimeOfFirstPointOverrideEnabled
                        subwaveformTimeOfFirstPoint,   // Override timeOfFirstPointUTC
                        true,
                        partDataAsByteArray);   // Override byteArray
                }
            }
        }


        /// <summary>
        /// Run insert stored proc without using Waveform sections or a multipart waveform
        /// </summary>
        protected static void RunInsertWaveformStoredProc(
                                    string connectionString,
                                    IWaveform waveform,
                                    Dictionary<PQPhaseType, Int16> quantityIDDictionaryForWaveforms)
        {
            //Build the query that adds the event into the ION:E data store
            SqlParameter param1 = new SqlParameter("@SourceID", SqlDbType.SmallInt);
        }

        /// <summary>
        /// Runs the stored procedure that adds a waveform record to the ION:E database. Optionally, certain properties that normally would use the 
        /// true waveform properties for storage can be overridden.
        /// </summary>
        protected static void RunInsertWaveformStoredProc(
                                            string connectionString,
                                            IPQEventV2 pqEvent,
                                            Dictionary<PQPhaseType, Int16> quantitiesByPhaseType,
                                            IWaveform wf,
                                            Boolean isTimeOfFirstPointOverrideEnabled,
                                            DateTime timeOfFirstPointUTCOverride,
                                            Boolean isByteArrayOverridEnabled,
                                            byte[] byteArrayOverride)
        {
            // Checked first, before anything is read from the waveform: enabling the byte override
            // requires an actual array.
            if (isByteArrayOverridEnabled && byteArrayOverride == null)
            {
                throw new ApplicationException("Error while attempting to inserting a waveform record into the database. The 'override byte array' cannot be null if that feature is enabled.");
            }

            //Build the query that adds the event into the ION:E data store
            SqlParameter param1 = new SqlParameter("@SourceID", SqlDbType.SmallInt);
            // The source ID comes from the event, not the waveform, so every waveform of one event
            // is stored under the event's device.
            param1.Value = pqEvent.DeviceID;

            // A null waveform or representative timestamp stops the insert before any parameter
            // that depends on it is built.
            if (wf == null || wf.RepresentativeTimestamp == null)
            {
                throw new ApplicationException("Error while attempting to inserting a waveform record into the database. The 'override byte array' cannot be null if that feature is enabled.");
            }

            // This UTC time feeds @TimestampUTC and @FractionOfASecond, and it is the fallback for
            // the source-local time.
            DateTime waveformTimestampUTC = wf.RepresentativeTimestamp.GetTimestampUTC();

            SqlParameter param2 = new SqlParameter("@TimestampUTC", SqlDbType.DateTime);
            param2.Value = Utilities.GetDateTimeNoMilliseconds(waveformTimestampUTC);

            Boolean success1 = false;
            DateTime waveformTimestampSourceLocal = default(DateTime);

            if (wf.RepresentativeTimestamp != null)
            {
                // success1 reports whether a source-local time was available.
                waveformTimestampSourceLocal = wf.RepresentativeTimestamp.GetTimestampSourceLocal(ref success1);
            }

            // Falls back to the UTC time when no local time was returned, or when the local time
            // is not strictly later than the minimum from SqlUtilities. A default DateTime is the
            // smallest possible value, so it always fails this check and is replaced.
            if (!success1 || !IsTimestampValidForSql(waveformTimestampSourceLocal))
            {
                waveformTimestampSourceLocal = waveformTimestampUTC;
            }

            SqlParameter param3 = new SqlParameter("@TimestampSourceLT", SqlDbType.DateTime);
            param3.Value = Utilities.GetDateTimeNoMilliseconds(waveformTimestampSourceLocal);

            SqlParameter param4 = new SqlParameter("@FractionOfASecond", SqlDbType.Real);
            param4.Value = Convert.ToSingle(Utilities.GetFractionalSecondsFromDateTime(waveformTimestampUTC));

            // The waveform's phase selects its quantity ID. A null map or a phase with no entry
            // throws, and the message names the phase.
            if (quantitiesByPhaseType == null || !quantitiesByPhaseType.ContainsKey(wf.PhaseInfo))
            {
                string msg = string.Format("Could not determine the ION:E quantity ID for waveform with phase type {0}", wf.PhaseInfo);
                throw new ApplicationException(msg);
            }
            Int16 quantityIDValue = quantitiesByPhaseType[wf.PhaseInfo];

            SqlParameter param5 = new SqlParameter("@QuantityID", SqlDbType.SmallInt);
            param5.Value = quantityIDValue;

            Boolean success2 = false;
            // The trigger time is mandatory: if it cannot be read in UTC, the insert throws. It is
            // then split into a millisecond-free time and a Real fraction, like the main
            // timestamp.
            DateTime triggerTimeUTC = wf.TriggerDateTime.GetTimestampUTC(ref success2);
            if (!success2)
            {
                string msg = string.Format("Could not retrieve the trigger time in UTC for waveform with phase type {0}", wf.PhaseInfo);
                throw new ApplicationException(msg);
            }

            SqlParameter param6 = new SqlParameter("@TimeOfTriggerUTC", SqlDbType.DateTime);
            param6.Value = Utilities.GetDateTimeNoMilliseconds(triggerTimeUTC);

            SqlParameter param7 = new SqlParameter("@TriggerFracOfASec", SqlDbType.Real);
            param7.Value = Convert.ToSingle(Utilities.GetFractionalSecondsFromDateTime(triggerTimeUTC));

            Boolean success3 = false;
            // Failing to read the first-point time is tolerated only when an override will replace
            // it; otherwise it throws.
            DateTime timeOfFirstPointUTC = wf.FirstPointDateTime.GetTimestampUTC(ref success3);
            if (!success3 && !isTimeOfFirstPointOverrideEnabled)
            {
                string msg = string.Format("Could not retrieve the time of first point (UTC) for waveform with phase type {0}", wf.PhaseInfo);
                throw new ApplicationException(msg);
            }

            // The override wins even when the waveform's own first-point time was read
            // successfully.
            if(isTimeOfFirstPointOverrideEnabled)
            {
                timeOfFirstPointUTC = timeOfFirstPointUTCOverride;
            }

            SqlParameter param8 = new SqlParameter("@TimeOfFirstPointUTC", SqlDbType.DateTime);
            param8.Value = Utilities.GetDateTimeNoMilliseconds(timeOfFirstPointUTC);

            SqlParameter param9 = new SqlParameter("@FirstFracOfASec", SqlDbType.Real);
            // The fraction is taken from whichever first-point time was chosen, so a part's
            // override also sets its fraction.
            param9.Value = Convert.ToSingle(Utilities.GetFractionalSecondsFromDateTime(timeOfFirstPointUTC));

            SqlParameter param10 = new SqlParameter("@SamplingFrequency", SqlDbType.Float);
            param10.Value = wf.SamplingFrequency;

            SqlParameter param11 = new SqlParameter("@Scale", SqlDbType.Float);
            param11.Value = wf.ValueScale;

            // Sent as Int, unlike Scale, which is sent as Float.
            SqlParameter param12 = new SqlParameter("@Offset", SqlDbType.Int);
            param12.Value = wf.ValueOffset;

            SqlParameter param13 = new SqlParameter("@DataPointType", SqlDbType.NVarChar);
            // An unmapped sample type produces an empty string for this parameter.
            param13.Value = GetIONWaveformDataPointType(wf.SampleDataType);

            SqlParameter param14 = new SqlParameter("@Samples", SqlDbType.Image);
            // The part's bytes are used when overriding; otherwise the whole waveform's
            // untransformed samples are used.
            param14.Value = isByteArrayOverridEnabled ? byteArrayOverride : WaveformUtilities.GetNonTransformedDataAsByteArray(wf);

            SqlParameter param16 = new SqlParameter("@PreventDuplicates", SqlDbType.Bit);
            // Sent as false on every waveform insert made by this method.
            param16.Value = false;

            SqlParameter param17 = new SqlParameter("@ID", SqlDbType.Int);
            param17.Direction = ParameterDirection.Output;

            SqlParameter[] sqlParams = { param1, param2, param3, param4, param5, param6, param7, param8, param9, param10, param11, param12, param13, param14, param16, param17 };
            // Same one-hour limit (3600 seconds) as the event insert.
            int commandTimeoutInSeconds = 60 * 60;
            string storedProcName = "InsertWaveformLog";
            SqlUtilities.ExecuteStoredProcedure(storedProcName, connectionString, commandTimeoutInSeconds, sqlParams);
        }

        /// <summary>
        /// Determines that is valid to insert the provided DateTime into the target Sql Server database. 
        /// </summary>
        private static bool IsTimestampValidForSql(DateTime local)
        {
            // Strictly later than the minimum that SqlUtilities returns, so a value equal to it
            // counts as invalid.
            return local > SqlUtilities.GetSQLServer2005MinDateTime();
        }

        /// <summary>
        /// Maps a sample's CLR type to the ION:E data point type name: signed integers become
        /// int-N, unsigned ones uint-N, and float and double become float-32 and float-64.
        /// typeof(Int16) gives 'int-16'. Any other type yields an empty string. type must not be
        /// null, because Equals is called on it.
        /// </summary>
        public static string GetIONWaveformDataPointType(Type type)
        {
            string ionDataPointType = string.Empty;
            if (type.Equals(typeof(sbyte)))
            {
                ionDataPointType = "int-8";
            }
            else if (type.Equals(typeof(Int16)))
            {
                ionDataPointType = "int-16";
            }
            else if (type.Equals(typeof(Int32)))
            {
                ionDataPointType = "int-32";
            }                            
            else if (type.Equals(typeof(float)))
            {
                ionDataPointType = "float-32";
            }
            else if (type.Equals(typeof(double)))
            {
                ionDataPointType = "float-64";
            }
            else if (type.Equals(typeof(byte)))
            {
                ionDataPointType = "uint-8";
            }
            else if (type.Equals(typeof(UInt16)))
            {
                ionDataPointType = "uint-16";
            }
            else if (type.Equals(typeof(UInt32)))
            {
                ionDataPointType = "uint-32";
            }

            return ionDataPointType;
        }

        /// <summary>
        /// Returns null without querying when the name is null or empty; otherwise the lookup is
        /// left to IONEnterpriseDAO.
        /// </summary>
        protected static IONEnterpriseQuantity GetEventQuantityByName(string databaseConnectionString, string quantityName)
        {
            IONEnterpriseQuantity eventQuantity = null;
            if (!string.IsNullOrEmpty(quantityName))
            {
                eventQuantity = IONEnterpriseDAO.GetQuantityByName(databaseConnectionString, quantityName);
            }

            return eventQuantity;
        }

        /// <summary>
        /// Get the names of the ION:E PQ quantities (based on PQ event magnitude) by Event Type and Phase Info.
        /// </summary>
        public static IONEPQEventQuantityNames GetEventQuantityNames(
                            IPhaseTypeDictionaryProvider dictionaryProvider,
                            Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> quantityDictionaryByEventTypeAndPhaseType,
                            string lookupKey,
                            PQEventType eventType)
        {
            // Stays null when the lookup key has no phase-type entry: phaseTypes then remains
            // null, and the helper returns null for it instead of throwing.
            IONEPQEventQuantityNames namesOfEventQuantitiesForIonE = null;
            List<PQPhaseType> phaseTypes = null;

            //---------------------------------------------------------------------
            // Guards
            //---------------------------------------------------------------------
            if (dictionaryProvider == null || dictionaryProvider.PhaseTypeDictionary == null ||
                lookupKey == null ||
                quantityDictionaryByEventTypeAndPhaseType == null)
            {
                // Thrown for any null input before a lookup is tried.
                throw new ArgumentException(
                    "Error during magnitude-quantity-name lookup: one of the following objects were null: the Phase Type Dictionary, the PQEvent, the ION:E PQ quantity dictionary, or the Key Provider.");
            }

            //---------------------------------------------------------------------
            // What are the phase types for this event?
            //---------------------------------------------------------------------
            if (dictionaryProvider.PhaseTypeDictionary.ContainsKey(lookupKey))
            {
                // The order of this list carries into the phase key built later, so it must match
                // the order used when the quantity dictionary was keyed.
                phaseTypes = dictionaryProvider.PhaseTypeDictionary[lookupKey];
            }

            //---------------------------------------------------------------------
            // Get the quantities
            //---------------------------------------------------------------------
            namesOfEventQuantitiesForIonE = GetIONEPQEventQuantities(
                                                                        eventType,
                                                                        phaseTypes,
                                                                        quantityDictionaryByEventTypeAndPhaseType);

            return namesOfEventQuantitiesForIonE;
        }

        /// <summary>
        /// Get the ION:E quantity names associated with the given PQ event type and phase types,
        /// using the keys in the given dictionary.
        /// </summary>
        protected static IONEPQEventQuantityNames GetIONEPQEventQuantities(
            PQEventType eventType,
            List<PQPhaseType> phaseTypes,
            Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> quantityDictionaryByEventTypeAndPhaseType)
        {
            IONEPQEventQuantityNames ionePQQuantities = null;
            if (phaseTypes != null && phaseTypes.Count > 0)
            {
                // Concatenates the phase names in list order. Since the list is non-empty here,
                // the key is non-empty.
                string phaseTypeKey = GetPhaseTypeKey(phaseTypes);

                // PQEventType.None returns null rather than an error.
                if (!(eventType == PQEventType.None))
                {
                    string eventTypeStr = eventType.ToString();
                    // The event type's name is the outer key, and an absent or null inner
                    // dictionary throws. The phase key must then exist in that inner dictionary,
                    // or that throws too, so a result needs a match at both levels.
                    if (string.IsNullOrEmpty(eventTypeStr) ||
                        !quantityDictionaryByEventTypeAndPhaseType.ContainsKey(eventTypeStr) ||
                        quantityDictionaryByEventTypeAndPhaseType[eventTypeStr] == null)
                    {
                        throw new ApplicationException(
                            "The magnitude-quantity-name lookup failed for one of the following reasons: 1) Could not determine the event classification type, OR 2) there are no entries in the lookup table for the classification type.");
                    }
                    else if (!quantityDictionaryByEventTypeAndPhaseType[eventTypeStr].ContainsKey(phaseTypeKey))
                    {
                        throw new ApplicationException(
                            "The magnitude-quantity-name lookup failed because there was no entry in the lookup table for the given PQ event's classification type and phase type.");
                    }

                    ionePQQuantities = quantityDictionaryByEventTypeAndPhaseType[eventTypeStr][phaseTypeKey];
                }
            }

            return ionePQQuantities;
        }

        /// <summary>
        /// This is a helper method for convenience when building a phase type key from a list of individual phase types.
        /// </summary>
        public static string GetPhaseTypeKey(List<PQPhaseType> phaseTypes)
        {
            // Joins each phase type's name with no separator, in list order, so [X, Y] and [Y, X]
            // give different keys. The dictionaries passed to GetIONEPQEventQuantities must be
            // keyed the same way.
            StringBuilder phaseTypesBuilder = new StringBuilder();
            if (phaseTypes != null)
            {
                foreach (PQPhaseType item in phaseTypes)
                {
                    phaseTypesBuilder.Append(item.ToString());
                }
            }

            string phaseTypeKey = phaseTypesBuilder.ToString();
            // A null or empty list gives an empty key, which throws instead of being used as a
            // lookup key.
            if (String.IsNullOrEmpty(phaseTypeKey))
            {
                throw new ApplicationException("Error creating a quantity lookup key from a list of phase-types.");
            }

            return phaseTypeKey;
        }

        // Record the name of a column that could not be read.
        #region DataUtilities Wrappers

        protected static bool GetInt32FromRow(DataRow row, string columnName, StringBuilder erroneousFields, out int int32Value)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetInt32FromRow(row, columnName, out int32Value))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // On failure the column name and a comma are appended, for example 'SourceID,'.
                // The out value is whatever DataTransformationUtilities left in it.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        protected static bool GetInt16FromRow(DataRow row, string columnName, StringBuilder erroneousFields, out short int16Value)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetInt16FromRow(row, columnName, out int16Value))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // A failed Int16 read is recorded the same way, for example 'QuantityID,'.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        protected static bool GetFloatFromRow(DataRow row, string columnName, StringBuilder erroneousFields, out float floatValue)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetFloatFromRow(row, columnName, out floatValue))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // Used only for the older-schema fraction columns; a failure adds, for example,
                // 'FirstFracOfASec,'.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        protected static bool GetDoubleFromRow(DataRow row, string columnName, StringBuilder erroneousFields, out double doubleValue)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetDoubleFromRow(row, columnName, out doubleValue))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // Offset, SamplingFrequency and Scale are read through here, so each one that
                // fails adds its own name.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        protected static bool GetStringFromRow(DataRow row, string columnName, StringBuilder erroneousFields, out string stringValue)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetStringFromRow(row, columnName, out stringValue))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // DataPointType is the string read that goes through this wrapper; a failure adds
                // 'DataPointType,'.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        protected static bool GetByteArrayFromRow(DataRow row, string columnName, StringBuilder erroneousFields, out byte[] byteArray)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetByteArrayFromRow(row, columnName, out byteArray))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // A Samples column that cannot be read as bytes adds 'Samples,' and rejects the
                // row.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        protected static bool GetDateTimeFromRow(DataRow row, string columnName, StringBuilder erroneousFields, out DateTime timestamp)
        {
            Boolean wasConversionSuccessful = false;

            if (DataTransformationUtilities.GetDateTimeFromRow(row, columnName, out timestamp))
            {
                wasConversionSuccessful = true;
            }
            else
            {
                // The timestamp columns share this wrapper, so several failing times each add
                // their own name in read order.
                erroneousFields.AppendFormat("{0}{1}", columnName, ",");
            }

            return wasConversionSuccessful;
        }

        #endregion

        #endregion
    }
}
