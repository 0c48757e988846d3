namespace ValreNex.Tactical.Common.DataUtilities.Instrumentation
{
    /// <summary>
    /// Message texts used by the timer instrumentation.
    /// </summary>
    public static class InstrumentationResources
    {
        public static string LowResolutionStopwatchLogMessage
        {
            get { return "The timers use a low resolution stopwatch; elapsed times are approximate."; }
        }

        /// <summary>{0}: operation name, {1}: number of timers, {2}: summary of the timers.</summary>
        public static string TimerResultsFormatString
        {
            get { return "Timing results for {0} ({1} timers): {2}"; }
        }
    }
}
