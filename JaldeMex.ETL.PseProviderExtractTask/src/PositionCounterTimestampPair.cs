namespace JaldeMex.ETL.PseProviderExtractTask
{
    #region Using Directives
    using JaldeMex.ETL.Core;
    using System;
    #endregion

    /// <summary>
    /// Binds the position counter object with the current timestamp.  Used
    /// internally by the extract.
    /// </summary>
    public class PositionCounterTimestampPair
    {
        #region Properties
        /// <summary>
        /// Position counter this timestamp belongs to. The timestamp is kept separately and is not
        /// read from the counter's value.
        /// </summary>
        public PositionCounter PositionCounterKeyValuePair { get; set; }
        public DateTime TimestampUtc { get; set; }
        #endregion
    }
}
