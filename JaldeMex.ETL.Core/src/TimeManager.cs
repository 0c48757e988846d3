using System;
using System.Collections.Generic;
using System.Linq;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core
{
    public class TimeManager : JobAssistant
    {
        /// <summary>
        /// Null data, or a pair with null tuples, throws when the flag is set.
        /// </summary>
        public void HandleDSTBoundaries(List<SQData> data, bool processDSTBoundries)
        {
            // IF Configured to handle DST Boundries
            if (processDSTBoundries)
            {
                foreach (SQData pair in data)
                {
                    List<TVTuple> sourceData = pair.Tuples;

                    // Otherwise, check DST boundry conditions
                    Dictionary<DateTime, TVTuple> duplicateEntriesCheck = new Dictionary<DateTime, TVTuple>();
                    Dictionary<DateTime, TVTuple> duplicateEntries = new Dictionary<DateTime, TVTuple>();

                    for (int i = 0; i < sourceData.Count; i++)
                    {
                        // Only tuples within an hour of a daylight-saving boundary are checked for
                        // repeated local times.
                        if (Utilities.IsTimestampWithinOneHourOfDSTBoundary(sourceData[i].Timestamp.Timezone,
                            sourceData[i].Timestamp.TimestampSourceLocal))
                        {
                            SystemLog.Log(jobName, SystemLog.LoggingLevel.Info, "Found tuple within DST end boundary - " + pair.Source.ResourceName + ":" + pair.Quantity.ResourceName + " - " + sourceData[i].Timestamp.TimestampSourceLocal);

                            // The first tuple with a given local time is left as is; only the
                            // second occurrence is shifted.
                            if (!duplicateEntriesCheck.ContainsKey(sourceData[i].Timestamp.TimestampSourceLocal))
                            {
                                duplicateEntriesCheck.Add(sourceData[i].Timestamp.TimestampSourceLocal, sourceData[i]);
                            }
                            else
                            {
                                // A third or later tuple with the same local time is not shifted
                                // again.
                                if (!duplicateEntries.ContainsKey(sourceData[i].Timestamp.TimestampSourceLocal))
                                {
                                    duplicateEntries.Add(sourceData[i].Timestamp.TimestampSourceLocal, sourceData[i]);
                                }
                            }
                        }
                    }

                    foreach (TVTuple tuple in duplicateEntries.Values)
                    {
                        // Stays 0 if GetDSTBias does not set it, leaving the timestamp unchanged.
                        double DSTBiasHours = 0;
                        // Get the DST bias hours for the year of the timestamp
                        Utilities.GetDSTBias(tuple.Timestamp.Timezone, tuple.Timestamp.TimestampUTC.Year, ref DSTBiasHours);

                        // Add or remove the DST bias hours to the timestamp UTC
                        tuple.Timestamp.TimestampUTC = tuple.Timestamp.TimestampUTC.AddHours(DSTBiasHours);

                        SystemLog.Log(jobName, SystemLog.LoggingLevel.Info, string.Format("Modified UTC (DST Bias Hours = {0}) for - {1}:{2} - {3}", DSTBiasHours, pair.Source.ResourceName, pair.Quantity.ResourceName, tuple.Timestamp.TimestampSourceLocal));
                    }
                }
            }
        }

        /// <>
        /// Detects all TimestampWrapper objects on TVTuple records that contain a reference to a TimestampConversionManager
        /// object in the Val field of the TVTuple. If such a reference is detected, the TimestampWrapper object contained
        /// within the TimestampConversionManager is given an attachment to an IONTimezne so that its local timestamp can be
        /// converted to UTC time.
        /// </>
        /// <param name="data">A collection of SQData objects from which TVTuple records will be inspected</param>
        public void HandleAdditionalTimestampConversions(List<SQData> data)
        {
            // Null data, null pairs, tuples without a timezone and values without convertible
            // timestamps are skipped instead of failing.
            if (data == null) { return; }
            foreach (var sq in data)
            {
                if (sq == null || sq.Tuples == null) { continue; }
                foreach (var tv in sq.Tuples)
                {
                    if (tv == null || tv.Timestamp == null || tv.Timestamp.Timezone == null) { continue; }
                    var ionTimezone = tv.Timestamp.Timezone;
                    var val = tv.Val;
                    // Only tuple values that carry timestamps of their own get converted, using
                    // the tuple's timezone.
                    var convertibleTimestampManager = val as IConvertibleTimestampManager;

                    if (convertibleTimestampManager == null || convertibleTimestampManager.TimestampsToConvert == null) { continue; }

                    foreach (var kvp in convertibleTimestampManager.TimestampsToConvert)
                    {
                        if (kvp.Value != null)
                        {
                            kvp.Value.SetTimezoneAndConvertTimestamps(ionTimezone);
                        }
                    }
                } // end foreach tuple
            } // end foreach SQData 
        } // end function
    }
}
