namespace JaldeMex.ETL.PseProviderExtractTask
{
    using System;
    using Core;
    using ValreNex.Tactical.Common.DateTimeUtilities;

    /// <summary>
    /// A class used extensively by the PSE Extract tasks to assist with position counter related operations.
    /// </summary>
    public partial class PseExtractPositionCounterHelper : IPseExtractPositionCounterValueRetriever
    {
        #region Instance Methods

        /// <summary>
        /// Return the current position counter value.
        /// </summary>
        /// <param name="pair">The pair the position counter is associated with.</param>
        /// <param name="canCreateIfMissing">A flag indicating whether to create a current counter value if it is missing.</param>
        /// <param name="defaultTimestamp">If creating a default value, this time stamp will be used as the default position counter value's time stamp.</param>
        /// <param name="task">The extract task instance that the extract operation is being run under.</param>
        /// <returns>
        /// The current position counter value.
        /// If the position does not exist and <paramref name="canCreateIfMissing"/> is true,
        /// then a default position counter value will be created using the <paramref name="defaultTimestamp"/> time stamp, and this value will be returned.
        /// </returns>
        public DateTime GetCurrentOrDefaultPositionCounterValue(SQData pair, bool canCreateIfMissing, DateTime defaultTimestamp, JaldeMex.ETL.PseProviderExtractTask.PairGroupPseProviderExtractTask task)
        {
            if (pair == null)
            {
                throw new ArgumentNullException("pair");
            }

            DateTime currentTimeStamp;

            if (!string.IsNullOrEmpty(pair.PositionCounter.Val))
            {
                currentTimeStamp = ParsePositionCounter(pair.PositionCounter.Val, defaultTimestamp);
            }
            else
            {
                if (canCreateIfMissing)
                {
                    CreateDefaultPositionCounterValue(pair, defaultTimestamp, task);
                }

                currentTimeStamp = defaultTimestamp;
            }

            return currentTimeStamp;
        }

        #endregion

        #region Static Methods

        private static void CreateDefaultPositionCounterValue(SQData pair, DateTime defaultTimestamp, JaldeMex.ETL.PseProviderExtractTask.PairGroupPseProviderExtractTask task)
        {
            if (pair == null || pair.PositionCounter == null)
            {
                return;
            }

            pair.PositionCounter.Val = Utilities.GetISO8601Timestamp(defaultTimestamp, true, 7);
        }

        #endregion
    }
}
