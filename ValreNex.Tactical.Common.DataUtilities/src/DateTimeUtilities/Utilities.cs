using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValreNex.Tactical.Common.DateTimeUtilities
{
    /// <summary>
    /// How many fractional digits of the seconds a timestamp text for the triple store carries.
    /// </summary>
    public enum TripleStoreFractionalSecondsStringConfiguration
    {
        /// <summary>
        /// Whole seconds only, e.g. "2020-01-02T03:04:05".
        /// </summary>
        NoFractionalSeconds,

        /// <summary>
        /// Seven digits, the full tick accuracy, e.g. "2020-01-02T03:04:05.1234567".
        /// </summary>
        SevenDigitFractionalSeconds
    }

    /// <summary>
    /// Date and time helpers: ISO 8601 text, whole seconds and their fractions kept apart (as the
    /// ION databases store them), time-zone biases and daylight-saving boundaries.
    /// </summary>
    public static class Utilities
    {
        private const int c_MaximumFractionalDigits = 7;

        /// <summary>
        /// Every form <see cref="TryParseISO8601TimestampFullAccuracy"/> accepts: "T" or a space
        /// between date and time, 0 to 7 fractional digits, an optional trailing "Z".
        /// </summary>
        private static readonly string[] s_ISO8601Formats =
            (from separator in new[] { "'T'", " " }
             from digits in Enumerable.Range(0, c_MaximumFractionalDigits + 1)
             from zulu in new[] { string.Empty, "'Z'" }
             select "yyyy-MM-dd" + separator + "HH:mm:ss" + (digits > 0 ? "." + new string('f', digits) : string.Empty) + zulu).ToArray();

        #region ISO 8601 text

        /// <summary>
        /// The timestamp as "yyyy-MM-ddTHH:mm:ss" followed by the given number (0 to 7) of
        /// fractional digits, which are cut off, not rounded.
        /// </summary>
        public static string GetISO8601Timestamp(DateTime timestamp, int numberOfFractionalDigits)
        {
            return GetISO8601Timestamp(timestamp, true, numberOfFractionalDigits);
        }

        /// <summary>
        /// The timestamp as ISO 8601 text, e.g. "2020-01-02T03:04:05.123" for three digits, or with
        /// a space instead of the "T" when <paramref name="useTSeparator"/> is false. The fractional
        /// digits (0 to 7) are cut off, not rounded; no zone designator is written.
        /// </summary>
        public static string GetISO8601Timestamp(DateTime timestamp, bool useTSeparator, int numberOfFractionalDigits)
        {
            if (numberOfFractionalDigits < 0 || numberOfFractionalDigits > c_MaximumFractionalDigits)
            {
                throw new ArgumentOutOfRangeException("numberOfFractionalDigits", numberOfFractionalDigits, "The number of fractional digits must be from 0 to 7.");
            }

            string format = "yyyy-MM-dd" + (useTSeparator ? "'T'" : " ") + "HH:mm:ss";
            if (numberOfFractionalDigits > 0)
            {
                format += "." + new string('f', numberOfFractionalDigits);
            }

            return timestamp.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string GetISO8601Timestamp(DateTime timestamp, bool useTSeparator, TripleStoreFractionalSecondsStringConfiguration fractionalSecondsConfiguration)
        {
            int digits = fractionalSecondsConfiguration == TripleStoreFractionalSecondsStringConfiguration.SevenDigitFractionalSeconds ? c_MaximumFractionalDigits : 0;
            return GetISO8601Timestamp(timestamp, useTSeparator, digits);
        }

        /// <summary>
        /// Reads ISO 8601 text as <see cref="GetISO8601Timestamp(DateTime, bool, int)"/> writes it
        /// (also with a trailing "Z") into a UTC DateTime, cut to whole milliseconds.
        /// </summary>
        public static bool TryParseISO8601Timestamp(string timestamp, out DateTime result)
        {
            if (!TryParseISO8601TimestampFullAccuracy(timestamp, out result))
            {
                return false;
            }

            result = new DateTime(result.Ticks - result.Ticks % TimeSpan.TicksPerMillisecond, result.Kind);
            return true;
        }

        /// <summary>
        /// Reads ISO 8601 text with up to seven fractional digits into a UTC DateTime, keeping
        /// every digit. Other text, null included, gives false.
        /// </summary>
        public static bool TryParseISO8601TimestampFullAccuracy(string timestamp, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(timestamp))
            {
                return false;
            }

            return DateTime.TryParseExact(timestamp.Trim(), s_ISO8601Formats, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result);
        }

        /// <summary>
        /// Reads a position counter that holds a timestamp (ISO 8601, full accuracy). On success
        /// the timestamp is set and true returned; otherwise it is left as it was.
        /// </summary>
        public static bool GetPositionCounterTimestamp(string positionCounter, ref DateTime timestamp)
        {
            DateTime parsed;
            if (!TryParseISO8601TimestampFullAccuracy(positionCounter, out parsed))
            {
                return false;
            }

            timestamp = parsed;
            return true;
        }

        #endregion

        #region Whole seconds and fractions

        /// <summary>
        /// The timestamp without its fraction of a second.
        /// </summary>
        public static DateTime GetDateTimeNoMilliseconds(DateTime timestamp)
        {
            return new DateTime(timestamp.Ticks - timestamp.Ticks % TimeSpan.TicksPerSecond, timestamp.Kind);
        }

        /// <summary>
        /// The fraction of a second of the timestamp, e.g. 0.25 for 12:00:05.250.
        /// </summary>
        public static double GetFractionalSecondsFromDateTime(DateTime timestamp)
        {
            return (double)(timestamp.Ticks % TimeSpan.TicksPerSecond) / TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Joins the whole seconds of <paramref name="timestampNoMilliseconds"/> and a fraction of a
        /// second (rounded to the nearest tick): 12:00:05 and 0.25 give 12:00:05.250.
        /// </summary>
        public static DateTime BuildDateTime(DateTime timestampNoMilliseconds, double fractionOfASecond)
        {
            return GetDateTimeNoMilliseconds(timestampNoMilliseconds).AddTicks((long)Math.Round(fractionOfASecond * TimeSpan.TicksPerSecond));
        }

        #endregion

        #region Time zones

        /// <summary>
        /// The time-zone bias in minutes as the ION databases keep it: UTC = local time + bias, so
        /// UTC-05:00 gives "300". Null gives null.
        /// </summary>
        public static string GetBias(IONTimeZoneBase timeZone)
        {
            if (timeZone == null)
            {
                return null;
            }

            return ((int)-timeZone.BaseUtcOffset.TotalMinutes).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The daylight bias in minutes as the ION databases keep it ("-60" for a zone that moves
        /// one hour ahead, "0" for none). With <paramref name="useCurrentDateForDstCalculation"/>
        /// it is the bias in force now (0 outside daylight time); otherwise that of this year's
        /// daylight period. Null gives null.
        /// </summary>
        public static string GetDSTBias(IONTimeZoneBase timeZone, bool useCurrentDateForDstCalculation)
        {
            if (timeZone == null)
            {
                return null;
            }

            DateTime nowLocal = timeZone.ToLocalTime(DateTime.UtcNow);
            TimeSpan delta = timeZone.GetDaylightChanges(nowLocal.Year).Delta;
            if (useCurrentDateForDstCalculation && !timeZone.IsDaylightSavingTime(nowLocal))
            {
                delta = TimeSpan.Zero;
            }

            return ((int)-delta.TotalMinutes).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets <paramref name="dstBiasHours"/> to the daylight shift of the zone in that year (1.0
        /// for one hour, 0 for none). False, with the hours left alone, for a null zone.
        /// </summary>
        public static bool GetDSTBias(IONTimeZoneBase timeZone, int year, ref double dstBiasHours)
        {
            if (timeZone == null)
            {
                return false;
            }

            dstBiasHours = timeZone.GetDaylightChanges(year).Delta.TotalHours;
            return true;
        }

        /// <summary>
        /// True when the source-local time lies within one hour (either side) of the start or the
        /// end of daylight time in its year, the span where local times are skipped or repeated.
        /// A null zone or a zone without daylight time gives false.
        /// </summary>
        public static bool IsTimestampWithinOneHourOfDSTBoundary(IONTimeZoneBase timeZone, DateTime timestampSourceLocal)
        {
            if (timeZone == null)
            {
                return false;
            }

            DaylightTime changes = timeZone.GetDaylightChanges(timestampSourceLocal.Year);
            if (changes.Delta == TimeSpan.Zero)
            {
                return false;
            }

            return IsWithinOneHour(timestampSourceLocal, changes.Start) || IsWithinOneHour(timestampSourceLocal, changes.End);
        }

        private static bool IsWithinOneHour(DateTime timestamp, DateTime boundary)
        {
            return boundary != DateTime.MinValue && Math.Abs((timestamp - boundary).Ticks) <= TimeSpan.TicksPerHour;
        }

        #endregion

        #region Cultures and formats

        /// <summary>
        /// Every culture of the machine, ordered by name (the invariant culture, named "", first).
        /// </summary>
        public static CultureInfo[] GetAllCultureInfo()
        {
            return CultureInfo.GetCultures(CultureTypes.AllCultures)
                .OrderBy(culture => culture.Name, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// Every date and time pattern of every culture, each once: the invariant culture's first,
        /// then the others in culture-name order.
        /// </summary>
        public static List<string> GetAllDateTimeFormatInfo()
        {
            var patterns = new List<string>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (CultureInfo culture in GetAllCultureInfo())
            {
                foreach (string pattern in culture.DateTimeFormat.GetAllDateTimePatterns())
                {
                    if (seen.Add(pattern))
                    {
                        patterns.Add(pattern);
                    }
                }
            }

            return patterns;
        }

        #endregion
    }
}
