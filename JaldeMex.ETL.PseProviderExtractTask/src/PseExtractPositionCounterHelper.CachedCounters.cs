namespace JaldeMex.ETL.PseProviderExtractTask
{
    #region Using Directives
    using JaldeMex.ETL.Core;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    #endregion

    /// <summary>
    /// Provides the behavior and data used by PSE extract to store and 
    /// retrieve position counter markers used to identify data extracted on 
    /// successive/incremental runs.
    /// </summary>
    /// <remarks>
    /// For compatibility with the underlying ETL framework (thus allowing 
    /// position counter to be updated by a PSE extract) this class uses internal
    /// ETL position counter objects, which really just store the reference data
    /// and therefore require the PSE code to handle the details of interpreting
    /// the content as necessary.
    /// <para/>
    /// Position counters are stored and accessed on the SQData object in PSE. 
    /// The object itself does not have any "special" knowledge about PSE 
    /// behavior, so therefore the address of the counter is not used here.  
    /// <para/>
    /// One final note is that this class returns DateTime as the position counter
    /// type.  Other types may be better in certain situations, and possibly a
    /// more "clean" implementation would allow the caller to state what kind of
    /// type is needed (or at least provided, to limit it to types that make sense to
    /// this code). However this code only needs to consider the needs of 
    /// PSE/PSE extract, where the timestamps associated with the data 
    /// being extracted are the designed approach for encoding the position.
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public partial class PseExtractPositionCounterHelper : IPseExtractPositionCounterValueRetriever
    {
        #region Fields
        // The position counter will appear at a relatively high rate when performing
        // periodic incremental extracts (i.e. when the currently stored position counter's
        // value has not changed for many runs of the incremental extract, or when
        // so little time has passed since the last run that many position counters
        // would be parsed/re-parsed all with the same value).  Therefore caching data
        // is used to reduce the overall extract cycle time.
        private static object _positionCounterCacheLock = new object();
        /// <summary>
        /// Keyed by the raw counter string. Entries are never removed, so both caches grow with
        /// each distinct value seen for the life of the process.
        /// </summary>
        private static Dictionary<string, DateTime> _positionCounterCache = new Dictionary<string, DateTime>();

        // The results of converting the parsed position counter to universal time
        // are stored in a separate location and used to work around timezone 
        // conversion overhead.
        private static Dictionary<DateTime, DateTime> _universalTimestampCache = new Dictionary<DateTime, DateTime>();
        #endregion

        #region Methods
        #region IPseExtractPositionCounterValueRetriever Members

        /// <summary>
        /// Get the position counter value for individual pairs.
        /// </summary>
        /// <param name="pair">
        /// Represents a reference to a specific source (or group of 
        /// data for a specific device property or topic).  
        /// The timestamp of the value on the reference is not important.
        /// </param>
        /// <param name="allowPositionCounterObjectInitialization">
        /// If the position counter needs to be created (if object is null) auto initialize it
        /// </param>
        /// <param name="defaultPositionCounterTimestampValue">
        /// A timestamp representing the oldest data that should be extracted
        /// for the device property/topic provided.
        /// May be the DataAge value from a reference/configuration file,
        /// the current timestamp, or some position counter value when appropriate.  
        /// <para/>
        /// The override should also consider the context object value when
        /// returning the default value if they choose to rely on any other
        /// values retained and applied to the context from prior runs.
        /// </param>
        /// <returns>
        /// If the pair object has or can be initialized with an object representing 
        /// a position counter then the position counter value will be returned as 
        /// the result.
        /// Otherwise the defaultPositionCounterTimestampValue value will be used.
        /// </returns>
        public DateTime GetCurrentOrDefaultPositionCounterValue(SQData pair, bool allowPositionCounterObjectInitialization, DateTime defaultPositionCounterTimestampValue, SQListThreadExtractTask task)
        {
            // Returned unchanged whenever no stored value can be used.
            DateTime positionCounterTimestamp = defaultPositionCounterTimestampValue;
            if (allowPositionCounterObjectInitialization)
            {
                // Runs before the null check below, so a pair with no counter gets one and can
                // still return a stored value.
                InitializePairPositionCounterIfNeeded(pair, task);
            }

            // Only reached with a null counter when initialization was not allowed, or when the
            // pair itself is null.
            if (pair == null || pair.PositionCounter == null)
            {
                return positionCounterTimestamp;
            }

            // A null or empty value on a counter that may be initialized is set to an empty
            // string, and the default is returned without parsing. When initialization is not
            // allowed, an empty value goes on to parsing, which fails and also yields the default.
            if (allowPositionCounterObjectInitialization &&
                string.IsNullOrEmpty(pair.PositionCounter.Val))
            {
                // If we had to create the internal position counter object the value should be initialized to an "empty string".
                // However if the val was already set/not-empty, then we can proceed.
                // This if statement records that the value needs to be initialized
                // in order for PSE to know that it needs to create an appropriate
                // value for the position counter (i.e. a value based on the position
                // counter's key and timestamp, based on whether the key was already
                // known).
                pair.PositionCounter.Val = string.Empty;
            }
            else
            {
                // Only reached with a non-empty value, or with any value when initialization is
                // not allowed.
                positionCounterTimestamp = GetCurrentPositionCounterValue(pair, defaultPositionCounterTimestampValue);
            }

            return positionCounterTimestamp;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// If the counter object needs initialization, this will init *both* the object
        /// and also (if not null and necessary) the data key value.
        /// </summary>
        private static void InitializePairPositionCounterIfNeeded(SQData pair, SQListThreadExtractTask task)
        {
            // A null pair is left alone; the caller then returns the default.
            if (pair == null)
            {
                return;
            }

            if (pair.PositionCounter == null)
            {
                pair.PositionCounter = new PositionCounter();
            }

            // An existing key is never overwritten. Without a task the key stays empty.
            if (string.IsNullOrEmpty(pair.PositionCounter.Key) && task != null)
            {
                pair.PositionCounter.Key = task.GetPositionCounterKey(pair.Source, pair.Quantity);
            }
        }

        /// <summary>
        /// Extract and return the timestamp value from within the position counter stored on the
        /// source.  If no value is available (NULL, empty, etc) then the initialTimestamp is
        /// returned instead.
        /// </summary>
        private static DateTime GetCurrentPositionCounterValue(SQData pair, DateTime initialPositionCounterTimestamp)
        {
            // The caller has already checked that pair and its counter are not null.
            return ParsePositionCounter(pair.PositionCounter.Val, initialPositionCounterTimestamp); 
        }

        /// <summary>
        /// Parses the position counter value as a timestamp and returns it in universal time.
        /// If the value cannot be parsed the initial timestamp is used instead.
        /// </summary>
        public static DateTime ParsePositionCounter(string counterValue, DateTime initialPositionCounterTimestamp)
        {
            DateTime output;
            DateTime universalTimestamp;
            // One lock guards both caches, because Dictionary is not safe for concurrent writers
            // and this method is static and shared by all callers.
            lock (_positionCounterCacheLock)
            {
                // A null value is never looked up, because Dictionary keys cannot be null. It then
                // fails the parse below and falls back to the default.
                if (counterValue != null && _positionCounterCache.ContainsKey(counterValue))
                {
                    output = _positionCounterCache[counterValue];
                }
                else
                {
                    // Requires exactly seven fractional second digits in invariant culture.
                    // AssumeUniversal reads the text as UTC but, without AdjustToUniversal,
                    // returns it converted to local time. The conversion below turns it back into
                    // UTC.
                    if (!DateTime.TryParseExact(counterValue, "yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out output))
                    {
                        // Failed values are not cached, so the same bad string is parsed again on
                        // every call.
                        output = initialPositionCounterTimestamp;
                    }
                    else
                    {
                        // Safe to add: the key was checked as absent under the same lock.
                        _positionCounterCache.Add(counterValue, output);
                    }
                }

                // The default timestamp also passes through here. If its Kind is Unspecified,
                // ToUniversalTime treats it as local.
                if (_universalTimestampCache.ContainsKey(output))
                {
                    universalTimestamp = _universalTimestampCache[output];
                }
                else
                {
                    universalTimestamp = output.ToUniversalTime();
                    _universalTimestampCache.Add(output, universalTimestamp);
                }
            }

            return universalTimestamp;
        }
        #endregion

        #endregion
    }
}
