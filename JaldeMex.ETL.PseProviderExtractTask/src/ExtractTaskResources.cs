namespace JaldeMex.ETL.PseProviderExtractTask
{
    /// <summary>
    /// Message texts and captions used by the PSE extract task.
    /// </summary>
    internal static class ExtractTaskResources
    {
        internal static string ParamCannotBeNull
        {
            get { return "The parameter cannot be null."; }
        }

        /// <summary>{0}: number of calls.</summary>
        internal static string GetDataInvocationCountFormatString
        {
            get { return "The provider's get-data request was invoked {0} times."; }
        }

        /// <summary>{0}: operation name, {1}: number of timers, {2}: summary of the timers.</summary>
        internal static string TimerResultsFormatString
        {
            get { return "Timing results for {0} ({1} timers): {2}"; }
        }

        internal static string NoValidPosCounter
        {
            get { return "A position counter key needs a source; the source is null."; }
        }

        internal static string QuantityObjectNull
        {
            get { return "A position counter key needs a quantity; the quantity is null."; }
        }

        internal static string ExtractSourceFieldDefaultCaption
        {
            get { return "Device"; }
        }

        internal static string ExtractQuantityFieldDefaultCaption
        {
            get { return "Topic"; }
        }

        /// <summary>{0}: name of the setting.</summary>
        internal static string InitialPositionCounterErrorLogMessageFormatString
        {
            get { return "The value of {0} is not a valid ISO 8601 timestamp (e.g. 2008-01-01T00:00:00.0000000)."; }
        }
    }
}
