/*
 * Extracts time-value records from a PSE provider for device/topic pairs and advances each pair's
 * timestamp position counter. SplitPairsIntoGroups runs first: it fetches sample availability,
 * resumes after LastPair, estimates each pair's record count from its counter age and sample
 * period, and packs pairs into keyed groups capped by a record budget and a request limit. It also
 * fills _groupNameLookup, which GetPositionCounterKey(SQPairsGroup) reads later.
 * ExtractSourceQuantities then handles one group at a time: it builds id-keyed lookups, gets
 * stream ranges, keeps only records newer than each counter, and writes the new counters back as
 * ISO 8601 strings. Recommended-pair queries feed the mapping, source, quantity and tag lists.
 */
#define CODE_ANALYSIS

namespace JaldeMex.ETL.PseProviderExtractTask
{
    #region Namespaces

    // Cross-platform includes
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;
    using Core;
    using Timestamp = Core.Timestamp;
    using Core.Data.Exceptions;
    using Framework.Interfaces.CommonDataStructures;
    using Framework.Interfaces.Extract;
    using Instrumentation;
    using ValreNex.Tactical.Common.DateTimeUtilities;
    using ValreNex.Tactical.Common.DataUtilities;

    // Project-specific includes
    using ETL.PseProviderClientLogic;

    #endregion

    /// <summary>
    /// Acts as the extract task and also as its own mapping configuration provider: the
    /// recommended-pair query that PSE answers backs GetSources, GetQuantities, GetTags and the
    /// mapping input lookup. State that lasts across calls is LastPair, the group lookup table, the
    /// cached provider client and the timers. The invocation counter is static, so every instance
    /// in the process shares it.
    /// </summary>
    [TaskInfo("PSE Extract Task", "Extracts Data From PSE")]
    public class PairGroupPseProviderExtractTask : SQListThreadExtractTask, ISourceNameMapperProvider, IMappingConfigurationOptions, IMappingConfigurationCoreOptions, IMappingConfigurationFieldNameOptions, IMappingConfigurationVisibleFieldOptions
    {
        #region Constructors, Destructors

        /// <summary>
        /// Does no work itself; every default comes from field initializers, including the timer
        /// display-name table, whose construction throws if two timer ids collide.
        /// </summary>
        public PairGroupPseProviderExtractTask()
        {
        }

        #endregion

        #region other fields

        /// <summary>
        /// Prefix of the group keys built by GetPairGroupKey, so group 0 is keyed "pg0" and group 3
        /// is keyed "pg3".
        /// </summary>
        private const string PairGroupKeyPrefix = "pg";
        /// <summary>
        /// Passed to the ISO 8601 formatter wherever counter strings are written, so stored
        /// counters and the initial-timestamp string share one form.
        /// </summary>
        private const bool UseTSeparator = true;
        /// <summary>
        /// Sits between the source and quantity fully qualified names in per-pair counter keys, so
        /// names A and B give "A:::B".
        /// </summary>
        private const string PositionCounterKeyDelimeter = ":::";
        /// <summary>
        /// Fallback start for any pair that has no stored counter. Grouping, extraction and the
        /// counter helper all read it through InitialPositionCounterTimestamp, and it is held as a
        /// UTC value.
        /// </summary>
        private DateTime _initialPositionCounterTimestamp = new DateTime(2008, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Guards the static invocation counter, which every instance and worker thread increments.
        /// </summary>
        private static object s_InvokeGetDataProviderCountLock = new Object();

        /// <summary>
        /// Counts provider data invocations across all instances in the process. It is only
        /// incremented while instrumentation is on, and Finish reports it.
        /// </summary>
        private static int s_InvokeGetDataProviderCount = 0;

        /// <summary>
        /// Maps timer type ids to the names that LogElapsedTimeResults prints; an id missing from
        /// this table is logged as its number.
        /// </summary>
        private readonly Dictionary<int, string> OperationDisplayNamesByTimerTypeId = PopulateOperationDisplayNamesByTimerTypeId();

        #endregion

        #region task settings fields for properties that just get and set the value of the field (backing fields for auto prpoerties)

        // Connection Settings
        private ushort _port = 23103;
        /// <summary>
        /// Passed with ServerName and Port into the provider client the first time
        /// PseProviderEtlClientLogic is read.
        /// </summary>
        private string _endPointName = "CoreServiceHost/Data/RequestHandler";
        private const string PsePairGroupExtractTaskName = "PSE Extract Task";
        private const string PsePairGroupExtractTaskDescription = "Extracts Data From PSE";
        private const string ConnectionSettingsTaskSettingCategory = "Connection Settings";
        private string _serverName = "localhost";

        // Extraction Settings
        private const string ExtractionSettingsTaskSettingCategory = "Extraction Settings";
        /// <summary>
        /// Raw setting for the per-group record budget. MaxRecordsPerRequest replaces values
        /// outside its allowed range with the default, so the stored number is not always the one
        /// used.
        /// </summary>
        private ulong _dataRequestRecords = MaxRecordsPerRequestDefaultValue;
        /// <summary>
        /// Stored request cap. The MaxRequests property checks it again on every read, so an
        /// out-of-range value never reaches the grouping loop.
        /// </summary>
        private ushort _maxRequests = 1;

        // Mapping Settings
        private const string MappingSettingsTaskSettingCategory = "Mapping Settings";
        /// <summary>
        /// Handed to every source name mapper that GetSourceNameMapper builds.
        /// </summary>
        private const string DefaultSiteName = "PSE_Site";
        /// <summary>
        /// Copied into each source name mapper as IncludeClusterInMapping.
        /// </summary>
        private bool _includeClusterInSourceMapping = false; 

        // Data Quality
        private const string DataQualityFilterTaskSettingCategory = "Data Quality";

        // Verbose Logging
        private const string VerboseLoggingTaskSettingCategory = "Verbose Logging";

        // misc
        private bool _isSetTupleCollectionCapacityEnabled = true;

        #endregion

        #region SQThreadExtractTask Members

        #region Helper methods

        /// <summary>
        /// Gets one or more data points from the specified source and quantity pair from PSE.
        /// </summary>
        /// <param name="pairs">
        /// The pairs to be processed.
        /// </param>
        protected override void ExtractSourceQuantities(SQPairsGroup pairs)
        {
            // Times the whole group, including the provider round trip, under the "Extract Pair
            // Group" display name.
            var extractPairGroupTimer = CreateAndStartTimer(ExtractPairGroupTimerIndex);

            SQPairsGroup pairGroup = pairs;

            // condition 1: Do not include pair groups with null pair lists
            if (pairGroup == null || pairGroup.Pairs == null)
            {
                // A null group or a null pair list leaves nothing to extract, and no counter
                // changes.
                return;
            }

            // Marks the group so its records are read from each pair's own tuple list, which
            // GatherDataFromTopicDictionaryItem fills.
            pairGroup.PairDataLocation = PairDataLocationType.InDistinctPairsTuplesLists; // Inside the pairs list

            // Maps each device id to its topic ids, the shape StreamRangeUtilities takes to build
            // ranges; a device has one entry however many of its topics are in the group.
            var topicIdsByDeviceId = new Dictionary<long, List<long>>();
            
            // This dictionary maps parent object keys to child object values
            // This dictionary maps device ids to topic ids to pair objects
            var pairObjectsByDeviceAndTopicId = new Dictionary<long, Dictionary<long, SQData>>();

            // this method converts the pair group to the two dictionaries
            ConvertPairGroupToIdDictionary(pairGroup, topicIdsByDeviceId, pairObjectsByDeviceAndTopicId);

            // The ranges below are built from this manager and topicIdsByDeviceId. The same
            // _psePositionCounterHelper instance later decides, record by record, which data is
            // new.
            var positionManager = new SqDataPairPositionCounterManager(pairObjectsByDeviceAndTopicId, InitialPositionCounterTimestamp, this, _psePositionCounterHelper);

            // The result is keyed by device id, then by topic id. Every key pair it holds must
            // exist in pairObjectsByDeviceAndTopicId, or GetPairObject throws in the loop below.
            IDictionary<long, Dictionary<long, StreamRange>> streamRanges = StreamRangeUtilities.GetStreamRangeInfoDictionary(topicIdsByDeviceId, positionManager);

            // Each pair carries the time range it is extracted for, which a load task's duplicate check reads.
            foreach (var device in streamRanges)
            {
                foreach (var range in device.Value)
                {
                    // The entry is assigned rather than added, so a range left on the pair by an
                    // earlier run is overwritten instead of causing a duplicate-key error.
                    GetPairObject(pairObjectsByDeviceAndTopicId, device.Key, range.Key).Metadata[SQMetadataKeys.ExtractStartAndEndInfo.ToString()] =
                        new ExtractionMetadataProvider(range.Value.StartTime.ToDateTime(), range.Value.EndTime.ToDateTime());
                }
            }

            // Wraps the ranges for the provider call. Sharing Timers lets client-side timings
            // appear in the Finish report, under the client names listed in
            // OperationDisplayNamesByTimerTypeId.
            var invokeGetDataByStreamRangeCompressedProviderParameters = new InvokeGetDataByStreamRangeCompressedProviderParameters(streamRanges);
            invokeGetDataByStreamRangeCompressedProviderParameters.Timers = Timers;

            // A null result or a null device list counts as no data and leaves every counter
            // unchanged.
            TransportDataObject dataResults = PseProviderEtlClientLogic.InvokeGetDataByStreamRangeCompressedProvider(invokeGetDataByStreamRangeCompressedProviderParameters);

            if (IsInstrumentationEnabled)
            {
                // The counter is static and shared by every instance and thread that runs a group,
                // so each increment happens under the shared lock.
                lock (s_InvokeGetDataProviderCountLock)
                {
                    s_InvokeGetDataProviderCount++;
                }
            }

            // Received counts every record in non-null topic collections; processed counts only
            // the records appended to tuple lists. Example: 100 received, 30 at or before the
            // counter and 10 of the rest failing the quality filter gives 60 processed.
            ulong totalRecordsReceivedFromProvider = 0;
            ulong recordsProcessed = 0;

            // no data is returned when there is no PSE mapping or quantity information for the pair.
            if (dataResults != null && dataResults.Devices != null)
            {
                // Collects, per device and topic, the timestamp each counter should move to. The
                // counters on the pairs are only rewritten after all devices are read, so every
                // record in this call is compared with the counter as it stood before the call.
                var positionCounterDictionary = new Dictionary<long, Dictionary<long, PositionCounterTimestampPair>>();

                foreach (DeviceDataCollection device in dataResults.Devices)
                {
                    // A null device or topic map is skipped instead of failing the whole group.
                    if (device == null || device.TopicDataDictionary == null)
                    {
                        continue;
                    }

                    foreach (var kvp in device.TopicDataDictionary)
                    {
                        totalRecordsReceivedFromProvider += kvp.Value == null ? 0 : (ulong) kvp.Value.Count;

                        if (kvp.Value == null)
                        {
                            continue;
                        }

                        // Throws if the provider returns a device/topic outside this group,
                        // because GetPairObject fails on unknown ids.
                        recordsProcessed += GatherDataFromTopicDictionaryItem(pairObjectsByDeviceAndTopicId, positionCounterDictionary, _psePositionCounterHelper, device, kvp);
                    }
                }

                // Writes each collected timestamp back to its pair's counter. This only runs when
                // a device list came back, so an empty response leaves the counters as they were.
                UpdatePositionCounterValues(positionCounterDictionary);
            }

            StopTimer(extractPairGroupTimer);

            LogDebug("{0} records received.  {1} records processed.", totalRecordsReceivedFromProvider, recordsProcessed);
        }

        /// <summary>
        /// Appends one topic's records to its pair and notes the timestamp that pair's counter
        /// should move to. Returns the number of records appended, which leaves out records at or
        /// before the counter and, when quality filtering is on, records of any other quality.
        /// </summary>
        private ulong GatherDataFromTopicDictionaryItem(Dictionary<long, Dictionary<long, SQData>> pairObjectsByDeviceAndTopicId, Dictionary<long, Dictionary<long, PositionCounterTimestampPair>> positionCounterDictionary,
                                                        IPseExtractPositionCounterValueRetriever positionCounterValueRetriever, DeviceDataCollection device, KeyValuePair<long, TopicDataCollection> kvp)
        {
            ulong recordsProcessed = 0;
            long deviceId = device.LogicalDeviceId;

            // Checked before any record is read, so a missing retriever fails the topic as a whole
            // rather than partway through.
            if (positionCounterValueRetriever == null)
            {
                throw new ArgumentNullException("positionCounterValueRetriever", ExtractTaskResources.ParamCannotBeNull);
            }

            // Used as the list capacity. A null collection cannot reach the loop, because the one
            // caller skips null topic collections.
            int recordCount = kvp.Value == null ? 0 : kvp.Value.Count();

            foreach (TimeValuePair record in kvp.Value)
            {
                // True for every record when filtering is off; otherwise only an exact match on
                // DataQualityFilter passes, and that filter defaults to Unknown.
                bool isRecordIncluded = !IsExcludeRecordsBasedOnDataQualityEnabled || record.Quality.Equals(DataQualityFilter);

                DateTime recordTimestamp = record.TimestampUtc.ToDateTime();
                long topicId = kvp.Key;

                // Throws GeneralApplicationException when the device/topic is not part of this
                // group.
                SQData pair = GetPairObject(pairObjectsByDeviceAndTopicId, deviceId, topicId);

                // size the tuple list once, before the first record is added
                if (IsSetTupleCollectionCapacityEnabled && recordCount > 0 && pair.Tuples != null && pair.Tuples.Count == 0)
                {
                    // Replaces the empty list with one sized to the topic's record count, so 5000
                    // records allocate 5000 slots at once instead of growing step by step. The
                    // check runs again while the list stays empty, for example when the first
                    // records are filtered out.
                    pair.Tuples = new List<TVTuple>(recordCount);
                }

                // Reads the pair's stored counter. If it is empty, the helper writes
                // InitialPositionCounterTimestamp into it and returns that value, so a pair that
                // was never processed starts from the initial timestamp.
                DateTime currentPositionCounterTimestamp = positionCounterValueRetriever.GetCurrentOrDefaultPositionCounterValue(pair, true, InitialPositionCounterTimestamp, this);

                // Inside the branch below this always equals recordTimestamp, because the branch
                // runs only when the record is newer than the counter.
                DateTime maxTimestamp = recordTimestamp > currentPositionCounterTimestamp ? recordTimestamp : currentPositionCounterTimestamp;

                // only records newer than the position counter are taken
                if (recordTimestamp > currentPositionCounterTimestamp)
                {
                    // A record whose time equals the counter is treated as already extracted, and
                    // no tuple is built for it.
                    var tuple = new TVTuple(new Timestamp(recordTimestamp, false), record.Value);

                    // The counter moves even for records that the quality filter drops, so those
                    // records are not fetched again on the next run. Each accepted record
                    // overwrites the timestamp stored for its pair.
                    UpdatePositionCounterDictionaryContent(positionCounterDictionary, deviceId, topicId, pair, maxTimestamp);

                    if (isRecordIncluded)
                    {
                        pair.Tuples.Add(tuple);
                        recordsProcessed++;
                    }
                }
            }

            return recordsProcessed;
        }

        #endregion

        /// <summary>
        /// Tells the core that GetRecommendedPairs returns the pairs PSE is able to export.
        /// </summary>
        public override bool IsRecommendPairsFeatureAvailable
        {
            // We want the results of GetRecommendPairs()
            get { return true; }
        }

        /// <summary>
        /// Queries PSE for the device/topic pairs it can export, making a new request on every
        /// call. A null result from the client logic becomes an empty list, so callers never get
        /// null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This method signature comes from ETL core classes (it is an override) so we cannot make any changes to this signature in this class.")]
        public override List<SQData> GetRecommendedPairs()
        {
            // Query PSE here to let you know what Devices/Topics PSE is willing to export.
            IDeviceNameRetriever deviceRetriever = new DataResourceNameRetriever();
            var deviceObjectProvider = new ProviderEngineClient.DataResourceDeviceObjectProvider();

            var topicObjectProvider = new ProviderEngineClient.DataResourceTopicObjectProvider();

            var getRecommendedPairsResults = new GetRecommendedPairsResults();

            // The client logic fills getRecommendedPairsResults in place instead of returning the
            // pairs.
            PseProviderEtlClientLogic.GetRecommendedPairs(deviceRetriever, deviceObjectProvider, topicObjectProvider, getRecommendedPairsResults, Timers);

            var discoveredPairs = getRecommendedPairsResults.DiscoveredPairs ?? new List<SQData>();

            return discoveredPairs;
        }

        public override void Finish()
        {
            // Base finishing runs first. Counts and timings are logged only when instrumentation
            // is enabled.
            base.Finish();

            if (IsInstrumentationEnabled)
            {
                LogInvocationCounts();
                LogElapsedTimeResults();
            }
        }

        /// <summary>
        /// Reports the static count, which covers every instance in the process and not only this
        /// task.
        /// </summary>
        private void LogInvocationCounts()
        {
            LogDebug(string.Format(CultureInfo.InvariantCulture, ExtractTaskResources.GetDataInvocationCountFormatString, s_InvokeGetDataProviderCount));
        }

        /// <summary>
        /// Logs one line per timer type: its display name (or numeric id when unnamed), the number
        /// of timer instances, and the summary TimerManager formats for them. Example: type 500
        /// with three stopwatches logs as "Extract Pair Group" with a count of 3.
        /// </summary>
        private void LogElapsedTimeResults()
        {
            if (Timers == null || Timers.TimerInstancesByTypeId == null)
            {
                return;
            }

            Dictionary<int, Dictionary<int, Stopwatch>> timersByType = Timers.TimerInstancesByTypeId;

            foreach (var kvp in timersByType)
            {
                if (kvp.Value == null)
                {
                    continue;
                }

                //-------------------------------
                // Get Timer Information
                //-------------------------------

                int timerTypeId = kvp.Key;

                string operationName = OperationDisplayNamesByTimerTypeId != null && OperationDisplayNamesByTimerTypeId.ContainsKey(timerTypeId)
                                           ? OperationDisplayNamesByTimerTypeId[timerTypeId]
                                           : timerTypeId.ToString(CultureInfo.InvariantCulture);

                var timerInstances = kvp.Value.Values.ToList();

                string timingInformation = TimerManager.GetTimerResultsAsString(timerInstances, true);

                LogDebug(string.Format(CultureInfo.InvariantCulture, ExtractTaskResources.TimerResultsFormatString, operationName, timerInstances.Count, timingInformation));
            }
        }

        /// <summary>
        /// Always throws; this task extracts whole groups only, through ExtractSourceQuantities.
        /// </summary>
        protected override void ExtractSourceQuantity(SQData pair)
        {
            throw new NotSupportedException("Single pair extraction mode is not currently supported in this task.");
        }

        #region GetPositionCounterKey

        /// <summary>
        /// Finds the key that SplitPairsIntoGroups gave a group by looking up each pair in
        /// _groupNameLookup. The first pair found decides, and a group with no known pair gets
        /// "UnknownGroupName". It must run after SplitPairsIntoGroups on the same instance, because
        /// that method clears and rebuilds the table. A pair with a non-numeric id throws.
        /// </summary>
        public override string GetPositionCounterKey(SQPairsGroup pairsGroup)
        {
            if (pairsGroup == null || pairsGroup.Pairs == null)
            {
                // Covers a null pair list too, even though the parameter name reported is the
                // group's.
                throw new ArgumentNullException("pairsGroup");
            }

            // We can't calculate a position counter key from a group of pairs - go through each pair and use
            // the group of the first one found in the lookup table

            foreach (SQData pair in pairsGroup.Pairs)
            {
                long deviceId = GetDeviceId(pair);
                long topicId = GetTopicId(pair);

                foreach (var kvp in _groupNameLookup)
                {
                    if (kvp.Value.ContainsKey(deviceId))
                    {
                        if (kvp.Value[deviceId].Contains(topicId))
                        {
                            return kvp.Key;
                        }
                    }
                }
            }

            return "UnknownGroupName";
        }

        #endregion

        /// <summary>
        /// Timer type ids for this task's own steps. They share one id space with the client's
        /// timer ids, because both are keys in OperationDisplayNamesByTimerTypeId, where a
        /// duplicate makes construction throw.
        /// </summary>
        private const int InvokeGetSampleAvailabilityProviderTimerIndex = 0;
        private const int FindLastProcessedPairTimerIndex = 1;
        private const int GroupPairsByEstimatedRecordsInQueryTimerIndex = 2;
        private const int ExtractPairGroupTimerIndex = 500;

        /// <summary>
        /// Cache for the provider client, created on first use by PseProviderEtlClientLogic.
        /// </summary>
        private PseProviderClientLogic.IPseProviderClientLogic _pseProviderEtlClientLogic;

        /// <summary>
        /// Builds the groups that this job run extracts and rebuilds the lookup used by
        /// GetPositionCounterKey(SQPairsGroup). Pairs are visited starting after LastPair, skipped
        /// when PSE reports no positive sample period or their counter is in the future, and packed
        /// in order until the request cap stops the loop. LastPair ends as the last pair placed in
        /// a group, and the next run resumes after it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This method signature comes from ETL core classes (it is an override) so we cannot make any changes to this signature in this class.")]
        public override Dictionary<string, SQPairsGroup> SplitPairsIntoGroups(List<SQData> pairsToImport)
        {
            LogDebug("Creating extract task groups.");

            // clear lookup table
            _groupNameLookup.Clear();

            Dictionary<string, SQPairsGroup> pairGroupDictionary = new Dictionary<string, SQPairsGroup>();

            // A null list returns no groups and leaves the lookup table empty, since it was
            // cleared just above.
            if (pairsToImport == null)
            {
                return pairGroupDictionary;
            }

            // Times the availability fetch. The fetch happens on every call, so the sample periods
            // used below are current for this run.
            Stopwatch invokeGetSampleAvailabilityProviderTimer = CreateAndStartTimer(InvokeGetSampleAvailabilityProviderTimerIndex);

            // make sure we fetch the device topic availability every time we process a job
            DeviceTopicAvailability deviceTopicAvailability = PseProviderEtlClientLogic.GetSampleAvailability(Timers);

            StopTimer(invokeGetSampleAvailabilityProviderTimer);

            // the max number of data points PSE will return given a single group of requests
            ulong dataPointsPerRequestMax = MaxRecordsPerRequest;

            // track the accumulated data points in the bulk request change over multiple groups
            ulong accumulatedDataPoints = 0;

            // track the number of requests so far (one per group)
            ushort requestCount = 1;

            // the max number of requests, compared against the request count
            ushort maxRequestCount = MaxRequests;

            // track group index
            int groupIndex = 0;

            // create the key for the first group
            string pairGroupKey = GetPairGroupKey(groupIndex);

            // Keep a record of the last pair processed in the previous job run in order to skip past it now.
            // Keep in mind we might not have processed all of the data from it or it might have even failed. 
            // At the end of this method we will save off the last pair we processed so it will become the "last
            // pair processed" for the next job run.
            int startingIndex = 0;

            // A lazy filter that is enumerated again by each loop and by Count(), so null pairs
            // are dropped the same way in all three.
            IEnumerable<SQData> filteredPairsToImport = pairsToImport.Where(x => x != null);

            // To account for records where the "last pair" in the previous job run did not exist to begin with, let's 
            // count elements until we match the last pair we processed.
            if (LastPair != null)
            {
                // startingIndex ends one past the matching pair, so the Skip below resumes just
                // after LastPair. Example: pairs A, B, C, D with LastPair B give index 2, and the
                // run starts at C.
                Stopwatch findLastProcessedPairTimer = CreateAndStartTimer(FindLastProcessedPairTimerIndex);

                foreach (var pair in filteredPairsToImport)
                {
                    startingIndex++;

                    long deviceId = GetDeviceId(pair);
                    long topicId = GetTopicId(pair);

                    if (LastPair.DeviceId == deviceId && LastPair.TopicId == topicId)
                    {
                        break;                        
                    }                    
                }

                StopTimer(findLastProcessedPairTimer);

                // If we never encountered a matching pair, reset things so we just start at the beginning of the list.
                if (startingIndex >= filteredPairsToImport.Count())
                {
                    // This also happens when LastPair is the final pair, so the run wraps to the
                    // start. With A, B, C and LastPair C the index reaches 3 and resets to 0.
                    startingIndex = 0;
                }
            }

            // Stored counters keyed by the per-pair counter key. An absent manager or dictionary
            // is replaced by an empty one, so every pair falls back to the initial timestamp.
            var positionManagerDictionary = positionManager != null && positionManager.PositionCounterDictionary != null ? positionManager.PositionCounterDictionary : new Dictionary<string, PositionCounter>();

            JaldeMex.ETL.Core.PositionCounter positionCounter = null;

            var groupDataRetrievalTimer = CreateAndStartTimer(GroupPairsByEstimatedRecordsInQueryTimerIndex);

            foreach (var pair in filteredPairsToImport.Skip(startingIndex))
            {
                long deviceId = GetDeviceId(pair);
                long topicId = GetTopicId(pair);

                int samplePeriod = deviceTopicAvailability.GetSamplePeriod(deviceId, topicId);
                
                // Pairs without a positive sample period go into no group and do not update
                // LastPair; a sample period is needed for the record estimate below.
                if (samplePeriod <= 0)
                {
                    continue;
                }

                string positionCounterKey = GetPositionCounterKey(pair.Source, pair.Quantity);

                string positionCounterTimestampString = string.Empty;

                if (positionManagerDictionary.TryGetValue(positionCounterKey, out positionCounter))
                {
                    positionCounterTimestampString = positionCounter.Val;                    
                }

                DateTime positionCounterTimestamp = PseExtractPositionCounterHelper.ParsePositionCounter(positionCounterTimestampString, InitialPositionCounterTimestamp);

                // If our current position counter is in the future, skip this pair for now
                // Hopefully it will catch up quick enough, and if not, it will be processed in the next job run,
                // but we don't want to halt progress on the whole job.
                if (positionCounterTimestamp > DateTime.UtcNow)
                {
                    continue;                    
                }

                // The estimated record count is the counter's age divided by the sample period,
                // truncated. Example: a counter 2 hours old with a 60-second period gives 7200 /
                // 60 = 120 points.
                TimeSpan dataRetrievalTimeSpan = DateTime.UtcNow - positionCounterTimestamp;

                ulong dataPointsPerPair = (ulong) (dataRetrievalTimeSpan.TotalSeconds/samplePeriod);

                accumulatedDataPoints += dataPointsPerPair;

                // check to see if the number of data points exceeds the threshold for this group
                if (accumulatedDataPoints > dataPointsPerRequestMax)
                {
                    // the second condition makes sure pairs with more requests than the max are still pushed to core
                    if (accumulatedDataPoints != dataPointsPerPair)
                    {
                        // Starts a new group whose total is just this pair's estimate. The check
                        // above fails only when nothing was accumulated before this pair. So an
                        // oversized first pair stays in the current group, while one met mid-group
                        // opens its own group and forces the next pair into another. Example with
                        // a 1,000,000 budget: 600,000 then 500,000 go into pg0 and pg1.
                        requestCount++;
                        accumulatedDataPoints = dataPointsPerPair;
                        groupIndex++;
                        pairGroupKey = GetPairGroupKey(groupIndex);
                    }
                }

                // we don't want to exceed the max number of requests to PSE
                if (requestCount > maxRequestCount)
                {
                    // Stops at the first pair that would need a group beyond the cap. With the
                    // default cap of 1 only pg0 is returned, and LastPair is the last pair in it,
                    // so the next run continues from the pair that did not fit.
                    break;
                }

                // Groups are created on demand, so a key appears only once a pair lands in it.
                if (!pairGroupDictionary.ContainsKey(pairGroupKey))
                {
                    pairGroupDictionary.Add(pairGroupKey, new SQPairsGroup {Pairs = new List<SQData>()});
                }

                pairGroupDictionary[pairGroupKey].Pairs.Add(pair);

                //----------------------------
                // Create Lookup Table
                //----------------------------

                if (!_groupNameLookup.ContainsKey(pairGroupKey))
                {
                    // The lookup mirrors group membership as key, then device id, then set of
                    // topic ids, which lets GetPositionCounterKey map a group back to its key.
                    _groupNameLookup.Add(pairGroupKey, new Dictionary<long, HashSet<long>>());
                }

                if (!_groupNameLookup[pairGroupKey].ContainsKey(deviceId))
                {
                    _groupNameLookup[pairGroupKey].Add(deviceId, new HashSet<long>());
                }

                _groupNameLookup[pairGroupKey][deviceId].Add(topicId);

                //----------------------------
                // Record Last Pair
                //----------------------------

                LastPair = new DeviceTopic(deviceId, topicId);
            }

            StopTimer(groupDataRetrievalTimer);

            LogDebug("Group List:");

            foreach (var group in pairGroupDictionary)
            {
                LogDebug("{0} contains {1} streams", group.Key, group.Value.Pairs.Count);
            }

            return pairGroupDictionary;
        }

        #region IMappingConfigurationCoreOptions Members

        /// <summary>
        /// Always reports true, and the setter ignores assignments.
        /// </summary>
        [Browsable(false)]
        public override bool IsSourceAndQuantityNameMappingInputProviderFeatureEnabled
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        [Browsable(false)]
        public override bool DoesTaskSupportMultiJobRunPairGroupingFeature
        {
            get { return true; }
            set { }
        }

        #endregion

        #region IMappingConfigurationMapLevelProvider Members

        /// <summary>
        /// Builds the mapping lookup from the recommended pairs and not from the lists passed in;
        /// only a null sources list changes the outcome, and it returns null. Pairs missing either
        /// id are skipped, the first pair for a tag key wins, and the lookup is marked successful
        /// even if no pair was added.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This is an implementation of a core interface")]
        public override MappingInputLookupResults GetSourceAndQuantityMappingInput(List<DataResource> sources, List<DataResource> quantities)
        {
            if (sources == null)
            {
                return null;
            }

            var lookupResults = new MappingInputLookupResults();

            List<SQData> recommendedPairs = GetRecommendedPairs();

            IDictionary<string, SourceAndQuantityDataResourcePair> itemsByTagId = lookupResults.SourceAndQuantityItemsByTagId;

            if (itemsByTagId != null)
            {
                if (recommendedPairs != null)
                {
                    foreach (SQData recommendedPair in recommendedPairs)
                    {
                        if (recommendedPair == null || recommendedPair.Source == null || String.IsNullOrWhiteSpace(recommendedPair.Source.ResourceID) || recommendedPair == null ||
                            recommendedPair.Quantity == null || string.IsNullOrWhiteSpace(recommendedPair.Quantity.ResourceID))
                        {
                            continue;
                        }

                        string tagId = MappingItemKeyHelper.GetPairKey(recommendedPair, true);

                        var newItems = new SourceAndQuantityDataResourcePair(recommendedPair.Source, recommendedPair.Quantity);

                        if (!itemsByTagId.ContainsKey(tagId))
                        {
                            itemsByTagId.Add(tagId, newItems);
                        }
                    }
                }
            }

            lookupResults.WasLookupSuccessful = true;

            return lookupResults;
        }

        #endregion

        /// <summary>
        /// Formats InitialPositionCounterTimestamp in the same ISO 8601 form that
        /// UpdatePositionCounterValues writes, so initial and advanced counters parse alike.
        /// </summary>
        public override string GetInitialPositionCounter()
        {
            return GetPositionCounterTimestampString(InitialPositionCounterTimestamp);
        }

        #region IMappingConfigurationCoreOptions Members

        /// <summary>
        /// Per-pair counter key that SplitPairsIntoGroups uses to find stored counters; both
        /// arguments must be non-null.
        /// </summary>
        public override string GetPositionCounterKey(DataResource source, DataResource quantity)
        {
            if (source == null)
                throw new ArgumentNullException("source", ExtractTaskResources.NoValidPosCounter);

            if (quantity == null)
                throw new ArgumentNullException("quantity", ExtractTaskResources.QuantityObjectNull);

            return String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", source.GetFullyQualifiedName(), PositionCounterKeyDelimeter, quantity.GetFullyQualifiedName());
        }

        #endregion

        #region IMappingConfigurationFieldNameOptions Members

        /// <summary>
        /// Distinct sources from a fresh recommended-pair query, deduplicated by ResourceID. The
        /// first occurrence is kept, in the order PSE returned the pairs.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This method signature comes from ETL core classes (it is an override) so we cannot make any changes to this signature in this class.")]
        public override List<DataResource> GetSources()
        {
            List<DataResource> sources = new List<DataResource>();

            List<SQData> recommendedPairs = GetRecommendedPairs();

            var uniqueSources = new HashSet<string>();

            if (recommendedPairs != null)
            {
                foreach (SQData recommendedPair in recommendedPairs)
                {
                    if (recommendedPair == null || recommendedPair.Source == null || String.IsNullOrWhiteSpace(recommendedPair.Source.ResourceID))
                    {
                        continue;
                    }

                    if (!uniqueSources.Contains(recommendedPair.Source.ResourceID))
                    {
                        uniqueSources.Add(recommendedPair.Source.ResourceID);
                        sources.Add(recommendedPair.Source);
                    }
                }
            }

            return sources;
        }

        /// <summary>
        /// Distinct quantities from a fresh recommended-pair query, deduplicated by ResourceID,
        /// with the first occurrence kept.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This method signature comes from ETL core classes (it is an override) so we cannot make any changes to this signature in this class.")]
        public override List<DataResource> GetQuantities()
        {
            List<DataResource> quantities = new List<DataResource>();

            List<SQData> recommendedPairs = GetRecommendedPairs();

            var uniqueQuantities = new HashSet<string>();

            if (recommendedPairs != null)
            {
                foreach (SQData recommendedPair in recommendedPairs)
                {
                    if (recommendedPair == null || recommendedPair.Quantity == null || String.IsNullOrWhiteSpace(recommendedPair.Quantity.ResourceID))
                    {
                        continue;
                    }

                    if (!uniqueQuantities.Contains(recommendedPair.Quantity.ResourceID))
                    {
                        uniqueQuantities.Add(recommendedPair.Quantity.ResourceID);
                        quantities.Add(recommendedPair.Quantity);
                    }
                }
            }

            return quantities;
        }

        #endregion

        #region Static Helper Methods

        /// <summary>
        /// Fills both lookups from the group's pairs. Pairs whose ids are missing or not plain
        /// signed integers are skipped without error: "-12" parses, but " 12" and "12.0" do not. A
        /// repeated device/topic is listed twice in topicIdsByDeviceId, but only its first pair
        /// object is kept.
        /// </summary>
        private static void ConvertPairGroupToIdDictionary(SQPairsGroup group, Dictionary<long, List<long>> topicIdsByDeviceId, Dictionary<long, Dictionary<long, SQData>> pairObjectsByDeviceAndTopicId)
        {
            foreach (SQData pair in group.Pairs)
            {
                if (pair != null && pair.Source != null && pair.Source.ResourceID != null && pair.Quantity != null && pair.Quantity.ResourceID != null)
                {
                    long deviceId;
                    long topicId;
                    if (long.TryParse(pair.Source.ResourceID, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out deviceId) &&
                        long.TryParse(pair.Quantity.ResourceID, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out topicId))
                    {
                        if (topicIdsByDeviceId.ContainsKey(deviceId) == false)
                        {
                            topicIdsByDeviceId.Add(deviceId, new List<long> { topicId });
                        }
                        else
                        {
                            if (topicIdsByDeviceId[deviceId] == null)
                            {
                                topicIdsByDeviceId[deviceId] = new List<long>();
                            }

                            topicIdsByDeviceId[deviceId].Add(topicId);
                        }

                        if (pairObjectsByDeviceAndTopicId.ContainsKey(deviceId) == false)
                        {
                            var newTopicIdDictionary = new Dictionary<long, SQData> { { topicId, pair } };
                            pairObjectsByDeviceAndTopicId.Add(deviceId, newTopicIdDictionary);
                        }
                        else
                        {
                            if (pairObjectsByDeviceAndTopicId[deviceId] == null)
                            {
                                pairObjectsByDeviceAndTopicId[deviceId] = new Dictionary<long, SQData>();
                            }

                            if (pairObjectsByDeviceAndTopicId[deviceId].ContainsKey(topicId) == false)
                            {
                                pairObjectsByDeviceAndTopicId[deviceId].Add(topicId, pair);
                            }
                        }
                    }                    
                }
            }
        }

        private static string GetPairGroupKey(int groupIndex)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", PairGroupKeyPrefix, groupIndex); 
        }

        // throw exceptions for null data that we are otherwise checking against before calling these functions
        private static long GetDeviceId(SQData pair)
        {
            // Uses the same parse rule as ConvertPairGroupToIdDictionary, but a failure throws
            // instead of skipping, which aborts grouping or key lookup for the whole list.
            long deviceId;
            if (pair == null || pair.Source == null || String.IsNullOrEmpty(pair.Source.ResourceID) ||
                !long.TryParse(pair.Source.ResourceID, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out deviceId))
            {
                throw new GeneralApplicationException();
            }

            return deviceId;
        }
        /// <summary>
        /// Parses the quantity ResourceID as the topic id and throws on a null or non-integer id,
        /// the same way GetDeviceId does.
        /// </summary>
        private static long GetTopicId(SQData pair)
        {
            long topicId;
            if (pair == null || pair.Quantity == null || String.IsNullOrEmpty(pair.Quantity.ResourceID) ||
                !long.TryParse(pair.Quantity.ResourceID, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out topicId))
            {
                throw new GeneralApplicationException();
            }

            return topicId;
        }

        /// <summary>
        /// The one formatter for written counters, so every stored counter uses the same separator
        /// and precision arguments.
        /// </summary>
        private static string GetPositionCounterTimestampString(DateTime timestamp)
        {
            // Return leading T so datetime is technically valid based on ISO8601 standard
            return Utilities.GetISO8601Timestamp(timestamp, UseTSeparator, 7);
        }

        /// <summary>
        /// Returns the pair for a device/topic, or throws GeneralApplicationException naming both
        /// ids; it never returns null.
        /// </summary>
        private static SQData GetPairObject(Dictionary<long, Dictionary<long, SQData>> pairObjectsByDeviceAndTopicId, long deviceId, long topicId)
        {
            SQData pair = null;

            if (pairObjectsByDeviceAndTopicId != null &&
                pairObjectsByDeviceAndTopicId.ContainsKey(deviceId) &&
                pairObjectsByDeviceAndTopicId[deviceId] != null &&
                pairObjectsByDeviceAndTopicId[deviceId].ContainsKey(topicId) &&
                pairObjectsByDeviceAndTopicId[deviceId][topicId] != null)
            {
                pair = pairObjectsByDeviceAndTopicId[deviceId][topicId];
            }

            if (pair == null)
            {
                throw new GeneralApplicationException(String.Format(CultureInfo.InvariantCulture, "Could not retrieve a pair object for Device ID {0} and Topic ID {1}", deviceId, topicId));
            }

            return pair;
        }

        /// <summary>
        /// For SiteSource names, chop off everything before the first '.', including the '.', if a '.' exists in the current site.
        /// PsProviderSite does not contain a '.', while PsProviderSite.Equipment contains a '.'
        /// </summary>
        /// <param name="originalSourceName">
        /// The original source name
        /// </param>
        /// <returns>
        /// The TrimEquipmentName on the original source name.
        /// </returns>
        private static string TrimEquipmentName(string originalSourceName)
        {
            // Removes everything up to and including the first dot only: "Site.Equipment.Sub"
            // becomes "Equipment.Sub", and a name with no dot comes back unchanged. A null name
            // throws.
            if (originalSourceName.Contains('.')) // siteSource.Equipment
            {
                originalSourceName = originalSourceName.Remove(0, originalSourceName.IndexOf('.') + 1);
            }

            return originalSourceName;
        }

        /// <summary>
        /// The first time a device/topic is seen, adds an entry holding the pair's counter object.
        /// Later calls only replace the timestamp, so UpdatePositionCounterValues writes to the
        /// counter object captured first.
        /// </summary>
        private static void UpdatePositionCounterDictionaryContent(Dictionary<long, Dictionary<long, PositionCounterTimestampPair>> positionCounterDictionary, long deviceId, long topicId, SQData pair,
                                                                  DateTime currentMaxTimestampForThisPair)
        {
            if (!positionCounterDictionary.ContainsKey(deviceId))
            {
                var newDictionary = new Dictionary<long, PositionCounterTimestampPair>
                {
                    {
                        topicId, new PositionCounterTimestampPair
                        {
                            PositionCounterKeyValuePair = pair.PositionCounter,
                            TimestampUtc = currentMaxTimestampForThisPair
                        }
                    }
                };

                positionCounterDictionary.Add(deviceId, newDictionary);
            }
            else
            {
                if (positionCounterDictionary[deviceId] == null)
                {
                    positionCounterDictionary[deviceId] = new Dictionary<long, PositionCounterTimestampPair>();
                }

                if (!positionCounterDictionary[deviceId].ContainsKey(topicId))
                {
                    positionCounterDictionary[deviceId].Add(topicId, new PositionCounterTimestampPair
                    {
                        PositionCounterKeyValuePair = pair.PositionCounter,
                        TimestampUtc = currentMaxTimestampForThisPair
                    });
                }

                PositionCounterTimestampPair timestampAndPositionCounterValue = positionCounterDictionary[deviceId][topicId];

                // Also runs right after an entry is created in the branch above, where it assigns
                // the same value again.
                timestampAndPositionCounterValue.TimestampUtc = currentMaxTimestampForThisPair;
            }
        }

        /// <summary>
        /// Converts each collected timestamp into the counter string and stores it in Val. Null
        /// entries, and entries with no counter object, are skipped.
        /// </summary>
        private static void UpdatePositionCounterValues(Dictionary<long, Dictionary<long, PositionCounterTimestampPair>> positionCounterDictionary)
        {
            if (positionCounterDictionary == null)
            {
                return;
            }

            foreach (var kvp in positionCounterDictionary)
            {
                var dictionary = kvp.Value;

                if (dictionary == null)
                {
                    continue;
                }

                foreach (var timestampAndPositionCounterPair in dictionary)
                {
                    PositionCounterTimestampPair timestampAndCounter = timestampAndPositionCounterPair.Value;

                    if (timestampAndCounter == null || timestampAndCounter.PositionCounterKeyValuePair == null)
                    {
                        continue;
                    }

                    timestampAndCounter.PositionCounterKeyValuePair.Val = GetPositionCounterTimestampString(timestampAndCounter.TimestampUtc);
                }
            }
        }

        #endregion

        #endregion

        #region Task Settings Properties

        #region public Task Settings Properties

        // ReSharper disable once UnusedParameter.Local
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "value", Justification = "This is part of the implementation of a core interface.")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This is part of the implementation of a core interface.")]
        [Browsable(false)]
        public bool IsMeasurementSelectionAndCreationFieldEnabled
        {
            // Fixed at true; assignments are ignored.
            get { return true; }
            set { }
        }

        // ReSharper disable once UnusedParameter.Local
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "value", Justification = "This is part of the implementation of a core interface.")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This is part of the implementation of a core interface.")]
        [Browsable(false)]
        public bool IsSourceTagFieldEnabled
        {
            // Fixed at false; assignments are ignored, so the source tag field stays off.
            get { return false; }
            set { }
        }

        [Browsable(false)]
        [Category("Mapping Grid Options")]
        [DisplayName("Use Mapping Grid with PME Measurement Selection Features")]
        [Description("Set this to True to use the tag based mapping grid.  Set this to False to use the full (traditional) mapping grid.")]
        public bool UseSingleGridMappingTab
        {
            get { return _useSingleGridMappingTab; }
            set { _useSingleGridMappingTab = value; }
        }
        /// <summary>
        /// Defaults to true, which per the property's description selects the tag-based grid.
        /// </summary>
        private bool _useSingleGridMappingTab = true;

        #endregion

        #region Browseable Field Name and Description Override Code


        [Browsable(false)]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public IDictionary<string, string> MappingFieldNamesByKey
        {
            // Builds a fresh caption table on every read: the core defaults, with both source keys
            // and both quantity keys set to this task's captions.
            get
            {
                // ReSharper disable once PossibleNullReferenceException
                var fieldCaptionsByKey = MappingConfigurationFields.GetDefaultMappingFieldNamesByKey();

                var extractSourceFieldKeys = new List<string> { "ExtractSourceFieldKey", "SourceFieldKey" };
                AddFieldCaptionLookupTableEntries(fieldCaptionsByKey, ExtractTaskResources.ExtractSourceFieldDefaultCaption, extractSourceFieldKeys);

                var extractQuantityFieldKeys = new List<string> { "ExtractQuantityFieldKey", "QuantityFieldKey" };
                AddFieldCaptionLookupTableEntries(fieldCaptionsByKey, ExtractTaskResources.ExtractQuantityFieldDefaultCaption, extractQuantityFieldKeys);

                return fieldCaptionsByKey;
            }
        }

        /// <summary>
        /// Sets the caption for each listed key and adds any key that is absent, so the result
        /// holds every listed key whatever the defaults contained.
        /// </summary>
        private static void AddFieldCaptionLookupTableEntries(IDictionary<string, string> fieldCaptionsByKey, string fieldCaption, List<string> keysToUpdate)
        {
            foreach (string key in keysToUpdate)
            {
                if (fieldCaptionsByKey.ContainsKey(key))
                {
                    // ReSharper disable once PossibleNullReferenceException
                    fieldCaptionsByKey[key] = fieldCaption;
                }
                else
                {
                    fieldCaptionsByKey.Add(key, fieldCaption);
                }
            }
        }

        #endregion

        #region public TaskBase Overrides

        public override string Description
        {
            get
            {
                return PsePairGroupExtractTaskDescription;
            }
        }
        public override string Name
        {
            get
            {
                return PsePairGroupExtractTaskName;
            }
        }

        [Browsable(false)]
        public override string ExtractionMapperIdentifier
        {
            // This is used to identify tasks that can be used with PDM PQ Extracts as "extract source" inputs
            // It should also match up with a mapping input provider task identifier on the SourceName mapping provider
            get { return "PDM Topic Info As Quantity Mapping Input Task"; }
        }

        /// <summary>
        /// The getter always returns true. The setter still forwards to the base, but a stored
        /// false never shows through this property.
        /// </summary>
        [Browsable(false)]
        public override bool HasUTCTime
        {
            get { return true; }
            set { base.HasUTCTime = value; }
        }

        [Browsable(false)]
        public override bool TimestampIgnoresDST
        {
            get { return base.TimestampIgnoresDST; }
            set { base.TimestampIgnoresDST = value; }
        }

        [Browsable(false)]
        public override bool HasSourceTimeZoneInformation
        {
            get { return base.HasSourceTimeZoneInformation; }
            set { base.HasSourceTimeZoneInformation = value; }
        }

        [Browsable(false)]
        public override uint NumRecordsToExtract
        {
            get { return base.NumRecordsToExtract; }
            set { base.NumRecordsToExtract = value; }
        }

        #endregion

        #region properties that just get and set the value of the field (backing fields for auto prpoerties)

        [Category(ConnectionSettingsTaskSettingCategory)]
        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        [Browsable(false)]
        [Category(ConnectionSettingsTaskSettingCategory)]
        public string EndPointName
        {
            get { return _endPointName; }
            set { _endPointName = value; }
        }

        [Category(ConnectionSettingsTaskSettingCategory)]
        public ushort Port
        {
            get { return _port; }
            set { _port = value; }
        }

        [Category("Extraction Settings")]
        [DisplayName("Data Request Record Size")]
        [Description("The number of records requested in each data request sent to PSE.")]
        public ulong DataRequestRecordSize
        {
            get { return _dataRequestRecords; }
            set { _dataRequestRecords = value; }
        }

        private const ulong UpperBoundForMaxRecordsPerRequestTaskSetting = 3000000;
        private const ulong LowerBoundForMaxRecordsPerRequestTaskSetting = 100000;

        private const ulong MaxRecordsPerRequestDefaultValue = 1000000;

        /// <summary>
        /// Effective per-group record budget: settings outside 100,000 to 3,000,000 fall back to
        /// 1,000,000. Example: 50,000 gives 1,000,000, while 2,000,000 stays 2,000,000.
        /// </summary>
        private ulong MaxRecordsPerRequest
        {
            get
            {
                return DataRequestRecordSize < LowerBoundForMaxRecordsPerRequestTaskSetting || DataRequestRecordSize > UpperBoundForMaxRecordsPerRequestTaskSetting
                    ? MaxRecordsPerRequestDefaultValue
                    : DataRequestRecordSize;
            }
        }

        private const ushort MaxRequestsMaxValue = 400;
        private const ushort MaxRequestsDefaultValue = 1;

        [Category(ExtractionSettingsTaskSettingCategory)]
        [DisplayName("Maximum Number Of Requests")]
        [Description("The maximum number of requests sent to PSE.")]
        public ushort MaxRequests
        {
            // Validated on both read and write: 0, or anything over 400, becomes 1, so setting 401
            // stores 1.
            get { return MaxRequestIsValid(_maxRequests) ? _maxRequests : MaxRequestsDefaultValue; }
            set
            {
                if (MaxRequestIsValid(value))
                {
                    _maxRequests = value;
                }
                else
                {
                    _maxRequests = MaxRequestsDefaultValue;
                }
            }
        }

        [Category(DataQualityFilterTaskSettingCategory)]
        [DisplayName("Exclude Records Based on Data Quality")]
        [Description("If this setting is True, the quality property of each data record extracted from PSE will be examined and only records with the desired quality (as indicated by the 'Data Quality Filter' setting) will be included in the extracted data set.  If this setting is False, no extracted records will be excluded by the task based on their quality property. ")]
        public bool IsExcludeRecordsBasedOnDataQualityEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Last pair placed in a group by SplitPairsIntoGroups; the next call resumes after it, and
        /// null means start from the first pair.
        /// </summary>
        [Browsable(false)]
        public DeviceTopic LastPair { get; set; }

        // note: value initialized in declaration
        [XmlIgnore]
        [Category("Extraction Settings")]
        [DisplayName("Initial Position Counter Time Stamp")]
        [Description("This is the default starting time stamp for extracting data. Any device topic pair that has not yet been processed will start from this time stamp.")]
        public DateTime InitialPositionCounterTimestamp
        {
            get { return _initialPositionCounterTimestamp; }
            set { _initialPositionCounterTimestamp = value; }
        }

        // If sending in DateTime objects were not serializable in this version of .Net, we can send a 
        // string up to core version, and core can pass in a string version of the timestamp in after
        // we report it's serializable.
        [Browsable(false)]
        public string InitialPositionCounterTimestampAsString
        {
            // Mirror of InitialPositionCounterTimestamp for XML serialization, since the DateTime
            // property carries XmlIgnore; both properties read and write the same field.
            get
            {
                // For now adding UseTSeparator as true
                return Utilities.GetISO8601Timestamp(_initialPositionCounterTimestamp, UseTSeparator, 7);
            }
            set
            {
                DateTime timeStamp;

                if (Utilities.TryParseISO8601TimestampFullAccuracy(value, out timeStamp))
                {
                    _initialPositionCounterTimestamp = timeStamp;
                }
                else
                {
                    // An unparsable string throws instead of keeping the old value.
                    throw new GeneralApplicationException(string.Format(CultureInfo.InvariantCulture, ExtractTaskResources.InitialPositionCounterErrorLogMessageFormatString, "InitialPositionCounterTimestampAsString"));
                }
            }
        }

        [Category(DataQualityFilterTaskSettingCategory)]
        [DisplayName("Data Quality Filter")]
        [Description("When the 'Exclude Records Based on Data Quality' setting is set to True, only data records with this Data Quality value will be extracted. Other records will be ignored.")]
        public DataQuality DataQualityFilter
        {
            get { return _dataQualityFilter; }
            set { _dataQualityFilter = value; }
        }

		[Category(MappingSettingsTaskSettingCategory)]
		[DisplayName("Include Source Cluster")]
		[Description("If this setting is True, the cluster will be included in the source mapping name.")]
		public bool IncludeClusterInMapping
		{
		    get { return _includeClusterInSourceMapping; }
		    set { _includeClusterInSourceMapping = value; }
		}

        [Browsable(false)]
        public bool IsSetTupleCollectionCapacityEnabled
        {
            get { return _isSetTupleCollectionCapacityEnabled; }
            set { _isSetTupleCollectionCapacityEnabled = value; }
        }

        [Browsable(true)]
        [Category(VerboseLoggingTaskSettingCategory)]
        [DisplayName("Capture Timing Information")]
        [Description("If set to true, additional timing information will be captured and written to the trace log file during job execution. Enable the trace log feature on this job to see these messages.")]
        public override bool IsInstrumentationEnabled
        {
            get { return base.IsInstrumentationEnabled; }
            set { base.IsInstrumentationEnabled = value; }
        }

        [Browsable(false)]
        public override SQThreadingMode ThreadingMode
        {
            get { return _threadingMode; }
            set
            {
                _threadingMode = value;
            }
        }

        /// <summary>
        /// Backing field for ThreadingMode; the default places several pairs on each thread.
        /// </summary>
        private SQThreadingMode _threadingMode = SQThreadingMode.MultipleSQPairsPerThread;

        private DataQuality _dataQualityFilter = DataQuality.Unknown;

        #endregion

        #region other private properties

        /// <summary>
        /// Group key, then device id, then topic ids. Each SplitPairsIntoGroups call clears and
        /// refills it, and GetPositionCounterKey(SQPairsGroup) reads it.
        /// </summary>
        private Dictionary<string, Dictionary<long, HashSet<long>>> _groupNameLookup = new Dictionary<string, Dictionary<long, HashSet<long>>>();

        #endregion

        #endregion

        #region PseProviderClientLogic

        /// <summary>
        /// One counter helper per task instance, shared by the position manager and the per-record
        /// filter.
        /// </summary>
        private readonly IPseExtractPositionCounterValueRetriever _psePositionCounterHelper = new PseExtractPositionCounterHelper();

        private IPseProviderClientLogic PseProviderEtlClientLogic
        {
            get
            {
                // Created on first read with the connection and instrumentation settings of that
                // moment. Later changes to ServerName, EndPointName, Port or
                // IsInstrumentationEnabled do not reach the cached client.
                return _pseProviderEtlClientLogic ?? (_pseProviderEtlClientLogic = new PseProviderClient { ServerName = ServerName, EndPointName = EndPointName, Port = Port, IsInstrumentationEnabled = IsInstrumentationEnabled });
            }
        }
        #endregion

        public ISourceNameMapper GetSourceNameMapper(string extractTaskName)
        {
            // Builds a new mapper on each call, always exclusive, carrying the default site name
            // and the cluster setting; the task name argument does not change it.
            return new PseToPmeSourceNameMapper
            {
                DefaultSiteName = DefaultSiteName,
                IncludeClusterInMapping = IncludeClusterInMapping,
                IsExclusive = true,
            };
        }

        /// <summary>
        /// Holds every stopwatch this task starts and is passed to the client calls, so all timings
        /// end up in one report at Finish.
        /// </summary>
        private readonly Instrumentation.TimerManager Timers = new Instrumentation.TimerManager();

        private Stopwatch CreateAndStartTimer(int timerTypeId)
        {
            // Returns the started stopwatch, or null when there is no timer manager; the
            // instrumentation flag is passed on to TimerManager.
            return Timers == null ? null : Timers.CreateAndStartTimer(timerTypeId, IsInstrumentationEnabled);
        }

        private void StopTimer(Stopwatch timer)
        {
            TimerManager.StopTimer(timer, IsInstrumentationEnabled);
        }

        /// <summary>
        /// Accepts 1 through 400.
        /// </summary>
        private static bool MaxRequestIsValid(ushort value)
        {
            return value > 0 && value <= MaxRequestsMaxValue;
        }

        /// <summary>
        /// Entries are added with Add, so two equal ids throw ArgumentException. Because the table
        /// is built in a field initializer, that would fail task construction.
        /// </summary>
        private static Dictionary<int, string> PopulateOperationDisplayNamesByTimerTypeId()
        {
            var operationNamesByTimerTypeId = new Dictionary<int, string>();

            // Local
            operationNamesByTimerTypeId.Add(InvokeGetSampleAvailabilityProviderTimerIndex, "Invoke 'GetSampleAvailabilityProvider' provider");
            operationNamesByTimerTypeId.Add(FindLastProcessedPairTimerIndex, "Find Last Processed Pair");
            operationNamesByTimerTypeId.Add(GroupPairsByEstimatedRecordsInQueryTimerIndex, "Group Pairs By Estimated Records In Query");
            operationNamesByTimerTypeId.Add(ExtractPairGroupTimerIndex, "Extract Pair Group");

            // ProviderEngine Client
            operationNamesByTimerTypeId.Add(PseProviderClient.TimerTypeIdForConnectToProviderEngine, "Connect to Provider Engine");
            operationNamesByTimerTypeId.Add(PseProviderClient.TimerTypeIdForInvokeGetDataCompressed, "Invoke Get Data Compressed (PseProviderClient)");
            operationNamesByTimerTypeId.Add(PseProviderEngineClientTools.TimerTypeIdForClaimCheck, "Claim Check (Provider Engine Client Tools)");
            operationNamesByTimerTypeId.Add(PseProviderEngineClientTools.TimerTypeIdForDeserializeResults, "Deserialize Results (Provider Engine Client Tools)");
            operationNamesByTimerTypeId.Add(PseProviderEngineClientTools.TimerTypeIdForGetStreamRangeArray, "Get Stream Range Array (Provider Engine Client Tools)");
            operationNamesByTimerTypeId.Add(PseProviderEngineClientTools.TimerTypeIdForInvokeGetResults, "Invoke Get Results (Provider Engine Client Tools)");
            operationNamesByTimerTypeId.Add(PseProviderEngineClientTools.TimerTypeIdForPayloadSerialize, "Payload Serialize (Provider Engine Client Tools)");

            return operationNamesByTimerTypeId;
        }

        /// <summary>
        /// Tags are the same list that GetSources returns.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This is part of the implementation of a core interface.")]
        public List<DataResource> GetTags()
        {
            return GetSources();
        }
    }
}
