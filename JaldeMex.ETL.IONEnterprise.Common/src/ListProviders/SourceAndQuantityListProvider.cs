/*
 * Builds lists of DataResource and SQData objects from IONEnterpriseDAO query results for sources,
 * quantities and source/quantity pairs. Each method makes one DAO call, walks the returned list or
 * DataTable, skips entries whose key columns are null, and turns numeric ids into strings stored
 * as ResourceID. The pair methods emit one SQData per qualifying row, in row order, without
 * merging duplicates. The 70AndLater pair overload that takes a flag either reads the pair-record
 * table or falls back to the overload that reads pairs with data. All methods are static and share
 * no state between calls.
 */
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.IONEnterprise.Common.ListProviders
{
    public class SourceAndQuantityListProvider
    {
        /// <summary>
        /// Metadata key under which GetDistinctSources stores each source's Description; public so
        /// readers of ResourceMetaDataDictionary can use the same key.
        /// </summary>
        public const string c_SourceDescription = "SourceDescription";
        /// <summary>
        /// Metadata key for the source display name, added only when that name is non-empty, so
        /// readers must check for the key before using it.
        /// </summary>
        public const string c_SourceDisplayName = "DisplayName";
        /// <summary>
        /// Quantity id column read by both associated-quantity lookups.
        /// </summary>
        private const string CColumnName_AssociatedQuantityLookup_QuantityID = "QuantityID";
        /// <summary>
        /// Quantity name column returned by the 70AndLater associated-quantity query.
        /// </summary>
        private const string CColumnName_AssociatedQuantityLookup_Name70 = "Name";
        /// <summary>
        /// Quantity name column for the 60sp1AndEarlier lookup; the 70AndLater pair-record loop
        /// also reads quantity names through this constant.
        /// </summary>
        private const string CColumnName_AssociatedQuantityLookup_Name60sp1 = "QuantityName";

        #region Sources

        /// <summary>
        /// Passes false for isTargetPme72OrLater, which is forwarded unchanged to
        /// IONEnterpriseDAO.GetSourceList.
        /// </summary>
        public static List<DataResource> GetDistinctSources(IDataStoreConnectionInfo connectionInfo)
        {
            return GetDistinctSources(connectionInfo, false);
        }

        /// <summary>
        /// Returns one DataResource per source from GetSourceList, in list order, so an empty
        /// source list gives an empty result.
        /// </summary>
        public static List<DataResource> GetDistinctSources(IDataStoreConnectionInfo connectionInfo, bool isTargetPme72OrLater)
        {
            var ionDataSources = new List<DataResource>();

            List<IONEnterpriseSource> sourceList = IONEnterpriseDAO.GetSourceList(connectionInfo, isTargetPme72OrLater);

            foreach (IONEnterpriseSource newIONEnterpriseSource in sourceList)
            {
                // The constructor takes name, namespace, id and type in that order, the same order
                // the pair methods use.
                DataResource dataResource = new DataResource(newIONEnterpriseSource.SourceName, newIONEnterpriseSource.SourceNamespace, newIONEnterpriseSource.SourceID.ToString(), newIONEnterpriseSource.SourceType);
                
                // Description is added even when it is null or empty, so this key is present on
                // every source built here.
                dataResource.ResourceMetaDataDictionary.Add(c_SourceDescription, newIONEnterpriseSource.Description);

                string displayName = newIONEnterpriseSource.SourceDisplayName;
                if (!string.IsNullOrEmpty(displayName))
                {
                    dataResource.ResourceMetaDataDictionary.Add(c_SourceDisplayName, displayName);
                }

                ionDataSources.Add(dataResource);
            }

            return ionDataSources;
        }

        #endregion

        #region Quantities

        /// <summary>
        /// Returns one DataResource per name/id entry from GetQuantities, in the dictionary's key
        /// order, with the short id turned into text.
        /// </summary>
        public static List<DataResource> GetDistinctQuantities(IDataStoreConnectionInfo connectionInfo)
        {
            var ionDataQuantities = new List<DataResource>();

            IDictionary<string, short> quantityNameAndIdDict = IONEnterpriseDAO.GetQuantities(connectionInfo);

            // Entries that NullChecking.IsAnyNull rejects, given the name and the id text, are
            // left out of the result.
            foreach (string quantityName in quantityNameAndIdDict.Keys)
            {
                //                  Support Super IED quantity mapping
                if (!NullChecking.IsAnyNull(true, quantityName, quantityNameAndIdDict[quantityName].ToString()))
                {
                    DataResource dataResource = new DataResource(quantityName);
                    // Only the name goes to the constructor, so the id is set afterwards; an entry
                    // with id 12 gets ResourceID "12".
                    dataResource.ResourceID = quantityNameAndIdDict[quantityName].ToString();
                    ionDataQuantities.Add(dataResource);
                }
            }

            return ionDataQuantities;
        }

        #endregion

        #region SQD Pairs and associated method(s)


        /// <summary>
        /// Returns one SQData per row whose SourceID, QuantityID, SourceName and
        /// QuantityStandardName are all non-null; namespace and type are left empty on both
        /// resources.
        /// </summary>
        public static List<SQData> GetRecommendedSourceQuantityPairs60AndEarlier(IDataStoreConnectionInfo databaseConnectionInfo)
        {
            // Both values go straight to the DAO query, which decides how they limit the rows
            // returned.
            bool useAllTimeRange = true;
            int    timeRangeInSeconds = 30000;

            DataTable SourceQuantityTable = IONEnterpriseDAO.GetSourceQuantityPairsWithData60AndEarlier(databaseConnectionInfo, useAllTimeRange, timeRangeInSeconds);

            IDictionary<int, DataResource> uniqueSourcesDictionary = new Dictionary<int, DataResource>();
            List<SQData> uniqueSQPairsInList = new List<SQData>();
            // A null table yields an empty list rather than an exception.
            if (SourceQuantityTable != null)
            {
                foreach (DataRow sqRow in SourceQuantityTable.Rows)
                {
                    // Together with the nested check below, this requires all four columns to be
                    // non-null; rows failing either check are skipped silently.
                    if (!sqRow.IsNull("SourceID") && !sqRow.IsNull("QuantityID") && !sqRow.IsNull("SourceName"))
                    {
                        if (!sqRow.IsNull("QuantityStandardName"))
                        {
                            // The direct unboxing casts require SourceID to be stored as int and
                            // QuantityID as short; any other column type throws
                            // InvalidCastException.
                            int sourceId = (int) sqRow["SourceID"]; //Overkill in-depth code expected unique by query results
                            string sourceName = Convert.ToString(sqRow["SourceName"], CultureInfo.InvariantCulture);

                            short quantityId = (short)sqRow["QuantityID"]; //Overkill in-depth code expected unique by query results
                            string quantityName = Convert.ToString(sqRow["QuantityStandardName"], CultureInfo.InvariantCulture);

                            //Check if source id already exists within dictionary
                            DataResource source = uniqueSourcesDictionary.ContainsKey(sourceId) ? uniqueSourcesDictionary[sourceId] : new DataResource(sourceName, string.Empty, Convert.ToString(sourceId, CultureInfo.InvariantCulture), string.Empty);
                            // A quantity object is created for every row, so two rows with the
                            // same quantity id yield two separate DataResource instances. The
                            // source is taken from uniqueSourcesDictionary when its id is there,
                            // otherwise built new with empty namespace and type.
                            DataResource quantity = new DataResource(quantityName, string.Empty, Convert.ToString(quantityId, CultureInfo.InvariantCulture), string.Empty);

                            // Pairs are not deduplicated, so repeated rows in the table appear
                            // repeatedly in the list.
                            uniqueSQPairsInList.Add(new SQData(source, quantity));
                        }
                    }
                }
            }

            return uniqueSQPairsInList;
        }

        /// <summary>
        /// Keeps rows with non-null Name and QuantityID and maps each to DataResource(name, "", id,
        /// ""); a row with Name "Vln a" and QuantityID 7 gives ResourceName "Vln a" and ResourceID
        /// "7".
        /// </summary>
        public static List<DataResource> GetAssociatedQuantities70AndLater(
            string ionDataConnectionString, int sourceId)
        {
            var quantities = new List<DataResource>();
            var quantityDataTable = IONEnterpriseDAO.GetAssociatedQuantities70AndLater(ionDataConnectionString, sourceId);

            // A null or empty table returns an empty list.
            if (quantityDataTable != null && quantityDataTable.Rows.Count > 0)
            {
                // The query is deferred, so the string and short casts run during AddRange; a
                // column of another type throws there.
                var quantityRows = from DataRow row 
                                   in quantityDataTable.Rows 
                                   where !row.IsNull(CColumnName_AssociatedQuantityLookup_Name70) && !row.IsNull(CColumnName_AssociatedQuantityLookup_QuantityID) 
                                   select new { row, name = (string)row[CColumnName_AssociatedQuantityLookup_Name70] } into rowAndName
                                    select new { rowAndName, quantityId = ((short)rowAndName.row[CColumnName_AssociatedQuantityLookup_QuantityID])};
                
                quantities.AddRange(from quantityRow in quantityRows
                                    select new DataResource(quantityRow.rowAndName.name, string.Empty, quantityRow.quantityId.ToString(CultureInfo.InvariantCulture), string.Empty));
            }
            
            return quantities;
        }

        /// <summary>
        /// Same shape as the 70AndLater lookup, but the name is read from the QuantityName column
        /// that this query returns.
        /// </summary>
        public static List<DataResource> GetAssociatedQuantities60sp1AndEarlier(
            string ionDataConnectionString, int sourceId)
        {
            var quantities = new List<DataResource>();
            var quantityDataTable = IONEnterpriseDAO.GetAssociatedQuantities60sp1AndEarlier(ionDataConnectionString, sourceId);

            if (quantityDataTable != null && quantityDataTable.Rows.Count > 0)
            {
                var quantityRows = from DataRow row
                                   in quantityDataTable.Rows
                                   where !row.IsNull(CColumnName_AssociatedQuantityLookup_Name60sp1) && !row.IsNull(CColumnName_AssociatedQuantityLookup_QuantityID)
                                   select new { row, name = (string)row[CColumnName_AssociatedQuantityLookup_Name60sp1] } into rowAndName
                                   select new { rowAndName, quantityId = ((short)rowAndName.row[CColumnName_AssociatedQuantityLookup_QuantityID]) };

                quantities.AddRange(from quantityRow in quantityRows
                                    select new DataResource(quantityRow.rowAndName.name, string.Empty, quantityRow.quantityId.ToString(CultureInfo.InvariantCulture), string.Empty));
            }

            return quantities;
        }

        /// <summary>
        /// Will return recommended IDs if Source Quantity table is enabled (and exists).  If not, it will return the source quantity pairs that have data
        /// </summary>
        public static List<SQData> GetRecommendedSourceQuantityPairs70AndLater(IDataStoreConnectionInfo connectionInfo, bool isUseSourceQuantityTableEnabled)
        {
            // Passes isUseDisplayNameEnabled as false, so sources from the pair-record table are
            // always named by SourceName and never by SourceDisplayName.
            return GetRecommendedSourceQuantityPairs70AndLater(connectionInfo, isUseSourceQuantityTableEnabled, false);
        }

        /// <summary>
        /// When isUseSourceQuantityTableEnabled is true, pairs come from the pair-record table;
        /// otherwise the method uses the overload that reads pairs with data, and the display-name
        /// flag has no effect.
        /// </summary>
        private static List<SQData> GetRecommendedSourceQuantityPairs70AndLater(IDataStoreConnectionInfo connectionInfo, bool isUseSourceQuantityTableEnabled, bool isUseDisplayNameEnabled)
        {
            List<SQData> uniqueSQPairsInList = new List<SQData>();
            
            IDictionary<int, DataResource> uniqueSourcesDictionary = new Dictionary<int, DataResource>();

            if (isUseSourceQuantityTableEnabled)
            {
                DataTable SourceQuantityTable;

                SourceQuantityTable = IONEnterpriseDAO.GetSourceQuantityPairRecords70AndLater(connectionInfo);

                if (SourceQuantityTable != null)
                {
                    // Rows are read only if both SourceID and QuantityID columns exist, otherwise
                    // the result is empty. SourceName, SourceTypeName, SourceNamespace,
                    // QuantityName and SourceDisplayName are read without this check, so any of
                    // them missing makes the DataRow indexer throw.
                    if (DataTransformationUtilities.IsAnyColumnMissing(SourceQuantityTable, new[] { "SourceID", "QuantityID" }) == false)
                    {
                        foreach (DataRow sqRow in SourceQuantityTable.Rows)
                        {
                            // Only the two id columns are null-checked. A DBNull in SourceName,
                            // SourceTypeName, SourceNamespace or QuantityName becomes an empty
                            // string through Convert.ToString.
                            if (sqRow != null && !sqRow.IsNull("SourceID") && !sqRow.IsNull("QuantityID"))
                            {
                                int sourceId = (int) sqRow["SourceID"];
                                // The value is unboxed as Int16 and then widened to int, so the
                                // column must hold a short.
                                int quantityId = (Int16) sqRow["QuantityID"];

                                string sourceName = Convert.ToString(sqRow["SourceName"], CultureInfo.InvariantCulture);
                                // A null display name becomes empty so the name falls back to
                                // SourceName. With isUseDisplayNameEnabled true, a row with
                                // SourceDisplayName "Main" and SourceName "Meter1" gives a source
                                // named "Main".
                                string sourceDisplayName = sqRow.IsNull("SourceDisplayName") ? string.Empty : Convert.ToString(sqRow["SourceDisplayName"], CultureInfo.InvariantCulture);
                                string sourceType = Convert.ToString(sqRow["SourceTypeName"], CultureInfo.InvariantCulture);
                                string sourceNamespace = Convert.ToString(sqRow["SourceNamespace"], CultureInfo.InvariantCulture);

                                string quantityName = Convert.ToString(sqRow[CColumnName_AssociatedQuantityLookup_Name60sp1], CultureInfo.InvariantCulture);

                                //display name should be enabled through GE mapping
                                string tempSourceName = !isUseDisplayNameEnabled || string.IsNullOrEmpty(sourceDisplayName) ? sourceName : sourceDisplayName;

                                //Check if source id already exists within dictionary
                                //If so, use that source if not create new source
                                DataResource source = uniqueSourcesDictionary.ContainsKey(sourceId) ? uniqueSourcesDictionary[sourceId] : new DataResource(tempSourceName, sourceNamespace, Convert.ToString(sourceId, CultureInfo.InvariantCulture), sourceType);
                                // Quantities from this table carry only name and id, with
                                // namespace and type left empty.
                                DataResource quantity = new DataResource(quantityName, string.Empty, Convert.ToString(quantityId, CultureInfo.InvariantCulture), string.Empty);
                            
                                uniqueSQPairsInList.Add(new SQData(source, quantity));
                            }
                        }
                    }
                }
            }
            else
            {
                // The fallback replaces the empty list created above.
                uniqueSQPairsInList = GetRecommendedSourceQuantityPairs70AndLater(connectionInfo);
            }

            return uniqueSQPairsInList;
        }
        
        /// <summary>
        /// Gets the source quantity pair combinations that have data in a specific database.
        /// </summary>       
        public static List<SQData> GetRecommendedSourceQuantityPairs70AndLater(IDataStoreConnectionInfo connectionInfo)
        {
            // Unlike the pair-record path, this one reads the type from a column named SourceType
            // and skips any row where SourceID, QuantityID, SourceName, QuantityStandardName,
            // SourceType or SourceNamespace is null.
            DataTable SourceQuantityTable = IONEnterpriseDAO.GetSourceQuantityPairsWithData70AndLater(connectionInfo);

            IDictionary<int, DataResource> uniqueSourcesDictionary = new Dictionary<int, DataResource>();
            List<SQData> uniqueSQPairsInList = new List<SQData>();
            if (SourceQuantityTable != null)
            {
                foreach (DataRow sqRow in SourceQuantityTable.Rows)
                {
                    if (!sqRow.IsNull("SourceID") && !sqRow.IsNull("QuantityID") && !sqRow.IsNull("SourceName") && !sqRow.IsNull("QuantityStandardName"))
                    {
                        if(!sqRow.IsNull("SourceType") && !sqRow.IsNull("SourceNamespace"))
                        {
                            int sourceId = (int) sqRow["SourceID"];
                            string sourceName = Convert.ToString(sqRow["SourceName"], CultureInfo.InvariantCulture);
                            string sourceType = Convert.ToString(sqRow["SourceType"], CultureInfo.InvariantCulture);
                            string sourceNamespace = Convert.ToString(sqRow["SourceNamespace"], CultureInfo.InvariantCulture);

                            // Unboxed as Int16, so QuantityID must be a short column here too.
                            short quantityId = (Int16) sqRow["QuantityID"];
                            string quantityName = Convert.ToString(sqRow["QuantityStandardName"], CultureInfo.InvariantCulture);

                            //Check if source id already exists within dictionary
                            DataResource source = uniqueSourcesDictionary.ContainsKey(sourceId) ? uniqueSourcesDictionary[sourceId] : new DataResource(sourceName, sourceNamespace, Convert.ToString(sourceId, CultureInfo.InvariantCulture), sourceType);
                            DataResource quantity = new DataResource(quantityName, string.Empty, Convert.ToString(quantityId, CultureInfo.InvariantCulture), string.Empty);
                            
                            // Each qualifying row adds one pair; a source with several quantities
                            // appears in several pairs.
                            uniqueSQPairsInList.Add(new SQData(source, quantity));
                        }
                    }
                }
            }

            return uniqueSQPairsInList;
        }
        #endregion
    }
}
