/*
 * Checks the shared date-time utilities: ISO 8601 formatting and parsing, splitting a timestamp
 * into whole seconds and a fraction, time-zone lookup and conversion, daylight-saving boundaries
 * and biases, and TimestampWrapper. The zone tests use New York in 2021, when daylight time ran
 * from 14 March to 7 November. Each expected hour follows from UTC−5 standard time and UTC−4
 * daylight time.
 */
using System;
using System.Globalization;
using ValreNex.Tactical.Common.DateTimeUtilities;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class DateTimeUtilitiesTests
    {
        /// <summary>
        /// An IANA zone id. GetTimeZone also takes "UTC", ION display names and an empty string, as
        /// the later tests show.
        /// </summary>
        private const string NewYork = "America/New_York";

        #region ISO 8601 text

        [Fact]
        public void ISO8601_SevenDigitsRoundTripEveryTick()
        {
            // 1234567 ticks is 0.1234567 s, so seven digits show every 100 ns tick and the parse
            // must return the same tick count.
            var timestamp = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc).AddTicks(1234567);
            string text = Utilities.GetISO8601Timestamp(timestamp, true, 7);
            DateTime parsed;

            Assert.Equal("2021-03-04T05:06:07.1234567", text);
            Assert.True(Utilities.TryParseISO8601TimestampFullAccuracy(text, out parsed));
            Assert.Equal(timestamp.Ticks, parsed.Ticks);
            // The text carries no zone designator, yet the full-accuracy parse gives UTC kind.
            Assert.Equal(DateTimeKind.Utc, parsed.Kind);
        }

        [Theory]
        [InlineData(true, 3, "2021-03-04T05:06:07.999")]
        [InlineData(false, 3, "2021-03-04 05:06:07.999")]
        [InlineData(true, 0, "2021-03-04T05:06:07")]
        public void ISO8601_CutsFractionalDigitsWithoutRounding(bool useTSeparator, int digits, string expected)
        {
            // 9999999 ticks is 0.9999999 s. Three digits cut this to .999 instead of rounding up
            // to 07:08.000, and zero digits leave 07.
            var timestamp = new DateTime(2021, 3, 4, 5, 6, 7).AddTicks(9999999);
            Assert.Equal(expected, Utilities.GetISO8601Timestamp(timestamp, useTSeparator, digits));
        }

        [Fact]
        public void ISO8601_TripleStoreConfigurationAndDigitRange()
        {
            var timestamp = new DateTime(2021, 3, 4, 5, 6, 7).AddTicks(5);
            // Five ticks vanish with no fractional seconds and show as .0000005 with seven digits.
            // Asking for 8 digits throws, one more than the seven decimal places a tick fills.
            Assert.Equal("2021-03-04T05:06:07", Utilities.GetISO8601Timestamp(timestamp, true, TripleStoreFractionalSecondsStringConfiguration.NoFractionalSeconds));
            Assert.Equal("2021-03-04T05:06:07.0000005", Utilities.GetISO8601Timestamp(timestamp, true, TripleStoreFractionalSecondsStringConfiguration.SevenDigitFractionalSeconds));
            Assert.Throws<ArgumentOutOfRangeException>(() => Utilities.GetISO8601Timestamp(timestamp, 8));
        }

        /// <summary>
        /// .1239 keeps only whole milliseconds, 0.123 s = 1230000 ticks. A space separator and a
        /// trailing Z are accepted. Eight fraction digits, month 13, a bare number and empty text
        /// are refused.
        /// </summary>
        [Theory]
        [InlineData("2021-03-04 05:06:07.1239", true, 1230000)]
        [InlineData("2021-03-04T05:06:07Z", true, 0)]
        [InlineData("2021-03-04T05:06:07.12345678", false, 0)]
        [InlineData("2021-13-04T05:06:07", false, 0)]
        [InlineData("12345", false, 0)]
        [InlineData("", false, 0)]
        public void TryParseISO8601Timestamp_KeepsWholeMilliseconds(string text, bool expected, long expectedFractionTicks)
        {
            DateTime parsed;
            Assert.Equal(expected, Utilities.TryParseISO8601Timestamp(text, out parsed));
            if (expected)
            {
                // DateTime equality compares ticks only, so the parsed Kind is not checked here.
                Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7).AddTicks(expectedFractionTicks), parsed);
            }
        }

        [Fact]
        public void GetPositionCounterTimestamp_LeavesTheTimestampAloneForOtherCounters()
        {
            DateTime timestamp = DateTime.MinValue;
            // "12345" is not a timestamp counter, so the call returns false and leaves the ref
            // value unchanged.
            Assert.False(Utilities.GetPositionCounterTimestamp("12345", ref timestamp));
            Assert.Equal(DateTime.MinValue, timestamp);

            // Unlike TryParseISO8601Timestamp, this keeps the single 100 ns tick.
            Assert.True(Utilities.GetPositionCounterTimestamp("2021-03-04T05:06:07.0000001", ref timestamp));
            Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7).AddTicks(1), timestamp);
        }

        #endregion

        #region Whole seconds and fractions

        [Fact]
        public void WholeSecondsAndFraction_SplitAndJoinAgain()
        {
            var timestamp = new DateTime(2021, 3, 4, 12, 0, 5, 250, DateTimeKind.Utc);
            DateTime wholeSeconds = Utilities.GetDateTimeNoMilliseconds(timestamp);
            double fraction = Utilities.GetFractionalSecondsFromDateTime(timestamp);

            Assert.Equal(new DateTime(2021, 3, 4, 12, 0, 5), wholeSeconds);
            Assert.Equal(DateTimeKind.Utc, wholeSeconds.Kind);
            // 250 ms is 0.25 s.
            Assert.Equal(0.25, fraction);
            Assert.Equal(timestamp, Utilities.BuildDateTime(wholeSeconds, fraction));
            // BuildDateTime replaces the 250 ms already in the timestamp instead of adding to it.
            // The float 0.1f, which is not exactly 0.1, still lands on 100 ms here.
            Assert.Equal(new DateTime(2021, 3, 4, 12, 0, 5, 100), Utilities.BuildDateTime(timestamp, 0.1f));
        }

        #endregion

        #region Time zones

        [Fact]
        public void GetTimeZone_ConvertsBothWaysAndTakesTheDaylightHourForRepeatedLocalTimes()
        {
            IONTimeZoneBase zone = IONTimeZoneBase.GetTimeZone(NewYork);

            // July noon EDT (UTC−4) is 16:00 UTC, and January 12:00 UTC is 07:00 EST (UTC−5).
            Assert.Equal(new DateTime(2021, 7, 1, 16, 0, 0), zone.ToUniversalTime(new DateTime(2021, 7, 1, 12, 0, 0)));
            Assert.Equal(new DateTime(2021, 1, 1, 7, 0, 0), zone.ToLocalTime(new DateTime(2021, 1, 1, 12, 0, 0)));
            // 01:30 on 7 November happens twice. 05:30 UTC means the first, daylight (UTC−4) one.
            Assert.Equal(new DateTime(2021, 11, 7, 5, 30, 0), zone.ToUniversalTime(new DateTime(2021, 11, 7, 1, 30, 0)));
            // The zone's ToString text fed back to GetTimeZone resolves to the same zone.
            Assert.Equal(zone.StandardName, IONTimeZoneBase.GetTimeZone(zone.ToString()).StandardName);
        }

        [Fact]
        public void GetDaylightChanges_FindsThePeriodAndTheBiases()
        {
            IONTimeZoneBase zone = IONTimeZoneBase.GetTimeZone(NewYork);
            DaylightTime changes = zone.GetDaylightChanges(2021);
            double hours = 0;

            // Both changes happen at 02:00 local time.
            Assert.Equal(new DateTime(2021, 3, 14, 2, 0, 0), changes.Start);
            Assert.Equal(new DateTime(2021, 11, 7, 2, 0, 0), changes.End);
            Assert.True(Utilities.GetDSTBias(zone, 2021, ref hours));
            Assert.Equal(1.0, hours);
            // Biases are in minutes, positive west of UTC: 5 h × 60 = 300. The daylight bias is
            // −60, and UTC has none.
            Assert.Equal("300", Utilities.GetBias(zone));
            Assert.Equal("-60", Utilities.GetDSTBias(zone, false));
            Assert.Equal("0", Utilities.GetDSTBias(IONTimeZoneBase.GetTimeZone("UTC"), false));
        }

        /// <summary>
        /// 01:30 on 7 November lies in the repeated hour, and 01:15 on 14 March is within the hour
        /// before the skipped 02:00. 03:30 on 7 November and a July noon are outside any boundary.
        /// A null zone gives false.
        /// </summary>
        [Theory]
        [InlineData(2021, 11, 7, 1, 30, true)]
        [InlineData(2021, 3, 14, 1, 15, true)]
        [InlineData(2021, 11, 7, 3, 30, false)]
        [InlineData(2021, 7, 1, 12, 0, false)]
        public void IsTimestampWithinOneHourOfDSTBoundary_MarksTheChangeOverHours(int year, int month, int day, int hour, int minute, bool expected)
        {
            var local = new DateTime(year, month, day, hour, minute, 0);
            Assert.Equal(expected, Utilities.IsTimestampWithinOneHourOfDSTBoundary(IONTimeZoneBase.GetTimeZone(NewYork), local));
            Assert.False(Utilities.IsTimestampWithinOneHourOfDSTBoundary(null, local));
        }

        [Fact]
        public void ObservesDaylightTime_TurnedOffOnOneZoneLeavesOtherLookupsAlone()
        {
            IONTimeZoneBase standardOnly = IONTimeZoneBase.GetTimeZone(NewYork);
            // Only this instance loses daylight time: July noon is then converted at UTC−5 to
            // 17:00, while a fresh lookup still gives 16:00.
            standardOnly.ObservesDaylightTime = false;
            var july = new DateTime(2021, 7, 1, 12, 0, 0);

            Assert.Equal(new DateTime(2021, 7, 1, 17, 0, 0), standardOnly.ToUniversalTime(july));
            Assert.False(Utilities.IsTimestampWithinOneHourOfDSTBoundary(standardOnly, new DateTime(2021, 11, 7, 1, 30, 0)));
            Assert.Equal(new DateTime(2021, 7, 1, 16, 0, 0), IONTimeZoneBase.GetTimeZone(NewYork).ToUniversalTime(july));
        }

        [Fact]
        public void GetTimeZone_FallsBackToTheOffsetOfAnIonDisplayName()
        {
            // Not a known id, so the zone is built from the (GMT+10:00) offset: January 12:00
            // local is 02:00 UTC. A name with no offset throws, and an empty name gives the
            // current ION zone.
            IONTimeZoneBase zone = IONTimeZoneBase.GetTimeZone("(GMT+10:00) Brisbane Somewhere");

            Assert.Equal("(GMT+10:00) Brisbane Somewhere", zone.Name);
            Assert.Equal("(UTC+10:00) Brisbane Somewhere", zone.AlternateDisplayName);
            Assert.Equal(new DateTime(2021, 1, 1, 2, 0, 0), zone.ToUniversalTime(new DateTime(2021, 1, 1, 12, 0, 0)));
            Assert.Equal(zone.StandardName, IONTimeZoneBase.GetTimeZone(zone.ToString()).StandardName);
            Assert.Throws<TimeZoneNotFoundException>(() => IONTimeZoneBase.GetTimeZone("Nowhere/Standard Time"));
            Assert.Equal(IONTimeZoneBase.CurrentIONTimeZone.StandardName, IONTimeZoneBase.GetTimeZone("").StandardName);
        }

        [Theory]
        [InlineData("(GMT-05:00) Eastern", true, false, "(UTC-05:00) Eastern")]
        [InlineData("(UTC) Coordinated", false, true, "(GMT) Coordinated")]
        [InlineData("Eastern", false, false, "Eastern")]
        [InlineData(null, false, false, null)]
        public void DisplayNamePrefixes_AreRecognisedAndSwapped(string displayName, bool isGmt, bool isUtc, string alternate)
        {
            // prefix is written only when a prefix matches, so "unchanged" survives the other
            // cases. GMT swaps to UTC and back, a name without a prefix is returned as it is, and
            // null gives null.
            string prefix = "unchanged";
            Assert.Equal(isGmt, IONTimeZoneBase.IsDisplayNamePrefixGMT(displayName, ref prefix));
            Assert.Equal(isUtc, IONTimeZoneBase.IsDisplayNamePrefixUTC(displayName, ref prefix));
            Assert.Equal(isGmt ? "(GMT" : isUtc ? "(UTC" : "unchanged", prefix);
            Assert.Equal(alternate, IONTimeZoneBase.GetAlternateDisplayName(displayName));
        }

        #endregion

        #region Timestamp wrapper

        [Fact]
        public void TimestampWrapper_ConvertsOnceAZoneIsAttached()
        {
            // With no zone attached, the ref overload reports failure through success, and the
            // parameterless overload throws.
            var wrapper = new TimestampWrapper(new DateTime(2021, 7, 1, 12, 0, 0), null, true, false);
            bool success = true;

            wrapper.GetTimestampUTC(ref success);
            Assert.False(success);
            Assert.Throws<InvalidOperationException>(() => wrapper.GetTimestampUTC());

            // Attaching New York converts July noon local to 16:00 UTC.
            wrapper.SetTimezoneAndConvertTimestamps(IONTimeZoneBase.GetTimeZone(NewYork));
            Assert.Equal(new DateTime(2021, 7, 1, 16, 0, 0), wrapper.GetTimestampUTC(ref success));
            Assert.True(success);
        }

        [Fact]
        public void TimestampWrapper_PrecisionLossCorrectionRoundsToMilliseconds()
        {
            // The float 0.12345f is not exactly 123.45 ms. With the fourth argument true the
            // wrapper rounds to 123 ms; with it false, the built value comes back as it is. With
            // the third argument false no zone is needed, unlike the wrapper in the previous test.
            DateTime noisy = Utilities.BuildDateTime(new DateTime(2021, 1, 1), 0.12345f);

            Assert.Equal(new DateTime(2021, 1, 1, 0, 0, 0, 123), new TimestampWrapper(noisy, null, false, true).GetTimestampUTC());
            Assert.Equal(noisy, new TimestampWrapper(noisy, null, false, false).GetTimestampUTC());
        }

        #endregion
    }
}
