/*
 * Turns a map from device ID to a list of topic IDs into a nested map from device ID to topic ID
 * to StreamRange. Each range runs from that pair's position counter, read through an
 * IPairPositionCounterManager, up to the current UTC time. The manager must report IsValid, and it
 * must have a counter for every pair, or the whole call fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Framework.Interfaces.CommonDataStructures;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    public static class StreamRangeUtilities
    {
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "In the future we should create a new exception class derived from ApplicationException and add it to this project.  We should throw an exception of that type instead of ApplicationException. Project time/scope/budget does not allow for us to make that change at this time.")]
        public static IDictionary<long, Dictionary<long, StreamRange>> GetStreamRangeInfoDictionary(IDictionary<long, List<long>> topicIdsByDeviceId, IPairPositionCounterManager pairPositionCounterManager)
        {
            var result = new Dictionary<long, Dictionary<long, StreamRange>>();
            // Null inputs or an invalid manager give an empty dictionary instead of an exception,
            // so callers cannot tell these cases apart from an empty input map.
            if (topicIdsByDeviceId == null || pairPositionCounterManager == null || !pairPositionCounterManager.IsValid)
            {
                return result;
            }

            foreach (var idPair in topicIdsByDeviceId)
            {
                // A device whose topic list is null is left out of the result, while an empty list
                // still gives that device an entry with an empty inner dictionary.
                if (idPair.Value == null)
                {
                    continue;
                }

                var deviceId = idPair.Key;
                var topicIdToStreamRangeDict = new Dictionary<long, StreamRange>();

                // For each topic, create a stream range from the device's last position counter to now
                foreach (var topicId in idPair.Value)
                {
                    // Duplicate topic IDs under one device keep only the first range, so the list
                    // 5, 5, 7 gives two entries.
                    if (topicIdToStreamRangeDict.ContainsKey(topicId))
                    {
                        continue;
                    }

                    DateTime dateTime;
                    // A missing counter for any pair aborts the whole call with
                    // ApplicationException, and the ranges built so far are discarded.
                    if (!pairPositionCounterManager.GetPairPositionCounter(deviceId, topicId, out dateTime))
                    {
                        throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Could not retrieve a valid position counter values for pair with device ID {0} and topic ID {1}", deviceId, topicId));
                    }

                    var startTime = new Timestamp(dateTime.Ticks);
                    // DateTime.UtcNow is read again for each topic, so end times within one call
                    // can differ slightly.
                    Timestamp endTime = new Timestamp(DateTime.UtcNow);

                    var streamRange = new StreamRange()
                                          {
                                              LogicalDeviceId = deviceId,
                                              TopicId = topicId,
                                              StartTime = startTime,
                                              EndTime = endTime
                                          };
                    topicIdToStreamRangeDict.Add(topicId, streamRange);
                }

                // Result is a device ID to topic ID to StreamRange dictionary (where topic ID matches the same topic ID that the StreamRange has in it)
                if (!result.ContainsKey(deviceId))
                {
                    result.Add(deviceId, topicIdToStreamRangeDict);
                }
            }
            return result;
        }
    }
}
