namespace JaldeMex.ETL.PseProviderExtractTask
{
    #region Using Directives
    using System;
    using System.Diagnostics.CodeAnalysis;
    using JaldeMex.ETL.Core;
    #endregion

    /// <summary>
    /// Defines the behavior of an object that can retrieve the current position
    /// counter value for pairs or marker reference objects.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public interface IPseExtractPositionCounterValueRetriever
    {
        #region Methods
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
        DateTime GetCurrentOrDefaultPositionCounterValue(SQData pair, bool allowPositionCounterObjectInitialization, DateTime defaultPositionCounterTimestampValue, SQListThreadExtractTask task);
        #endregion
    }
}
