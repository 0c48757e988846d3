using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.PseProviderClientLogic;

namespace JaldeMex.ETL.PseProviderExtractTask
{
    //
    // class for getting position counters via the SqData objects
    //
    public class SqDataPairPositionCounterManager : IPairPositionCounterManager
    {
        // get or set default value for the position counter
        public DateTime DefaultPositionCounterTimestamp { get; set; }

        // get or set the helper
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
        public IPseExtractPositionCounterValueRetriever PsePositionCounterHelper { get; set; }

        // get or set the extract task
        public SQListThreadExtractTask ExtractTask { get; set; }

        // get or set the collection of pairs
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        public IDictionary<long, Dictionary<long, SQData>> PairObjectsByDeviceAndTopicId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the SqDataPairPositionCounterManager class.
        /// </summary>
        /// <param name="pairObjectsByDeviceAndTopicId"></param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        public SqDataPairPositionCounterManager(IDictionary<long, Dictionary<long, SQData>> pairObjectsByDeviceAndTopicId, DateTime defaultPositionCounterTimestamp, SQListThreadExtractTask extractTask, IPseExtractPositionCounterValueRetriever positionCounterHelper)
        {
            this.PairObjectsByDeviceAndTopicId = pairObjectsByDeviceAndTopicId;
            this.DefaultPositionCounterTimestamp = defaultPositionCounterTimestamp;
            this.ExtractTask = extractTask;
            this.PsePositionCounterHelper = positionCounterHelper;
        }

        /// <summary>
        /// Return the position counter for the specified topic-device pair
        /// </summary>
        /// <param name="deviceId">The device ID</param>
        /// <param name="topicId">The topic ID</param>
        public bool GetPairPositionCounter(long deviceId, long topicId, out DateTime positionCounterValue)
        {
            // Both IDs must already be present in the nested dictionary; a missing device or topic
            // throws KeyNotFoundException instead of returning false.
            SQData pairSqData = this.PairObjectsByDeviceAndTopicId[deviceId][topicId];

            // just return the default start value, even if we don't have one
            // position counter will be correctly set after the topic is extracted
            positionCounterValue = this.PsePositionCounterHelper.GetCurrentOrDefaultPositionCounterValue(pairSqData, true, this.DefaultPositionCounterTimestamp, this.ExtractTask);

            // This method always reports success, because the helper supplies the default
            // timestamp when the pair has no stored position.
            return true;
        }

        /// <summary>
        /// Returns whether the position counter managing object is in a valid state to use or not
        /// </summary>
        public bool IsValid
        {
            // Only the helper is checked; the pair dictionary and the extract task are not
            // verified here.
            get { return this.PsePositionCounterHelper != null; }
        }

        /// <summary>
        /// Returns the current or default position counter of the specified topic-device pair as a formatted string
        /// </summary>
        public string GetCurrentOrDefaultPositionCounterValue(long deviceId, long topicId)
        {
            // The same lookup rule applies here: an unknown device or topic ID throws.
            SQData pairSqData = this.PairObjectsByDeviceAndTopicId[deviceId][topicId];

            // just return the default start value, even if we don't have one
            // position counter will be correctly set after the topic is extracted
            return this.PsePositionCounterHelper.GetCurrentOrDefaultPositionCounterValue(pairSqData, true, this.DefaultPositionCounterTimestamp, this.ExtractTask).ToString("yyyy-MM-ddTHH:mm:ss.fffffff");
        }
    }
}
