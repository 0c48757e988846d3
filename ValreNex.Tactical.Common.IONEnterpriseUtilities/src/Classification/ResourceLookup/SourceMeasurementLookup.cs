/*
 * Builds a map from mapping keys to ION source/measurement ID pairs by querying the ION_Network
 * database, and gathers source and measurement names along the way. Callers fill
 * ResourceMappingLookupParameters with a connection string, a mapping-key provider, an IP address
 * and a unit ID, then call LookupLoadPairByMappingKey. That method reads the parameters and runs
 * LookupLogicalDeviceMappings. It stores the results under "Results" in
 * ResourceMappingLookupResults. The lookup tests the connection, finds the devices matching the
 * unit ID and IP address, and loads each device's measurement address rows. It asks the provider
 * for a key per row and groups the pairs under those keys. The two static overloads follow the
 * same steps and differ only in taking a connection string or an IDataStoreConnectionInfo.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using ValreNex.Tactical.Common.DataUtilities;
using System.Globalization;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification.ResourceLookup
{
    /// <summary>
    /// Implementations decide the mapping key for one measurement address row. Returning false
    /// makes the lookup skip that row.
    /// </summary>
    public interface IIonSQPairMappingKeyProvider
    {
        bool GetMappingKey(out int mappingKey, System.Data.DataRow measurementAddressRow, string lookupKeyForMeasurementIDColumn, string ionHandleColumnName, string ionSourceIdColumnName);
    }

    public class SourceMeasurementLookup : ILoadPairLookup, ILoadPairLookupByMappingKey, IResourceMappingLookupParameters, IResourceMappingLookupResults
    {
        /// <summary>
        /// The parameters must be in ResourceMappingLookupParameters before this is called. Missing
        /// string parameters reach the lookup as empty strings, and a missing provider as null. The
        /// returned success object is the one the lookup produced: (false, false) with a log
        /// message on a failed connection, otherwise (true, true).
        /// </summary>
        public ILoadPairLookupSuccess LookupLoadPairByMappingKey()
        {
            string ionNetworkConnectionString;
            IIonSQPairMappingKeyProvider mappingKeyProvider;
            string siteIPAddress;
            string modbusUnitID;
            GatherParametersForLookup(out ionNetworkConnectionString, out mappingKeyProvider, out siteIPAddress, out modbusUnitID );

            ILoadPairLookupSuccess loadPairLookupConnectSuccess = new LoadPairLookupSuccess( true, true);
            //put results in a place we can get to later
            SourceMeasurementMappingLookupResults results = LookupLogicalDeviceMappings( ionNetworkConnectionString, mappingKeyProvider, siteIPAddress, modbusUnitID, out loadPairLookupConnectSuccess );

            // The dictionary is created on the first call. Later calls overwrite the "Results"
            // entry, so only the latest lookup is kept.
            const string resultsName = "Results";
            if (ResourceMappingLookupResults == null)
            {
                ResourceMappingLookupResults = new Dictionary<string, object>();
            }
            if (!ResourceMappingLookupResults.ContainsKey(resultsName))
            {
                ResourceMappingLookupResults.Add( resultsName, results );
            }
            else
            {
                ResourceMappingLookupResults[resultsName] = results;
            }

            return loadPairLookupConnectSuccess;
        }

        private bool m_IsLookupLoadPairFeatureEnabled;
        public bool IsLookupLoadPairFeatureEnabled
        {
            get
            {
                return m_IsLookupLoadPairFeatureEnabled;
            }
            set
            {
                m_IsLookupLoadPairFeatureEnabled = value;
            }
        }

        /// <summary>
        /// Reads four parameters: "IonNetworkDatabaseConnectionString",
        /// "IonSQPairMappingKeyProvider", "IPAddress" and "UnitID". The provider stays null when
        /// its key is missing or when its value is not an IIonSQPairMappingKeyProvider, because of
        /// the "as" cast.
        /// </summary>
        private void GatherParametersForLookup(out string ionNetworkConnectionString, out IIonSQPairMappingKeyProvider mappingKeyProvider, out string siteIPAddress, out string modbusUnitID)
        {
            string key = "IonNetworkDatabaseConnectionString";
            ionNetworkConnectionString = GetStringResourceMappingLookupParameter(key);

            mappingKeyProvider = null;
            key = "IonSQPairMappingKeyProvider";
            if (ResourceMappingLookupParameters.ContainsKey(key))
            {
                mappingKeyProvider = GetResourceMappingLookupParameter(key) as IIonSQPairMappingKeyProvider;
            }

            siteIPAddress = GetStringResourceMappingLookupParameter("IPAddress");

            modbusUnitID = GetStringResourceMappingLookupParameter("UnitID");
        }

        /// <summary>
        /// Converts with the invariant culture, so a numeric UnitID such as 1 becomes "1" whatever
        /// the machine locale. A missing or null parameter yields an empty string.
        /// </summary>
        private string GetStringResourceMappingLookupParameter(string name)
        {
            string result = string.Empty;
            object obj = GetResourceMappingLookupParameter(name);
            if (obj != null)
            {
                result = (obj != null ? Convert.ToString(obj, CultureInfo.InvariantCulture) : string.Empty);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the parameter dictionary is null, the name is null or empty, or the
        /// key is not present.
        /// </summary>
        private object GetResourceMappingLookupParameter(string name)
        {
            object result = null;
            if (ResourceMappingLookupParameters != null && ((!string.IsNullOrEmpty(name) && (ResourceMappingLookupParameters.ContainsKey(name)))))
            {
                result = ResourceMappingLookupParameters[name];
            }
            return result;
        }

        /// <summary>
        /// Only the parameter dictionary is created here; ResourceMappingLookupResults stays null
        /// until the first lookup stores into it.
        /// </summary>
        public SourceMeasurementLookup()
        {
            this.ResourceMappingLookupParameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets a connection string builder from the connection info. It tests the builder alone
        /// when no credentials are given, and together with the credentials otherwise.
        /// </summary>
        private static bool TestConnection(IDataStoreConnectionInfo connectionInfo)
        {
            var builder = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(connectionInfo);

            return (connectionInfo.Credentials == null) ? SqlUtilities.TestConnectionString(builder) : SqlUtilities.TestConnectionString(builder, connectionInfo.Credentials);
        }

        [Obsolete("This method is deprecated. Call the overload that uses a IDataStoreConnectionInfo parameter instead of the string parameter.")]
        public static SourceMeasurementMappingLookupResults LookupLogicalDeviceMappings(string ionNetworkConnectionString, IIonSQPairMappingKeyProvider mappingKeyProvider, string siteIPAddress, string modbusUnitID, out ILoadPairLookupSuccess loadPairLookupSuccess)
        {
            // The result reports success unless the connection test below fails. Rows skipped
            // later do not change it.
            loadPairLookupSuccess = new LoadPairLookupSuccess(true, true);

            SourceMeasurementMappingLookupResults results = new SourceMeasurementMappingLookupResults();

            // On a failed connection the method returns empty results before running any query.
            if (!SqlUtilities.TestConnectionString(ionNetworkConnectionString))
            {
                loadPairLookupSuccess = new LoadPairLookupSuccess(false, false);
                loadPairLookupSuccess.LogMessage = "Could not connect to ION_Network database.";
                return results;
            }

            System.Data.DataTable ionNetworkDevices = IONNetworkDAO.GetIonNetworkDevicesByDeviceAddressAndGateAddress(ionNetworkConnectionString, modbusUnitID, siteIPAddress);

            string deviceNameColumn;
            string lookupKeyForSourceIDColumn;
            string lookupKeyForMeasurementIDColumn;
            string lookupKeyForSegment1Column;
            string modbusAddressColumn;
            GetColumnNameInfo(out deviceNameColumn, out lookupKeyForSourceIDColumn, out lookupKeyForMeasurementIDColumn, out lookupKeyForSegment1Column, out modbusAddressColumn);

            // No device table means empty results that are still reported as a success.
            if (ionNetworkDevices == null)
            {
                return results;
            }

            foreach (System.Data.DataRow dr in ionNetworkDevices.Rows)
            {
                // Devices with a null or empty name are skipped, because the address lookup below
                // works by device name.
                if (dr.IsNull(deviceNameColumn))
                {
                    continue;
                }

                string deviceName = dr[deviceNameColumn].ToString();
                if (string.IsNullOrEmpty(deviceName))
                {
                    continue;
                }

                // One address query runs per named device. Source and measurement name queries
                // then run per row.
                System.Data.DataTable deviceLoadPairsTable = IONNetworkDAO.GetIASMeasurementAddressInfoByDeviceName(ionNetworkConnectionString, deviceName);

                string sourceIDColumnName;
                string measIDColumnName;
                string segment1ColumnName;
                // The real column names come from the table's extended properties, looked up under
                // the keys "SourceID", "MeasurementID" and "Segment1".
                GetColumnNamesFromExtendedProperties(deviceLoadPairsTable, lookupKeyForSourceIDColumn, lookupKeyForMeasurementIDColumn, lookupKeyForSegment1Column, out sourceIDColumnName, out measIDColumnName, out segment1ColumnName);

                deviceLoadPairsTable.Columns.Add(modbusAddressColumn, typeof(System.Int32));

                // This check runs inside the device loop. A null provider therefore throws only
                // once a named device is found; with no such device the method returns empty
                // results without an error.
                if (mappingKeyProvider == null)
                {
                    throw new ApplicationException("Mapping Key Provider was null.");
                }

                foreach (System.Data.DataRow dr2 in deviceLoadPairsTable.Rows)
                {
                    int mappingKey;
                    // The provider receives the lookup key "MeasurementID" (not the resolved
                    // column name), the literal column name "IONHandle" and the resolved source ID
                    // column name.
                    if( !mappingKeyProvider.GetMappingKey( out mappingKey, dr2, lookupKeyForMeasurementIDColumn, "IONHandle", sourceIDColumnName ) )
                    {
                        continue;
                    }

                    // These casts expect the source id stored as Int32 and the measurement id as
                    // Int16. A row with a DBNull source id is skipped; another DBNull value or
                    // another type throws here.
                    if (dr2.IsNull(sourceIDColumnName))
                        continue;

                    Int32 sourceID = (Int32)dr2[sourceIDColumnName];
                    Int32 measurementID = Convert.ToInt32((short)dr2[measIDColumnName]);
                    SourceIDMeasurementIDPair sourceIDAndMeasurementIDPair = new SourceIDMeasurementIDPair(sourceID, measurementID);

                    // Pairs are grouped by the provider's key, and duplicates are kept. For
                    // example, two rows with key 7 giving (12, 3) and (12, 4) end up as [(12, 3),
                    // (12, 4)] under key 7 in SourceIDAndMeasIDByTopicID.
                    IDictionary<int, List<SourceIDMeasurementIDPair>> sourceIDAndMeasIDByDPLanguageMnemonicIndex = results.SourceIDAndMeasIDByTopicID;

                    //This key is not for the database TopicID although it is for the DataProvider DPTopicID. We will call it the mappingKey
                    if (sourceIDAndMeasIDByDPLanguageMnemonicIndex.ContainsKey(mappingKey))
                    {
                        // A key that is present with a null list gets a fresh list before the pair
                        // is appended.
                        if (sourceIDAndMeasIDByDPLanguageMnemonicIndex[mappingKey] == null)
                        {
                            sourceIDAndMeasIDByDPLanguageMnemonicIndex[mappingKey] = new List<SourceIDMeasurementIDPair>();
                        }

                        sourceIDAndMeasIDByDPLanguageMnemonicIndex[mappingKey].Add(sourceIDAndMeasurementIDPair);
                    }
                    else
                    {
                        List<SourceIDMeasurementIDPair> sourceIDAndMeasIDPairList = new List<SourceIDMeasurementIDPair>();

                        sourceIDAndMeasIDPairList.Add(sourceIDAndMeasurementIDPair);

                        sourceIDAndMeasIDByDPLanguageMnemonicIndex.Add(mappingKey, sourceIDAndMeasIDPairList);
                    }

                    // A null source id was already skipped above, before its pair was added.
                    if (dr2.IsNull(sourceIDColumnName))
                        continue;

                    string sourceName;
                    // If the name lookup fails, the row's name entries are skipped, but its pair
                    // has already been recorded above.
                    if (!IONNetworkDAO.GetSourceNameByID(ionNetworkConnectionString, sourceID, out sourceName))
                    {
                        continue;
                    }

                    // Only the first name found for each source ID is kept.
                    if (!results.SourceNamesByID.ContainsKey(sourceID))
                    {
                        results.SourceNamesByID.Add(sourceID, sourceName);
                    }

                    // A measurement ID whose name is already cached is not queried again, across
                    // all devices. An empty name is not stored, so that ID is queried again on its
                    // next row.
                    if (results.MeasurementNamesByID.ContainsKey(measurementID))
                    {
                        continue;
                    }

                    string measurementName = IONNetworkDAO.GetMeasurementNameByID(ionNetworkConnectionString, measurementID);

                    if (!string.IsNullOrEmpty(measurementName))
                    {
                        results.MeasurementNamesByID.Add(measurementID, measurementName);
                    }
                }
            }

            return results;
        }


        /// <summary>
        /// Follows the same steps as the string overload, but uses the connection info for the
        /// connection test and for every IONNetworkDAO call.
        /// </summary>
        public static SourceMeasurementMappingLookupResults LookupLogicalDeviceMappings(IDataStoreConnectionInfo ionNetworkConnectionInfo, IIonSQPairMappingKeyProvider mappingKeyProvider, string siteIPAddress, string modbusUnitID, out ILoadPairLookupSuccess loadPairLookupSuccess)
        {
            loadPairLookupSuccess = new LoadPairLookupSuccess(true, true);

            SourceMeasurementMappingLookupResults results = new SourceMeasurementMappingLookupResults();

            if (!TestConnection( ionNetworkConnectionInfo ))
            {
                loadPairLookupSuccess = new LoadPairLookupSuccess( false, false );
                loadPairLookupSuccess.LogMessage = "Could not connect to ION_Network database.";
                return results;
            }

            System.Data.DataTable ionNetworkDevices = IONNetworkDAO.GetIonNetworkDevicesByDeviceAddressAndGateAddress(ionNetworkConnectionInfo, modbusUnitID, siteIPAddress);

            string deviceNameColumn;
            string lookupKeyForSourceIDColumn;
            string lookupKeyForMeasurementIDColumn;
            string lookupKeyForSegment1Column;
            string modbusAddressColumn;
            GetColumnNameInfo(out deviceNameColumn, out lookupKeyForSourceIDColumn, out lookupKeyForMeasurementIDColumn, out lookupKeyForSegment1Column, out modbusAddressColumn);

            if (ionNetworkDevices == null)
            {
                return results;
            }

            foreach (System.Data.DataRow dr in ionNetworkDevices.Rows)
            {
                if (dr.IsNull(deviceNameColumn))
                {
                    continue;
                }

                string deviceName = dr[deviceNameColumn].ToString();
                if (string.IsNullOrEmpty(deviceName))
                {
                    continue;
                }

                System.Data.DataTable deviceLoadPairsTable = IONNetworkDAO.GetIASMeasurementAddressInfoByDeviceName(ionNetworkConnectionInfo, deviceName);

                string sourceIDColumnName;
                string measIDColumnName;
                string segment1ColumnName;
                GetColumnNamesFromExtendedProperties(deviceLoadPairsTable, lookupKeyForSourceIDColumn, lookupKeyForMeasurementIDColumn, lookupKeyForSegment1Column, out sourceIDColumnName, out measIDColumnName, out segment1ColumnName);

                deviceLoadPairsTable.Columns.Add(modbusAddressColumn, typeof(System.Int32));

                if (mappingKeyProvider == null)
                {
                    throw new ApplicationException("Mapping Key Provider was null.");
                }

                foreach (System.Data.DataRow dr2 in deviceLoadPairsTable.Rows)
                {
                    int mappingKey;
                    if( !mappingKeyProvider.GetMappingKey( out mappingKey, dr2, lookupKeyForMeasurementIDColumn, "IONHandle", sourceIDColumnName ) )
                    {
                        continue;
                    }

                    // A row whose source ID is DBNull is skipped before any pair is built for it.
                    if (dr2.IsNull(sourceIDColumnName))
                        continue;

                    Int32 sourceID = (Int32)dr2[sourceIDColumnName];
                    // The measurement ID column is read as a short and widened to Int32. A value
                    // of any other type makes this cast throw.
                    Int32 measurementID = Convert.ToInt32((short)dr2[measIDColumnName]);
                    SourceIDMeasurementIDPair sourceIDAndMeasurementIDPair = new SourceIDMeasurementIDPair(sourceID, measurementID);

                    IDictionary<int, List<SourceIDMeasurementIDPair>> sourceIDAndMeasIDByDPLanguageMnemonicIndex = results.SourceIDAndMeasIDByTopicID;

                    //This key is not for the database TopicID although it is for the DataProvider DPTopicID. We will call it the mappingKey
                    if (sourceIDAndMeasIDByDPLanguageMnemonicIndex.ContainsKey(mappingKey))
                    {
                        if (sourceIDAndMeasIDByDPLanguageMnemonicIndex[mappingKey] == null)
                        {
                            sourceIDAndMeasIDByDPLanguageMnemonicIndex[mappingKey] = new List<SourceIDMeasurementIDPair>();
                        }

                        sourceIDAndMeasIDByDPLanguageMnemonicIndex[mappingKey].Add(sourceIDAndMeasurementIDPair);
                    }
                    else
                    {
                        List<SourceIDMeasurementIDPair> sourceIDAndMeasIDPairList = new List<SourceIDMeasurementIDPair>();

                        sourceIDAndMeasIDPairList.Add(sourceIDAndMeasurementIDPair);

                        sourceIDAndMeasIDByDPLanguageMnemonicIndex.Add(mappingKey, sourceIDAndMeasIDPairList);
                    }

                    if (dr2.IsNull(sourceIDColumnName))
                        continue;

                    string sourceName;
                    if (!IONNetworkDAO.GetSourceNameByID(ionNetworkConnectionInfo, sourceID, out sourceName))
                    {
                        continue;
                    }

                    if (!results.SourceNamesByID.ContainsKey(sourceID))
                    {
                        results.SourceNamesByID.Add(sourceID, sourceName);
                    }

                    if (results.MeasurementNamesByID.ContainsKey(measurementID))
                    {
                        continue;
                    }

                    string measurementName = IONNetworkDAO.GetMeasurementNameByID(ionNetworkConnectionInfo, measurementID);

                    if (!string.IsNullOrEmpty(measurementName))
                    {
                        results.MeasurementNamesByID.Add(measurementID, measurementName);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Supplies the fixed device-name and Modbus-address column names, and the
        /// extended-property keys used to resolve the source, measurement and Segment1 columns.
        /// </summary>
        private static void GetColumnNameInfo(out string deviceNameColumn, out string lookupKeyForSourceIDColumn, out string lookupKeyForMeasurementIDColumn, out string lookupKeyForSegment1Column, out string modbusAddressColumn)
        {
            deviceNameColumn = "Device_Name";
            modbusAddressColumn = "ModbusAddress";
            lookupKeyForSourceIDColumn = "SourceID";
            lookupKeyForMeasurementIDColumn = "MeasurementID";
            lookupKeyForSegment1Column = "Segment1";
        }

        /// <summary>
        /// Returns the source ID column name and also passes it out. Missing source or measurement
        /// entries resolve to empty strings. The Segment1 entry is read without a check, so the
        /// table must carry that extended property.
        /// </summary>
        private static string GetColumnNamesFromExtendedProperties(DataTable measurementAddressRecords, string lookupKeyForSourceIDColumn, string lookupKeyForMeasurementIDColumn, string lookupKeyForSegment1Column, out string ionSourceIdColumnName, out string ionMeasurementIdColumnName, out string segment1ColumnName)
        {
            ionSourceIdColumnName = GetColumnNameFromExtendedProperties(measurementAddressRecords, lookupKeyForSourceIDColumn);

            ionMeasurementIdColumnName = GetColumnNameFromExtendedProperties(measurementAddressRecords, lookupKeyForMeasurementIDColumn);

            segment1ColumnName = measurementAddressRecords.ExtendedProperties[lookupKeyForSegment1Column].ToString();

            return ionSourceIdColumnName;
        }

        /// <summary>
        /// Returns an empty string when the table, its property collection, the key or the stored
        /// value is missing.
        /// </summary>
        private static string GetColumnNameFromExtendedProperties(DataTable table, string extendedPropertiesKey)
        {
            string result = string.Empty;

            if (table != null && table.ExtendedProperties != null && table.ExtendedProperties.ContainsKey(extendedPropertiesKey)
                && table.ExtendedProperties[extendedPropertiesKey] != null)
            {
                result = table.ExtendedProperties[extendedPropertiesKey].ToString();
            }
            return result;
        }

        private IDictionary<string,object> m_ResourceMappingLookupParameters;
        public System.Collections.Generic.IDictionary<string,object> ResourceMappingLookupParameters {
            get{return m_ResourceMappingLookupParameters;}
            set{m_ResourceMappingLookupParameters=value;}
        }

        private System.Collections.Generic.IDictionary<string,object> m_ResourceMappingLookupResults {get;set;}
        public System.Collections.Generic.IDictionary<string,object> ResourceMappingLookupResults {
            get{return m_ResourceMappingLookupResults;}
            set{m_ResourceMappingLookupResults=value;}
        }

        /// <summary>
        /// Hands this instance and the given parameters to LoadPairLookupHelper, and returns the
        /// success object that helper produces.
        /// </summary>
        public ILoadPairLookupSuccess RunLookupRoutineAndStoreResults( System.Collections.Generic.IDictionary<string,object> resourceMappingLookupParameters )
        {
            return LoadPairLookupHelper.RunLookupRoutineAndStoreResults( this, resourceMappingLookupParameters ); 
        }
    }
}
