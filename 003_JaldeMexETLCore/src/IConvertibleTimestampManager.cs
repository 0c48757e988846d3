using System.Collections.Generic;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// A tuple value that carries timestamps of its own, which are converted with the tuple's time zone.
    /// </summary>
    public interface IConvertibleTimestampManager
    {
        IDictionary<string, TimestampWrapper> TimestampsToConvert { get; }
    }
}
