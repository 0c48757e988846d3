using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using ValreNex.Tactical.Common.DataUtilities.Instrumentation;

namespace JaldeMex.ETL.Instrumentation
{
    /// <summary>
    /// Keeps stopwatches grouped by timer type id. Within a type, each stopwatch gets a key from a
    /// per-type counter that starts at 0.
    /// </summary>
    public class TimerManager
    {
        public const string MillisecondsUnit = "ms";
        private static readonly TimeSpan DefaultThresholdForSummaryLogs = TimeSpan.FromMinutes(1);

        /// <summary>
        /// This returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<int, Dictionary<int, Stopwatch>> TimerInstancesByTypeId
        {
            get
            {
                return _timerInstancesByTypeId;
            }
        }

        private object SetupTimerCollectionLock = new object();

        /// <summary>
        /// Creates and begins running the referenced timer.
        /// </summary>
        /// <param name="timerTypeId">The type of timer to create.</param>
        /// <param name="isCaptureTimingEnabled">Defines whether the timer should be created.</param>
        /// <returns>The created timer if timing is enabled, null otherwise</returns>
        public Stopwatch CreateAndStartTimer(int timerTypeId, bool isCaptureTimingEnabled)
        {
            // Returns null when timing is disabled or no timer was created. StopTimer accepts that
            // null.
            Stopwatch timer = null;

            if (isCaptureTimingEnabled)
            {
                timer = CreateTimer(timerTypeId);
                if (null != timer)
                {
                    timer.Start();
                }
            }

            return timer;
        }

        /// <summary>
        /// Creates a timer for the referenced timer type so that is is ready for the future start sequence.
        /// </summary>
        /// <param name="timerTypeId"></param>
        public Stopwatch CreateTimer(int timerTypeId)
        {
            // GetNextKey is only called inside this lock, because its counter dictionary has no
            // lock of its own.
            lock (ExtractionTimerCollectionLock)
            {
                Stopwatch timer = null;

                if (_timerInstancesByTypeId.ContainsKey(timerTypeId))
                {
                    // A type id may be present with a null value, since the dictionary is publicly
                    // reachable. Such an entry is replaced with a new one.
                    if (null == _timerInstancesByTypeId[timerTypeId])
                    {
                        var instancesForTimer = new Dictionary<int, Stopwatch>();

                        timer = new Stopwatch();
                        instancesForTimer.Add(GetNextKey(timerTypeId), timer);

                        _timerInstancesByTypeId[timerTypeId] = instancesForTimer;
                    }
                    else
                    {
                        Dictionary<int, Stopwatch> instancesForTimer = _timerInstancesByTypeId[timerTypeId];

                        int timerKey = GetNextKey(timerTypeId);

                        // Keys only grow per type. If a key were already taken, no timer is
                        // created and null is returned.
                        if (!instancesForTimer.ContainsKey(timerKey))
                        {
                            timer = new Stopwatch();

                            instancesForTimer.Add(timerKey, timer);
                        }
                    }
                }
                else
                {
                    // For example, the first call for type 7 stores {7: {0: timer}}, and the next
                    // call adds key 1.
                    var instancesForTimer = new Dictionary<int, Stopwatch>();

                    timer = new Stopwatch();
                    instancesForTimer.Add(GetNextKey(timerTypeId), timer);

                    _timerInstancesByTypeId[timerTypeId] = instancesForTimer;

                }

                return timer;
            }
        }



        /// <summary>
        /// Stops the referenced timer if timing is enabled.
        /// </summary>
        /// <param name="timer">The timer instance to stop.</param>
        /// <param name="isCaptureTimingEnabled">Defines whether the timer should be stopped.</param>
        public static void StopTimer(System.Diagnostics.Stopwatch timer, bool isCaptureTimingEnabled)
        {
            // Pass the same flag used with CreateAndStartTimer. With false, the timer keeps
            // running.
            if (isCaptureTimingEnabled)
            {
                if (null != timer)
                {
                    timer.Stop();
                }
            }
        }

        //Used to keep track of the keys for each timer needing a new key
        private readonly Dictionary<int, int> NextKeysByTimerTypeId = new Dictionary<int, int>();
        private object ExtractionTimerCollectionLock = new object();
        private readonly Dictionary<int, Dictionary<int, Stopwatch>> _timerInstancesByTypeId = new Dictionary<int, Dictionary<int, Stopwatch>>();

        private int GetNextKey(int timerTypeId)
        {
            // Returns the current counter and stores the next one. The first call for a type
            // returns 0 and stores 1.
            int key = 0;

            if (NextKeysByTimerTypeId.ContainsKey(timerTypeId))
            {
                key = NextKeysByTimerTypeId[timerTypeId];
                NextKeysByTimerTypeId[timerTypeId] = key + 1;
            }
            else
            {
                NextKeysByTimerTypeId.Add(timerTypeId, key + 1);
            }

            return key;
        }

        #region Summary results

        /// <summary>
        /// Retrieves a string with information regarding timers.
        /// </summary>
        /// <param name="timers">The set of timer instances to be summarized.</param>
        /// <returns>A comma-separated string which is never null.</returns>
        public static string GetTimerResultsAsString(IEnumerable<Stopwatch> timers)
        {
            return GetTimerResultsAsString(timers, true);
        }

        /// <summary>
        /// Retrieves a string with information regarding timers.
        /// </summary>
        /// <param name="timers">The set of timer instances to be summarized.</param>
        /// <param name="includeConcurrentTimerDisclaimer">Determines if the disclaimer about wall clock time due to
        /// concurrently running timers should be included in the non-average time messages.</param>
        /// <returns>A comma-separated string which is never null.</returns>
        public static string GetTimerResultsAsString(IEnumerable<Stopwatch> timers, bool includeConcurrentTimerDisclaimer)
        {
            return GetTimerResultsAsString(timers, DefaultThresholdForSummaryLogs, includeConcurrentTimerDisclaimer);
        }

        /// <summary>
        /// Retrieves a string with information regarding timers.
        /// </summary>
        /// <param name="timers">The set of timer instances to be summarized.</param>
        /// <param name="formatStringThreshold">
        /// The TimeSpan after which the string representation's format will change. Specifying TimeSpan.Zero or passing
        /// a negative TimeSpan value will revert back to the default time.
        /// </param>
        /// <param name="includeConcurrentTimerDisclaimer">Determines if the disclaimer about wall clock time due to
        /// concurrently running timers should be included in the non-average time messages.</param>
        /// <returns>A comma-separated string which is never null.</returns>
        public static string GetTimerResultsAsString(IEnumerable<Stopwatch> timers, TimeSpan formatStringThreshold, bool includeConcurrentTimerDisclaimer)
        {
            return GetTimerResultsAsString(
                timers: timers,
                getElapsedTimeSummaryStringFromStopwatch: sw =>
                {
                    // Zero or negative thresholds fall back to one minute.
                    var stringFormatThreshold = formatStringThreshold > TimeSpan.Zero
                        ? formatStringThreshold
                        : DefaultThresholdForSummaryLogs;

                    return GetElapsedTimeAsString(sw, stringFormatThreshold);
                },
                includeConcurrentTimerDisclaimer: includeConcurrentTimerDisclaimer);
        }

        /// <summary>
        /// Retrieves a string representation of a stopwatch using the TimeSpan representation if it surpasses a time threshold
        /// and milliseconds otherwise.
        /// </summary>
        /// <param name="sw">The stopwatch.</param>
        /// <param name="threshold">The TimeSpan at which the string representation changes.</param>
        /// <returns>A string representation of the Stopwatch's elapsed property.</returns>
        private static string GetElapsedTimeAsString(Stopwatch sw, TimeSpan threshold)
        {
            return GetElapsedTimeAsString(sw.Elapsed, threshold);
        }

        /// <summary>
        /// Retrieves a string representation of a timespan using the TimeSpan representation if it surpasses a time threshold
        /// and milliseconds otherwise.
        /// </summary>
        /// <param name="ts">The time span.</param>
        /// <param name="threshold">The TimeSpan at which the string representation changes.</param>
        /// <returns>A string representation of the time span.</returns>
        private static string GetElapsedTimeAsString(TimeSpan ts, TimeSpan threshold)
        {
            // The comparison is strict, so exactly the threshold still prints milliseconds. With
            // one minute, 1.5 s gives "1500 ms" and 90 s gives "00:01:30". Invariant culture keeps
            // the decimal point independent of locale.
            return ts > threshold ? ts.ToString() : string.Format("{0} {1}", ts.TotalMilliseconds.ToString(CultureInfo.InvariantCulture), MillisecondsUnit);
        }

        /// <summary>
        /// Retrieves a string with information regarding timers.
        /// </summary>
        /// <param name="timers">The set of timer instances to be summarized.</param>
        /// <param name="getElapsedTimeSummaryStringFromStopwatch">
        /// A function that converts a timer to a string. This can be used to provide consistent string representations
        /// in cases in which some timers are in ticks and others are in milliseconds.
        /// </param>
        /// <param name="includeConcurrentTimerDisclaimer">Determines if the disclaimer about wall clock time due to
        /// concurrently running timers should be included in the non-average time messages.</param>
        /// <returns>A comma-separated string which is never null.</returns>
        public static string GetTimerResultsAsString(IEnumerable<Stopwatch> timers, Func<Stopwatch, string> getElapsedTimeSummaryStringFromStopwatch, bool includeConcurrentTimerDisclaimer)
        {
            // A null converter returns an empty string before timers is touched. timers itself
            // must not be null, since it is enumerated outside the try.
            if (getElapsedTimeSummaryStringFromStopwatch == null)
            {
                return string.Empty;
            }

            var messages = new List<string>();

            //Add message to let user know if high resolution stopwatch is not used
            if (!Stopwatch.IsHighResolution)
            {
                messages.Add(InstrumentationResources.LowResolutionStopwatchLogMessage);
            }

            // Null entries are skipped here and in the sum and average.
            foreach (Stopwatch sw in timers.Where(t => t != null))
            {
                string timerResult = getElapsedTimeSummaryStringFromStopwatch(sw);

                messages.Add(timerResult);
            }

            //Add final summary message
            try
            {


                // timers is enumerated again for the sum and again for the average, so a lazy
                // sequence is re-evaluated each time. The summary always uses the one-minute
                // threshold, not the caller's.
                TimeSpan totalSpan = new TimeSpan(timers.Sum(sw => sw != null ? sw.Elapsed.Ticks : 0));

                string strSum = GetElapsedTimeAsString(totalSpan, DefaultThresholdForSummaryLogs);

                // Average throws InvalidOperationException when there is no non-null timer. The
                // catch below then drops the summary, and only the per-timer lines remain.
                TimeSpan averageSpan = new TimeSpan(
                    Convert.ToInt64(
                        timers.Where(sw => sw != null)
                              .Average(sw => sw.Elapsed.Ticks)));

                string strAverage = GetElapsedTimeAsString(averageSpan, DefaultThresholdForSummaryLogs);

                string strConcurrencyMessage = includeConcurrentTimerDisclaimer
                    ? "This does not represent wall clock time due to concurrently running timers and other factors."
                    : string.Empty;

                messages.Add(string.Format(
                    format: "The average value of all elapsed time in this collection is {0}. The sum of all elapsed times in this collection is {1}. {2}",
                    arg0: strAverage,
                    arg1: strSum,
                    arg2: strConcurrencyMessage));
            }
            catch
            {
                //Defensive
            }
            return string.Join(",", messages);
        }

        #endregion


        #region External report methods

        /// <summary>
        /// Retrieves a list of messages describing the elapsed time for collected timers. Each message will be for a
        /// different timer type whose key is in operationDisplayNamesByTimerTypeId.
        /// </summary>
        /// <param name="timerManager">The class that contains all the timers.</param>
        /// <param name="operationDisplayNamesByTimerTypeId">A collection of operations identified by timer type.</param>
        /// <returns>A list of 0 or more messages describing elapsed time.</returns>
        public static List<string> GetElapsedTimeResultsLogMessages(TimerManager timerManager, IDictionary<int, string> operationDisplayNamesByTimerTypeId)
        {
            var messages = new List<string>();

            try
            {
                // Any exception in this block is swallowed, so the list may hold messages for only
                // some types.
                if (timerManager == null || timerManager.TimerInstancesByTypeId == null)
                {
                    return messages;
                }

                Dictionary<int, Dictionary<int, Stopwatch>> timersByType =
                    timerManager.TimerInstancesByTypeId;

                foreach (KeyValuePair<int, Dictionary<int, Stopwatch>> kvp in timersByType)
                {
                    if (kvp.Value == null)
                    {
                        continue;
                    }

                    int displayedTimerTypeId = kvp.Key;

                    // Types without a display name are shown by their numeric id in invariant
                    // culture.
                    var operationDisplayName = (operationDisplayNamesByTimerTypeId != null &&
                                         operationDisplayNamesByTimerTypeId.ContainsKey(displayedTimerTypeId))
                                        ? operationDisplayNamesByTimerTypeId[displayedTimerTypeId]
                                        : displayedTimerTypeId.ToString(CultureInfo.InvariantCulture);

                    List<Stopwatch> timersForDisplayedTimerTypeId = kvp.Value?.Values.ToList();

                    // Uses the default one-minute threshold and includes the concurrency
                    // disclaimer.
                    string summaryMessage = GetTimerResultsAsString(timersForDisplayedTimerTypeId);

                    messages.Add(string.Format(CultureInfo.InvariantCulture, InstrumentationResources.TimerResultsFormatString, operationDisplayName, timersForDisplayedTimerTypeId?.Count ?? 0, summaryMessage));
                }
            }
            catch
            {
            }

            return messages;
        }

        #endregion

    }
}
