/*
 * Declares two lookups of a position counter for a device-and-topic pair: one returns a success
 * flag and gives the counter as a DateTime out parameter, the other returns a string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    public interface IPairPositionCounterManager
    {
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "In the future we could look at creating a class that encapsulates both the success flag and the position counter value used here. Project time/scope/budget does not allow for this to happen at this time.")]
        bool GetPairPositionCounter(long deviceId, long topicId, out DateTime positionCounterValue);
        /// <summary>
        /// StreamRangeUtilities checks this first and returns an empty result when it is false,
        /// before asking for any counter.
        /// </summary>
        bool IsValid { get; }
        string GetCurrentOrDefaultPositionCounterValue(long deviceId, long topicId);
    }
}
