/*
 * Formats a timestamp as a position counter string, behind a settable flag that enables this
 * feature.
 */
using System;

namespace JaldeMex.ETL.Core
{
    public interface IPositionCounterDateTimeFormatter
    {
        bool IsPositionCounterDateTimeFormatterFeatureEnabled { get; set; }

        string FormatPositionCounterTimestamp(DateTime timestamp);
    }
}
