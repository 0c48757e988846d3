/*
 * Exposes a nullable maximum timestamp, a locality flag and a conditional setter that reports a
 * bool.
 */
using System;

namespace JaldeMex.ETL.Core
{
    public interface IMaximumTimestampProvider
    {
        DateTime? MaximumTimestamp { get; set; }

        bool IsMaximumTimestampSourceLocal { get; }

        bool SetMaximumTimestampIfGreater(DateTime candidate);
    }
}
