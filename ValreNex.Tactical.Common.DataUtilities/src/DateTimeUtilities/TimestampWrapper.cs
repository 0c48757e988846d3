using System;
using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DateTimeUtilities
{
    /// <summary>
    /// One moment known as UTC, as source-local time, or as both. With a time zone the missing
    /// form is converted from the known one. With precision-loss correction enabled the times
    /// handed out are rounded to the nearest millisecond, which removes the noise that fractions of
    /// a second stored as single-precision floats leave behind (0.123f is 0.12300000339...).
    /// </summary>
    public class TimestampWrapper
    {
        private DateTime? m_TimestampUTC;
        private DateTime? m_TimestampSourceLocal;
        private IONTimeZoneBase m_TimeZone;
        private readonly bool m_IsDateTimePrecisionLossCorrectionEnabled;

        /// <param name="timestamp">The moment, in source-local time or UTC as <paramref name="isSourceLocal"/> says.</param>
        /// <param name="timeZone">The source's time zone; null when unknown.</param>
        /// <param name="isSourceLocal">True if <paramref name="timestamp"/> is source-local time, false if UTC.</param>
        /// <param name="isDateTimePrecisionLossCorrectionEnabled">True to round the times handed out to milliseconds.</param>
        public TimestampWrapper(DateTime timestamp, IONTimeZoneBase timeZone, bool isSourceLocal, bool isDateTimePrecisionLossCorrectionEnabled)
        {
            if (isSourceLocal)
            {
                m_TimestampSourceLocal = timestamp;
            }
            else
            {
                m_TimestampUTC = timestamp;
            }

            m_IsDateTimePrecisionLossCorrectionEnabled = isDateTimePrecisionLossCorrectionEnabled;
            SetTimezoneAndConvertTimestamps(timeZone);
        }

        /// <summary>
        /// Attaches the time zone and fills in the form that is missing from the known one. With a
        /// null zone nothing is converted.
        /// </summary>
        public void SetTimezoneAndConvertTimestamps(IONTimeZoneBase timeZone)
        {
            m_TimeZone = timeZone;
            if (m_TimeZone == null)
            {
                return;
            }

            if (m_TimestampSourceLocal.HasValue && !m_TimestampUTC.HasValue)
            {
                m_TimestampUTC = m_TimeZone.ToUniversalTime(DateTime.SpecifyKind(m_TimestampSourceLocal.Value, DateTimeKind.Unspecified));
            }
            else if (m_TimestampUTC.HasValue && !m_TimestampSourceLocal.HasValue)
            {
                m_TimestampSourceLocal = m_TimeZone.ToLocalTime(DateTime.SpecifyKind(m_TimestampUTC.Value, DateTimeKind.Utc));
            }
        }

        /// <summary>
        /// The UTC time. <paramref name="success"/> is false, and MinValue returned, when only the
        /// source-local time is known and no time zone is attached.
        /// </summary>
        public DateTime GetTimestampUTC(ref bool success)
        {
            return GetTimestamp(m_TimestampUTC, ref success);
        }

        /// <exception cref="InvalidOperationException">The UTC time cannot be determined.</exception>
        public DateTime GetTimestampUTC()
        {
            bool success = false;
            DateTime timestamp = GetTimestampUTC(ref success);
            return ThrowIfFailed(timestamp, success, "UTC");
        }

        /// <summary>
        /// The source-local time. <paramref name="success"/> is false, and MinValue returned, when
        /// only the UTC time is known and no time zone is attached.
        /// </summary>
        public DateTime GetTimestampSourceLocal(ref bool success)
        {
            return GetTimestamp(m_TimestampSourceLocal, ref success);
        }

        /// <exception cref="InvalidOperationException">The source-local time cannot be determined.</exception>
        public DateTime GetTimestampSourceLocal()
        {
            bool success = false;
            DateTime timestamp = GetTimestampSourceLocal(ref success);
            return ThrowIfFailed(timestamp, success, "source-local");
        }

        private DateTime GetTimestamp(DateTime? timestamp, ref bool success)
        {
            success = timestamp.HasValue;
            if (!success)
            {
                return DateTime.MinValue;
            }

            DateTime value = timestamp.Value;
            if (m_IsDateTimePrecisionLossCorrectionEnabled)
            {
                long halfMillisecond = TimeSpan.TicksPerMillisecond / 2;
                long roundedTicks = (value.Ticks + halfMillisecond) / TimeSpan.TicksPerMillisecond * TimeSpan.TicksPerMillisecond;
                if (roundedTicks <= DateTime.MaxValue.Ticks)
                {
                    value = new DateTime(roundedTicks, value.Kind);
                }
            }

            return value;
        }

        private static DateTime ThrowIfFailed(DateTime timestamp, bool success, string form)
        {
            if (!success)
            {
                throw new InvalidOperationException("The " + form + " time cannot be determined because the timestamp has no time zone.");
            }

            return timestamp;
        }
    }

    /// <summary>
    /// A value that carries timestamps of its own (e.g. in source-local time) which are converted
    /// once the time zone of the source is known.
    /// </summary>
    public interface IConvertibleTimestampManager
    {
        /// <summary>
        /// The timestamps to convert, by name.
        /// </summary>
        IDictionary<string, TimestampWrapper> TimestampsToConvert { get; }
    }
}
