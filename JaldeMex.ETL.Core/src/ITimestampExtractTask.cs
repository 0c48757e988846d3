namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// These are capability flags only; callers read them to choose timestamp transformations. With
    /// TimestampIgnoresDST, a wall clock time is shifted by one fixed offset all year.
    /// DefaultIntervalLengthMinutes, for example 15, is the fallback when no interval length is
    /// discovered.
    /// </summary>
    public interface ITimestampExtractTask
    {
		/// <summary>
		/// Can the extract task provide time zone information? 
		/// If so, can we then convert some or all timestamps into UTC time?
		/// </summary>
		bool HasSourceTimeZoneInformation { get; }

        /// <summary>
        /// Can the extract task use this information to accept incoming timestamps in UTC form, 
        /// e.g. use this information to indicate the absence of daylight savings time, as a deviation from 
        /// the local time zone in effect at the data source.
        /// </summary>
        bool HasUTCTime { get; }

		/// <summary>
		/// Some data types do not handle daylight savings time, and all their timestamps are "wall clock" times, 
		/// e.g. there is daylight savings time or not, but we still convert their timestamps to UTC using a fixed
		/// adjustment. (Otherwise we would have no guarantees the in case of DST, we would not have potentially
		/// ambiguous timestamps.)
		/// </summary>
		bool TimestampIgnoresDST { get; }

		/// <summary>
		/// Can an extract task provide more than one timestamp per data point, 
		/// so we can use the values contained within those timestamps to perform transformations on timestamps?
		/// </summary>
		bool HasAdditionalTimestampsForConversion { get; }

		/// <summary>
		/// Can an extract task estimate an interval length, once per pair or quantity?
		/// If so, we can then attempt to detect the interval length,
		/// so we can make transformations in consideration of interval length.
		/// </summary>
		bool EnableIntervalLengthDiscovery { get; }

		/// <summary>
		/// All detectors need some default interval length to rely on as a fall back.
		/// </summary>
		int DefaultIntervalLengthMinutes { get; }
	}
}
