using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    /// <summary>
    /// Static helpers that build SQL text by string formatting and run it through SqlUtilities.
    /// Numeric IDs are inserted as-is, and string values go through EscapeSingleQuotes before being
    /// placed inside N'...' literals.
    /// </summary>
    public class IONEnterpriseDAO
    {
        #region Public constants

        /// <summary>
        /// ION Data Schema major revision number.
        /// </summary>
        /// <remarks>
        /// This is the major revision number for ION enterprise database schemas.
        /// </remarks>
        public const double PmeIonDataSchemaRevisionNumber = 6.0;

        /// <summary>
        /// ION Network Schema revision number.
        /// </summary>
        /// <remarks>Uses natural sort ordering.</remarks>
        public const double PmeIonNetworkSchemaRevisionNumber = 14.0;

        #endregion Public constants

        #region Private constants

        /// <summary>
        /// Column order matters here: GetSources reads name, ID and namespace by ordinal (0, 1, 2),
        /// not by alias.
        /// </summary>
        private const string c_SourceQuery =
            @"SELECT
                Source.Name, Source.ID, Namespace.Name as NamespaceName
            FROM
                Source join Namespace ON source.NamespaceID=Namespace.ID
            ORDER BY
                Source.Name";

        private const string c_SqlQuery_DistinctSourceTypes =
            @"SELECT DISTINCT ID, Name FROM SourceType";

        private const string c_SourceTypeQuery_ColumnName_ID = "ID";
        private const string c_SourceTypeQuery_ColumnName_Name = "Name";

        private const string c_SqlQuery_GetIonDataSourceNamespaces =
            @"SELECT DISTINCT ID, Name FROM Namespace";
        private const string c_NamespaceQuery_ColumnName_ID = "ID";
        private const string c_NamespaceQuery_ColumnName_Name = "Name";

        private const string c_SqlQuery_GetIonNetworkSourceNamespaces =
            @"SELECT DISTINCT NamespaceID, Name FROM SRC_Namespace";

        private const string ColNameSourceTypeNamesBySourceId_SourceID = "SourceID";
        private const string ColNameSourceTypeNamesBySourceId_SourceTypeName = "SourceTypeName";

        private const string c_SqlQuery_GetSourceTypeNamesBySourceId =
            @"SELECT s.ID as SourceID, st.[Name] as SourceTypeName FROM SourceType st JOIN Source s ON s.SourceTypeID=st.ID";

        /// <summary>
        /// Returns a string formatter that expects column alias
        /// s.DisplayName as SourceDisplayName if 70 or later and empty string otherwise
        /// </summary>
        private static readonly string c_SourceQueryWithDisplayNameNamespaceAndSourceType =
            String.Format(@"SELECT
                s.Name,
	            s.ID,
	            n.Name as NamespaceName,
                n.ID as NamespaceID,
                {0} -- s.DisplayName as SourceDisplayName,
                s.TimeZoneID,
	            s.SourceTypeID,
	            st.Name as SourceTypeName,
                s.Description
            FROM
                Source s
	            JOIN
	            Namespace n ON s.NamespaceID=n.ID
	            JOIN
	            SourceType st ON s.SourceTypeID=st.ID", c_SourceDisplayNameInSelectClause);

        /// <summary>
        /// This is a format string. Callers must pass String.Format an argument for {0}. An empty
        /// string drops the DisplayName column, and the trailing "--" comment then sits harmlessly
        /// on its own line.
        /// </summary>
        private const string c_SourceQueryWithNamespaceAndSourceType =
            @"SELECT
                s.Name,
	            s.ID,
	            n.Name as NamespaceName,
                n.ID as NamespaceID,
                {0} -- s.DisplayName as SourceDisplayName,
                s.TimeZoneID,
	            s.SourceTypeID,
	            st.Name as SourceTypeName,
                s.Description
            FROM
                Source s
	            JOIN
	            Namespace n ON s.NamespaceID=n.ID
	            JOIN
	            SourceType st ON s.SourceTypeID=st.ID";

        /// <summary>
        /// This must be declared before the static readonly field that formats it. Const values are
        /// inlined, so the ordering does not actually affect the result, but the {0} slot does end
        /// with a comma so the next select item follows.
        /// </summary>
        private const string c_SourceDisplayNameInSelectClause =
            @"s.DisplayName as SourceDisplayName,";        

        private const string c_SourceQuery2_ColumnName_Name = "Name";
        private const string c_SourceQuery2_ColumnName_ID = "ID";
        private const string c_SourceQuery2_NamespaceName = "NamespaceName";
        private const string c_SourceQuery2_NamespaceID = "NamespaceID";
        private const string c_SourceQuery2_TimeZoneID = "TimeZoneID";
        private const string c_SourceQuery2_SourceTypeID = "SourceTypeID";
        private const string c_SourceQuery2_SourceTypeName = "SourceTypeName";
        private const string c_SourceQuery2_SourceDescription = "Description";

        private const string c_SourceQuery2_SourceDisplayName = "SourceDisplayName";

        /// <summary>
        /// The Name column comes first and ID second; GetQuantities depends on that ordinal order.
        /// </summary>
        private const string c_SqlQuery_AllQuantities =
            @"SELECT DISTINCT Name, ID FROM Quantity ORDER BY Name";

        private const string c_ColumnName_QuantityID = "ID";

        private const string c_SqlQueryFormat_QuantityIDByName =
            @"SELECT ID FROM Quantity WHERE Name = N'{0}'";

        private const string c_SqlQueryFormat_ChannelNameByQuantityID =
            @"SELECT TOP 1 Label FROM DefaultLabelQuantity WHERE QuantityID = {0}";

        private const string c_SqlUpdateFormat_UpdateSourceDesc =
            @"UPDATE Source SET Description = N'{0}' WHERE ID = {1}";

        private const string c_SqlQuery_GetAllTimezones =
            @"SELECT ID, DisplayName, Bias, DaylightBias FROM TimeZone";

        private const string loc_ExceptionMsg_InvalidQuantityName = "An invalid quantity name was given.";

        private static readonly string c_SqlCommandText_GetMeasurementPrefixAndUnitFromTripleStore =
            @"DECLARE @prefix NVARCHAR(800), @prefixPredicate NVARCHAR(800),
			                @unit NVARCHAR(800), @unitPredicate NVARCHAR(800),
			                @lenPrefixPredicate INT, @lenUnitPredicate INT,
			                @pfu1 NVARCHAR(800), @pfu2 NVARCHAR(800),
                            @returnVal NVARCHAR(800)

	                SELECT
		                @prefix = t.Object ,
		                @prefixPredicate = t.Predicate
	                FROM
	 	                MM_MeasurementMap m
	 	                JOIN
		                vTS_Triples t ON replace( m.StandardName, ' ', '%20' ) = t.Subject
	                WHERE
		                m.ID = {0} -- @measID
		                AND
		                Predicate = 'prefix'

	                SELECT
		                @unit = t.Object ,
		                @unitPredicate = t.Predicate
	                FROM
	 	                MM_MeasurementMap m
	 	                JOIN
		                vTS_Triples t ON replace( m.StandardName, ' ', '%20' ) = t.Subject
	                WHERE
		                m.ID = {0} -- @measID
		                AND
		                Predicate = 'unit'

	                SET @lenPrefixPredicate = len( @prefixPredicate )
	                SET @lenUnitPredicate = len( @unitPredicate )

	                SELECT
		                -- Example: convert ('prefix/giga' to 'giga') and ('unit/joule' to 'joule')
	 	                @pfu1 = substring( @prefix, @lenPrefixPredicate+2, len(@prefix)-@lenPrefixPredicate ) ,
	 	                @pfu2 = substring( @unit, @lenUnitPredicate+2, len(@unit)-@lenUnitPredicate )

	                IF (@pfu1 IS NULL AND @pfu2 IS NOT NULL)
	                BEGIN
		                -- special case - prefix is null, but unit is not null
		                SET @returnVal = @pfu2
	                END
	                ELSE
	                BEGIN
		                -- in all other cases, concatenate the prefix and unit
		                SET @returnVal = @pfu1 + @pfu2
	                END

	                SELECT @returnVal AS {1} ";

        // <BULK SOURCE/QUANTITIES>

        private const string CTopNFormat = "TOP {0}";

        /// <summary>
        /// TOP without ORDER BY returns arbitrary rows. This ordering makes a limited result
        /// repeatable for a given set of data.
        /// </summary>
        private const string COrderBySourceID = "ORDER BY DLS.SourceID";

        /// <summary>
        /// Denotes the name of the column containing the SourceID value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_SourceId = "SourceID";

        /// <summary>
        /// Denotes the name of the column containing the SourceName value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_SourceName = "SourceName";

        /// <summary>
        /// Denotes the name of the column containing the SourceType value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_SourceType = "SourceType";

        /// <summary>
        /// Denotes the name of the column containing the SourceNamespace value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_SourceNamespace = "SourceNamespace";

        /// <summary>
        /// Denotes the name of the column containing the QuantityID value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_QuantityId = "QuantityID";

        /// <summary>
        /// Denotes the name of the column containing the QuantityName value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_QuantityName = "QuantityStandardName";

        /// <summary>
        /// Denotes the name of the column containing the QuantityNamespace value in any result set
        /// returned from a call to either the GetSourceQuantityPairsWithData70AndLater or 
        /// GetSourceQuantityPairsWithData60AndEarlier methods.
        /// </summary>
        public const string CGetSourceQuantityPairsWithData_ResultColName_QuantityNamespace = "QuantityNamespace";

        /// <summary>
        /// This is the basic query for retrieving the distinct source/quantity pairs with data for pre-802/SP1 versions
        /// of the ION enterprise systems
        /// </summary>
        private const string CSqlSelectFormat_GetSourceQuantityPairsWithData_IonData60sp1AndEarlier =
@"DECLARE @resultTable TABLE
            (
                SourceID		INT,
                SourceName		NVARCHAR(500),
                QuantityID		SMALLINT,
                QuantityName	NVARCHAR(400)
                --,	UNIQUE /*CLUSTERED*/ (SourceID, QuantityID)
            )

            INSERT INTO @resultTable
                SELECT DISTINCT SourceID, '', QuantityID, ''
                FROM 
                    (
                        SELECT {0} dls.SourceID, dl.QuantityID FROM DataLog dl JOIN DataLogStamp dls on dl.DataLogStampID = dls.ID 
                        {1} -- where clause
                        {2} -- order by
                    ) t

            -- update source name
            UPDATE @resultTable SET rt.SourceName=s.Name FROM @resultTable rt JOIN Source s ON rt.SourceID = s.ID

            -- update quantity name
            UPDATE @resultTable SET rt.QuantityName=q.Name FROM @resultTable rt JOIN Quantity q ON rt.QuantityID = q.ID

            -- results
            SELECT 
                SourceID,
                SourceName,
                QuantityID,	
                QuantityName
            FROM 
                @resultTable";

        /// <summary>
        /// This is the basic query for retrieving the distinct source/quantity pairs with data for 
        /// 802/SP1 and later revisions of the ION enterprise systems
        /// </summary>
        private const string CSqlSelectFormat_GetSourceQuantityPairsWithData_IonData70AndLater =
            @"DECLARE @pairsWithData TABLE
                (
	                -- SOURCE
                    SourceID				INT,
                    SourceName				NVARCHAR(500),
                    -- SOURCE TYPE
                    SourceTypeID			SMALLINT,
                    SourceType				NVARCHAR(400),
                    -- SOURCE NAMESPACE
                    NSID					SMALLINT,
                    SourceNamespace			NVARCHAR(800),
                    -- QUANTITY
                    QuantityID				SMALLINT,
                    QuantityStandardName	NVARCHAR(400)
                )
                INSERT INTO @pairsWithData (SourceID, QuantityID)
                    SELECT DISTINCT SourceID, QuantityID FROM DataLog2

                -- update source name
                UPDATE pwd
                    SET pwd.SourceName = s.Name, 
		                pwd.SourceTypeID=s.SourceTypeID, 
		                pwd.NSID=s.NamespaceID
                    FROM @pairsWithData pwd
                    JOIN Source s ON s.ID = pwd.SourceID

                -- update source type
                UPDATE pwd
                    SET pwd.SourceType = st.Name -- nvarchar(400)
                    FROM @pairsWithData pwd
                    JOIN SourceType st ON st.ID = pwd.SourceTypeID

                -- update source namespace
                UPDATE pwd
                    SET pwd.SourceNamespace = ns.Name
                    FROM @pairsWithData pwd
                    JOIN [Namespace] ns ON ns.ID = pwd.NSID

                -- update quantity name
                UPDATE pwd
                    SET pwd.QuantityStandardName = q.Name
                    FROM @pairsWithData pwd
                    JOIN Quantity q
                    ON q.ID = pwd.QuantityID

                -- select the result set
                SELECT 
                    SourceID, 
                    SourceName, 
	                SourceTypeID,
                    SourceType,
                    NSID,
                    SourceNamespace,
                    QuantityID, 
                    QuantityStandardName
                FROM 
                    @pairsWithData 
                ORDER BY 
                    SourceName ASC ";
        // </BULK SOURCE/QUANTITIES>

        // <BULK ASSOCIATED QUANTITIES FOR GIVEN SOURCE>
        private const string CSqlSelectFormat_GetAssociatedQuantities60sp1AndEarlier =
@"DECLARE @resultTable TABLE
                    (
                        QuantityID		SMALLINT,
                        QuantityName	NVARCHAR(500)
                    )

                INSERT INTO @resultTable (QuantityID)
				    SELECT DISTINCT QuantityID 
				    FROM DataLog DL JOIN DataLogStamp DLS ON DLS.ID=DL.DataLogStampID 
				    WHERE SourceID = {0}

                -- fill in the quantity names
                UPDATE @resultTable SET rt.QuantityName=q.Name 
                FROM @resultTable rt JOIN Quantity q ON rt.QuantityID = q.ID
			                        
                -- return the results.
                SELECT QuantityID, QuantityName FROM @resultTable ";

        public const string CSqlSelectAssociatedQuantities =
            @"SELECT DISTINCT sq.QuantityID, q.Name FROM SourceQuantity sq JOIN Quantity q on sq.QuantityID=q.ID WHERE sq.SourceID = {0}";

        public const string CSqlSelect_GetSourceQuantityRecordsSimple_IonData70AndLater =
            @"SELECT SourceID, QuantityID, MinTimestampUtc, MaxTimestampUtc FROM SourceQuantity";

        public const string CSqlSelect_GetSourceQuantityRecordsDetail_IonData70AndLater =
            @"
                    SELECT 
	                    sq.SourceID,                            -- int
                        sq.QuantityID,                          -- smallint
                        sq.MinTimestampUtc,                     -- datetime2
                        sq.MaxTimestampUtc,                     -- datetime2
	                    q.Name AS QuantityName,		            -- nvarchar 400
	                    s.Name AS SourceName,		            -- nvarchar	500
                        s.DisplayName as SourceDisplayName,	    -- nvarchar	480 (nullable)
                        st.Name AS SourceTypeName,	            -- nvarchar	400
	                    ns.Name AS SourceNamespace	            -- nvarchar	800
                    FROM 
	                    SourceQuantity sq
	                    JOIN
	                    Source s ON sq.SourceID = s.ID
	                    JOIN
	                    Quantity q ON sq.QuantityID = q.ID
	                    JOIN
	                    SourceType st ON s.SourceTypeID = st.ID
	                    JOIN
	                    Namespace ns ON s.NamespaceID = ns.ID
            ";

        public const string ColumnNames_GetSourceQuantityRecords_SourceID = "SourceID";
        public const string ColumnNames_GetSourceQuantityRecords_SourceName = "SourceName";
        public const string ColumnNames_GetSourceQuantityRecords_SourceDisplayName = "SourceDisplayName";
        public const string ColumnNames_GetSourceQuantityRecords_SourceType = "SourceTypeName";
        public const string ColumnNames_GetSourceQuantityRecords_SourceNamespace = "SourceNamespace";
        public const string ColumnNames_GetSourceQuantityRecords_QuantityID = "QuantityID";
        public const string ColumnNames_GetSourceQuantityRecords_MinTimestampUtc = "MinTimestampUtc";
        public const string ColumnNames_GetSourceQuantityRecords_MaxTimestampUtc = "MaxTimestampUtc";
        public const string ColumnNames_GetSourceQuantityRecords_QuantityName = "QuantityName";

        // </BULK ASSOCIATED QUANTITIES FOR GIVEN SOURCE>

        private const string CSqlSelectFormat_GetSourceTypeFromSourceId =
            @"SELECT [ID], [Name] FROM SourceType WHERE [ID] = (SELECT SourceTypeID FROM Source WHERE ID = {0})";

        private const string CColumnNames_GetSourceTypeFromSourceId_ID = "ID";

        private const string CColumnNames_GetSourceTypeFromSourceId_Name = "Name";

        private const string c_SqlQuery_GetIonDataNamespaceBySourceId = @"SELECT Name FROM Namespace WHERE ID = (SELECT NamespaceID FROM Source WHERE ID={0})";

        // <update system name (in ion data db)>
        private const string c_Sql_IonData_UpdateSourceSystemName =
            @"UPDATE Source SET Name = N'{0}' where ID = {1}";
        // </update system name (in ion data db)>

        // <IonNetwork namespace lookup>
        private const string c_IonNetworkNamespace_ColumnName_ID = "NamespaceID";
        private const string c_IonNetworkNamespace_ColumnName_Name = "Name";
        private const string c_SqlQuery_GetIonNetworkNamespaceByName =
            @"SELECT NamespaceID FROM SRC_Namespace WHERE Name = N'{0}'";
        // </IonNetwork namespace lookup>

        private const string CSqlQueryFormat_GetMaxDataLog2Id =
            @"SELECT TOP 1 ID FROM DataLog2 ORDER BY ID DESC";

        /// <summary>
        /// Denotes the constant used to select the largest valid DataLogStamp ID.
        /// </summary>
        private const string c_SqlSelectStatement_GetMaxID = "SELECT MAX(ID) FROM DatalogStamp";

        /// <summary>
        /// Ties on the same source and timestamp resolve to the highest DataLogStamp ID, because of
        /// ID DESC.
        /// </summary>
        private const string CSqlQueryFormat_GetMatchingIonDataLogStampIdForSourceAndUtcTimestamp_ExactMatch =
            @"SELECT 
	                TOP 1 ID 
                FROM 
	                DataLogStamp dls
                WHERE 
	                [SourceID]={0} AND [TimestampUTC]='{1}' -- formerly >=
                ORDER BY 
	                ID DESC
                ";

        /// <summary>
        /// This query isn't used by default, unless a bit is toggled in the Hal.Legacy.WithData.Wizard/PanelWithData/PanelWithData.cs file.
        /// </summary>
        private const string CSqlQueryFormat_GetIonDataLogIdOfFirstTimestampUtcLessThanGivenValue =
            @"SELECT 
                    TOP 1 ID
                FROM 
                    DataLogStamp dls JOIN DataLog dl on dls.ID=dl.DataLogStampID
                WHERE 
                    [SourceID]={0} AND [TimestampUTC]<'{1}' AND QuantityID={2}
                ORDER BY 
                    [TimestampUTC] DESC
                ";

        /// <summary>
        /// This query isn't used by default, unless a bit is toggled in the Hal.Legacy.WithData.Wizard/PanelWithData/PanelWithData.cs file.
        /// </summary>
        private const string CSqlQueryFormat_GetSpmDataLog2IdOfFirstTimestampUtcLessThanGivenValue =
            @"SELECT 
                    TOP 1 ID
                FROM 
                    DataLog2
                WHERE 
                    [SourceID]={0} AND [TimestampUTC]<'{1}' AND QuantityID={2}
                ORDER BY 
                    [TimestampUTC] DESC
                ";

        private const string CSqlQueryFormat_GetMaxDataLogStampId_IonData60sp1AndEarlier =
            @"SELECT 
	                TOP 1 ID 
                FROM 
	                DataLogStamp dls
                ORDER BY 
	                ID DESC
                ";

        private const string CSqlQueryFormat_GetAssociatedQuantities70AndLater =
            @"SELECT sq.QuantityID, q.Name FROM SourceQuantity sq JOIN Quantity q on sq.QuantityID = q.ID WHERE SourceID = {0}";

        /// <summary>
        /// This returns the lowest DataLog2 ID at or after the timestamp, not an exact match. The
        /// literal must be an ISO 8601 string that SQL Server can parse.
        /// </summary>
        private const string CSqlQueryFormat_GetMinDataLog2IdForUtcTimestamp_Original =
          @"SELECT TOP 1 ID from DataLog2 WHERE [SourceID]={0} AND [QuantityID]={1} AND [TimestampUTC]>='{2}' ORDER BY ID ASC";

        private const string CSqlQueryFormat_GetMinDataLog2IdForUtcTimestamp_ExactMatch =
            @"SELECT TOP 1 ID from DataLog2 WHERE [SourceID]={0} AND [QuantityID]={1} AND [TimestampUTC]='{2}' ORDER BY ID ASC";

        #endregion Private constants

        #region Public methods

        /// <summary>
        /// Returns a dictionary of source names matched to their column value.
        /// </summary>
        /// <param name="connectionInfo">Data store information with source type of <see cref="IONEnterpriseDataStoreType"/></param>
        /// <returns></returns>
        public static IDictionary<string, int> GetSources(IDataStoreConnectionInfo connectionInfo)
        {
            // Checked up front so a null argument fails here with the parameter name, rather than
            // deeper inside the query helper.
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            DataTable sources = SqlUtilities.ExecuteSelectQuery(connectionInfo, c_SourceQuery);

            // add the metadata we need.
            Dictionary<SourceMetadata, int> metadata = new Dictionary<SourceMetadata, int>();
            // The values are column ordinals in c_SourceQuery: 0 is Source.Name and 2 is
            // NamespaceName.
            metadata.Add(SourceMetadata.SourceName, 0);
            metadata.Add(SourceMetadata.SourceNamespace, 2);

            // The key is the name/namespace pair. Two sources with the same name in the same
            // namespace would make Add throw ArgumentException.
            IDictionary<string, int> map = new Dictionary<string, int>();
            foreach (DataRow row in sources.Rows)
            {
                string sourceKvp = GetSourceKvpString(row, metadata);
                map.Add(sourceKvp, Convert.ToInt32(row[1]));
            }
            return map;
        }

        /// <summary>
        /// Updates the Source description associated with the Source ID passed.
        /// </summary>
        /// <param name="connectionInfo">Data store to modify.</param>
        /// <param name="sourceId">Source ID to modify.</param>
        /// <param name="newDescription">Value to assign.</param>
        /// <returns></returns>
        public static bool UpdateSourceDescription(IDataStoreConnectionInfo connectionInfo, int sourceId, string newDescription)
        {
            // Only the description is quote-escaped. sourceId is an int, so it cannot carry SQL
            // text.
            string query = 
                String.Format(
                    c_SqlUpdateFormat_UpdateSourceDesc,
                    SqlUtilities.EscapeSingleQuotes(newDescription),
                    sourceId);

            int affectedRecords = SqlUtilities.ExecuteNonQuery(connectionInfo, query);
            // This returns false when no row was updated, for example when sourceId does not
            // exist. A successful update returns true.
            return affectedRecords > 0;
        }

        private static string GetSourceKvpString(DataRow row, Dictionary<SourceMetadata, int> columnIndices)
        {
            Dictionary<string, string> metadataDictionary = new Dictionary<string, string>();
            foreach (KeyValuePair<SourceMetadata, int> metadata in columnIndices)
            {
                int index = metadata.Value;
                // Ordinals beyond the row width are skipped silently, so the missing key is simply
                // left out of the string. A NULL cell becomes an empty value.
                if (index < row.ItemArray.Length)
                {
                    string value = (!row.IsNull(index) ? row[index].ToString() : string.Empty);
                    string name = metadata.Key.ToString();
                    if (!metadataDictionary.ContainsKey(name))
                    {
                        metadataDictionary.Add(name, value);
                    }
                }
            }
            return GetKvpString(metadataDictionary);
        }

        public static string GetSourceKvpString(string sourceName, string sourceNamespace)
        {
            Dictionary<string, string> metadataDictionary = new Dictionary<string, string>();
            metadataDictionary.Add(SourceMetadata.SourceName.ToString(), sourceName);
            metadataDictionary.Add(SourceMetadata.SourceNamespace.ToString(), sourceNamespace);
            return GetKvpString(metadataDictionary);
        }

        static string GetKvpString(Dictionary<string, string> metadataDictionary)
        {
            KeyValuePairsString kvps = new KeyValuePairsString(metadataDictionary);
            return kvps.ToString();
        }

        public static List<Classification.IONEnterpriseSource> GetSourceList(IDataStoreConnectionInfo connectionInfo)
        {
            return GetSourceList(connectionInfo, false);
        }

        public static List<Classification.IONEnterpriseSource> GetSourceList(IDataStoreConnectionInfo connectionInfo, bool includeDisplayNameInQuery)
        {
            SqlConnectionStringBuilder builder = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);

            // With display names on, the static string already has the alias filled in. Otherwise
            // {0} is formatted away with an empty string.
            string sql = includeDisplayNameInQuery ? c_SourceQueryWithDisplayNameNamespaceAndSourceType : String.Format(c_SourceQueryWithNamespaceAndSourceType, String.Empty);

            // Null credentials fall back to the builder alone, which presumably uses whatever
            // authentication the connection string itself carries.
            DataTable sources = connectionInfo.Credentials == null ? 
                SqlUtilities.ExecuteSelectQuery(builder, sql) : 
                SqlUtilities.ExecuteSelectQuery(builder, connectionInfo.Credentials, sql);

            // TimeZoneID and SourceDisplayName are not in this list. TimeZoneID is still indexed
            // below unconditionally, so its absence would surface as an exception on that access
            // instead.
            string[] requiredColumns = new string[] { c_SourceQuery2_ColumnName_Name, c_SourceQuery2_ColumnName_ID, c_SourceQuery2_NamespaceName,
                c_SourceQuery2_NamespaceID, c_SourceQuery2_SourceTypeID, c_SourceQuery2_SourceTypeName, c_SourceQuery2_SourceDescription };

            if (DataTransformationUtilities.IsAnyColumnMissing(sources, requiredColumns))
            {
                throw new ApplicationException(
                    "Error processing the list of sources in the database. A required column was missing from the result set.");
            }

            List<Classification.IONEnterpriseSource> list = new List<Classification.IONEnterpriseSource>();

            bool displayNameColumnPresent = sources.Columns.Contains(c_SourceQuery2_SourceDisplayName);

            foreach (DataRow row in sources.Rows)
            {
                object sourceIdObj = row[c_SourceQuery2_ColumnName_ID];
                object sourceNameObj = row[c_SourceQuery2_ColumnName_Name];
                object sourceNamespaceIdObj = row[c_SourceQuery2_NamespaceID];
                object sourceNamespaceNameObj = row[c_SourceQuery2_NamespaceName];
                object timezoneIdObj = row[c_SourceQuery2_TimeZoneID];
                object sourceTypeIdObj = row[c_SourceQuery2_SourceTypeID];
                object sourceTypeNameObj = row[c_SourceQuery2_SourceTypeName];
                object sourceDescriptionObj = row[c_SourceQuery2_SourceDescription];
                // DisplayName is optional. Without that column, sourceDisplayName falls back to
                // the source name.
                object sourceNameDisplayObj = displayNameColumnPresent ? row[c_SourceQuery2_SourceDisplayName] : null;

                int sourceId = Convert.ToInt32(sourceIdObj);
                string sourceName = sourceNameObj.ToString();
                // A DBNull DisplayName converts to an empty string, so the check below leaves the
                // source's display name unset in that case.
                string sourceDisplayName = sourceNameDisplayObj != null ? Convert.ToString(sourceNameDisplayObj, CultureInfo.InvariantCulture) : sourceName;
                // These are direct unboxing casts. They need the column values to be SQL smallint
                // (Int16), and they throw InvalidCastException on int columns or DBNull.
                short sourceNamespaceId = (short)sourceNamespaceIdObj;
                string sourceNamespaceName = sourceNamespaceNameObj.ToString();
                short timezoneId = (short)timezoneIdObj;
                short sourceTypeId = (short)sourceTypeIdObj;
                string sourceTypeName = sourceTypeNameObj.ToString();
                string sourceDescription = sourceDescriptionObj.ToString();

                Classification.IONEnterpriseSource source = new Classification.IONEnterpriseSource(
                    sourceId, sourceName, sourceNamespaceId, sourceNamespaceName, timezoneId, sourceTypeId, sourceTypeName);
                source.Description = sourceDescription;

                list.Add(source);
                if(!string.IsNullOrEmpty(sourceDisplayName))
                {
                    source.SourceDisplayName = sourceDisplayName;
                }
            }

            return list;
        }

        public static Dictionary<string, short> GetDistinctSourceTypes(IDataStoreConnectionInfo connectionInfo)
        {
            Dictionary<string, short> retVal = new Dictionary<string, short>();

            DataTable table = SqlUtilities.ExecuteSelectQuery(connectionInfo, c_SqlQuery_DistinctSourceTypes);
            string[] requiredColumns = new string[] { c_SourceTypeQuery_ColumnName_ID, c_SourceTypeQuery_ColumnName_Name };

            if (DataTransformationUtilities.IsAnyColumnMissing(table, requiredColumns))
            {
                throw new ApplicationException(
                    "Error processing the list of source types in the database. A required column was missing from the result set.");
            }

            foreach (DataRow row in table.Rows)
            {
                object idObj = row[c_SourceTypeQuery_ColumnName_ID];
                object nameObj = row[c_SourceTypeQuery_ColumnName_Name];

                // The unboxing cast requires SourceType.ID to be smallint. Duplicate names keep
                // the first ID seen.
                short id = (short)idObj;
                string name = nameObj.ToString();

                // add it to the return value, if not already added (doesn't throw exception in
                // other case).
                if (!retVal.ContainsKey(name))
                {
                    retVal.Add(name, id);
                }
            }

            return retVal;
        }

        public static DataTable GetSourceQuantityPairsWithData60AndEarlier(
            IDataStoreConnectionInfo ionDataDatabaseConnectionInfo,
            bool isResultsRowCountLimitEnabled, 
            int resultsRowCountLimit)
        {
            // make sure that results row count limit is at least 0, so the TOP n keyword is used correctly
            if (isResultsRowCountLimitEnabled && resultsRowCountLimit < 0)
            {
                // Negative limits are made positive, for example -50 becomes TOP 50. Zero stays
                // zero and yields TOP 0, which returns no rows.
                resultsRowCountLimit = Math.Abs(resultsRowCountLimit);
            }
            string topN = isResultsRowCountLimitEnabled ? String.Format(CTopNFormat, resultsRowCountLimit) : String.Empty;
            // ORDER BY is applied only alongside TOP, so the limited subset is chosen by SourceID.
            // The where-clause slot is always empty here.
            string orderBy = isResultsRowCountLimitEnabled ? COrderBySourceID : String.Empty;

            string sql = String.Format(
                CSqlSelectFormat_GetSourceQuantityPairsWithData_IonData60sp1AndEarlier,
                topN,
                String.Empty,
                orderBy);

            return SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionInfo, sql);
        }

        public static DataTable GetSourceQuantityPairsWithData70AndLater(IDataStoreConnectionInfo connectionInfo)
        {
            return SqlUtilities.ExecuteSelectQuery(connectionInfo, CSqlSelectFormat_GetSourceQuantityPairsWithData_IonData70AndLater);
        }

        public static DataTable GetSourceQuantityPairRecords70AndLater(IDataStoreConnectionInfo connectionInfo)
        {
            return SqlUtilities.ExecuteSelectQuery(connectionInfo, CSqlSelect_GetSourceQuantityRecordsDetail_IonData70AndLater);
        }

        public static DataTable GetAssociatedQuantities(string ionDataConnectionString, int ionDataSourceId)
        {
            string sql = String.Format(CSqlSelectAssociatedQuantities, ionDataSourceId);

            return SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, sql);
        }

        public static bool GetSourceTypeFromSourceId(string ionDataDatabaseConnectionString, int sourceId, out string sourceTypeName)
        {
            DataTable result = SqlUtilities.ExecuteSelectQuery(
                ionDataDatabaseConnectionString, String.Format(CSqlSelectFormat_GetSourceTypeFromSourceId, sourceId));

            // Anything other than exactly one row, or a NULL name, is reported as not found with
            // an empty name.
            sourceTypeName = 
                result == null || result.Rows == null || result.Rows.Count != 1 || result.Rows[0].IsNull(CColumnNames_GetSourceTypeFromSourceId_Name) ? 
                    String.Empty : result.Rows[0][CColumnNames_GetSourceTypeFromSourceId_Name].ToString();

            return !String.IsNullOrEmpty(sourceTypeName);
        }

        public static bool GetIonDataNamespaceBySourceId(string ionDataDatabaseConnectionString, int sourceId, out string namespaceName)
        {
            bool retVal = false;
            namespaceName = string.Empty;

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, string.Format(c_SqlQuery_GetIonDataNamespaceBySourceId, sourceId));
            if (result != null
                && result.Columns.Count > 0
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                namespaceName = Convert.ToString(result.Rows[0][0], CultureInfo.InvariantCulture);
                retVal = true;
            }
            return retVal;
        }

        public static Dictionary<string, short> GetIonDataSourceNamespaces(IDataStoreConnectionInfo ionDataConnectionInfo)
        {
            Dictionary<string, short> retVal = new Dictionary<string, short>();

            DataTable table = SqlUtilities.ExecuteSelectQuery(ionDataConnectionInfo, c_SqlQuery_GetIonDataSourceNamespaces);
            string[] requiredColumns = new string[] { c_NamespaceQuery_ColumnName_ID, c_NamespaceQuery_ColumnName_Name };

            if (DataTransformationUtilities.IsAnyColumnMissing(table, requiredColumns))
            {
                throw new ApplicationException(
                    "Error processing the list of source types in the database. A required column was missing from the result set.");
            }

            foreach (DataRow row in table.Rows)
            {
                object idObj = row[c_NamespaceQuery_ColumnName_ID];
                object nameObj = row[c_NamespaceQuery_ColumnName_Name];

                // The unboxing cast requires Namespace.ID to be smallint.
                short id = (short)idObj;
                string name = nameObj.ToString();

                // add it to the return value, if not already added (doesn't throw exception in
                // other case).
                if (!retVal.ContainsKey(name))
                {
                    retVal.Add(name, id);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Modifies the "Name" element of the Source table of the ION Enterprise database provided to contain the
        /// value "targetSystemName".
        /// </summary>
        /// <param name="ionDataDatabaseConnectionInfo">Connection information for ION data database to modify.</param>
        /// <param name="newSourceSystemName">New source system name to use for the value provided.</param>
        /// <param name="sourceId">Source ID associated with newSourceSystemName replacement.</param>
        /// <remarks>Throws exceptions.</remarks>
        public static void UpdateIonDataSourceSystemName(IDataStoreConnectionInfo ionDataDatabaseConnectionInfo, string newSourceSystemName, int sourceId)
        {
            // The name is quote-escaped for the N'...' literal. Database errors propagate to the
            // caller.
            string sql = 
                string.Format(CultureInfo.InvariantCulture, c_Sql_IonData_UpdateSourceSystemName, 
                SqlUtilities.EscapeSingleQuotes(newSourceSystemName), sourceId);

            SqlUtilities.ExecuteNonQuery(ionDataDatabaseConnectionInfo, sql);
        }

        /// <summary>
        /// Gets the IonNetwork source namespaces defined in the IonNetwork database.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionInfo">ION network database connection information.</param>
        /// <returns></returns>
        public static Dictionary<string, short> GetIonNetworkSourceNamespaces(IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo)
        {
            Dictionary<string, short> retVal = new Dictionary<string, short>();

            DataTable table = SqlUtilities.ExecuteSelectQuery(ionNetworkDatabaseConnectionInfo, c_SqlQuery_GetIonNetworkSourceNamespaces);
            string[] requiredColumns = new string[] { c_IonNetworkNamespace_ColumnName_ID, c_IonNetworkNamespace_ColumnName_Name };

            if (DataTransformationUtilities.IsAnyColumnMissing(table, requiredColumns))
            {
                throw new ApplicationException(
                    "Error processing the list of source namespaces in the database. A required column was missing from the result set.");
            }

            foreach (DataRow row in table.Rows)
            {
                short id = (short)row[c_IonNetworkNamespace_ColumnName_ID];
                string name = row[c_IonNetworkNamespace_ColumnName_Name].ToString();

                // add it to the return value, if not already added (doesn't throw exception in other case).
                if (!retVal.ContainsKey(name))
                {
                    retVal.Add(name, id);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the specified IonNetwork namespace from its name.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionInfo">Connection information for ION network database.</param>
        /// <param name="ionNetworkNamespaceName">IonNetwork namespace to look up by name.</param>
        /// <param name="ionNetworkNamespaceId">The ID that corresponds to the name specified.</param>
        /// <returns></returns>
        public static bool GetIonNetworkNamespaceByName(IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, string ionNetworkNamespaceName, out short ionNetworkNamespaceId)
        {
            bool isNamespaceFound = false;
            ionNetworkNamespaceId = 0;

            SqlConnectionStringBuilder builder = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(ionNetworkDatabaseConnectionInfo);
            // The name is escaped because it sits inside a quoted N'' literal. Only the first
            // matching row is used.
            string sql = string.Format(c_SqlQuery_GetIonNetworkNamespaceByName, 
                SqlUtilities.EscapeSingleQuotes(ionNetworkNamespaceName));

            DataTable result = SqlUtilities.ExecuteSelectQuery(
                sql, builder, ionNetworkDatabaseConnectionInfo.Credentials);
            
            if (result != null
                && result.Columns.Count > 0
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                // The unboxing cast requires SRC_Namespace.NamespaceID to be smallint.
                ionNetworkNamespaceId = (short)result.Rows[0][0];
                isNamespaceFound = true;
            }
            return isNamespaceFound;
        }

        /// <summary>
        /// Gets the source types associated with each given source ID.
        /// </summary>
        /// <param name="ionDataConnectionString">ION Data connection String.</param>
        /// <returns></returns>
        /// <remarks>
        /// Used with 802/SP1 and later systems.
        /// </remarks>
        public static Dictionary<int, string> GetSourceTypesBySourceId(string ionDataConnectionString)
        {
            Dictionary<int, string> retVal = new Dictionary<int, string>();

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, c_SqlQuery_GetSourceTypeNamesBySourceId);

            string[] requiredColumns =
                new string[] { ColNameSourceTypeNamesBySourceId_SourceID, ColNameSourceTypeNamesBySourceId_SourceTypeName };

            if (result != null && !DataTransformationUtilities.IsAnyColumnMissing(result, requiredColumns))
            {
                foreach (DataRow row in result.Rows)
                {
                    // Rows with a NULL ID or NULL type name are skipped. For a duplicate source
                    // ID, the first type name wins.
                    if (row == null || row.IsNull(ColNameSourceTypeNamesBySourceId_SourceID) ||
                        row.IsNull(ColNameSourceTypeNamesBySourceId_SourceTypeName)) { continue; }

                    string sourceTypeName = Convert.ToString(row[ColNameSourceTypeNamesBySourceId_SourceTypeName], CultureInfo.InvariantCulture);
                    // The unboxing cast requires Source.ID to be int.
                    int sourceID = (int)row[ColNameSourceTypeNamesBySourceId_SourceID];

                    if (!retVal.ContainsKey(sourceID))
                    {
                        retVal.Add(sourceID, sourceTypeName);
                    }

                }
            }

            return retVal;
        }

        /// <summary>
        /// Retrieves all valid IONEnterpriseQuantity objects, keyed by name.
        /// </summary>
        /// <param name="connectionInfo">Connection information defining an ION data store. of type <see cref="IONEnterpriseDataStoreType"/>.</param>
        /// <returns></returns>
        /// <remarks>Throws exceptions on error.</remarks>
        public static IDictionary<string, short> GetQuantities(IDataStoreConnectionInfo connectionInfo)
        {
            SqlConnectionStringBuilder builder = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);
            // Quantity names act as dictionary keys. A duplicate name, or an ID beyond
            // Int16.MaxValue (32767), throws.
            DataTable quantities = SqlUtilities.ExecuteSelectQuery(c_SqlQuery_AllQuantities, builder, connectionInfo.Credentials);

            Dictionary<string, short> retVal = new Dictionary<string, short>();

            foreach (DataRow row in quantities.Rows)
            {
                // will throw exceptions if the quantity number exceeds the max Int16 value.
                // the documentation states exceptions, so this is normal behavior.
                retVal.Add(row[0].ToString(), Convert.ToInt16(row[1]));
            }

            return retVal;
        }

        public static DataTable GetDataLogStampRecords(string ionDataDatabaseConnectionString, int maxNumberOfRecords, long dataLogStampIdStartingPoint)
        {
            string whereClause = " WHERE ID > {0} ";
            // The lower bound is exclusive (ID > start). Passing the last ID already read
            // therefore continues after it without returning it again.
            string sqlWhereClause = string.Format(whereClause, dataLogStampIdStartingPoint);
            string sqlOrderByClause = " ORDER BY ID ASC"; 
            
            DataTable retVal = null;

            // A limit of zero or less runs no query and returns null.
            if (maxNumberOfRecords > 0)
            {
                string sql = string.Format("SELECT TOP {0} ID, SourceID, TimestampUTC, FractionOfASecond FROM DataLogStamp {1} {2}",
                    maxNumberOfRecords, sqlWhereClause, sqlOrderByClause);

                retVal = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, sql);
            }
            return retVal;
        }

        /// <summary>
        /// Retrieves records defined in the DataLog table:
        /// * DataLogStampID (int)
        /// * Value (float)
        /// * QuantityID (smallint)
        /// </summary>
        /// <param name="ionDataDatabaseConnectionString">ION Data database connection</param>
        /// <param name="lowerBoundaryDataLogStampId">Starting DataLogStampId value (a valid value is required)</param>
        /// <param name="requestedUpperBoundaryDataLogStampId">Ending DataLogStampId value (a valid value is required)</param>
        /// <param name="maximumNumberOfRecords">Maximum number of records to retrieve</param>
        /// <returns>result set or null on error</returns>
        public static DataTable GetDataLogRecords(
            string ionDataDatabaseConnectionString, 
            int lowerBoundaryDataLogStampId, 
            int requestedUpperBoundaryDataLogStampId,
            int maximumNumberOfRecords)
        {
            DataTable retVal = null;

            // IDs must be non-negative and lower must be strictly less than upper. Equal bounds
            // return null. BETWEEN itself is inclusive at both ends.
            if (lowerBoundaryDataLogStampId < 0 || requestedUpperBoundaryDataLogStampId < 0 
                || !(lowerBoundaryDataLogStampId < requestedUpperBoundaryDataLogStampId))
            {
                return retVal;
            }

            string whereClause = string.Format(" WHERE DataLogStampID BETWEEN {0} AND {1} ",
                lowerBoundaryDataLogStampId, requestedUpperBoundaryDataLogStampId);

            // maximumNumberOfRecords is not validated here. A negative value produces TOP -n,
            // which SQL Server rejects.
            string topClause = string.Format(" TOP {0} ", maximumNumberOfRecords);
            string sql = string.Format("SELECT {0} DataLogStampID, Value, QuantityID FROM DataLog {1} {2}",
                topClause, whereClause, " ORDER BY DataLogStampID ASC ");

            retVal = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, sql);

            return retVal;
        }

        public static long GetMaxDataLog2Id(string ionDataDatabaseConnectionString)
        {
            long retVal = 0;

            DataTable table = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, CSqlQueryFormat_GetMaxDataLog2Id);

            if (table != null && table.Rows.Count == 1 && !table.Rows[0].IsNull("ID"))
            {
                // The unboxing cast requires DataLog2.ID to be bigint. An empty table leaves the
                // result at 0.
                retVal = (long)table.Rows[0]["ID"];
            }

            return retVal;
        }

        /// <summary>
        /// Gets the maximum ID for any value in the specified column (MAX(ID)).
        /// </summary>
        /// <param name="connectionInfo">IONEnterpriseDataStore database information.</param>
        /// <returns>Maximum ID for any valid value in the DataLogStamp table, or zero if not found.</returns>
        public static int GetMaxDataLogStampID(IDataStoreConnectionInfo connectionInfo)
        {
            object result = SqlUtilities.ExecuteScalarQuery(connectionInfo, c_SqlSelectStatement_GetMaxID);
            // MAX over an empty table returns NULL, and the helper presumably maps that to a value
            // whose text is not an integer, so the method returns 0. A null result object would
            // throw at ToString.
            if (StringUtilities.StringUtilities.IsInteger(result.ToString()))
            {
                return Int32.Parse(result.ToString());
            }
            else
            {
                return 0;
            }
        }

        public static bool GetIonDataLogIdOfFirstTimestampUtcLessThanGivenValue(
            string ionDataConnectionString, 
            int sourceId,
            short quantityId,
            DateTime utcTimestamp,
            out long matchingDataLogStampId)
        {
            bool retVal = false;
            matchingDataLogStampId = 0;

            // This uses the three-argument timestamp overload (with the true flag), while the
            // exact-match queries use the two-argument one. Keep each query paired with the format
            // it was written for.
            string sql = string.Format(CultureInfo.InvariantCulture, CSqlQueryFormat_GetIonDataLogIdOfFirstTimestampUtcLessThanGivenValue, sourceId, 
                DateTimeUtilities.Utilities.GetISO8601Timestamp(utcTimestamp, true, 3), quantityId);

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, sql);

            if (result != null
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                // The cast to long requires the selected ID to be bigint, and the same holds for
                // the other lookups that unbox result cells to long.
                matchingDataLogStampId = (long)result.Rows[0][0];
                retVal = true;
            }
            return retVal;
        }

        /// This query isn't used by default, unless a bit is toggled in the Hal.Legacy.WithData.Wizard/PanelWithData/PanelWithData.cs file.
        public static bool GetSpmDataLog2IdOfFirstTimestampUtcLessThanGivenValue(
            string ionDataConnectionString, 
            int sourceId,
            short quantityId,
            DateTime utcTimestamp,
            out long matchingDataLog2Id)
        {
            bool retVal = false;
            matchingDataLog2Id = 0;

            string sql = string.Format(CultureInfo.InvariantCulture, CSqlQueryFormat_GetSpmDataLog2IdOfFirstTimestampUtcLessThanGivenValue, sourceId, 
                DateTimeUtilities.Utilities.GetISO8601Timestamp(utcTimestamp, true, 3), quantityId);

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, sql);

            if (result != null
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                matchingDataLog2Id = (long)result.Rows[0][0];
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Used specifically for exact-match queries.
        /// </summary>
        /// <param name="ionDataConnectionString"></param>
        /// <param name="sourceId"></param>
        /// <param name="utcTimestamp"></param>
        /// <param name="minDataLogStampId"></param>
        /// <returns></returns>
        public static bool GetBestIonDataLogStampIdForExactMatchUtcTimestamp(
            string ionDataConnectionString, 
            int sourceId, 
            DateTime utcTimestamp,
            out long minDataLogStampId)
        {
            bool retVal = false;
            minDataLogStampId = 0;

            string sql = string.Format(CSqlQueryFormat_GetMatchingIonDataLogStampIdForSourceAndUtcTimestamp_ExactMatch, sourceId,
                DateTimeUtilities.Utilities.GetISO8601Timestamp(utcTimestamp, 3));

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, sql);

            if (result != null
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                minDataLogStampId = (long)result.Rows[0][0];
                retVal = true;
            }
            return retVal;
        }

        public static DataTable GetAssociatedQuantities70AndLater(
            string ionDataConnectionString, 
            int sourceId)
        {
            return SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, string.Format(CultureInfo.InvariantCulture, CSqlQueryFormat_GetAssociatedQuantities70AndLater, sourceId));
        }

        public static DataTable GetAssociatedQuantities60sp1AndEarlier(
            string ionDataConnectionString, 
            int sourceId)
        {
            return SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, string.Format(CultureInfo.InvariantCulture, CSqlSelectFormat_GetAssociatedQuantities60sp1AndEarlier, sourceId));
        }

        public static long GetMaxDataLogStampId(string ionDataConnectionString)
        {
            long retVal = 0;

            string sql = CSqlQueryFormat_GetMaxDataLogStampId_IonData60sp1AndEarlier;
            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataConnectionString, sql);

            if (result != null
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                // This takes the largest DataLogStamp ID, or 0 when the table is empty.
                retVal = (long)result.Rows[0][0];
            }
            return retVal;
        }

        public static bool GetMinDataLog2IdForUtcTimestamp(
            string ionDataDatabaseConnectionString, 
            int sourceId, 
            short quantityId,
            DateTime utcTimestamp,
            out long minDataLog2Id)
        {
            bool retVal = false;
            minDataLog2Id = 0;

            // <bug number 8,322 fix>
            string sql = 
              string.Format(CSqlQueryFormat_GetMinDataLog2IdForUtcTimestamp_Original,
              sourceId, quantityId, DateTimeUtilities.Utilities.GetISO8601Timestamp(utcTimestamp, true, 3));
            // </bug number 8,322 fix>

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, sql);

            if (result != null
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                minDataLog2Id = (long)result.Rows[0][0];
                retVal = true;
            }
            return retVal;
        }

        public static bool GetMinDataLog2IdForUtcTimestamp_ExactMatch(
           string ionDataDatabaseConnectionString, 
            int sourceId, 
            short quantityId,
            DateTime utcTimestamp,
            out long minDataLog2Id)
        {
            bool retVal = false;
            minDataLog2Id = 0;

            string sql = string.Format(CSqlQueryFormat_GetMinDataLog2IdForUtcTimestamp_ExactMatch,
              sourceId, quantityId, DateTimeUtilities.Utilities.GetISO8601Timestamp(utcTimestamp, 3));

            DataTable result = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, sql); 
            if (result != null
                && result.Rows.Count > 0
                && !result.Rows[0].IsNull(0))
            {
                minDataLog2Id = (long)result.Rows[0][0];
                retVal = true;
            }
            return retVal;
        }

        public static DataTable GetDataLogRecords(string ionDataDatabaseConnectionString, int dataLogStampId)
        {
            DataTable retVal = null;

            // Only negative IDs are rejected, and they return null. Zero is still queried.
            if (dataLogStampId < 0)
            {
                return retVal;
            }

            string whereClause = string.Format(" WHERE DataLogStampID = {0}", dataLogStampId);

            string sql = string.Format("SELECT Value, QuantityID FROM DataLog {0}", whereClause);

            retVal = SqlUtilities.ExecuteSelectQuery(ionDataDatabaseConnectionString, sql);

            return retVal;
        }

        /// <summary>
        /// Gets the quantity ID for a specified quantity name.
        /// </summary>
        /// <param name="databaseConnectionString">IONEnterpriseDataStore database connection string.</param>
        /// <param name="quantityName">Name of the quantity to get.</param>
        /// <param name="quantityID">Quantity ID for quantity, or zero if method failed.</param>
        /// <returns>True if success, false if method failed.</returns>
        public static bool GetQuantityIDByQuantityName(string databaseConnectionString, string quantityName, out short quantityID)
        {
            bool retVal = false;
            quantityID = 0;

            string sql = String.Format(c_SqlQueryFormat_QuantityIDByName, 
                SqlUtilities.EscapeSingleQuotes(quantityName));
            
            DataTable table = SqlUtilities.ExecuteSelectQuery(databaseConnectionString, sql);

            // Exactly one row is required, so a name matching several quantities counts as a
            // failure.
            if (table != null && table.Columns.Contains(c_ColumnName_QuantityID) &&
                table.Rows.Count == 1)
            {
                object quantityIDObj = table.Rows[0][c_ColumnName_QuantityID];

                if (quantityIDObj != null)
                {
                    // Parsing the text tolerates int or smallint storage. Values outside the Int16
                    // range fail and leave quantityID at 0.
                    retVal = Int16.TryParse(quantityIDObj.ToString(), out quantityID);
                }
            }
            return retVal;
        }


        [Obsolete("This method is deprecated. Call the overload that uses a IDataStoreConnectionInfo parameter instead of the string parameter.")]
        public static bool GetSourceTimezoneID(string databaseConnectionString, int sourceID, out short timezoneID)
        {
            bool retVal = false;
            timezoneID = 0;

            string sql = String.Format("SELECT TimeZoneID FROM Source WHERE ID={0}", sourceID);

            DataTable result = SqlUtilities.ExecuteSelectQuery(databaseConnectionString, sql);

            if (result != null && result.Rows.Count == 1)
            {
                // The column is read by the TimeZoneID alias, which is shared with the source-list
                // constant. DBNull converts to empty text, so TryParse fails and the method
                // returns false.
                object value = result.Rows[0][c_SourceQuery2_TimeZoneID];
                if (value != null)
                {
                    if (Int16.TryParse(value.ToString(), out timezoneID))
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the timezone ID for a specified source ID.
        /// </summary>
        /// <param name="databaseConnectionInfo">IONEnterpriseDataStore database connection information.</param>
        /// <param name="sourceID">Source ID to get timezone ID for.</param>
        /// <param name="timezoneID">The timezone ID (out parameter).</param>
        /// <returns>True if success, false if method failed.</returns>
        public static bool GetSourceTimezoneID(IDataStoreConnectionInfo databaseConnectionInfo, int sourceID, out short timezoneID)
        {
            bool retVal = false;
            timezoneID = 0;

            string sql = String.Format("SELECT TimeZoneID FROM Source WHERE ID={0}", sourceID);
            DataTable result = SqlUtilities.ExecuteSelectQuery(databaseConnectionInfo, sql);

            if (result != null && result.Rows.Count == 1)
            {
                object value = result.Rows[0][c_SourceQuery2_TimeZoneID];
                if (value != null)
                {
                    if (Int16.TryParse(value.ToString(), out timezoneID))
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the active timezone prefix for the ION system being accessed, for each constituent database.
        /// </summary>
        /// <param name="ionDataDatabaseConnectionInfo">ION data database connection information.</param>
        /// <param name="checkIonNetworkDatabaseIfNeeded">Indicates whether to check the ION network database as needed.</param>
        /// <param name="ionNetworkDatabaseConnectionInfo">ION network database connection information.</param>
        /// <param name="isPrefixUtc">Indicates whether the prefix is a UTC prefix.</param>
        /// <param name="isPrefixGmt">Indicates whether the prefix is a GMT prefix.</param>
        /// <param name="prefix">The local prefix in ION at the moment.</param>
        public static void GetActiveTimeZoneNamePrefix(
            IDataStoreConnectionInfo ionDataDatabaseConnectionInfo,
            bool checkIonNetworkDatabaseIfNeeded,
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo,
            out bool isPrefixUtc,
            out bool isPrefixGmt,
            out string prefix)
        {
            // The order is data database first, then the network database only when that is
            // allowed, and finally "(UTC" as a default. prefix therefore always holds a value on
            // return.
            if (!GetActiveTimeZoneNamePrefixFromIONData(
                ionDataDatabaseConnectionInfo, out prefix, out isPrefixGmt, out isPrefixUtc))
            {
                if (!checkIonNetworkDatabaseIfNeeded || !GetActiveTimeZoneNamePrefixFromIONNetwork(
                    ionNetworkDatabaseConnectionInfo, out prefix, out isPrefixGmt, out isPrefixUtc))
                {
                    prefix = "(UTC";
                    isPrefixUtc = true;
                    isPrefixGmt = false;
                }
            }
        }

        /// <summary>
        /// Gets the prefix used for appending UTC datetime values from the ion enterprise database.
        /// </summary>
        /// <param name="ionDataDatabaseConnectionInfo">Connection to use.</param>
        /// <param name="prefix">the prefix text for the 'native' time zone of this ION install (i.e. (UTC, (GMT, (Australian)</param>
        /// <param name="isPrefixUtc">Indicates whether the prefix is a UTC prefix.</param>
        /// <param name="isPrefixGmt">Indicates whether the prefix is a GMT prefix.</param>
        /// <returns>True if success.</returns>
        private static bool GetActiveTimeZoneNamePrefixFromIONData(
            IDataStoreConnectionInfo ionDataDatabaseConnectionInfo,
            out string prefix,
            out bool isPrefixGmt,
            out bool isPrefixUtc)
        {
            bool success = false;
            prefix = String.Empty;
            isPrefixGmt = false;
            isPrefixUtc = false;

            // This takes the most common 4-character DisplayName prefix across all time zones, for
            // example "(UTC" when most rows read "(UTC-05:00) ...".
            DataTable prefixCounts = SqlUtilities.ExecuteSelectQuery(
                ionDataDatabaseConnectionInfo, 
                "SELECT TOP 1 SUBSTRING(DisplayName,1,4), COUNT(*) FROM TimeZone GROUP BY SUBSTRING(DisplayName,1,4) ORDER BY COUNT(*) DESC");

            if (prefixCounts != null && prefixCounts.Rows != null && prefixCounts.Rows.Count > 0 && !prefixCounts.Rows[0].IsNull(0))
            {
                string mostCommonPrefix = prefixCounts.Rows[0][0].ToString();

                if (!string.IsNullOrEmpty(mostCommonPrefix))
                {
                    // GMT is tested before UTC, so a prefix that satisfies both checks is reported
                    // as GMT.
                    if (IONTimeZoneBase.IsDisplayNamePrefixGMT(mostCommonPrefix, ref prefix))
                    {
                        isPrefixGmt = true;
                        success = true;
                    }
                    else if (IONTimeZoneBase.IsDisplayNamePrefixUTC(mostCommonPrefix, ref prefix))
                    {
                        isPrefixUtc = true;
                        success = true;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Gets the prefix used for appending UTC datetime values from the ion network database.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionInfo">Connection to use.</param>
        /// <param name="prefix">the prefix text for the 'native' time zone of this ION install (i.e. (UTC, (GMT, (Australian)</param>
        /// <param name="isPrefixUtc">Indicates whether the prefix is a UTC prefix.</param>
        /// <param name="isPrefixGmt">Indicates whether the prefix is a GMT prefix.</param>
        /// <returns>True if success.</returns>
        private static bool GetActiveTimeZoneNamePrefixFromIONNetwork(
            IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo,
            out string prefix,
            out bool isPrefixGmt,
            out bool isPrefixUtc)
        {
            bool success = false;
            prefix = string.Empty;
            isPrefixGmt = false;
            isPrefixUtc = false;

            DataTable prefixCounts = SqlUtilities.ExecuteSelectQuery(
                ionNetworkDatabaseConnectionInfo, 
                "SELECT TOP 1 SUBSTRING(DisplayName,1,4), COUNT(*) FROM SRC_TimeZone GROUP BY SUBSTRING(DisplayName,1,4) ORDER BY COUNT(*) DESC");

            if (prefixCounts != null && prefixCounts.Rows != null && prefixCounts.Rows.Count > 0 && !prefixCounts.Rows[0].IsNull(0))
            {
                string mostCommonPrefix = prefixCounts.Rows[0][0].ToString();

                if (!string.IsNullOrEmpty(mostCommonPrefix))
                {
                    if (IONTimeZoneBase.IsDisplayNamePrefixGMT(mostCommonPrefix, ref prefix))
                    {
                        isPrefixGmt = true;
                        success = true;
                    }
                    else if (IONTimeZoneBase.IsDisplayNamePrefixUTC(mostCommonPrefix, ref prefix))
                    {
                        isPrefixUtc = true;
                        success = true;
                    }
                }
            }

            return success;
        }

        public static bool GetAllTimezones(
            IDataStoreConnectionInfo databaseConnectionInfo, 
            out Dictionary<short, IONTimeZoneBase> timezonesByID,
            bool suppressExceptions)
        {
            bool success = true;
            timezonesByID = new Dictionary<short, IONTimeZoneBase>();

            //
            // <bugfix 127470 that partially fixes bug 127469>
            //
            DataTable timezoneRecords = SqlUtilities.ExecuteSelectQuery(databaseConnectionInfo, c_SqlQuery_GetAllTimezones);
            // This assumes the query returned a table. A null result would throw here regardless
            // of suppressExceptions.
            foreach (DataRow row in timezoneRecords.Rows)
            {
                object timeZoneIdObj = row["ID"];
                object displayNameObj = row["DisplayName"];

                if (timeZoneIdObj != null 
                    && timeZoneIdObj != DBNull.Value
                    && displayNameObj != null
                    && displayNameObj != DBNull.Value)
                {
                    // Duplicate IDs keep the first time zone. Rows with a NULL ID or NULL name are
                    // skipped.
                    short timeZoneId = short.Parse(timeZoneIdObj.ToString());
                    string timeZoneDisplayName = displayNameObj.ToString();

                    if (!timezonesByID.ContainsKey(timeZoneId))
                    {
                        //
                        // Can throw exceptions constructing the time zone object.
                        //
                        try
                        {
                            IONTimeZoneBase ionTimezoneObject = IONTimeZoneBase.GetTimeZone(timeZoneDisplayName);
                            
                            // Can throw exceptions.
                            timezonesByID.Add(timeZoneId, ionTimezoneObject);
                        }
                        catch
                        {
                            // When suppressed, the failing time zone is left out of the dictionary
                            // and success stays true. Otherwise the exception is rethrown, so the
                            // false assigned just before the throw is never returned.
                            if (!suppressExceptions)
                            {
                                success = false;
                                throw;
                            }
                        }
                    }
                }
            }
            //
            // </bugfix 127470 that partially fixes bug 127469>
            //
            return success;
        }

        //
        // The following code is used to compare the target revision number specified by the developer and compares that
        // number to the one present in the target database.
        //
        #region Start db schema revision check

        /// <summary>
        /// Returns the revision number for the ION Network schema defined in the database provided.
        /// </summary>
        /// <param name="databaseConnectionString">Connection to an ION Network database.</param>
        /// <returns>Field is Empty if failure.</returns>
        public static string GetIonNetworkRevisionInfo(string databaseConnectionString)
        {
            DataTable rTable = SqlUtilities.ExecuteSelectQuery(databaseConnectionString, 
                "SELECT Value FROM Registry WHERE Name = 'Revision'");
            string revValue = String.Empty;
            if (rTable.Rows.Count > 0 && !rTable.Rows[0].IsNull(0))
            {
                revValue = Convert.ToString(rTable.Rows[0][0], CultureInfo.InvariantCulture);
            }
            return revValue;
        }

        /// <summary>
        /// Returns the revision number for the ION Data schema defined in the database provided.
        /// </summary>
        /// <param name="databaseConnectionString">Connection to an ION Data database.</param>
        /// <returns>Field is Empty if failure.</returns>
        public static string GetIonDataRevisionInfo(string databaseConnectionString)
        {
            DataTable rTable = SqlUtilities.ExecuteSelectQuery(databaseConnectionString, 
                "SELECT Value FROM Registry WHERE Name = 'Revision'");
            string revValue = String.Empty;

            if (rTable.Rows.Count > 0 && !rTable.Rows[0].IsNull(0))
            {
                revValue = Convert.ToString(rTable.Rows[0][0], CultureInfo.InvariantCulture);
            }

            return revValue;
        }

        /// <summary>
        /// Compares target schema revision numbers for the IonData and IonNetwork databases against the
        /// database schema revision numbers retrieved from the databases.
        /// </summary>
        /// <param name="ionDataDatabaseConnectionString">IonData database connection to check.</param>
        /// <param name="ionNetworkDatabaseConnectionString">IonNetwrok database connection to check.</param>
        /// <param name="ionDataTargetRevisionNumber">The required target revision number specified by the developer for the IonData database schema.</param>
        /// <param name="ionNetworkTargetRevisionNumber">The required target revision number specified by the developer for the IonNetwork database schema.</param>
        /// <returns>boolean, indicating success or failure.</returns>
        public static bool IsDatabaseSchemaTargetRevisionOrLater(
            string ionDataDatabaseConnectionString, 
            string ionNetworkDatabaseConnectionString,
            double ionDataTargetRevisionNumber,
            double ionNetworkTargetRevisionNumber)
        {
            // Both databases must meet their targets; the network check runs only if the data check passes.
            return IsIonDataTargetRevisionOrLater(ionDataDatabaseConnectionString, ionDataTargetRevisionNumber) &&
                IsIonNetworkTargetRevisionOrLater(ionNetworkDatabaseConnectionString, ionNetworkTargetRevisionNumber);
        }

        /// <summary>
        /// Compares target schema revision numbers for the IonNetwork databases against the
        /// database schema revision numbers retrieved from the database.
        /// </summary>
        /// <param name="ionNetworkDatabaseConnectionString">IonNetwork database connection to check.</param>
        /// <param name="ionNetworkTargetRevisionNumber">The required target revision number specified by the developer for the IonNetwork database schema.</param>
        /// <returns>boolean, indicating success or failure.</returns>
        public static bool IsIonNetworkTargetRevisionOrLater(string ionNetworkDatabaseConnectionString, double ionNetworkTargetRevisionNumber)
        {
            bool retVal = false;

            string revValue = GetIonNetworkRevisionInfo(ionNetworkDatabaseConnectionString);

            if (!String.IsNullOrEmpty(revValue))
            {
                double convertedValue;

                // The revision is parsed with the invariant culture, so "14.0" parses as 14 on any
                // machine locale. Text that cannot be parsed counts as not meeting the target.
                retVal = Double.TryParse(revValue, NumberStyles.Any, CultureInfo.InvariantCulture, out convertedValue) && convertedValue >= ionNetworkTargetRevisionNumber;
            }

            return retVal;
        }

        /// <summary>
        /// Compares a target schema revision number for an IonData database against the 
        /// database schema revision number retrieved from the database.
        /// </summary>
        /// <param name="ionDataDatabaseConnectionString">IonData database connection to check.</param>
        /// <param name="ionDataTargetRevisionNumber">The required target revision number specified by the developer for the IonData database schema.</param>
        /// <returns>boolean, indicating success or failure.</returns>
        public static bool IsIonDataTargetRevisionOrLater(string ionDataDatabaseConnectionString, double ionDataTargetRevisionNumber)
        {
            bool retVal = false;

            string revValue = GetIonDataRevisionInfo(ionDataDatabaseConnectionString);

            if (!String.IsNullOrEmpty(revValue))
            {
                double convertedValue;

                retVal = Double.TryParse(revValue, NumberStyles.Any, CultureInfo.InvariantCulture, out convertedValue) && convertedValue >= ionDataTargetRevisionNumber;
            }

            return retVal;
        }

        #endregion End db schema revision check

        public static bool GetUnitNameFromTripleStore(
            IDataStoreConnectionInfo tripleStoreDatabaseConnectionInfo,
            short measurementID,
            out string prefixAndUnitName)
        {
            bool isUnitSuccess = false;
            prefixAndUnitName = string.Empty;

            const string unitNameColumnName = "PrefixAndUnit";
            // {0} is the measurement ID, used twice in the script, and {1} is the alias for the
            // result column. The script returns NULL when neither a prefix nor a unit is found.
            // When both exist it returns them concatenated, for example "giga" + "joule" gives
            // "gigajoule".
            string command = string.Format(c_SqlCommandText_GetMeasurementPrefixAndUnitFromTripleStore, measurementID, unitNameColumnName);

            DataTable unitValueTable = SqlUtilities.ExecuteSelectQuery(tripleStoreDatabaseConnectionInfo, command);

            if (unitValueTable != null
                && unitValueTable.Columns.Contains(unitNameColumnName)
                && unitValueTable.Rows.Count == 1)
            {
                object unitValueObj = unitValueTable.Rows[0][unitNameColumnName];

                if (unitValueObj != null && !unitValueObj.Equals(DBNull.Value))
                {
                    prefixAndUnitName = unitValueObj.ToString();
                    isUnitSuccess = true;
                }
            }

            return isUnitSuccess;
        }

        /// <summary>
        /// Gets an IONEnterpriseQuantity, identified by the quantity name given.
        /// </summary>
        /// <param name="databaseConnectionString">IONEnterprise database connection string.</param>
        /// <param name="quantityName">Quantity name to lookup.</param>
        /// <returns>IONEnterpriseQuantity object if success, throws exception on failure.</returns>
        public static Classification.IONEnterpriseQuantity GetQuantityByName(string databaseConnectionString, string quantityName)
        {
            Classification.IONEnterpriseQuantity quantity;
            short quantityID;

            // An empty or null name, or a failed lookup, throws rather than returning null.
            if (quantityName != null && quantityName != String.Empty &&
                GetQuantityIDByQuantityName(databaseConnectionString, quantityName, out quantityID))
            {
                quantity = new Classification.IONEnterpriseQuantity(quantityID, quantityName);
            }
            else
            {
                throw new ApplicationException(loc_ExceptionMsg_InvalidQuantityName);
            }

            return quantity;
        }

        /// <summary>
        /// Gets the default channel label for a given quantity ID.
        /// </summary>
        /// <param name="databaseConnectionInfo">IONEnterpriseDataStore connection string.</param>
        /// <param name="quantityID">Quantity ID to lookup.</param>
        /// <param name="channelLabel">Default channel label, or null if failure.</param>
        /// <returns>True if success, false on failure.</returns>
        public static bool GetChannelLabelFromQuantityID(IDataStoreConnectionInfo databaseConnectionInfo, int quantityID, out string channelLabel)
        {
            string sql = String.Format(c_SqlQueryFormat_ChannelNameByQuantityID,
                quantityID);
            
            // The "as string" cast turns a NULL or non-text label into null, and the method then
            // reports failure.
            channelLabel = (SqlUtilities.ExecuteScalarQuery(databaseConnectionInfo, sql)) as string;

            return !String.IsNullOrEmpty(channelLabel);
        }
        #endregion Public methods
    }
}
