using System.Collections.Generic;
using System.Data.SqlClient;
using System;
using JaldeMex.Tactical.Common.Waveforms;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.PowerQuality
{
    /// <summary>
    /// Factory to get the transformer class for communicating with the ION power quality
    /// event components.
    /// </summary>
    public class IONEnterprisePQEventTransformerFactory
    {
        /// <summary>
        /// Only the DEFAULT option yields a transformer; any other value throws an
        /// ApplicationException, so a new enum member needs its own case here before callers can
        /// pass it.
        /// </summary>
        public static IIONEnterprisePQEventTransformer GetTransformer(PQEventTransformerFactoryOptions option)
        {
            switch (option)
            {
                case PQEventTransformerFactoryOptions.Transform_SMS_To_IONE:
                    return new DefaultIONEnterprisePQEventTransformer();
                default:
                    throw new ApplicationException("Unsupported factory option.");
            }
        }

        /// <summary>
        /// This will gets a dictionary of ION waveforms and its corresponding quantity id 
        /// </summary>
        /// <param name="databaseConnectionString">connection string to the ION Enterprise Database</param>
        /// <returns></returns>
        public static Dictionary<PQPhaseType, short> GetQuantityIDDictionaryForWaveforms(string databaseConnectionString)
        {
            // Holds one entry per phase from V1 to V4 and I1 to I4, eight in all. Dictionary.Add
            // throws on a duplicate key, so each phase can be added only once.
            Dictionary<PQPhaseType, short> waveFormQuantityIDs = new Dictionary<PQPhaseType, short>();
            // This one out variable is reused for every lookup. Each Add copies the short value,
            // so overwriting it for the next phase leaves earlier entries unchanged.
            short quantityID;

            //V1
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "V1 Waveform", out quantityID);
            // The database name for each phase is the phase label followed by " Waveform", for
            // example "V1 Waveform" for PQPhaseType.V1. Renaming a quantity in the database means
            // changing the matching literal here.
            waveFormQuantityIDs.Add(PQPhaseType.V1, quantityID);

            //V2
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "V2 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.V2, quantityID);

            //V3
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "V3 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.V3, quantityID);

            //V4
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "V4 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.V4, quantityID);

            //I1
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "I1 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.I1, quantityID);

            //I2
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "I2 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.I2, quantityID);

            //I3
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "I3 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.I3, quantityID);

            //I4
            IONEnterpriseDAO.GetQuantityIDByQuantityName(databaseConnectionString, "I4 Waveform", out quantityID);
            waveFormQuantityIDs.Add(PQPhaseType.I4, quantityID);

            // The result is keyed by the PQPhaseType enum, while the event dictionaries below use
            // the enum's string name as the key.
            return waveFormQuantityIDs;
        }

        /// <summary>
        /// Retrieve GARSALIN cached database values for for quantity names by event & phase type.
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, IONEPQEventQuantities>> GetQuantityDictionaryByEventAndPhaseType(string connStr)
        {
            // Outer key is the PQEventType name, inner key is the PQPhaseType name, and the value
            // holds the resolved quantity objects for that event and phase.
            Dictionary<string, Dictionary<string, IONEPQEventQuantities>> quantityDict =
                new Dictionary<string, Dictionary<string, IONEPQEventQuantities>>();

            //
            // Initialize cache to maintain quantity reference by common ION Quantity names between instances since multiple PQ events can utilize the same quantity.
            //
            Dictionary<string, IONEnterpriseQuantity> quantityCache = new Dictionary<string, IONEnterpriseQuantity>();

            // initialize a quantity names dictionary
            Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> quantityNamesDict =
                GetQuantityNamesDictionaryByEventAndPhaseType();

            // iterate over each event type 
            foreach (KeyValuePair<string, Dictionary<string, IONEPQEventQuantityNames>> eventQuantityNames in quantityNamesDict)
            {
                // Event keys come straight from GetQuantityNamesDictionaryByEventAndPhaseType, so
                // they are the ToString() names of PQEventType members.
                string pqEventType = eventQuantityNames.Key;

                //iterate over each phase type dictionary
                if (eventQuantityNames.Value != null)
                {
                    // Phases whose name set is null are skipped below. Because of that, IMPULSE
                    // and OSCILLATORYTRANSIENT get no inner dictionary here at all, and the event
                    // key itself is absent from the result.
                    foreach (KeyValuePair<string, IONEPQEventQuantityNames> phaseEntry in eventQuantityNames.Value)
                    {
                        string phaseType = phaseEntry.Key;
                        IONEPQEventQuantityNames phaseQuantityNames = phaseEntry.Value;

                        // A null name set means the event records no quantities for that phase, so
                        // there is nothing to look up.
                        if (phaseQuantityNames != null)
                        {
                            // The same quantityCache instance is passed for every event and phase.
                            // Sag and swell share name strings, so each shared quantity is fetched
                            // from the database once and the same object is reused.
                            IONEPQEventQuantities quantities = PopulateQuantityMembers(connStr, phaseQuantityNames, quantityCache);
                            // The first phase that resolves for an event creates that event's
                            // inner dictionary. Later phases of the same event go to the else
                            // branch.
                            if (!quantityDict.ContainsKey(pqEventType))//if then the dictionary is not populated
                            {
                                //
                                // Add a new phase & quantities dictionary to hold the quantity mapping
                                //
                                Dictionary<string, IONEPQEventQuantities> phaseQtyDict = new Dictionary<string, IONEPQEventQuantities>();
                                phaseQtyDict.Add(phaseType, quantities);
                                //
                                // add the quantity dictionary to the event type dictionary
                                //
                                quantityDict.Add(pqEventType, phaseQtyDict);
                            }
                            else
                            {
                                //
                                // if the dictionary does not have any data for that that event & phase which should never happen but just to be safe, we
                                // add the IonQuantity data for the exsiting quantity name dictionary entries
                                //
                                if (quantityDict[pqEventType] != null)
                                {
                                    // An existing non-null entry for this phase is kept as it is.
                                    // Only a missing or null entry is filled in.
                                    if (quantityDict[pqEventType].ContainsKey(phaseType))
                                    {
                                        if (quantityDict[pqEventType][phaseType] == null)
                                        {
                                            quantityDict[pqEventType][phaseType] = quantities;
                                        }
                                    }
                                    else
                                    {
                                        quantityDict[pqEventType].Add(phaseType, quantities);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Callers must expect missing keys for events that only have null name sets, such as
            // IMPULSE and OSCILLATORYTRANSIENT.
            return quantityDict;
        }

        /// <summary>
        /// Retrieve all IonQuantity objects by assigning quantity names to the member variables
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="quantityNames"></param>
        /// <returns></returns>
        private static IONEPQEventQuantities PopulateQuantityMembers(string connStr, IONEPQEventQuantityNames quantityNames, Dictionary<string, IONEnterpriseQuantity> quantityCache)
        {
            //declare a quantity collection
            IONEPQEventQuantities quantities = new IONEPQEventQuantities();

            // When no cache is passed in, a local one is used. It still saves repeat lookups
            // within this one call, but nothing is shared with later calls.
            if (quantityCache == null)
            {
                quantityCache = new Dictionary<string, IONEnterpriseQuantity>();
            }

            //
            // Retrieve PQ Event MinOfMin, MaxOfMax, Cycles, Average and Energy data. Assign data to local variable using quantity cache dictionary
            // to help minimize database calls.
            //
            quantities.MinQuantity = quantityCache.ContainsKey(quantityNames.MinQuantityName) ? quantityCache[quantityNames.MinQuantityName] : null;
            // A cache hit skips the database. When the name is null or empty, the quantity stays
            // null and no query is made.
            if (!quantityCache.ContainsKey(quantityNames.MinQuantityName))
            {
                quantities.MinQuantity = (string.IsNullOrEmpty(quantityNames.MinQuantityName)) ? null : IONEnterpriseDAO.GetQuantityByName(connStr, quantityNames.MinQuantityName);
                // The result is cached under the name even when it is null, so later name sets
                // that use the same string read it from the cache.
                quantityCache.Add(quantityNames.MinQuantityName, quantities.MinQuantity);
            }

            // Each of the six quantities follows the same pattern: check the cache, then query by
            // name, then store the result under that name.
            quantities.MaxQuantity = quantityCache.ContainsKey(quantityNames.MaxQuantityName) ? quantityCache[quantityNames.MaxQuantityName] : null;
            if (!quantityCache.ContainsKey(quantityNames.MaxQuantityName))
            {
                quantities.MaxQuantity = (string.IsNullOrEmpty(quantityNames.MaxQuantityName)) ? null : IONEnterpriseDAO.GetQuantityByName(connStr, quantityNames.MaxQuantityName);
                quantityCache.Add(quantityNames.MaxQuantityName, quantities.MaxQuantity);
            }

            quantities.AverageQuantity = quantityCache.ContainsKey(quantityNames.AvgQuantityName) ? quantityCache[quantityNames.AvgQuantityName] : null;
            if (!quantityCache.ContainsKey(quantityNames.AvgQuantityName))
            {
                quantities.AverageQuantity = (string.IsNullOrEmpty(quantityNames.AvgQuantityName)) ? null : IONEnterpriseDAO.GetQuantityByName(connStr, quantityNames.AvgQuantityName);
                quantityCache.Add(quantityNames.AvgQuantityName, quantities.AverageQuantity);
            }

            // Every voltage phase uses the same duration name, so after V1 of the first event
            // resolves it, V2, V3 and every later event read it from the cache.
            quantities.DurationQuantity = quantityCache.ContainsKey(quantityNames.DurationQuantityName) ? quantityCache[quantityNames.DurationQuantityName] : null;
            if (!quantityCache.ContainsKey(quantityNames.DurationQuantityName))
            {
                quantities.DurationQuantity = (string.IsNullOrEmpty(quantityNames.DurationQuantityName)) ? null : IONEnterpriseDAO.GetQuantityByName(connStr, quantityNames.DurationQuantityName);
                quantityCache.Add(quantityNames.DurationQuantityName, quantities.DurationQuantity);
            }

            // The nominal name is shared by all phases as well. Only the min, max, average and
            // energy names differ per phase.
            quantities.NominalQuantity = quantityCache.ContainsKey(quantityNames.NominalQuantityName) ? quantityCache[quantityNames.NominalQuantityName] : null;
            if (!quantityCache.ContainsKey(quantityNames.NominalQuantityName))
            {
                quantities.NominalQuantity = (string.IsNullOrEmpty(quantityNames.NominalQuantityName)) ? null : IONEnterpriseDAO.GetQuantityByName(connStr, quantityNames.NominalQuantityName);
                quantityCache.Add(quantityNames.NominalQuantityName, quantities.NominalQuantity);
            }

            quantities.EnergyDeltaQuantity = quantityCache.ContainsKey(quantityNames.EnergyDeltaQuantityName) ? quantityCache[quantityNames.EnergyDeltaQuantityName] : null;
            if (!quantityCache.ContainsKey(quantityNames.EnergyDeltaQuantityName))
            {
                quantities.EnergyDeltaQuantity = (string.IsNullOrEmpty(quantityNames.EnergyDeltaQuantityName)) ? null : IONEnterpriseDAO.GetQuantityByName(connStr, quantityNames.EnergyDeltaQuantityName);
                quantityCache.Add(quantityNames.EnergyDeltaQuantityName, quantities.EnergyDeltaQuantity);
            }

            // Any member whose name was empty stays null, so consumers have to check each quantity
            // before using it.
            return quantities;
        }

        /// <summary>
        /// Retrieve ION Enterprise quantity names by PQ event type and phase. Create a nested dictionary to hold all the dictionaries that will
        /// be returned.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> GetQuantityNamesDictionaryByEventAndPhaseType()
        {
            // Builds the static name map that GetQuantityDictionaryByEventAndPhaseType resolves.
            // No database access happens here.
            Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>> quantityEventPhaseDict =
                new Dictionary<string, Dictionary<string, IONEPQEventQuantityNames>>();

            Dictionary<string, IONEPQEventQuantityNames> quantityDict;//quanityity dict

            #region INITIALIZE CONSTANTS
            // Phase keys are the enum names as strings, so they must match the keys callers use
            // when they read the result.
            string v1 = PQPhaseType.V1.ToString();
            string v2 = PQPhaseType.V2.ToString();
            string v3 = PQPhaseType.V3.ToString();

            string i1 = PQPhaseType.I1.ToString();
            string i2 = PQPhaseType.I2.ToString();
            string i3 = PQPhaseType.I3.ToString();
            #endregion

            quantityDict = new Dictionary<string, IONEPQEventQuantityNames>();
            // SAG has one entry for each voltage phase V1 to V3. V4 has no entry, even though it
            // has a waveform quantity.
            quantityDict.Add(v1, GetV1SagSwellQuantityNames());
            quantityDict.Add(v2, GetV2SagSwellQuantityNames());
            quantityDict.Add(v3, GetV3SagSwellQuantityNames());
            quantityEventPhaseDict.Add(PQEventType.Sags.ToString(), quantityDict);

            //no impulse quantities
            quantityDict = new Dictionary<string, IONEPQEventQuantityNames>();
            // Current phases are listed with null name sets, so the phases are known but no
            // quantities are ever looked up for them.
            quantityDict.Add(i1, null);
            quantityDict.Add(i2, null);
            quantityDict.Add(i3, null);
            quantityEventPhaseDict.Add(PQEventType.Impulsive.ToString(), quantityDict);

            //swells
            //
            // This check to maintain backward compatiblity with ION Enterprise databases that have PQ created under the old GARSALIN config
            // where there is no distinction between Sag & Swell events
            //
            quantityDict = new Dictionary<string, IONEPQEventQuantityNames>();
            // SWELL uses the same name sets as SAG. The database does not keep separate quantities
            // for the two event types, so both resolve to the same cached quantity objects.
            quantityDict.Add(v1, GetV1SagSwellQuantityNames());
            quantityDict.Add(v2, GetV2SagSwellQuantityNames());
            quantityDict.Add(v3, GetV3SagSwellQuantityNames());
            quantityEventPhaseDict.Add(PQEventType.Swells.ToString(), quantityDict);

            //no oscillatory transient quantities
            quantityDict = new Dictionary<string, IONEPQEventQuantityNames>();
            quantityDict.Add(i1, null);
            quantityDict.Add(i2, null);
            quantityDict.Add(i3, null);
            quantityEventPhaseDict.Add(PQEventType.Oscillatory.ToString(), quantityDict);

            return quantityEventPhaseDict;
        }

        /// <summary>
        /// Assign databse names used for "ValreNex Voltage Sag" PQ Prgram
        /// </summary>
        /// <returns></returns>
        private static IONEPQEventQuantityNames GetV1SagSwellQuantityNames()
        {
            // Argument order is min, max, nominal, duration, average, energy delta, matching the
            // six-string constructor. Swapping two strings would silently map the wrong quantity.
            IONEPQEventQuantityNames names = new IONEPQEventQuantityNames(
                "Voltage Disturbance Minimum Voltage on Input V1", "Voltage Disturbance Maximum Voltage on Input V1",
 "Voltage Disturbance Detection Nominal Voltage", "Voltage Disturbance Duration",
 "Voltage Disturbance Average Voltage on Input V1", "Voltage Disturbance Energy Delta on Input V1");
            return names;
        }

        /// <summary>
        /// Assign databse names used for "ValreNex Voltage Sag" PQ Prgram
        /// </summary>
        /// <returns></returns>
        private static IONEPQEventQuantityNames GetV2SagSwellQuantityNames()
        {
            // Same layout as V1. Only the per-input min, max, average and energy names change, and
            // nominal and duration are shared.
            IONEPQEventQuantityNames names = new IONEPQEventQuantityNames(
                "Voltage Disturbance Minimum Voltage on Input V2", "Voltage Disturbance Maximum Voltage on Input V2",
 "Voltage Disturbance Detection Nominal Voltage", "Voltage Disturbance Duration",
 "Voltage Disturbance Average Voltage on Input V2", "Voltage Disturbance Energy Delta on Input V2");

            return names;
        }

        /// <summary>
        /// Assign databse names used for "ValreNex Voltage Sag" PQ Prgram
        /// </summary>
        /// <returns></returns>
        private static IONEPQEventQuantityNames GetV3SagSwellQuantityNames()
        {
            // Same layout as V1 and V2, using the V3 input names.
            IONEPQEventQuantityNames names = new IONEPQEventQuantityNames(
                "Voltage Disturbance Minimum Voltage on Input V3", "Voltage Disturbance Maximum Voltage on Input V3",
 "Voltage Disturbance Detection Nominal Voltage", "Voltage Disturbance Duration",
 "Voltage Disturbance Average Voltage on Input V3", "Voltage Disturbance Energy Delta on Input V3");

            return names;
        }
    }

    /// <summary>
    /// This class acts as a repository to hold all the rtu quantity definitions names  in the ION Enterprise database by event type.
    /// </summary>
    public class IONEPQEventQuantityNames
    {
        #region MEMBER VARIABLES
        private string m_MinQuantityName;
        private string m_MaxQuantityName;
        private string m_NominalQuantityName;
        private string m_DurationQuantityName;
        private string m_AvgQuantityName;
        private string m_EnergyDeltaQuantityName;
        #endregion

        #region INSTANTIATION
        /// <summary>
        /// This constructor leaves nominal, duration, average and energy names null.
        /// PopulateQuantityMembers then leaves those quantities null without querying them.
        /// </summary>
        public IONEPQEventQuantityNames(
            string minQuantityName,
            string maxQuantityName)
        {
            m_MinQuantityName = minQuantityName;
            m_MaxQuantityName = maxQuantityName;
        }

        /// <summary>
        /// Chains to the two-name constructor for min and max, then sets the remaining four names.
        /// </summary>
        public IONEPQEventQuantityNames(
            string minQuantityName,
            string maxQuantityName,
            string nominalQuantityName,
            string durationQuantityName,
            string averageQuantityName,
            string energyDeltaQuantityName)
            : this(minQuantityName, maxQuantityName)
        {
            this.m_NominalQuantityName = nominalQuantityName;
            m_DurationQuantityName = durationQuantityName;
            m_AvgQuantityName = averageQuantityName;
            m_EnergyDeltaQuantityName = energyDeltaQuantityName;
        }
        #endregion

        #region PROPERTIES
        public string MinQuantityName
        {
            get { return m_MinQuantityName; }
            set { m_MinQuantityName = value; }
        }

        public string MaxQuantityName
        {
            get { return m_MaxQuantityName; }
            set { m_MaxQuantityName = value; }
        }

        public string NominalQuantityName
        {
            get { return m_NominalQuantityName; }
            set { m_NominalQuantityName = value; }
        }

        public string DurationQuantityName
        {
            get { return m_DurationQuantityName; }
            set { m_DurationQuantityName = value; }
        }

        public string AvgQuantityName
        {
            get { return m_AvgQuantityName; }
            set { m_AvgQuantityName = value; }
        }

        public string EnergyDeltaQuantityName
        {
            get { return m_EnergyDeltaQuantityName; }
            set { m_EnergyDeltaQuantityName = value; }
        }
        #endregion
    }

    /// <summary>
    /// This class acts as a container to hold actual instances of an ION quantity object base on the quantity names that are passed in 
    /// </summary>
    public class IONEPQEventQuantities
    {
        #region MEMBER VARIABLES
        private IONEnterpriseQuantity m_MinQuantity;
        private IONEnterpriseQuantity m_MaxQuantity;
        private IONEnterpriseQuantity m_NominalQuantity;
        private IONEnterpriseQuantity m_DurationQuantity;
        private IONEnterpriseQuantity m_AverageQuantity;
        private IONEnterpriseQuantity m_EnergyDeltaQuantity;
        #endregion

        #region PROPERTIES
        public IONEnterpriseQuantity MinQuantity
        {
            get { return m_MinQuantity; }
            set { m_MinQuantity = value; }
        }

        public IONEnterpriseQuantity MaxQuantity
        {
            get { return m_MaxQuantity; }
            set { m_MaxQuantity = value; }
        }

        public IONEnterpriseQuantity NominalQuantity
        {
            get { return m_NominalQuantity; }
            set { m_NominalQuantity = value; }
        }

        public IONEnterpriseQuantity DurationQuantity
        {
            get { return m_DurationQuantity; }
            set { m_DurationQuantity = value; }
        }

        public IONEnterpriseQuantity AverageQuantity
        {
            get { return m_AverageQuantity; }
            set { m_AverageQuantity = value; }
        }

        public IONEnterpriseQuantity EnergyDeltaQuantity
        {
            get { return m_EnergyDeltaQuantity; }
            set { m_EnergyDeltaQuantity = value; }
        }
        #endregion
    }
}
