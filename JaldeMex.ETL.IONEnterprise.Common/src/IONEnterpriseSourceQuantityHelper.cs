/*
 * Prepares the target database before data is loaded by resolving each source/quantity pair to
 * numeric database IDs, creating quantities, namespaces, source types, time zones, sources,
 * recorders and channels where configured. ExamineQuantitiesPriorToLoad and
 * ExamineSourcesPriorToLoad write the resolved IDs into each pair's DataResource objects.
 * AddChannelsAndRecorders then parses those IDs, so it has to run after them unless the pairs
 * already carry numeric IDs. Source handling builds one in-memory DataSet snapshot of namespaces,
 * types, time zones and sources per call, and adds a row for everything it creates, so later pairs
 * in the same batch see earlier creations. A static recorder cache keyed by source and quantity is
 * shared across all instances, and CacheExistingDataForDuplicateCheck collects keys of rows
 * already stored for each pair's extracted time range.
 */
using ValreNex.Tactical.Common.StringUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using ValreNex.Tactical.Common.DataUtilities;
using JaldeMex.ETL.Core;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using JaldeMex.ETL.IONEnterprise.Common.ListProviders;
using System.Collections;

namespace JaldeMex.ETL.IONEnterprise.Common
{
    /// <summary>
    /// The constructor and the public setters fill the settings, and each method reads them at call
    /// time. Changing a property between calls therefore changes how the next batch of pairs is
    /// matched, created or rejected.
    /// </summary>
    public class IONEnterpriseSourceQuantityHelper
    {
        #region Constants
        /// <summary>
        /// These table names serve both as the DataTable names in the metadata DataSet built by
        /// PopulateMetaDataSet and as the keys used to fetch those tables back from it.
        /// </summary>
        protected const string c_NamespaceTable = "Namespaces";
        protected const string c_IonNetworkNamespaceTable = "IonNetworkNamespaces";
        protected const string c_NamespaceID = "NamespaceID";
        protected const string c_NamespaceName = "NamespaceName";
        /// <summary>
        /// This holds the same column name as c_NamespaceID. The network namespace table differs
        /// only in its name column, which is called "Name" instead of "NamespaceName".
        /// </summary>
        protected const string c_NetworkNamespaceID = "NamespaceID";
        protected const string c_NetworkNamespaceName = "Name";
        protected const string c_SourceTable = "Sources";
        protected const string c_SourceID = "SourceID";
        protected const string c_SourceName = "SourceName";
        protected const string c_SourceNamespace = "SourceNamespace";
        protected const string c_SourceNamespaceIonNetwork = "SourceNamespaceIonNetwork";
        protected const string c_SourceType = "SourceType";
        protected const string c_SourceDesc = "SourceDesc";
        /// <summary>
        /// This is both the DisplayName column of the sources table and the metadata dictionary key
        /// read for a source's display name when IsTargetSystemPme72OrLater is set.
        /// </summary>
        protected const string c_SourceDisplayName = "DisplayName";
        protected const string c_SourceTypesTable = "SourceTypes";
        protected const string c_SourceTypeID = "SourceTypeID";
        protected const string c_SourceTypeName = "SourceTypeName";
        protected const string c_TimeZoneTable = "TimeZones";
        protected const string c_TimeZoneID = "TimeZoneID";
        protected const string c_TimeZoneName = "TimeZoneName";
        /// <summary>
        /// This is the separator inside ETL source keys of the form ETL::namespace::name.
        /// GetEtlNamespaceSourceKey builds those keys and DecryptEtlSourceKey splits them.
        /// </summary>
        protected const string c_EtlKeyDelimiter = "::";
        /// <summary>
        /// A source's UniqueID metadata value is stored under this key inside its key/value source
        /// description, and GetSourceIDByUniqueID and DecryptEtlSourceUniqueIDKey look it up there.
        /// </summary>
        protected const string c_EtlGuidKey = "ETLGUID";
        /// <summary>
        /// CreateSourcesAndMetadata adds this marker key to a source's metadata once it has matched
        /// the source or skipped creating it. Pairs that share the same DataResource, and later
        /// calls, then skip that source.
        /// </summary>
        protected const string c_SourceProcessed = "SourceProcessed";
        #endregion Constants

        #region Private Constants
        /// <summary>
        /// ThrowExceptionForMissingDuplicateCheckPrerequisites throws with this message when a pair
        /// with data has no extraction metadata while the duplicate check is on.
        /// </summary>
        private const string loc_ExceptionMessage_DuplicateCheckPrereqsNotMet = "The duplicate check was enabled in the load task but the required metadata was not provided by the extract task.";
        /// <summary>
        /// HandleNetworkSourceCreation throws with this message when the network time zone ID comes
        /// back null or below 1.
        /// </summary>
        private const string c_ExceptionMsg_NetworkDatabaseTimezoneIDLookup = "Timezone lookup failed in the ION_Network database during the source creation routine.";
        /// <summary>
        /// HandleNetworkSourceCreation throws with this message when a network namespace can be
        /// neither found nor added.
        /// </summary>
        private const string c_ExceptionMsg_NetworkDatabaseNamespaceLookup = "Namespace lookup failed in the ION_Network database during the source creation routine.";
        private const string loc_TimezoneBiasAndDstBiasNotValid = "Time zone bias, time zone DST bias could not be extracted.";
        private const string loc_ExceptionMsgFormat_EmptySourceType = "Cannot create an empty source type.";
        /// <summary>
        /// CreateSourcesAndMetadata assigns this source type when the override and the extracted
        /// resource both leave the type empty.
        /// </summary>
        private const string c_DefaultIonEnterpriseSourceType = "presumed downstream device";
        private const string c_IONData_DatabaseName = "ION_Data";
        /// <summary>
        /// This is the default for DefaultRecorderName. AddChannelsAndRecorders also uses it
        /// directly as the recorder label when RecorderUtils returns null.
        /// </summary>
        private const string c_DefaultRecorderName = "ETL Recorder";
        /// <summary>
        /// CreateIonEnterpriseSourceEx uses this type ID when the source's type name has no row in
        /// the source types table.
        /// </summary>
        private const short c_DefaultSourceTypeId = 1;
        #endregion

        #region ExceptionMessages
        private const string loc_ExceptionMsgFormat_ErrorCreatingNamespace = "Error creating namespace {0}.";
        private const string loc_ExceptionMsgFormat_ErrorCreatingSourceType = "Error creating source type {0}.";
        #endregion ExceptionMessages

        #region Static Fields
        /// <summary>
        /// This maps a source ID to an inner map from quantity ID to recorder ID. Because it is
        /// static, entries persist across instances and calls for the life of the process. A
        /// recorder found or created once is reused without another database lookup, and nothing in
        /// this class removes entries.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, int>> s_ExistingRecorders = new Dictionary<int, Dictionary<int, int>>();
        #endregion Static Fields

        #region Fields
        private bool m_IsGroupNameEnabled;
        private bool m_IsSourceCreationEnabled;
        private bool m_IsSourceTypeOverrideEnabled;
        private bool m_IsQuantityCreationEnabled;
        private string m_SourceNamespaceOverride;
        private string m_SourceTypeOverride;
        private string m_GroupName;
        private string m_TaskName;
        private string m_DefaultGroupName;
        private string m_LoggerRepository;
        #endregion Fields

        #region Protected Member Variables
        /// <summary>
        /// GetActiveTimeZoneNamePrefix sets these three fields. GetDisplayNameForNewIonTimeZone
        /// reads the two flags, so they must be refreshed before any time zone is created, which
        /// PopulateMetaDataSet does first.
        /// </summary>
        protected bool m_IsActiveTimeZonePrefixUtc;
        protected bool m_IsActiveTimeZonePrefixGmt;
        protected string m_PrefixToUseWhenCreatingTimeZones;
        #endregion Protected Member Variables

        #region Constants
        private const string loc_ExceptionMsgFormat_NoQuantityMatch = "Could not find a matching quantity in the ION:E database for this quantity named: {0}.  This quantity must exist in the target ION:E database before any data can be loaded against it.  Associated source was '{1}'.";
        /// <summary>
        /// AddChannelsAndRecorders truncates channel names longer than this to their first 50
        /// characters.
        /// </summary>
        private const int c_MaximumChannelNameLength = 50;
        /// <summary>
        /// AddChannelsAndRecorders truncates channel labels longer than this to their first 200
        /// characters. The label is taken from the same quantity name as the channel name.
        /// </summary>
        private const int c_MaximumChannelLabelLength = 200;
        #endregion Constants

        #region Properties
        /// <summary>
        /// When true, CreateSourcesAndMetadata prefixes GroupName plus "." to each source name that
        /// ValidateIonEnterpriseName reports as not already containing a group name.
        /// </summary>
        public virtual bool IsGroupNameEnabled
        {
            get { return m_IsGroupNameEnabled; }
            set { m_IsGroupNameEnabled = value; }
        }

        /// <summary>
        /// When false, CreateSourcesAndMetadata creates no source that it could not match. It marks
        /// such a source processed and leaves its ResourceID as extracted, which
        /// AddChannelsAndRecorders then fails to parse if it is not numeric.
        /// </summary>
        public virtual bool IsSourceCreationEnabled
        {
            get { return m_IsSourceCreationEnabled; }
            set { m_IsSourceCreationEnabled = value; }
        }

        /// <summary>
        /// When true, SourceTypeOverride replaces every source's extracted type, even with an empty
        /// value, which then falls back to the default type.
        /// </summary>
        public virtual bool IsSourceTypeOverrideEnabled
        {
            get { return m_IsSourceTypeOverrideEnabled; }
            set { m_IsSourceTypeOverrideEnabled = value; }
        }

        /// <summary>
        /// Under both OverrideNamespace strategies, this value replaces each source's namespace
        /// before the namespace is normalized and matched.
        /// </summary>
        public virtual string SourceNamespaceOverride
        {
            get { return m_SourceNamespaceOverride; }
            set { m_SourceNamespaceOverride = value; }
        }

        /// <summary>
        /// When false, ExamineQuantitiesPriorToLoad does not create an unknown quantity. It reports
        /// the quantity through ThrowExceptionForNoQuantityMatch instead.
        /// </summary>
        public virtual bool IsQuantityCreationEnabled
        {
            get { return m_IsQuantityCreationEnabled; }
            set { m_IsQuantityCreationEnabled = value; }
        }

        public virtual string SourceTypeOverride
        {
            get { return m_SourceTypeOverride; }
            set { m_SourceTypeOverride = value; }
        }

        /// <summary>
        /// This connection is used for every ION_Data read and write in this class. Network
        /// database calls take their own connection from IONNetworkDatabaseOptions.
        /// </summary>
        public IDataStoreConnectionInfo IonDataConnectionInfo { get; set; }

        public virtual string TaskName
        {
            get { return m_TaskName; }
            set { m_TaskName = value; }
        }

        public virtual string GroupName
        {
            get { return m_GroupName; }
            set { m_GroupName = value; }
        }

        public virtual string DefaultGroupName
        {
            get { return m_DefaultGroupName; }
            set { m_DefaultGroupName = value; }
        }

        public virtual string LoggerRepository
        {
            get { return m_LoggerRepository; }
            set { m_LoggerRepository = value; }
        }

        public virtual bool ThrowExceptionOnNoSourceMatch
        {
            get { return m_ThrowExceptionOnNoSourceMatch; }
            set { m_ThrowExceptionOnNoSourceMatch = value; }
        }

        /// <summary>
        /// When false, a quantity that cannot be matched is skipped without an error, and its
        /// ResourceID stays as it was.
        /// </summary>
        public virtual bool ThrowExceptionOnNoQuantityMatch
        {
            get { return m_ThrowExceptionOnNoQuantityMatch; }
            set { m_ThrowExceptionOnNoQuantityMatch = value; }
        }

        /// <summary>
        /// When set, source matching also compares display names and runs a uniqueness check, new
        /// sources go through AddNewSourceToIonSpmOrPme, and the flag is copied onto the network
        /// options before network source creation.
        /// </summary>
        public virtual bool IsTargetSystemPme72OrLater { get; set; }
        /// <summary>
        /// This value is captured once per ExamineQuantitiesPriorToLoad call and passed unchanged
        /// to DataLogDao.AddNewQuantity for each quantity created.
        /// </summary>
        public MeasurementTripleStoreOptions MeasurementCreationTripleStoreOptions { get; set; }

        #endregion Properties

        #region AdHoc Properties

        /// <summary>
        /// Both throw flags default to true, so an unmatched quantity fails the load unless a
        /// caller turns this off.
        /// </summary>
        private bool m_ThrowExceptionOnNoSourceMatch = true;
        private bool m_ThrowExceptionOnNoQuantityMatch = true;

        /// <summary>
        /// The default strategy overrides namespaces and makes new source names unique. Callers of
        /// the constructor always pass a strategy, which replaces this default.
        /// </summary>
        private DuplicateSourceStrategyType m_DuplicateSourceStrategy = DuplicateSourceStrategyType.OverrideNamespaceAndMakeNameUnique;
        private string m_DefaultRecorderName = c_DefaultRecorderName;
        private bool m_IsPreLoadDuplicateCheckEnabled = false;

        /// <summary>
        /// This value is the timeout passed to every DataLogDao and network insert call made
        /// through this class.
        /// </summary>
        private int m_CommandTimeout = 3600;

        public string DefaultRecorderName
        {
            get 
            {
                // The getter restores the constant whenever the stored name is null or empty, so
                // it never returns an empty recorder name.
                if (string.IsNullOrEmpty(m_DefaultRecorderName))
                {
                    m_DefaultRecorderName = c_DefaultRecorderName;
                }

                return m_DefaultRecorderName;
            }
            set { m_DefaultRecorderName = value; } 
        }

        public virtual DuplicateSourceStrategyType DuplicateSourceStrategy
        {
            get { return m_DuplicateSourceStrategy; }
            set { m_DuplicateSourceStrategy = value; }
        }

        /// <summary>
        /// When false, CacheExistingDataForDuplicateCheck skips every pair and returns an empty
        /// cache.
        /// </summary>
        public bool IsPreLoadDuplicateCheckEnabled
        {
            get { return m_IsPreLoadDuplicateCheckEnabled; }
            set { m_IsPreLoadDuplicateCheckEnabled = value; }
        }

        public int CommandTimeout
        {
            get { return m_CommandTimeout; }
            set { m_CommandTimeout = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// The constructor copies each argument into its property, and defaultSourceNamespace
        /// becomes SourceNamespaceOverride. The throw flags, CommandTimeout, DefaultRecorderName,
        /// IsTargetSystemPme72OrLater and the triple store options keep their defaults until set.
        /// </summary>
        public IONEnterpriseSourceQuantityHelper(string taskName,
                                                 IDataStoreConnectionInfo ionDataConnectionInfo,
                                                 bool isQuantityCreationEnabled,
                                                 bool isSourceCreationEnabled,
                                                 bool isGroupNameEnabled,
                                                 string groupName,
                                                 string defaultGroupName,
                                                 string defaultSourceNamespace,
                                                 bool isSourceTypeOverrideEnabled,
                                                 string sourceTypeOverride,
                                                 string loggerRepository,
                                                 DuplicateSourceStrategyType duplicateSourceStrategy,
                                                 bool isPreLoadDuplicateCheckEnabled)
        {
            TaskName = taskName;
            IonDataConnectionInfo = ionDataConnectionInfo;
            IsQuantityCreationEnabled = isQuantityCreationEnabled;
            IsSourceCreationEnabled = isSourceCreationEnabled;
            IsGroupNameEnabled = isGroupNameEnabled;
            GroupName = groupName;
            DefaultGroupName = defaultGroupName;
            SourceNamespaceOverride = defaultSourceNamespace;
            IsSourceTypeOverrideEnabled = isSourceTypeOverrideEnabled;
            SourceTypeOverride = sourceTypeOverride;
            LoggerRepository = loggerRepository;
            DuplicateSourceStrategy = duplicateSourceStrategy;
            IsPreLoadDuplicateCheckEnabled = isPreLoadDuplicateCheckEnabled;
        }
        #endregion Constructors

        #region BaseClass Methods
        /// <summary>
        /// This joins namespace, name, old name and old namespace with "::", in that order. For
        /// example, namespace "NS", name "A", old name "B" and old namespace "OldNS" give
        /// "NS::A::B::OldNS". A null source gives an empty string.
        /// </summary>
        protected static string GetSourceKey(DataResource source)
        {
            string sourceKey = string.Empty;

            if(source != null)
            {
                sourceKey = string.Format("{0}::{1}::{2}::{3}", source.ResourceNamespace, source.ResourceName, source.OldResourceName, source.OldResourceNamespace);
            }

            return sourceKey;
        }

        /// <summary>
        /// This delegates to QuantityHelper. Keys for database quantities and for candidate
        /// quantities both come from this one call, so the two sides are comparable in
        /// ExamineQuantitiesPriorToLoad.
        /// </summary>
        protected static string GetQuantityKeyAndUpdateDataResourceName(DataResource quantity)
        {
            return QuantityHelper.GetQuantityKeyAndUpdateDataResourceName(quantity);
        }

        /// <summary>
        /// This method loads every existing quantity once and keys it. It then resolves each pair's
        /// quantity by setting its ResourceID from an existing key, creating the quantity when
        /// enabled, or reporting it as unmatched. It returns true on every path that does not
        /// throw, and createQuantitiesErrorMsg always comes back empty.
        /// </summary>
        public virtual bool ExamineQuantitiesPriorToLoad(IList<SQData> pairs, IONNetworkDatabaseOptions networkDatabaseOptions, out string createQuantitiesErrorMsg)
        {
            createQuantitiesErrorMsg = string.Empty;

            // A null or empty list returns true before any database query is made.
            if (pairs == null || pairs.Count == 0)
            {
                return true;
            }

            Dictionary<string, string> availableQuantities = new Dictionary<string, string>();
            List<DataResource> existingQuantities = SourceAndQuantityListProvider.GetDistinctQuantities(IonDataConnectionInfo);
            
            MeasurementTripleStoreOptions tripleStoreOptions = MeasurementCreationTripleStoreOptions; 
            // When several database quantities produce the same key, the first one enumerated
            // keeps the key and later ones are ignored.
            foreach (DataResource existingQuantity in existingQuantities)
            {
                string key = GetQuantityKeyAndUpdateDataResourceName(existingQuantity);
                if (!availableQuantities.ContainsKey(key))
                {
                    availableQuantities.Add(key, existingQuantity.ResourceID);
                }
            }

            foreach (SQData sqPair in pairs)
            {
                // Pairs that are null or have no quantity are skipped without changing anything.
                if (sqPair == null || sqPair.Quantity == null)
                {
                    continue;
                }

                DataResource quantityCandidate = sqPair.Quantity;

                string quantityNameKey = GetQuantityKeyAndUpdateDataResourceName(quantityCandidate);
                // An empty key is reported as unmatched. If ThrowExceptionOnNoQuantityMatch is
                // false, that call returns and the loop simply moves on to the next pair.
                if (string.IsNullOrEmpty(quantityNameKey))
                {
                    //No quantity on the DataResource.
                    string sourceName = sqPair.Source != null ? sqPair.Source.ResourceName : "missing source name";
                    ThrowExceptionForNoQuantityMatch(quantityNameKey, sourceName);
                }
                else
                {
                    // A key equal to DataResource.NullResource leaves the pair's quantity
                    // untouched and needs no database match.
                    if (quantityNameKey == DataResource.NullResource)
                    {
                        continue;
                    }

                    if (availableQuantities.ContainsKey(quantityNameKey))
                    {
                        // The database ID string is written back into the candidate, and that
                        // value is what AddChannelsAndRecorders later parses as a short.
                        quantityCandidate.ResourceID = availableQuantities[quantityNameKey];
                        continue;
                    }

                    if (IsQuantityCreationEnabled)
                    {
                        IONEnterpriseQuantity quantityToCreate;
                        string quantityInstantiationErrorMessage;
                        // A null candidate or an empty name makes instantiation fail. The base
                        // ThrowExceptionForQuantityInstantiationError always throws, so creation
                        // does not continue past this point unless a subclass overrides that
                        // method.
                        if (!InstantiateIONEnterpriseQuantity(quantityCandidate, out quantityToCreate, out quantityInstantiationErrorMessage) || null == quantityToCreate)
                        {
                            ThrowExceptionForQuantityInstantiationError(quantityInstantiationErrorMessage);
                        }

                        // Null network options mean no network measurement is created and a null
                        // network connection is passed on.
                        bool isCreateMeasurementInIonNetworkEnabled = networkDatabaseOptions != null && networkDatabaseOptions.IsNetworkMeasurementCreationEnabled;
                        IDataStoreConnectionInfo networkDatabaseConnectionInfo = networkDatabaseOptions != null ? networkDatabaseOptions.NetworkDatabaseConnectionInfo : null;
                        short newPowerCentralMeasurementDataSeriesId;
                        CreateQuantity(quantityToCreate, isCreateMeasurementInIonNetworkEnabled, networkDatabaseConnectionInfo, tripleStoreOptions, out newPowerCentralMeasurementDataSeriesId);

                        // Registering the new key means later pairs with the same quantity reuse
                        // the new ID instead of creating the quantity again. For example, two
                        // pairs naming an unknown quantity get one insert, and both receive the
                        // same ID.
                        string quantityID = quantityToCreate.QuantityID.ToString();
                        quantityCandidate.ResourceID = quantityID;
                        availableQuantities.Add(quantityNameKey, quantityID);
                        continue;
                    }

                    //No match for this quantity candidate.
                    string sourceName = sqPair.Source != null ? sqPair.Source.ResourceName : "missing source name";
                    ThrowExceptionForNoQuantityMatch(quantityNameKey, sourceName);
                }
            }// End of QuantityCreationCandidates loop.

            return true;
        }

        /// <summary>
        /// This method inserts the quantity name through DataLogDao.AddNewQuantity, optionally also
        /// creating a network measurement. It stores the new ID on quantityToCreate, where the
        /// caller reads it. A failed insert throws ApplicationException naming the task, and the
        /// measurement ID output comes straight from the DAO call.
        /// </summary>
        protected virtual void CreateQuantity(IONEnterpriseQuantity quantityToCreate, bool isCreateMeasurementInIonNetworkEnabled, IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo, MeasurementTripleStoreOptions tripleStoreOptions, out short newIonNetworkMeasurementId)
        {
            short newQuantityId;

            bool wasAddSuccessful = DataLogDao.AddNewQuantity(quantityToCreate.QuantityName,
                                                                IonDataConnectionInfo,
                                                                CommandTimeout,
                                                                out newQuantityId,
                                                                isCreateMeasurementInIonNetworkEnabled,
                                                                ionNetworkDatabaseConnectionInfo,
                                                                tripleStoreOptions,
                                                                out newIonNetworkMeasurementId); 

            if (!wasAddSuccessful)
            {
                string msg = string.Format("Error creating quantity during the setup routine for the [{0}].", TaskName);
                throw new ApplicationException(msg);
            }

            quantityToCreate.QuantityID = newQuantityId;
        }

        /// <summary>
        /// This method wraps CreateSourcesAndMetadata and turns a false result into a message
        /// naming the task. The base CreateSourcesAndMetadata either returns true or throws, so
        /// only an override that returns false produces this message. Exceptions propagate to the
        /// caller unchanged.
        /// </summary>
        public virtual bool ExamineSourcesPriorToLoad(IList<SQData> pairs, IONNetworkDatabaseOptions networkDatabaseOptions, out string sourceCreationErrorMsg)
        {
            bool result = true;
            StringBuilder sourceCreationErrorMsgStringBuilder = new StringBuilder();            

            string additionalInfo;
            if (!CreateSourcesAndMetadata(pairs, networkDatabaseOptions, out additionalInfo))
            {
                //Source creation failed.
                result = false;
                sourceCreationErrorMsgStringBuilder.AppendFormat("Error creating sources or source metadata in the setup routine for the [{0}]. Details: [{1}]", TaskName, additionalInfo);
            }

            sourceCreationErrorMsg = sourceCreationErrorMsgStringBuilder.ToString();
            return result;
        }

        /// <summary>
        /// For each pair with data, this method parses the source and quantity IDs and finds or
        /// creates one recorder per source and quantity through the static cache. It collects
        /// channel rows for combinations that have no channel yet and inserts them all in one
        /// AddChannels call. Index i of each parallel array describes the same channel. The method
        /// returns true unless something throws.
        /// </summary>
        public virtual bool AddChannelsAndRecorders(List<SQData> pairs, bool enableSetCurrentConfigurationFlagForNewChannels)
        {
            List<string> recorderIDs = new List<string>();
            List<string> channelNames = new List<string>();
            List<string> channelLabels = new List<string>();
            List<string> quantityIDs = new List<string>();
            List<string> sourceIDsAsStrings = new List<string>();

            DataLogDao dataLogDao = new DataLogDao();

            foreach (SQData pair in pairs)
            {
                //skip past invalid pairs
                if (pair.Tuples == null || pair.Tuples.Count==0)
                    continue;

                int sourceID;
                // The source ID must already be numeric, which holds once CreateSourcesAndMetadata
                // has matched or created the source. An unresolved extracted ID stops the whole
                // call here.
                if (!Int32.TryParse(pair.Source.ResourceID, out sourceID))
                {
                    throw new ApplicationException("Error retrieving sourceID in the ION:E Load task.  One possible cause is that the extract task provided a non-numeric source ID, and the load task is configured to prevent source creation. ");
                }

                short quantityID;
                // Quantity IDs are parsed as Int16, so any value outside -32768..32767, or any
                // non-numeric value, throws.
                if (!Int16.TryParse(pair.Quantity.ResourceID, out quantityID))
                {
                    throw new ApplicationException("Error retrieving quantityId in the ION:E Load task.");
                }

                int recorderID;
                bool wasRecorderInCache;
                // This is a two-level cache lookup. A hit reuses the recorder ID, while a miss on
                // either level creates a recorder in the database and records it in the cache.
                if (s_ExistingRecorders.ContainsKey(sourceID))
                {
                    Dictionary<int, int> existingRecordersForCurrentSource = s_ExistingRecorders[sourceID];
                    if (existingRecordersForCurrentSource.ContainsKey(quantityID))
                    {
                        recorderID = existingRecordersForCurrentSource[quantityID];
                        wasRecorderInCache = true;
                    }
                    else
                    {
                        // The recorder's name and label are both the label RecorderUtils gives for
                        // the quantity ID, or the default constant when that label is null.
                        string recorderName = RecorderUtils.GetRecorderLabel(quantityID) ?? c_DefaultRecorderName;
                        recorderID = AddRecorder(sourceID, recorderName, recorderName);
                        s_ExistingRecorders[sourceID].Add(quantityID, recorderID);
                        wasRecorderInCache = false;
                    }
                }
                else
                {
                    string recorderName = RecorderUtils.GetRecorderLabel(quantityID) ?? c_DefaultRecorderName;
                    recorderID = AddRecorder(sourceID, recorderName, recorderName);
                    Dictionary<int, int> existingRecordersForCurrentSource = new Dictionary<int, int>();
                    existingRecordersForCurrentSource.Add(quantityID, recorderID);
                    s_ExistingRecorders.Add(sourceID, existingRecordersForCurrentSource);
                    wasRecorderInCache = false;
                }

                // A recorder just created in this call is taken to have no channels, so the
                // per-channel cache lookup only runs for recorders that came from the static
                // cache. The short-circuit operator skips that check for new recorders.
                if(!wasRecorderInCache || !dataLogDao.DoesChannelExistUsingCache(IonDataConnectionInfo, recorderID, quantityID))
                {
                    recorderIDs.Add(recorderID.ToString(CultureInfo.InvariantCulture));

                    string channelName = pair.Quantity.ResourceName;
                    // For example, a 60-character quantity name becomes a 50-character channel
                    // name, while the label keeps up to 200 characters of the same name.
                    if (channelName.Length > c_MaximumChannelNameLength)
                    {
                        channelName = channelName.Substring(0, c_MaximumChannelNameLength);
                    }
                    channelNames.Add(channelName);

                    string channelLabel = pair.Quantity.ResourceName;
                    if (channelLabel.Length > c_MaximumChannelLabelLength)
                    {
                        channelLabel = channelLabel.Substring(0, c_MaximumChannelLabelLength);
                    }
                    channelLabels.Add(channelLabel);

                    quantityIDs.Add(quantityID.ToString(CultureInfo.InvariantCulture));

                    sourceIDsAsStrings.Add(sourceID.ToString(CultureInfo.InvariantCulture));
                }// Not in the cache.
            }//Next pair.

            // The flag array matches the other arrays in length, and every entry holds the same
            // caller-supplied value.
            bool[] enableSetCurrentFlagOnNewChannel = new bool[recorderIDs.Count];
            for (int i = 0; i < recorderIDs.Count; i++ )
            {
                enableSetCurrentFlagOnNewChannel[i] = enableSetCurrentConfigurationFlagForNewChannels;
            }

            DataLogDao.AddChannels(IonDataConnectionInfo,
                                        recorderIDs.ToArray(),
                                        channelNames.ToArray(),
                                        channelLabels.ToArray(),
                                        quantityIDs.ToArray(),
                                        sourceIDsAsStrings.ToArray(),
                                        enableSetCurrentFlagOnNewChannel);

            return true;
        }

        /// <summary>
        /// This passes straight through to DataLogDao.DoesRecorderExist on the ION_Data connection.
        /// </summary>
        public virtual bool DoesRecorderExist(int sourceID, short quantityID, out int recorderID, out int? channelID)
        {
            return DataLogDao.DoesRecorderExist(IonDataConnectionInfo, sourceID, quantityID, out recorderID, out channelID);
        }

        /// <summary>
        /// This function is public to allow the Meter test harnesses to hit it.
        /// </summary>
        public virtual int AddRecorder(int sourceID, string recorderName, string recorderLabel)
        {
            int recorderID;
            // A failed insert throws ApplicationException naming the recorder and source, so the
            // method returns only a valid new recorder ID.
            bool wasAddSuccessful = DataLogDao.AddNewRecorder(sourceID, recorderName, recorderLabel, IonDataConnectionInfo, CommandTimeout, out recorderID); ;

            if (!wasAddSuccessful)
            {
                string msg = string.Format("Could not add recorder {0}/{1} for source ID {2} to the {3} database.", recorderName, recorderLabel, sourceID, c_IONData_DatabaseName);
                throw new ApplicationException(msg);
            }

            return recorderID;
        }

        /// <summary>
        /// This returns null when the recorder already has a channel for the quantity, and the new
        /// channel ID after a successful insert. A failed insert throws ApplicationException.
        /// </summary>
        protected virtual int? AddChannel(short quantityID, string name, string quantityName, int recorderID, bool? valueOfIsCurrentConfigurationFlag)
        {
            int? channelID = null;
            if (!DataLogDao.DoesChannelExist(IonDataConnectionInfo, recorderID, quantityID))
            {
                int newChannelID;
                bool wasInsertSuccessful =
                    DataLogDao.AddNewChannel(recorderID, name, quantityID, quantityName, IonDataConnectionInfo, CommandTimeout, valueOfIsCurrentConfigurationFlag, out newChannelID);

                if (!wasInsertSuccessful)
                {
                    string msg = string.Format("Could not add a new channel under recorder [ID={0}] to the {1} database.", recorderID, c_IONData_DatabaseName);
                    throw new ApplicationException(msg);
                }

                channelID = newChannelID;
            }
            return channelID;
        }

        /// <summary>
        /// This builds the metadata snapshot used by source matching and creation. It refreshes the
        /// time zone prefix fields first, adds the network namespace table only when network source
        /// creation is enabled, and then adds the namespace, source type, time zone and source
        /// tables. Any exception is rethrown as an ApplicationException, with the original kept as
        /// the inner exception.
        /// </summary>
        protected DataSet PopulateMetaDataSet(IONNetworkDatabaseOptions networkDatabaseOptions)
        {
            try
            {
                DataSet metaData = new DataSet();

                // This must run before EnsureTimeZoneExists creates any zone, because
                // GetDisplayNameForNewIonTimeZone depends on the fields it sets.
                GetActiveTimeZoneNamePrefix(networkDatabaseOptions);

                DataTable nsTable = GetIonDataNamespacesTable();
                if (networkDatabaseOptions.IsNetworkSourceCreationEnabled)
                {
                    DataTable networkNsTable = GetIonNetworkNamespacesTable(networkDatabaseOptions.NetworkDatabaseConnectionInfo);
                    metaData.Tables.Add(networkNsTable);
                }

                DataTable typeTable = GetSourceTypesTable();
                DataTable timezoneTable = GetTimeZonesTable();

                DataTable sourceTable = GetSourcesTable(IsTargetSystemPme72OrLater);

                metaData.Tables.Add(nsTable);
                metaData.Tables.Add(typeTable);
                metaData.Tables.Add(timezoneTable);
                metaData.Tables.Add(sourceTable);

                return metaData;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to populate the MetaDataSet.", ex);
            }
        }

        /// <summary>
        /// The table is keyed on the type name so that Rows.Find(name) works in
        /// EnsureSourceTypeExists and CreateIonEnterpriseSourceEx. The ID column comes first to
        /// match the positional Rows.Add(id, name) calls.
        /// </summary>
        protected DataTable GetSourceTypesTable()
        {
            DataTable sTypes = new DataTable(c_SourceTypesTable);
            sTypes.Columns.Add(c_SourceTypeID, typeof(short));
            DataColumn sTypeName = sTypes.Columns.Add(c_SourceTypeName, typeof(string));
            sTypes.PrimaryKey = new DataColumn[] { sTypeName };

            Dictionary<string, short> sourceTypes = IONEnterpriseDAO.GetDistinctSourceTypes(IonDataConnectionInfo);
            foreach(KeyValuePair<string, short> sourceTypeKeyValuePair in sourceTypes)
            {
                DataRow sRow = sTypes.NewRow();
                sRow[c_SourceTypeID] = sourceTypeKeyValuePair.Value;
                sRow[c_SourceTypeName] = sourceTypeKeyValuePair.Key;
                sTypes.Rows.Add(sRow);
            }

            return sTypes;
        }

        /// <summary>
        /// The table is keyed on the namespace name for Rows.Find lookups. The column order is ID
        /// then name, which matches the positional Rows.Add in EnsureNamespaceExists.
        /// </summary>
        protected DataTable GetIonDataNamespacesTable()
        {
            DataTable nsTable = new DataTable(c_NamespaceTable);
            nsTable.Columns.Add(c_NamespaceID, typeof(short));
            DataColumn nsName = nsTable.Columns.Add(c_NamespaceName, typeof(string));
            nsTable.PrimaryKey = new DataColumn[] { nsName };

            IDictionary<string, short> sourceNamespaces = IONEnterpriseDAO.GetIonDataSourceNamespaces(IonDataConnectionInfo);
            foreach (KeyValuePair<string, short> namespaceDatabaseIdKeyValuePair in sourceNamespaces)
            {
                DataRow nsRow = nsTable.NewRow();
                nsRow[c_NamespaceID] = namespaceDatabaseIdKeyValuePair.Value;
                nsRow[c_NamespaceName] = namespaceDatabaseIdKeyValuePair.Key;
                nsTable.Rows.Add(nsRow);
            }

            return nsTable;
        }

        /// <summary>
        /// This builds the same ID and name layout as the ION_Data namespace table, but from the
        /// network database and under the "Name" column.
        /// </summary>
        protected DataTable GetIonNetworkNamespacesTable(IDataStoreConnectionInfo ionNetworkDatabaseConnectionInfo)
        {
            DataTable networkNamespaceTable = new DataTable(c_IonNetworkNamespaceTable);
            networkNamespaceTable.Columns.Add(c_NetworkNamespaceID, typeof(short));
            DataColumn networkNamespaceColumn = networkNamespaceTable.Columns.Add(c_NetworkNamespaceName, typeof(string));
            networkNamespaceTable.PrimaryKey = new DataColumn[] { networkNamespaceColumn };

            IDictionary<string, short> networkNamespacesKeyValuePairs = IONEnterpriseDAO.GetIonNetworkSourceNamespaces(ionNetworkDatabaseConnectionInfo);
            foreach (KeyValuePair<string, short> networkNamespaceKeyValuePair in networkNamespacesKeyValuePairs)
            {
                DataRow nsRow = networkNamespaceTable.NewRow();
                nsRow[c_NetworkNamespaceID] = networkNamespaceKeyValuePair.Value;
                nsRow[c_NetworkNamespaceName] = networkNamespaceKeyValuePair.Key;
                networkNamespaceTable.Rows.Add(nsRow);
            }

            return networkNamespaceTable;
        }

        /// <summary>
        /// Null options count as network source creation disabled with a null connection. The DAO's
        /// three outputs are copied into the protected fields read when time zones are named.
        /// </summary>
        protected void GetActiveTimeZoneNamePrefix(IONNetworkDatabaseOptions networkDatabaseOptions)
        {
            bool isNetworkSourceCreationEnabled = networkDatabaseOptions != null && networkDatabaseOptions.IsNetworkSourceCreationEnabled;
            IDataStoreConnectionInfo networkDatabaseConnectionInfo = networkDatabaseOptions != null ? networkDatabaseOptions.NetworkDatabaseConnectionInfo : null;

            bool isActiveTimeZonePrefixUtc;
            bool isActiveTimeZonePrefixGmt;
            string prefixToUseWhenCreatingTimeZones;
            IONEnterpriseDAO.GetActiveTimeZoneNamePrefix(IonDataConnectionInfo,
                                                            isNetworkSourceCreationEnabled,
                                                            networkDatabaseConnectionInfo,
                                                            out isActiveTimeZonePrefixUtc,
                                                            out isActiveTimeZonePrefixGmt,
                                                            out prefixToUseWhenCreatingTimeZones);

            m_IsActiveTimeZonePrefixUtc = isActiveTimeZonePrefixUtc;
            m_IsActiveTimeZonePrefixGmt = isActiveTimeZonePrefixGmt;
            m_PrefixToUseWhenCreatingTimeZones = prefixToUseWhenCreatingTimeZones;
        }

        /// <summary>
        /// The table is keyed on time zone Name. When several IDs share a name, only the first pair
        /// enumerated gets a row. The name list prevents a second Rows.Add with the same primary
        /// key, which DataTable would reject.
        /// </summary>
        protected DataTable GetTimeZonesTable()
        {
            DataTable tzTable = new DataTable(c_TimeZoneTable);
            tzTable.Columns.Add(c_TimeZoneID, typeof(short));
            DataColumn tzName = tzTable.Columns.Add(c_TimeZoneName, typeof(string));
            tzTable.PrimaryKey = new DataColumn[] { tzName };
            

            Dictionary<short, IONTimeZoneBase> sourceTimezones;
            IONEnterpriseDAO.GetAllTimezones(IonDataConnectionInfo, out sourceTimezones, true);

            List<string> timezoneNames = new List<string>();
            foreach (KeyValuePair<short, IONTimeZoneBase> timeZoneKeyValuePair in sourceTimezones)
            {
                DataRow tzRow = tzTable.NewRow();
                tzRow[c_TimeZoneID] = timeZoneKeyValuePair.Key;

                string timezoneName = timeZoneKeyValuePair.Value.Name;
                if (!timezoneNames.Contains(timezoneName))
                {
                    timezoneNames.Add(timezoneName);
                    tzRow[c_TimeZoneName] = timeZoneKeyValuePair.Value.Name;
                    tzTable.Rows.Add(tzRow);
                }
            }

            return tzTable;
        }

        /// <summary>
        /// This overload passes false. The sources query itself is chosen by
        /// IsTargetSystemPme72OrLater.
        /// </summary>
        protected DataTable GetSourcesTable()
        {
            return GetSourcesTable(false);
        }

        /// <summary>
        /// The sources table has a composite primary key of namespace and name, so rows are unique
        /// by that pair. DisplayName falls back to the resource name when the metadata has no
        /// DisplayName entry, so display-name filters also match plain names.
        /// </summary>
        protected DataTable GetSourcesTable(bool includeSourceDisplayNameInQuery)
        {
            DataTable sources = new DataTable(c_SourceTable);
            sources.Columns.Add(c_SourceID, typeof(int));
            DataColumn sn = sources.Columns.Add(c_SourceName, typeof(string));
            DataColumn snn = sources.Columns.Add(c_SourceNamespace, typeof(string));
            sources.Columns.Add(c_SourceType, typeof(string));
            sources.Columns.Add(c_SourceDesc, typeof(string));
            sources.Columns.Add(c_SourceDisplayName, typeof(string));
            sources.PrimaryKey = new DataColumn[] { snn, sn };

            IList<DataResource> sourceDataResources = SourceAndQuantityListProvider.GetDistinctSources(IonDataConnectionInfo, IsTargetSystemPme72OrLater);

            const string sourceDesciptionDisplayNameKey = c_SourceDisplayName;

            foreach (DataResource sourceDataResource in sourceDataResources)
            {
                DataRow sRow = sources.NewRow();
                sRow[c_SourceID] = sourceDataResource.ResourceID;
                sRow[c_SourceName] = sourceDataResource.ResourceName;
                sRow[c_SourceNamespace] = sourceDataResource.ResourceNamespace;
                sRow[c_SourceType] = sourceDataResource.ResourceType;
                sRow[c_SourceDesc] = sourceDataResource.ResourceMetaDataDictionary["SourceDescription"];
                sRow[c_SourceDisplayName] = sourceDataResource.ResourceMetaDataDictionary.ContainsKey(sourceDesciptionDisplayNameKey) ? sourceDataResource.ResourceMetaDataDictionary[sourceDesciptionDisplayNameKey] : sourceDataResource.ResourceName;
                sources.Rows.Add(sRow);
            }

            return sources;
        }

        /// <summary>
        /// For each usable pair, this method normalizes the source name and namespace, applies the
        /// group prefix, namespace override and type rules, and then matches the source by the
        /// chosen strategy. A matched source, or any source when creation is disabled, is marked
        /// processed. Otherwise the method makes the name unique if needed, ensures the namespace,
        /// type and time zone rows, and creates the source. The method returns true or throws.
        /// </summary>
        protected virtual bool CreateSourcesAndMetadata(IList<SQData> pairs, IONNetworkDatabaseOptions networkDatabaseOptions, out string createSourcesErrorMsg)
        {
            createSourcesErrorMsg = string.Empty;

            if (pairs == null || pairs.Count == 0)
            {
                return true;
            }

            // The snapshot is built once for the whole list. The Ensure* methods and CreateSource
            // add rows to it, so later pairs see what earlier pairs created.
            DataSet sMetaData = PopulateMetaDataSet(networkDatabaseOptions);

            //The following loop creates sources and/or updates metadata for existing sources on the object model.
            foreach (SQData sqPair in pairs)
            {
                //Skip unpopulated/invalid SQpairs.
                if (sqPair.Source == null)
                {
                    continue;
                }
                //Ignore sources marked as processed
                if (sqPair.Source.ResourceMetaDataDictionary.ContainsKey(c_SourceProcessed))
                {
                    // A DataResource shared by several pairs is handled once, so its name is not
                    // prefixed or reformatted a second time.
                    continue;
                }

                // The first tuple's time zone becomes the source's time zone. A pair without such
                // a zone, or with an empty source name, is skipped and keeps its extracted
                // ResourceID.
                if (sqPair.Tuples == null
                    || sqPair.Tuples.Count <= 0
                    || sqPair.Tuples[0].Timestamp == null
                    || sqPair.Tuples[0].Timestamp.Timezone == null
                    || string.IsNullOrEmpty(sqPair.Tuples[0].Timestamp.Timezone.StandardName)
                    || string.IsNullOrEmpty(sqPair.Source.ResourceName))
                {
                    continue;
                }

                string formattedIonEnterpriseSourceName;
                bool doesSourceNameContainGroupName;
                string detectedSourceNameGroupName;
                // The name is replaced by its normalized form, and the call also reports whether
                // the name already carries a group name.
                IONEnterpriseUtilities.ValidateIonEnterpriseName(sqPair.Source.ResourceName, out formattedIonEnterpriseSourceName, out detectedSourceNameGroupName, out doesSourceNameContainGroupName);
                sqPair.Source.ResourceName = formattedIonEnterpriseSourceName;

                if (IsGroupNameEnabled && !doesSourceNameContainGroupName) //A name that already contains a group name is not prefixed again.
                {
                    // For example, with GroupName "Site1" and a source named "Meter", the result
                    // is "Site1.Meter". If the metadata GroupingPrefixForSourceName is "Bldg2",
                    // the result becomes "Bldg2.Meter".
                    string groupName = GroupName;

                    CheckSourceMetadataForGroupName(sqPair.Source, ref groupName); 

                    // A prefix override found in the source metadata replaces the configured
                    // group name.
                    sqPair.Source.ResourceName = groupName + "." + sqPair.Source.ResourceName;
                }

                // Only the two OverrideNamespace strategies replace the namespace. The override
                // value then passes through the same normalization as an extracted namespace.
                switch (DuplicateSourceStrategy)
                {
                    case DuplicateSourceStrategyType.OverrideNamespaceAndMakeNameUnique:
                    case DuplicateSourceStrategyType.OverrideNamespaceUseUniqueIDAndMakeNameUnique:
                        sqPair.Source.ResourceNamespace = SourceNamespaceOverride;
                        break;
                }

                string formattedIonEnterpriseSourceNamespace;
                bool doesSourceNamespaceContainGroupName;
                string detectedSourceNamespaceGroupName;
                IONEnterpriseUtilities.ValidateIonEnterpriseName(sqPair.Source.ResourceNamespace, out formattedIonEnterpriseSourceNamespace, out detectedSourceNamespaceGroupName, out doesSourceNamespaceContainGroupName);
                sqPair.Source.ResourceNamespace = formattedIonEnterpriseSourceNamespace;

                if (IsSourceTypeOverrideEnabled)
                {
                    sqPair.Source.ResourceType = SourceTypeOverride;
                }

                // For example, with the override enabled and an empty SourceTypeOverride, the type
                // ends up as "presumed downstream device".
                if (string.IsNullOrEmpty(sqPair.Source.ResourceType))
                {
                    sqPair.Source.ResourceType = c_DefaultIonEnterpriseSourceType;
                }

                bool sourceExists;
                bool sourceHasUniqueIDMetadata = sqPair.Source.ResourceMetaDataDictionary.ContainsKey("UniqueID");
                bool foundMatch = false;
                string errorMessage = string.Empty;
                switch (DuplicateSourceStrategy)
                {
                    case DuplicateSourceStrategyType.OverrideNamespaceAndMakeNameUnique:
                    case DuplicateSourceStrategyType.OverrideNamespaceUseUniqueIDAndMakeNameUnique:
                        // Under the OverrideNamespace strategies, a source with UniqueID is
                        // matched only by the ETLGUID in existing descriptions. Without UniqueID,
                        // matching goes by name and namespace against rows that carry no ETLGUID.
                        // In that case setGuid writes nothing, because UniqueID is absent.
                        if (sourceHasUniqueIDMetadata)
                        {
                            sourceExists = MatchSourceByUniqueID(sMetaData, sqPair.Source);
                        }
                        else
                        {
                            sourceExists = MatchSourceByNameAndNamespace(sMetaData, sqPair.Source, false, false, true, true, IsTargetSystemPme72OrLater, out foundMatch, out errorMessage);
                        }
                        break;
                    default:
                        // Any other strategy tries the exact ETL key description first. Only when
                        // that fails does name and namespace matching run, comparing ETL keys, and
                        // only then can foundMatch and errorMessage change from false and empty.
                        sourceExists = (MatchSourceByEtlID(sMetaData, sqPair.Source)
                                            || MatchSourceByNameAndNamespace(sMetaData, sqPair.Source, true, true, false, false, IsTargetSystemPme72OrLater, out foundMatch, out errorMessage));
                        break;
                }
                bool doesSourceAlreadyExist = false;
                if (sourceExists || !IsSourceCreationEnabled)
                {
                    // Add to indicate this source is processed and should not be created again later.
                    sqPair.Source.ResourceMetaDataDictionary.Add(c_SourceProcessed, null);
                }
                else
                {
                    // An unknown strategy throws only here, when a source would actually be
                    // created. During matching it falls into the default branch.
                    switch (DuplicateSourceStrategy)
                    {
                        case DuplicateSourceStrategyType.OverrideNamespaceAndMakeNameUnique:
                            MakeNameUnique(sMetaData, sqPair.Source);
                            break;
                        case DuplicateSourceStrategyType.OverrideNamespaceUseUniqueIDAndMakeNameUnique:
                            MakeNameUnique(sMetaData, sqPair.Source);
                            break;
                        case DuplicateSourceStrategyType.KeepOriginalNamespaceAndName:
                            break;
                        default:
                            throw new ApplicationException("Unknown case DuplicateSourceStrategyType: " + DuplicateSourceStrategy);
                    }

                    IONTimeZoneBase timeZone = sqPair.Tuples[0].Timestamp.Timezone;

                    // The namespace, type and time zone rows must exist before CreateSource,
                    // because CreateIonEnterpriseSourceEx throws when it cannot find the namespace
                    // or time zone row.
                    EnsureNamespaceExists(sMetaData.Tables[c_NamespaceTable], sqPair.Source.ResourceNamespace);
                    EnsureSourceTypeExists(sMetaData.Tables[c_SourceTypesTable], sqPair.Source.ResourceType);
                    EnsureTimeZoneExists(sMetaData.Tables[c_TimeZoneTable], timeZone);
                    // The display-name uniqueness error is raised only after the three Ensure
                    // calls, so the namespace, type and time zone they insert remain in the
                    // database when it throws.
                    if (foundMatch && !string.IsNullOrEmpty(errorMessage))
                    {
                        throw new ApplicationException(errorMessage);
                    }
                    CreateSource(sMetaData, sqPair.Source, timeZone, networkDatabaseOptions);

                    // The source was created here, including on the ION Network database when enabled.
                    doesSourceAlreadyExist = true;
                }

                // This branch covers matched sources and, when creation is disabled, unmatched
                // ones. CreateIonEnterpriseSourceEx throws here when the source's namespace has no
                // row, so on this path the namespace must already exist.
                if (!doesSourceAlreadyExist)
                {
                    // The source already exists, and therefore may need to be checked for existence on the ION Network database.
                    IONTimeZoneBase timeZone = sqPair.Tuples[0].Timestamp.Timezone;
                    // The time zone may be inserted even for a source that already exists, because
                    // CreateIonEnterpriseSourceEx needs its row.
                    EnsureTimeZoneExists(sMetaData.Tables[c_TimeZoneTable], timeZone);
                    IONEnterpriseSourceEx ionSource = CreateIonEnterpriseSourceEx(sMetaData, sqPair.Source, timeZone, networkDatabaseOptions);

                    // The source object carries SourceID 0 here, so the system-name
                    // synchronization inside HandleNetworkSourceCreation, which requires SourceID
                    // above 0, does not run for these sources.
                    HandleNetworkSourceCreation(ionSource, networkDatabaseOptions, IonDataConnectionInfo);
                }
            }//End of IEnumerable<SQData> pairs for-each loop.

            return true;
        }

        /// <summary>
        /// This overwrites groupName only when the metadata holds a non-null, non-empty
        /// GroupingPrefixForSourceName, and returns whether it did. A null dictionary returns false
        /// and leaves groupName untouched.
        /// </summary>
        public static bool CheckSourceMetadataForGroupName(DataResource source, ref string groupName)
        {
            bool groupNameOverrideWasFound = false;

            if (source.ResourceMetaDataDictionary != null)
            {
                if (source.ResourceMetaDataDictionary.ContainsKey("GroupingPrefixForSourceName"))
                {
                    if (source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"] != null)
                    {
                        string groupingPrefixFromMeta = source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"].ToString();
                        if (!string.IsNullOrEmpty(groupingPrefixFromMeta))
                        {
                            groupName = groupingPrefixFromMeta;
                            groupNameOverrideWasFound = true;
                        }
                    }
                }
            }

            return groupNameOverrideWasFound;

        }

        /// <summary>
        /// This sets or adds GroupingPrefixForSourceName with the given value, null included. A
        /// source whose metadata dictionary is null is left unchanged.
        /// </summary>
        public static void UpdateSourceMetadata(DataResource source, string groupNameOverride)
        {
            if (source.ResourceMetaDataDictionary != null)
            {
                if (source.ResourceMetaDataDictionary.ContainsKey("GroupingPrefixForSourceName"))
                {
                    source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"] = groupNameOverride;
                }
                else
                {
                    source.ResourceMetaDataDictionary.Add("GroupingPrefixForSourceName", groupNameOverride);
                }
            }
        }

        /// <summary>
        /// An empty type throws before any lookup. An unknown type is inserted and added to the
        /// snapshot, so later pairs with the same type find it without another insert.
        /// </summary>
        protected virtual void EnsureSourceTypeExists(DataTable sourceTypes, string sourceType)
        {
            if (string.IsNullOrEmpty(sourceType))
            {
                throw new ApplicationException(loc_ExceptionMsgFormat_EmptySourceType);
            }

            // Check for existence to avoid an unnecessary database hit.
            string[] primaryKeysForSourceType = new string[] { sourceType };
            if (sourceTypes.Rows.Find(primaryKeysForSourceType) == null)
            {
                short newSourceTypeID;
                bool wasAddSuccessful = DataLogDao.AddNewSourceType(sourceType, IonDataConnectionInfo, CommandTimeout, out newSourceTypeID);
                if (!wasAddSuccessful)
                {
                    string msg = string.Format(loc_ExceptionMsgFormat_ErrorCreatingSourceType, sourceType);
                    throw new ApplicationException(msg);
                }

                //The following arguments must be added in sequential order, since we can't name them in the new DataRow constructor.
                sourceTypes.Rows.Add(newSourceTypeID, sourceType);
            }
        }

        protected virtual void EnsureNamespaceExists(DataTable namespaces, string namespaceName)
        {
            // There is no empty check for namespaces, so an empty name is looked up and inserted
            // like any other. New namespaces are inserted with an empty second string argument.
            string[] primaryKeysForNamespace = new string[] { namespaceName };
            if (namespaces.Rows.Find(primaryKeysForNamespace) == null)
            {
                short newNamespaceID;
                bool wasAddSuccessful = DataLogDao.AddNewNamespace(namespaceName, string.Empty, IonDataConnectionInfo, CommandTimeout, out newNamespaceID);
                if (!wasAddSuccessful)
                {
                    string msg = string.Format(loc_ExceptionMsgFormat_ErrorCreatingNamespace, namespaceName);
                    throw new ApplicationException(msg);
                }

                //The following arguments must be added in sequential order, since we can't name them in the new DataRow constructor.
                namespaces.Rows.Add(newNamespaceID, namespaceName);
            }
        }

        /// <summary>
        /// A zone whose bias and daylight bias cannot be extracted throws a plain Exception rather
        /// than an ApplicationException. Otherwise the zone is inserted under the display name
        /// chosen by GetDisplayNameForNewIonTimeZone.
        /// </summary>
        protected virtual void EnsureTimeZoneExists(DataTable timeZones, IONTimeZoneBase ionTimeZone)
        {
            string[] primaryKeysForTimeZone = new string[] { ionTimeZone.Name };
            // Lookup uses Name, and the new row is stored under Name as well, so the zone is found
            // on the next call even when its display name differs.
            if (timeZones.Rows.Find(primaryKeysForTimeZone) == null)
            {
                short zoneBiasMinutes;
                short daylightOffsetMinutes;
                bool wereTimeOffsetsExtracted = IONEnterpriseUtilities.GetTimeZoneBiasWithDSTBias(ionTimeZone, out zoneBiasMinutes, out daylightOffsetMinutes);
                if(!wereTimeOffsetsExtracted)
                {
                    throw new Exception(loc_TimezoneBiasAndDstBiasNotValid);
                }

                string displayName = GetDisplayNameForNewIonTimeZone(ionTimeZone);

                short newTzId;
                if (!DataLogDao.AddNewTimeZone(displayName, zoneBiasMinutes, daylightOffsetMinutes, IonDataConnectionInfo, CommandTimeout, out newTzId))
                {
                    string msg = string.Format("Could not add timezone {0} to the {1} database.", displayName, c_IONData_DatabaseName);
                    throw new ApplicationException(msg);
                }

                //The following arguments must be added in sequential order, since we can't name them in the new DataRow constructor.
                timeZones.Rows.Add(newTzId, ionTimeZone.Name);
            }
        }

        /// <summary>
        /// When only the GMT prefix is active, this returns whichever of Name and
        /// AlternateDisplayName passes IsDisplayNamePrefixGMT, checking Name first. When only the
        /// UTC prefix is active, it does the same with IsDisplayNamePrefixUTC. When both or neither
        /// are active, or when neither name passes, it returns Name.
        /// </summary>
        protected virtual string GetDisplayNameForNewIonTimeZone(IONTimeZoneBase ionTimeZone)
        {
//Name and alternate display names are always reversed.
            var name = ionTimeZone.Name; //(-07:00) GMT, (-01:00) UTC, (+01:00) Australia/Perth, (-11:00) US/Pacific-New
            var alternateDisplayName = ionTimeZone.AlternateDisplayName; //(-07:00) Pacific Daylight Time, (-01:00) UTC-01:00, (+01:00) W. Australia Standard Time, (-11:00) Custom Time Zone

            string sourceTimezone = name;

            // For example, with only the GMT prefix active, if Name fails IsDisplayNamePrefixGMT
            // but the alternate name passes, the alternate name is returned.
            if (m_IsActiveTimeZonePrefixGmt && !m_IsActiveTimeZonePrefixUtc)
            {
                if (IONTimeZoneBase.IsDisplayNamePrefixGMT(name))
                {
                    sourceTimezone = name;
                }
                else if (IONTimeZoneBase.IsDisplayNamePrefixGMT(alternateDisplayName))
                {
                    sourceTimezone = alternateDisplayName;
                }
            }
            else if (m_IsActiveTimeZonePrefixUtc && !m_IsActiveTimeZonePrefixGmt)
            {
                if (IONTimeZoneBase.IsDisplayNamePrefixUTC(name))
                {
                    sourceTimezone = name;
                }
                else if (IONTimeZoneBase.IsDisplayNamePrefixUTC(alternateDisplayName))
                {
                    sourceTimezone = alternateDisplayName;
                }
            }

            return sourceTimezone;
        }

        /// <summary>
        /// This appends _1, _2 and so on to the original name until no row in the snapshot has that
        /// name in the source's namespace. When IsTargetSystemPme72OrLater is set, the same display
        /// name in that namespace also counts as taken. For example, if "Meter" and "Meter_1"
        /// exist, the name becomes "Meter_2". The suffix always builds on the initial name.
        /// </summary>
        protected virtual void MakeNameUnique(DataSet metaData, DataResource source)
        {
            int index = 0;
            string initialResourceName = source.ResourceName;
            bool wasErrorEncountered = false;
            string errorMessage = string.Empty;            
            // With every flag false, MatchSourceByNameAndNamespace only reports whether any row
            // matches, and its error outputs are ignored here. The display-name condition is
            // therefore tested separately.
            while (MatchSourceByNameAndNamespace(metaData, source, false, false, false, false, false, out wasErrorEncountered, out errorMessage)
                || (IsTargetSystemPme72OrLater && metaData.Tables[c_SourceTable].Select(string.Format("{0}='{1}' AND {2}='{3}'", c_SourceDisplayName, EscapeFilterValue(source.ResourceName), c_SourceNamespace, EscapeFilterValue(source.ResourceNamespace))).Length > 0))
            {
                index++;
                source.ResourceName = initialResourceName + "_" + index;
            }
        }

        /// <summary>
        /// This matches only a description equal to the ETL key built from the old namespace and
        /// name, such as "ETL::Plant::M1". Exactly one such row must exist, so zero or several
        /// matching rows return false.
        /// </summary>
        protected static bool MatchSourceByEtlID(DataSet metaData, DataResource source)
        {
            bool foundMatch = false;

            string sourceKey = string.Format("{0}='{1}'", c_SourceDesc, EscapeFilterValue(GetEtlNamespaceSourceKey(source)));
            DataRow[] sRowCol = metaData.Tables[c_SourceTable].Select(sourceKey);

            if (sRowCol.Length == 1)
            {
                source.ResourceID = sRowCol[0][c_SourceID].ToString();
                foundMatch = true;
            }

            return foundMatch;
        }

        /// <summary>
        /// The source's ResourceID is set only when a row is found, and the result reports whether
        /// that happened.
        /// </summary>
        protected static bool MatchSourceByUniqueID(DataSet metaData, DataResource source)
        {
            int? sourceID = GetSourceIDByUniqueID(metaData, source);

            if (sourceID.HasValue)
            {
                source.ResourceID = sourceID.Value.ToString();
            }

            return sourceID.HasValue;
        }

        /// <summary>
        /// This scans every source row for a key/value description whose ETLGUID equals the
        /// source's UniqueID text, and the first match wins. It returns null when no row matches or
        /// the source has no UniqueID.
        /// </summary>
        protected static int? GetSourceIDByUniqueID(DataSet metaData, DataResource source)
        {
            int? sourceID = null;
            foreach (DataRow sourceRow in metaData.Tables[c_SourceTable].Rows)
            {
                bool mightBeKeyValuePairsString;
                KeyValuePairsString keyValuePairsString = new KeyValuePairsString(sourceRow[c_SourceDesc].ToString(), out mightBeKeyValuePairsString);
                if (mightBeKeyValuePairsString && keyValuePairsString.FieldDictionary.ContainsKey(c_EtlGuidKey) && source.ResourceMetaDataDictionary.ContainsKey("UniqueID"))
                {
                    string sourceUniqueIdentifierFromDatabase = keyValuePairsString.FieldDictionary[c_EtlGuidKey];
                    string metadataSourceIdentifier = source.ResourceMetaDataDictionary["UniqueID"].ToString();
                    if (sourceUniqueIdentifierFromDatabase == metadataSourceIdentifier)
                    {
                        sourceID = (int)sourceRow[c_SourceID];
                        break;
                    }
                }
            }

            return sourceID;
        }

        /// <summary>
        /// This filters the snapshot by name and namespace, also accepting a display-name match in
        /// the namespace when the target flag is set. With neither check flag, any filtered row is
        /// a match and ResourceID is not set. With checkEtlID or checkGuid, the first row that
        /// satisfies the check sets ResourceID and ends the loop. The display-name uniqueness check
        /// runs last in every case.
        /// </summary>
        protected virtual bool MatchSourceByNameAndNamespace(DataSet metaData, DataResource source, bool checkEtlID, bool setEtlID, bool checkGuid, bool setGuid, bool isTargetPme72OrLater, out bool wasErrorEncountered, out string errorMessage)
        {
            bool foundMatch = false;
            wasErrorEncountered = false;
            errorMessage = string.Empty;

            // The display name comes from the metadata only when the target flag is set and a
            // DisplayName entry exists. Otherwise it is the resource name.
            string sourceDisplayName = (isTargetPme72OrLater && source.ResourceMetaDataDictionary != null && source.ResourceMetaDataDictionary.ContainsKey(c_SourceDisplayName))
                ? (string) source.ResourceMetaDataDictionary[c_SourceDisplayName]
                : source.ResourceName;

            //Check the display name as well as the name and namespace.
            string sourceKey = (isTargetPme72OrLater) 
                ? string.Format("({0}='{1}' OR {4}='{5}') AND {2}='{3}'", c_SourceName, EscapeFilterValue(source.ResourceName), c_SourceNamespace, EscapeFilterValue(source.ResourceNamespace), c_SourceDisplayName, EscapeFilterValue(sourceDisplayName))
                : string.Format("{0}='{1}' AND {2}='{3}'", c_SourceName, EscapeFilterValue(source.ResourceName), c_SourceNamespace, EscapeFilterValue(source.ResourceNamespace));
            // Quotes in names are doubled by EscapeFilterValue, so a name like O'Brien becomes the
            // literal 'O''Brien' in the filter expression.
            DataRow[] sRowCol = metaData.Tables[c_SourceTable].Select(sourceKey);

            if (checkEtlID || checkGuid)
            {
                foreach (DataRow dr in sRowCol)
                {
                    string currentSourceDesc = dr[c_SourceDesc] as string;

                    if (checkEtlID)
                    {
                        // A row with an empty description cannot carry an ETL key, so it is never
                        // matched in this mode.
                        if (string.IsNullOrEmpty(currentSourceDesc))
                        {
                            continue;
                        }

                        bool wasParsingSuccessful = false;
                        string srcName;
                        string nsName;
                        // For example, the description "ETL::OldNS::Meter" matches a source whose
                        // OldResourceNamespace is "OldNS" and whose OldResourceName is "Meter".
                        if (DecryptEtlSourceKey(currentSourceDesc, out nsName, out srcName))
                        {
                            // The key holds the old (extracted) namespace and name, so nsName is
                            // compared with the old namespace and srcName with the old name.
                            wasParsingSuccessful = (nsName == source.OldResourceNamespace && srcName == source.OldResourceName);
                        }
                        if (wasParsingSuccessful)
                        {
                            source.ResourceID = dr[c_SourceID].ToString();
                            // This rewrites the description only in the snapshot row and issues no
                            // database update.
                            if (setEtlID)
                                dr[c_SourceDesc] = GetEtlNamespaceSourceKey(source);

                            foundMatch = true;

                            break;
                        }
                    }

                    // A row that already carries an ETLGUID is skipped because it belongs to some
                    // unique ID. The first row without one is claimed for this source.
                    if (checkGuid)
                    {                        
                        string uniqueID;
                        bool sourceDescriptionIsUniqueIdentifier = DecryptEtlSourceUniqueIDKey(currentSourceDesc, out uniqueID);
                        if (sourceDescriptionIsUniqueIdentifier)
                        {
                            continue;
                        }

                        source.ResourceID = dr[c_SourceID].ToString();
                        // The new key/value description is written both to the snapshot row and to
                        // the database, so later runs match this source by its UniqueID.
                        if (setGuid && source.ResourceMetaDataDictionary.ContainsKey("UniqueID"))
                        {
                            dr[c_SourceDesc] = GenerateNewSourceDescription(currentSourceDesc, c_EtlGuidKey, source.ResourceMetaDataDictionary["UniqueID"].ToString());
                            IONEnterpriseDAO.UpdateSourceDescription(IonDataConnectionInfo, (int)dr[c_SourceID], (string)dr[c_SourceDesc]);
                        }

                        foundMatch = true;

                        break;
                    }
                }
            }
            else
            {
                // This is plain existence mode, which MakeNameUnique relies on. ResourceID is left
                // unchanged.
                foundMatch = sRowCol.Length > 0;
            }

            //Check for uniqueness of the source display name in the metadata data columns.
            CheckSourceDisplayNameUniqueness(foundMatch, isTargetPme72OrLater, source, sourceDisplayName, metaData, ref wasErrorEncountered, ref errorMessage);

            //Return value.
            return foundMatch;
        }

        /// <summary>
        /// This runs only when no match was found and the target flag is set. The query has no
        /// namespace clause, so a row in any namespace with the same name or display name sets the
        /// error flag and message. The message describes the first such row.
        /// </summary>
        private static void CheckSourceDisplayNameUniqueness(bool foundMatch, bool isTargetPme72OrLater, DataResource source, string sourceDisplayName, DataSet metaData, ref bool wasErrorEncountered, ref string errorMessage)
        {
            if (!foundMatch && isTargetPme72OrLater)
            {
                string sourceName = source.ResourceName;

                string query = string.Format("({0}='{1}' OR {2}='{3}')", c_SourceName, EscapeFilterValue(sourceName), c_SourceDisplayName, EscapeFilterValue(sourceDisplayName));

                DataRow[] rowsWithMatchingNameOrDisplayName = metaData.Tables[c_SourceTable].Select(query);

                if (rowsWithMatchingNameOrDisplayName.Length > 0)
                {
                    wasErrorEncountered = true;
                    string existingSourceDetails = GetExistingSourceDetails(rowsWithMatchingNameOrDisplayName);
                    errorMessage = string.Format(CultureInfo.InvariantCulture, "There already exists a source with either a system name of {0} or a DisplayName of {1}. Cannot create this source as it would violate a uniqueness constraint. If you intend for this to be a new source (created by ETL), consider changing the name to make it unique. If you are targeting an existing source and still receive this message, review the namespace settings on both the load task itself and in the source mapping area. The details of the existing source in the database with the same name are as follows: {2}", sourceName, sourceDisplayName, existingSourceDetails);                   
                }
            }
        }

        /// <summary>
        /// This doubles single quotes so the value can sit inside a quoted DataTable.Select
        /// literal, and it returns null for null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Details come only from the first row, and only when its ID, name, namespace, display
        /// name and type are all non-null. Otherwise the result is empty. Rows added by
        /// CreateSource leave DisplayName unset, so they produce empty details.
        /// </summary>
        private static string GetExistingSourceDetails(DataRow[] rowsWithMatchingNameOrDisplayName)
        {
            string existingSourceDetails = (rowsWithMatchingNameOrDisplayName[0] != null
                                         && !rowsWithMatchingNameOrDisplayName[0].IsNull(c_SourceID)
                                         && !rowsWithMatchingNameOrDisplayName[0].IsNull(c_SourceName)
                                         && !rowsWithMatchingNameOrDisplayName[0].IsNull(c_SourceNamespace)
                                         && !rowsWithMatchingNameOrDisplayName[0].IsNull(c_SourceDisplayName)
                                         && !rowsWithMatchingNameOrDisplayName[0].IsNull(c_SourceType))
                                        ? string.Format(CultureInfo.InvariantCulture, "[{0}={1}] [{2}={3}] [{4}={5}] [{6}={7}] [{8}={9}]", c_SourceID,
                                            rowsWithMatchingNameOrDisplayName[0][c_SourceID], c_SourceName,
                                            rowsWithMatchingNameOrDisplayName[0][c_SourceName], c_SourceNamespace,
                                            rowsWithMatchingNameOrDisplayName[0][c_SourceNamespace],
                                            c_SourceDisplayName,
                                            rowsWithMatchingNameOrDisplayName[0][c_SourceDisplayName], c_SourceType,
                                            rowsWithMatchingNameOrDisplayName[0][c_SourceType])
                                        : string.Empty;
            return existingSourceDetails;
        }

        /// <summary>
        /// This uses the old namespace and old name. For example, "Plant" and "M1" give
        /// "ETL::Plant::M1", which is the format DecryptEtlSourceKey parses back.
        /// </summary>
        protected static string GetEtlNamespaceSourceKey(DataResource source)
        {
            return string.Format("ETL{0}{1}{0}{2}", c_EtlKeyDelimiter, source.OldResourceNamespace, source.OldResourceName);
        }

        /// <summary>
        /// The key must split into exactly three parts with "ETL" first. A namespace or name that
        /// itself contains "::" produces more parts, so parsing fails and both outputs stay empty.
        /// </summary>
        protected static bool DecryptEtlSourceKey(string key, out string namespaceName, out string sourceName)
        {
            namespaceName = string.Empty;
            sourceName = string.Empty;

            bool wasSuccessful = false;

            string[] keys = key.Split(new string[] { c_EtlKeyDelimiter }, StringSplitOptions.None);
            if (keys.Length == 3 && keys[0] == "ETL")
            {
                namespaceName = keys[1];
                sourceName = keys[2];
                wasSuccessful = true;
            }

            return wasSuccessful;
        }

        /// <summary>
        /// This reports whether the description parses as a key/value string holding an ETLGUID
        /// entry, and returns that value through uniqueID, which is empty otherwise.
        /// </summary>
        protected static bool DecryptEtlSourceUniqueIDKey(string sourceDescription, out string uniqueID)
        {
            bool sourceDescriptionIsUniqueIdentifier = false;
            uniqueID = string.Empty;

            bool mightBeKeyValuePairsString;
            KeyValuePairsString keyValuePairsString = new KeyValuePairsString(sourceDescription, out mightBeKeyValuePairsString);
            if (mightBeKeyValuePairsString && keyValuePairsString.FieldDictionary.ContainsKey(c_EtlGuidKey)) 
            {
                uniqueID = keyValuePairsString.FieldDictionary[c_EtlGuidKey];
                sourceDescriptionIsUniqueIdentifier = true;
            }

            return sourceDescriptionIsUniqueIdentifier;
        }

        /// <summary>
        /// This resolves the namespace, type and time zone IDs from the snapshot tables. An absent
        /// namespace or time zone row throws, while an unknown type falls back to ID 1. The source
        /// ID is set to 0 until CreateSource stores the database ID.
        /// </summary>
        private static IONEnterpriseSourceEx CreateIonEnterpriseSourceEx(DataSet metaData, DataResource source, IONTimeZoneBase timeZone, IONNetworkDatabaseOptions networkDatabaseOptions)
        {
            DataRow nsRow = metaData.Tables[c_NamespaceTable].Rows.Find(new string[] { source.ResourceNamespace });
            if (nsRow == null)
            {
                throw new ApplicationException("Could not find namespace ID during source creation or source existence check.");
            }

            short namespaceID = Convert.ToInt16(nsRow[c_NamespaceID]);

            DataRow sTypeRow = metaData.Tables[c_SourceTypesTable].Rows.Find(new string[] { source.ResourceType });
            short sourceTypeID = sTypeRow == null ? c_DefaultSourceTypeId : Convert.ToInt16(sTypeRow[c_SourceTypeID]);

            DataRow tzRow = metaData.Tables[c_TimeZoneTable].Rows.Find(new string[] { timeZone.Name });
            if (tzRow == null)
            {
                throw new ApplicationException("Could not find timezone ID during source creation or source existence check.");
            }

            short timeZoneID = Convert.ToInt16(tzRow[c_TimeZoneID]);

            IONEnterpriseSourceEx ionSource = new IONEnterpriseSourceEx(0, source.ResourceName, namespaceID, source.ResourceNamespace, timeZoneID, sourceTypeID, source.ResourceType, timeZone, 0, source.ResourceNamespace);

            return ionSource;
        }

        /// <summary>
        /// This builds the source object, chooses its description, inserts it through the call that
        /// matches the target flag, and writes the new ID both to the resource and to a new
        /// snapshot row. It then creates the network source when enabled. Failure throws, so the
        /// method only ever returns true.
        /// </summary>
        protected virtual bool CreateSource(DataSet metaData, DataResource source, IONTimeZoneBase timeZone, IONNetworkDatabaseOptions networkDatabaseOptions)
        {
            IONEnterpriseSourceEx ionSource = CreateIonEnterpriseSourceEx(metaData, source, timeZone, networkDatabaseOptions);

            //The GUID is not used as the description since identical sources can have 
            //different GUIDs, which would break links between source and points.
            string ionSourceDescriptionString = null;
            if(source.ResourceMetaDataDictionary.ContainsKey("Description"))
            {
                ionSourceDescriptionString = source.ResourceMetaDataDictionary["Description"].ToString();
            }
            // Without a description of its own, a new source carries its ETL key, by which later pairs and runs match it.
            ionSource.Description = ionSourceDescriptionString ?? GetEtlNamespaceSourceKey(source);

            int newIonEnterpriseSourceID;
            string newIonEnterpriseNetworkUidFromNewlyCreatedSource;
            bool wasNewIonEnterpriseSourceCreated;
            // With a UniqueID, the description is rebuilt from the metadata Description alone, so
            // the ETL key assigned above does not survive. The source is later found again through
            // its ETLGUID.
            if (source.ResourceMetaDataDictionary.ContainsKey("UniqueID"))
            {
                string sourceDescriptor = GenerateNewSourceDescription(ionSourceDescriptionString, c_EtlGuidKey, source.ResourceMetaDataDictionary["UniqueID"].ToString());
                ionSource.Description = sourceDescriptor;
            }

            if (IsTargetSystemPme72OrLater)
            {
                wasNewIonEnterpriseSourceCreated = DataLogDao.AddNewSourceToIonSpmOrPme(IsTargetSystemPme72OrLater,
                                                                                    ionSource.SourceName,
                                                                                    ionSource.SourceDisplayName,
                                                                                    ionSource.NamespaceID,
                                                                                    ionSource.SourceTypeID,
                                                                                    ionSource.TimeZoneID,
                                                                                    ionSource.Description,
                                                                                    IonDataConnectionInfo,
                                                                                    CommandTimeout,
                                                                                    out newIonEnterpriseSourceID,
                                                                                    out newIonEnterpriseNetworkUidFromNewlyCreatedSource);
            }
            else
            {
                wasNewIonEnterpriseSourceCreated = DataLogDao.AddNewSource(ionSource.SourceName,
                                                                    ionSource.NamespaceID,
                                                                    ionSource.SourceTypeID,
                                                                    ionSource.TimeZoneID,
                                                                    ionSource.Description,
                                                                    IonDataConnectionInfo,
                                                                    CommandTimeout,
                                                                    out newIonEnterpriseSourceID);
            }

            // A failed insert throws ApplicationException naming the source, so the code below
            // always has a valid new ID.
            if (!wasNewIonEnterpriseSourceCreated)
            {
                string msg = string.Format("Could not add source {0} to the {1} database.", ionSource.SourceName, c_IONData_DatabaseName);
                throw new ApplicationException(msg);
            }

            ionSource.SourceID = newIonEnterpriseSourceID;

            //Create the source id on the data resource object, which will be used later this run of the ETL task while processing data.
            source.ResourceID = newIonEnterpriseSourceID.ToString();

            //Remember the existence of this source, just in case someone else in this ETL   task may also want to add it.
            DataRow newSource = metaData.Tables[c_SourceTable].NewRow();
            newSource[c_SourceID] = newIonEnterpriseSourceID;
            newSource[c_SourceName] = ionSource.SourceName;
            newSource[c_SourceNamespace] = ionSource.SourceNamespace;
            newSource[c_SourceDesc] = ionSource.Description;
            newSource[c_SourceType] = ionSource.SourceType;
            metaData.Tables[c_SourceTable].Rows.Add(newSource);

            if (networkDatabaseOptions != null && networkDatabaseOptions.IsNetworkSourceCreationEnabled)
            {
                // This changes the caller's shared options object. The flag is set to true here
                // and never reset to false in this class.
                if (IsTargetSystemPme72OrLater)
                {
                    networkDatabaseOptions.IsTargetSystemPme72OrLater = true;
                }
                HandleNetworkSourceCreation(ionSource, networkDatabaseOptions, IonDataConnectionInfo);
            }

            return true;
        }

        /// <summary>
        /// Nothing happens when the options are null, network creation is disabled, or the network
        /// database already has the source. Otherwise this method maps the time zone, finds or adds
        /// the namespace, adds the source, and then optionally sets the active flag and
        /// synchronizes the ION_Data system name.
        /// </summary>
        private void HandleNetworkSourceCreation(IONEnterpriseSourceEx ionSource, IONNetworkDatabaseOptions networkDatabaseOptions, IDataStoreConnectionInfo ionDataConnectionInfo)
        {
            //This network source might already exist in ION_Network, but just to be careful, we'll check again here.
            if (networkDatabaseOptions != null
                  && networkDatabaseOptions.IsNetworkSourceCreationEnabled
                  && !IONNetworkDAO.DoesSourceExist(networkDatabaseOptions.NetworkDatabaseConnectionInfo, ionSource, networkDatabaseOptions.IsTargetSystemPme72OrLater))
            {
                short? networkDbTimeZoneID = IONNetworkDAO.GetIONNetworkTimeZoneID(networkDatabaseOptions.NetworkDatabaseConnectionInfo, 
                                                                                   ionDataConnectionInfo, 
                                                                                   ionSource.TimeZoneID);

                // A null or non-positive time zone ID means the ION_Data zone has no network
                // counterpart, so creation stops before any network insert.
                if (networkDbTimeZoneID == null || networkDbTimeZoneID < 1)
                {
                    throw new ApplicationException(c_ExceptionMsg_NetworkDatabaseTimezoneIDLookup);
                }

                short networkSourceNamespaceId = 0;

                // When the namespace is not found by name, it is added with the namespace name
                // passed for both name arguments. A failed add throws.
                if (!IONEnterpriseDAO.GetIonNetworkNamespaceByName(networkDatabaseOptions.NetworkDatabaseConnectionInfo, ionSource.SourceNamespace, out networkSourceNamespaceId))
                {
                    string sourceNamespaceName = ionSource.SourceNamespace;
                    if (!IONNetworkDAO.AddSourceNamespace(networkDatabaseOptions.NetworkDatabaseConnectionInfo, CommandTimeout, sourceNamespaceName, sourceNamespaceName, out networkSourceNamespaceId))
                    {
                        throw new ApplicationException(c_ExceptionMsg_NetworkDatabaseNamespaceLookup);
                    }
                }

                //Mark the ionSource objects network namespace
                //fields so we can create the appropriate IonNetworkSource record.
                ionSource.IonNetworkSourceNamespace = ionSource.SourceNamespace;
                ionSource.IonNetworkSourceNamespaceID = networkSourceNamespaceId;

                string sourceUniqueIdentifierInNetworkDatabase;
                int ionNetworkSourceId;
                bool wasIonNetworkSourceCreated = IONNetworkDAO.AddSource(networkDatabaseOptions.NetworkDatabaseConnectionInfo,
                                                                        CommandTimeout,
                                                                        ionSource.SourceName,
                                                                        ionSource.IonNetworkSourceNamespaceID,
                                                                        networkDbTimeZoneID.Value,
                                                                        networkDatabaseOptions.IsTargetSystemPme72OrLater,
                                                                        out sourceUniqueIdentifierInNetworkDatabase,
                                                                        out ionNetworkSourceId);

                if (!wasIonNetworkSourceCreated)
                {
                    throw new ApplicationException(string.Format("Could not add source {0} to the ION_Network database.", ionSource.SourceName));
                }

                // The active flag is only set when AddSource returned a positive ID.
                if (networkDatabaseOptions.IsSetActiveFlagEnabled && ionNetworkSourceId > 0)
                {
                    IONNetworkDAO.SetSourceActiveFlag(networkDatabaseOptions.NetworkDatabaseConnectionInfo, ionNetworkSourceId, true);
                }

                //Provide a means to ensure the SourceSystemName field is always equal to the NetworkSourceUid when both sources are created from ETL.
                if (networkDatabaseOptions.IsEnsureDataAndNetworkSourceSystemNamesAreEqual && ionSource.SourceID > 0)
                {
                    // Only a source whose SourceID is above 0, as set by CreateSource, gets its
                    // ION_Data system name replaced with the network identifier returned by
                    // AddSource.
                    IONEnterpriseDAO.UpdateIonDataSourceSystemName(ionDataConnectionInfo, sourceUniqueIdentifierInNetworkDatabase, ionSource.SourceID);      
                }
            }
        }

        /// <summary>
        /// An empty or null description starts a new dictionary. Plain text is kept under a
        /// "Description" entry, and an existing key/value string keeps its parsed entries. ETLGUID
        /// is then added with newValue. Dictionary.Add throws ArgumentException if the parsed
        /// entries already contain ETLGUID.
        /// </summary>
        protected static string GenerateNewSourceDescription(string existingDescription, string newKey, string newValue)
        {
            bool existingDescriptionIsKeyValuePairsString;
            KeyValuePairsString existingDescriptorParsed = new KeyValuePairsString(existingDescription, out existingDescriptionIsKeyValuePairsString);

            bool existingDescriptionWasEmptyOrNull = string.IsNullOrEmpty(existingDescription);
            Dictionary<string, string> keyValuePairs;
            if (existingDescriptionWasEmptyOrNull)
            {
                keyValuePairs = new Dictionary<string, string>();
            }
            else if (!existingDescriptionIsKeyValuePairsString)
            {
                //Keep the existing descriptor.
                keyValuePairs = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(existingDescription)) keyValuePairs.Add("Description", existingDescription);
            }
            else
            {
                keyValuePairs = existingDescriptorParsed.FieldDictionary;
            }

            //Now add the other stuff.            
            keyValuePairs.Add(c_EtlGuidKey, newValue);
            KeyValuePairsString descriptor = new KeyValuePairsString(keyValuePairs);
            return descriptor.ToString();
        }

        /// <summary>
        /// A null candidate returns false with an empty message, and an empty name returns false
        /// with an explanatory message. Otherwise the quantity is built with ID 0, which
        /// CreateQuantity later replaces with the database ID.
        /// </summary>
        protected static bool InstantiateIONEnterpriseQuantity(DataResource quantityCreationCandidate, out IONEnterpriseQuantity quantity, out string quantityInstantiationErrorMessage)
        {            
            bool succeeded = false;
            quantity = null;
            StringBuilder sbQuantityInstantiationErrorMessage = new StringBuilder();
            if (quantityCreationCandidate != null)
            {
                succeeded = true;

                string quantityName = quantityCreationCandidate.ResourceName;
                if (string.IsNullOrEmpty(quantityName))
                {
                    sbQuantityInstantiationErrorMessage.Append("Error instantiating IONEnterpriseQuantity object. Quantity name cannot be null or empty.");
                    succeeded = false;
                }

                if (succeeded)
                {
                    quantity = new IONEnterpriseQuantity(0, quantityName);
                }
            }

            quantityInstantiationErrorMessage = sbQuantityInstantiationErrorMessage.ToString();
            return succeeded;
        }

        /// <summary>
        /// This always throws, with a message naming the task and appending the details only when
        /// they are non-empty.
        /// </summary>
        protected virtual void ThrowExceptionForQuantityInstantiationError(string quantityInstantiationErrorMessage)
        {
            StringBuilder sbExceptionMessage = new StringBuilder();
            sbExceptionMessage.AppendFormat("Error converting a DataResource object into an IONEnterpriseQuantity object during the setup routine for task [{0}]. ", TaskName);
            if (!string.IsNullOrEmpty(quantityInstantiationErrorMessage))
            {
                sbExceptionMessage.AppendFormat("Details: {0}", quantityInstantiationErrorMessage);
            }

            string excepitonMessage = sbExceptionMessage.ToString();
            throw new ApplicationException(excepitonMessage);
        }

        /// <summary>
        /// This throws only when ThrowExceptionOnNoQuantityMatch is true. Otherwise it returns, and
        /// ExamineQuantitiesPriorToLoad continues with the next pair.
        /// </summary>
        protected virtual void ThrowExceptionForNoQuantityMatch(string quantityKey, string sourceName)
        {
            if (ThrowExceptionOnNoQuantityMatch)
            {
                string errorMsg = string.Format(loc_ExceptionMsgFormat_NoQuantityMatch, quantityKey, sourceName);
                throw new ApplicationException(errorMsg);
            }
        }

        #endregion BaseClass Methods

        #region Public Methods
        /// <summary>
        /// This returns a map keyed by "sourceID::quantityID" whose inner dictionaries act as sets
        /// of row keys, with every value null. For each pair it reads the extraction time range,
        /// queries the rows already stored in that range, and records a key per row. A pair whose
        /// query returns no rows gets no entry at all.
        /// </summary>
        public IDictionary<string, Dictionary<string,object>> CacheExistingDataForDuplicateCheck(List<SQData> pairs)
        {
            IDictionary<string, Dictionary<string, object>> sqPairKeyAndDataRowKeyCache = new Dictionary<string, Dictionary<string, object>>();

            if (pairs != null)
            {
                foreach (SQData sqPair in pairs)
                {
                    if (sqPair == null || sqPair.Source == null || sqPair.Quantity == null)
                    {
                        continue;
                    }

                    string extractMetadataKey = SQMetadataKeys.ExtractStartAndEndInfo.ToString();
                    // The duplicate-check flag is tested per pair, so when it is off every pair is
                    // skipped and the result is empty.
                    if (!IsPreLoadDuplicateCheckEnabled)
                    {
                        continue;
                    }

                    if (sqPair.Metadata != null && sqPair.Metadata.ContainsKey(extractMetadataKey))
                    {
                        IExtractionMetadataProvider extractionMetadataProvider = sqPair.Metadata[extractMetadataKey] as IExtractionMetadataProvider;
                        // Metadata under the key that is not an IExtractionMetadataProvider is
                        // skipped silently rather than treated as absent.
                        if (extractionMetadataProvider == null)
                        {
                            continue;
                        }

                        int sourceID, quantityID;
                        string sqPairKeyFromExtractMetadata;
                        // Both IDs must already be numeric, as they are after source and quantity
                        // resolution. Pairs with unresolved IDs are skipped.
                        if (!GetSQPairKeyForExtractionMetadata(sqPair.Source, sqPair.Quantity, out sourceID, out quantityID, out sqPairKeyFromExtractMetadata))
                        {
                            continue;
                        }

                        DateTime startUtc = extractionMetadataProvider.GetStartDateUtc();
                        DateTime endUtc = extractionMetadataProvider.GetEndDateUtc();
                        DataTable existingData = IONEnterpriseDataLogDAO.IonEnterprise60sp1AndEarlierQueries.SelectDataWithinTimerange(IonDataConnectionInfo, sourceID, quantityID, startUtc, endUtc);
                        // Results without a TimestampUTC or FractionOfASecond column are skipped,
                        // because every row key is built from those two columns.
                        if (existingData == null || !existingData.Columns.Contains("TimestampUTC") || !existingData.Columns.Contains("FractionOfASecond"))
                        {
                            continue;
                        }

                        foreach (DataRow drExistingData in existingData.Rows)
                        {
                            // For example, source 5, quantity 12 and a fraction of 0.25 give
                            // "s=5::q=12::dtu=<timestamp ticks>::fs=0.25". The load side must
                            // build keys through this same method for lookups to match.
                            string dataKeyForCurrentRow = GetDataRowKeyForDuplicateCheck(sourceID, quantityID, drExistingData["TimestampUTC"], drExistingData["FractionOfASecond"]);

                            Dictionary<string, object> storedRowsForCurrentSqPair = new Dictionary<string, object>();
                            if (!sqPairKeyAndDataRowKeyCache.ContainsKey(sqPairKeyFromExtractMetadata))
                            {                                
                                sqPairKeyAndDataRowKeyCache.Add(sqPairKeyFromExtractMetadata, storedRowsForCurrentSqPair);
                            }
                            else
                            {
                                storedRowsForCurrentSqPair = sqPairKeyAndDataRowKeyCache[sqPairKeyFromExtractMetadata];
                            }

                            if (!storedRowsForCurrentSqPair.ContainsKey(dataKeyForCurrentRow))
                            {
                                storedRowsForCurrentSqPair.Add(dataKeyForCurrentRow, null);
                            }
                        }// End of ionEnterpriseData rows loop.
                    }
                    else
                    {
                        // Only a pair that actually carries data needs extraction metadata. For
                        // such a pair, the absence of that metadata stops the whole call with an
                        // exception.
                        if (sqPair.Tuples.Count > 0)
                        {
                            ThrowExceptionForMissingDuplicateCheckPrerequisites();
                        }
                    }
                }
            }

            return sqPairKeyAndDataRowKeyCache;
        }

        /// <summary>
        /// The key combines source, quantity, timestamp ticks and fractional seconds. The fraction
        /// is formatted with the current culture, so keys compare equal only when they are built in
        /// the same culture.
        /// </summary>
        public static string GetDataRowKeyForDuplicateCheck(int sourceID, int quantityID, object dateTimeUtcObject, object fractionalSecondsObject)
        {
            DateTime dateTimeUtc = Convert.ToDateTime(dateTimeUtcObject);
            double fractionalSeconds = Convert.ToDouble(fractionalSecondsObject);
            string result = string.Format("s={0}::q={1}::dtu={2}::fs={3}", sourceID, quantityID, dateTimeUtc.Ticks, fractionalSeconds);
            return result;
        }

        /// <summary>
        /// Both IDs are parsed as int. A null resource or a non-numeric ID returns false, with both
        /// IDs at -1 or at whatever the failed parse left, and an empty key.
        /// </summary>
        private static bool GetSQPairKeyForExtractionMetadata(DataResource source, DataResource quantity, out int sourceID, out int quantityID, out string pairKey)
        {
            pairKey = string.Empty;
            bool result = false;
            sourceID = -1;
            quantityID = -1;

            if (source != null && quantity != null)
            {
                string sourceIdString = source.ResourceID;
                string quantityIdString = quantity.ResourceID;

                if (int.TryParse(sourceIdString, out sourceID) && int.TryParse(quantityIdString, out quantityID))
                {
                    pairKey = GetSQPairKeyForExtractionMetadata(sourceID, quantityID);                   
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// This is the format of the outer cache key. For example, source 5 and quantity 12 give
        /// "5::12", so external lookups into the cache must use this method.
        /// </summary>
        public static string GetSQPairKeyForExtractionMetadata(int sourceID, int quantityID)
        {
            string sqPairKey = string.Format("{0}::{1}", sourceID, quantityID);
            return sqPairKey;
        }

        /// <summary>
        /// This always throws ApplicationException with the duplicate-check prerequisites message.
        /// </summary>
        private static void ThrowExceptionForMissingDuplicateCheckPrerequisites()
        {
            throw new ApplicationException(loc_ExceptionMessage_DuplicateCheckPrereqsNotMet);
        }
        #endregion Public Methods
    }
}
