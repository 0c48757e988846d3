/*
 * Holds the data types used around a lookup of source/measurement pairs. LoadPairLookupSuccess
 * carries two outcome flags and a log message. LoadPairLookupHelper hands a parameter dictionary
 * to an ILoadPairLookup and returns that lookup's result. SourceMeasurementMappingLookupResults
 * keeps pair lists keyed by topic ID, plus name tables keyed by source ID and by measurement ID,
 * and joins them into SourceMeasurementPairDetails on request. ResourceMappingLookupParameterNames
 * holds string constants whose values equal their own names.
 */
using System.Collections.Generic;
using System.Collections;


namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// A mutable result holder; the two flags are independent, and nothing here keeps them
    /// consistent with each other.
    /// </summary>
    public class LoadPairLookupSuccess : ILoadPairLookupSuccess
    {
        private bool m_AreAllLookupParametersValid;
        private bool m_IsLoadPairLookupSuccessful;
        private string m_LogMessage;

        /// <summary>
        /// Argument order is overall success first, then parameter validity; the log message always
        /// starts empty.
        /// </summary>
        public LoadPairLookupSuccess(bool wasOverallLookupSuccessful, bool wereAllLookupParametersValid)
        {
            m_IsLoadPairLookupSuccessful = wasOverallLookupSuccessful;
            m_AreAllLookupParametersValid = wereAllLookupParametersValid;
            m_LogMessage = string.Empty;
        }    


        public bool AreAllLookupParametersValid
        {
            get { return m_AreAllLookupParametersValid; }
            set { m_AreAllLookupParametersValid = value; }
        }

        public bool IsLoadPairLookupSuccessful
        {
            get { return m_IsLoadPairLookupSuccessful; }
            set { m_IsLoadPairLookupSuccessful = value; }
        }

        public string LogMessage
        {
            get { return m_LogMessage; }
            set { m_LogMessage = value; }
        }

    }

    public static class LoadPairLookupHelper
    {
        /// <summary>
        /// Assigns the parameter dictionary onto the manager, replacing whatever it held, then
        /// returns the lookup's result unchanged; a null lookupManager throws
        /// NullReferenceException.
        /// </summary>
        public static ILoadPairLookupSuccess RunLookupRoutineAndStoreResults(ILoadPairLookup lookupManager,
                                                                           IDictionary<string, object> resourceMappingLookupParameters)
        {
            lookupManager.ResourceMappingLookupParameters = resourceMappingLookupParameters;
            return lookupManager.LookupLoadPairByMappingKey();
        }
    }

    /// <summary>
    /// Simple class to store an identifier (sourceId) for a source, along with an identifier (measurementId) for a measurement
    /// that the given source is capable of producing.
    /// </summary>
    public class SourceIDMeasurementIDPair
    {
        private int _sourceId;
        private int _measurementId;

        /// <summary>
        /// Both IDs start at 0 and are set through the properties.
        /// </summary>
        public SourceIDMeasurementIDPair()
        {
            this.SourceId = 0;
            this.MeasurementId = 0;
        }

        public SourceIDMeasurementIDPair(int sourceId, int measurementId)
        {
            this.SourceId = sourceId;
            this.MeasurementId = measurementId;
        }

        /// <summary>
        /// Gets or sets the Source ID. <para />
        /// This corresponds to a unique database identifier for a given source.
        /// Sources can produce 1 or more measurements
        /// </summary>
        public int SourceId
        {
            get { return _sourceId; }
            set { _sourceId = value; }
        }

        /// <summary>
        /// Gets or sets the MeasurementId. <para />
        /// This corresponds to the unique database identifier for a given measurement.
        /// Measurements can be produced by one or more sources.
        /// </summary>
        public int MeasurementId
        {
            get { return _measurementId; }
            set { _measurementId = value; }
        }
    }

    /// <summary>
    /// All three dictionaries start empty in the constructor, but the setters accept any
    /// dictionary, including null.
    /// </summary>
    public class SourceMeasurementMappingLookupResults
    {
        private IDictionary<int, List<SourceIDMeasurementIDPair>> m_SourceIDAndMeasIDByTopicID;
        private IDictionary<int, string> m_SourceNamesByID;
        private IDictionary<int, string> m_MeasurementNamesByID;

        public SourceMeasurementMappingLookupResults()
        {
            this.SourceIDAndMeasIDByTopicID = new Dictionary<int, List<SourceIDMeasurementIDPair>>();
            this.SourceNamesByID = new Dictionary<int, string>();
            this.MeasurementNamesByID = new Dictionary<int, string>();
        }

        public IDictionary<int, List<SourceIDMeasurementIDPair>> SourceIDAndMeasIDByTopicID
        {
            get { return m_SourceIDAndMeasIDByTopicID; }
            set { m_SourceIDAndMeasIDByTopicID = value; }
        }

        public IDictionary<int, string> SourceNamesByID
        {
            get { return m_SourceNamesByID; }
            set { m_SourceNamesByID = value; }
        }

        public IDictionary<int, string> MeasurementNamesByID
        {
            get { return m_MeasurementNamesByID; }
            set { m_MeasurementNamesByID = value; }
        }

        public bool ContainsTopicID(int topicID)
        {
            // Null-safe: a null pair dictionary yields false instead of throwing.
            return (null != this.SourceIDAndMeasIDByTopicID) && (this.SourceIDAndMeasIDByTopicID.ContainsKey(topicID));
        }

        /// <summary>
        /// Unlike ContainsTopicID, this reads all three dictionaries without null checks, so each
        /// must be non-null.
        /// </summary>
        public bool GetSourceMeasurementPairsByTopicID(int topicID,
                                                       out List<SourceMeasurementPairDetails> smpCollection)
        {
            bool foundMapping = false;
            smpCollection = new List<SourceMeasurementPairDetails>();
            // An absent topic or a null list leaves the output empty and returns false.
            if ((this.SourceIDAndMeasIDByTopicID.ContainsKey(topicID) &&
                (null != this.SourceIDAndMeasIDByTopicID[topicID])))
            {
                foreach (SourceIDMeasurementIDPair smPair in this.SourceIDAndMeasIDByTopicID[topicID])
                {
                    if (null == smPair)
                    {
                        // Null entries in a topic's list are skipped and do not count as a found
                        // mapping.
                        continue;
                    }
                    // Retrieve source ID from SourceIDMeasurementIDPair.
                    int sourceId = smPair.SourceId;
                    // A source ID with no name entry gets an empty name; for example, pair (7, 3)
                    // with no source 7 still yields details (7, "", name-of-3, 3).
                    string sourceName = (this.SourceNamesByID.ContainsKey(sourceId) ?
                                                                 this.SourceNamesByID[sourceId] : string.Empty);

                    // Retrieve measurement ID from SourceIDMeasurementIDPair.
                    int measurementId = smPair.MeasurementId;
                    string measurementName = (this.MeasurementNamesByID.ContainsKey(measurementId) ?
                                             this.MeasurementNamesByID[measurementId] : string.Empty);

                    // The constructor's argument order is sourceId, sourceName, measurementName,
                    // measurementId, with the measurement ID last.
                    smpCollection.Add(new SourceMeasurementPairDetails(sourceId, sourceName, measurementName, measurementId));
                    // True once at least one non-null pair is added, so a topic whose list holds
                    // only nulls returns false.
                    foundMapping = true;
                }
            }
            return foundMapping;
        }
    }

    public class ResourceMappingLookupParameterNames
    {
        public const string IonNetworkDatabaseConnectionString =
                                   "IonNetworkDatabaseConnectionString";
        public const string IonSQPairMappingKeyProvider =
                                   "IonSQPairMappingKeyProvider";
        public const string IPAddress = "IPAddress";
        public const string UnitID = "UnitID";
    }

    /// <summary>
    /// Stores a source ID, measurement ID, source name, and measurement name, such that all four items pertain to a single source/measurement pair.
    /// </summary>
    public class SourceMeasurementPairDetails : SourceIDMeasurementIDPair
    {
        private string m_SourceName;
        private string m_MeasurementName;

        /// <summary>
        /// The ID order passed to the base constructor is restored as (sourceId, measurementId),
        /// even though the parameters put measurementId last.
        /// </summary>
        public SourceMeasurementPairDetails(int sourceId,
                                            string sourceName,
                                            string measurementName,
                                            int measurementId)
            : base(sourceId, measurementId)
        {
            this.SourceName = sourceName;
            this.MeasurementName = measurementName;
        }

        public string SourceName
        {
            get { return this.m_SourceName; }
            set { this.m_SourceName = value; }
        }

        public string MeasurementName
        {
            get { return this.m_MeasurementName; }
            set { this.m_MeasurementName = value; }
        }
    }

}
