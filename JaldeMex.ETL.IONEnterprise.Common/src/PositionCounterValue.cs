/*
 * Holds a read position that is either a numeric DataLog ID or a UTC timestamp, and remembers
 * which one through PositionCounterStrategy. Setting either property switches the strategy and
 * resets the other field: a DataLog ID clears the timestamp to DateTime.MinValue, and a timestamp
 * zeroes the ID. The string constructor parses stored text by strategy, and
 * PositionCounterAsString writes the position back as text. Comparison uses only the field that
 * matches this instance's strategy.
 */
namespace JaldeMex.ETL.IONEnterprise.Common
{
    using System;
    using System.Globalization;

    using ValreNex.Tactical.Common.DateTimeUtilities;

    public class PositionCounterValue : IComparable
    {
        private long _dataLogId;
        private DateTime _timestampUtc;

        public PositionCounterValue(long datalogId)
        {
            DataLogId = datalogId;
        }

        public PositionCounterValue(DateTime timestampUtc)
        {
            TimestampUtc = timestampUtc;
        }

        public PositionCounterValue(PositionCounterStrategy positionCounterStrategy, string positionCounterValue)
        {
            switch (positionCounterStrategy)
            {
                case PositionCounterStrategy.DatalogId:
                    long datalogId;
                    // NumberStyles.None accepts digits only, so "-5", " 12" or "1,000" are
                    // rejected and throw.
                    var parsedAsLongNoThousandsOrDecimal = long.TryParse(positionCounterValue, NumberStyles.None, CultureInfo.InvariantCulture, out datalogId);
                    if (!parsedAsLongNoThousandsOrDecimal)
                    {
                        throw new ArgumentException("Could not parse the position counter: " + positionCounterValue, positionCounterValue);
                    }

                    DataLogId = datalogId;
                    break;
                case PositionCounterStrategy.Timestamp:
                    DateTime positionCounterTimestampUtc;
                    var parsedAsDateTime = Utilities.TryParseISO8601Timestamp(positionCounterValue, out positionCounterTimestampUtc);
                    if (!parsedAsDateTime)
                    {
                        throw new ArgumentException("Could not parse the position counter: " + positionCounterValue, positionCounterValue);
                    }

                    TimestampUtc = positionCounterTimestampUtc;
                    break;
                    
                default:
                    throw new NotImplementedException("Unknown PositionCounterStrategy" + positionCounterStrategy);
            }
        }

        public PositionCounterStrategy PositionCounterStrategy { get; private set; }

        public string PositionCounterAsString
        {
            get
            {
                switch (PositionCounterStrategy)
                {
                    case PositionCounterStrategy.DatalogId:
                        return _dataLogId.ToString(CultureInfo.InvariantCulture);
                    case PositionCounterStrategy.Timestamp:
                        return Utilities.GetISO8601Timestamp(_timestampUtc, true, 3);
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public long DataLogId
        {
            get
            {
                return _dataLogId;
            }

            set
            {
                PositionCounterStrategy = PositionCounterStrategy.DatalogId;
                _dataLogId = value;
                // DateTime.MinValue.Ticks with Kind Utc marks the unused timestamp.
                _timestampUtc = new DateTime(DateTime.MinValue.Ticks, DateTimeKind.Utc);
            }
        }

        public DateTime TimestampUtc
        {
            get
            {
                return _timestampUtc;
            }

            set
            {
                PositionCounterStrategy = PositionCounterStrategy.Timestamp;
                _dataLogId = 0;
                // The ticks are kept as they are and only the Kind is relabelled, with no
                // conversion. A Local 10:00 value is stored as 10:00 UTC.
                _timestampUtc = new DateTime(value.Ticks, DateTimeKind.Utc);
            }
        }

        public int CompareTo(object obj)
        {
            var val = obj as PositionCounterValue;
            if (val == null)
            {
                // Null or any object that is not a PositionCounterValue sorts as -1.
                return -1;
            }

            return CompareTo(val);
        }

        public int CompareTo(PositionCounterValue positionCounterValue)
        {
            // Only this instance's strategy decides which field is compared. A timestamp-based
            // value has DataLogId 0, and an ID-based value has a MinValue timestamp.
            switch (PositionCounterStrategy)
            {
                case PositionCounterStrategy.DatalogId:
                    return DataLogId.CompareTo(positionCounterValue.DataLogId);
                case PositionCounterStrategy.Timestamp:
                    return TimestampUtc.CompareTo(positionCounterValue.TimestampUtc);
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
