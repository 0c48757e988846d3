/*
 * Maps a quantity to the DataSourceRepresentation of a PmeTopic, found by the quantity's numeric
 * ResourceID in a topic table loaded from a database. Callers fill ConnectionInfoByName, then call
 * InitQuantityNameMapper, then MapQuantityName. Loading happens only when ConnectionInfoByName
 * holds a non-null entry under CommonConnectionKeys.PmeApplicationModulesDatabaseConnectionString.
 * Until loading succeeds, every lookup returns false.
 */
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using System.Collections.Generic;
using System.Globalization;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.IONEnterprise.Common.NameMappers
{
    public class PdmTopicToQuantityNameMapper : IQuantityNameMapperWithInitialization, IConnectionInfoByName
    {
        /// <summary>
        /// Topic table keyed by id; null until a load succeeds, after which InitQuantityNameMapper
        /// does nothing.
        /// </summary>
        private IDictionary<long, PmeTopic> _databaseTopicEntries;

        public PdmTopicToQuantityNameMapper()
        {
            ConnectionInfoByName = new Dictionary<string, IDataStoreConnectionInfo>();
        }

        public void InitQuantityNameMapper()
        {
            // Once loaded, the table is never reloaded; if the connection entry was missing, the
            // table stays null and a later call tries again.
            if (_databaseTopicEntries != null)
                return;

            // Cleared here so that only the check below can set it.
            TopicLookupConnectionInfo = null;

            if (AreAllRequiredParametersAvailable())
            {
                _databaseTopicEntries = IONEnterpriseUtilities.GetAllPmeTopics(TopicLookupConnectionInfo, IonDataConnectionString, isLookupDataSourceBusTopicInfoEnabled: true, isLookupQuantityInfoEnabled: true);
            }
        }

        /// <summary>
        /// Returns false with an empty name when the table is not loaded, quantity is null,
        /// ResourceID does not parse, or the entry is missing or null. NumberStyles.Number accepts
        /// separators, so "1,234" looks up 1234. A whitespace-only representation returns false but
        /// is still written to endQuantityName. scalingFactor is 1.0 on every path.
        /// </summary>
        public bool MapQuantityName(DataResource quantity, out string endQuantityName, out double scalingFactor)
        {
            bool quantityFound = false;
            endQuantityName = string.Empty;
            scalingFactor = 1.0;

            long resourceId;
            if (_databaseTopicEntries != null && quantity != null &&
                long.TryParse(quantity.ResourceID, NumberStyles.Number, CultureInfo.InvariantCulture, out resourceId) &&
                _databaseTopicEntries.ContainsKey(resourceId) && _databaseTopicEntries[resourceId] != null)
            {
                var entry = _databaseTopicEntries[resourceId];
                endQuantityName = entry.DataSourceRepresentation;

                quantityFound = !string.IsNullOrWhiteSpace(endQuantityName);
            }

            return quantityFound;
        }

        public IDictionary<string, IDataStoreConnectionInfo> ConnectionInfoByName { get; private set; }

        private IDataStoreConnectionInfo TopicLookupConnectionInfo { get; set; }
        private string IonDataConnectionString { get; set; }

        /// <summary>
        /// Returns true only when the named entry exists and is non-null, and stores that entry in
        /// TopicLookupConnectionInfo as a side effect.
        /// </summary>
        private bool AreAllRequiredParametersAvailable()
        {
            bool returnSuccess = false;

            bool returnTopicLookupConnectionInfoSuccess = false;

            if (ConnectionInfoByName != null && ConnectionInfoByName.ContainsKey(CommonConnectionKeys.PmeApplicationModulesDatabaseConnectionString) &&
                ConnectionInfoByName[CommonConnectionKeys.PmeApplicationModulesDatabaseConnectionString] != null)
            {
                TopicLookupConnectionInfo = ConnectionInfoByName[CommonConnectionKeys.PmeApplicationModulesDatabaseConnectionString];

                returnTopicLookupConnectionInfoSuccess = true;
            }

            returnSuccess = returnTopicLookupConnectionInfoSuccess;

            return returnSuccess;
        }
        
    }
}
