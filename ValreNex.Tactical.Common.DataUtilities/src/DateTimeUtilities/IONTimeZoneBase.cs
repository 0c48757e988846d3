using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValreNex.Tactical.Common.DateTimeUtilities
{
    /// <summary>
    /// A time zone as the ETL jobs and the ION databases name it, built on a <see cref="TimeZoneInfo"/>.
    /// Zones are found by system id (Windows ids on Windows, IANA ids under Mono on Linux), by
    /// standard, daylight or display name, or by an ION display name such as
    /// "(UTC-05:00) Eastern Time (US &amp; Canada)". A display name that matches no zone of the
    /// machine falls back to a fixed zone with the offset the name carries.
    /// </summary>
    public class IONTimeZoneBase : TimeZone
    {
        private const string c_PrefixGMT = "(GMT";
        private const string c_PrefixUTC = "(UTC";

        /// <summary>
        /// Matches the offset part of a display name: "(UTC-05:00)", "(GMT+10:00)", "(UTC)".
        /// </summary>
        private static readonly Regex s_DisplayNameOffsetPattern =
            new Regex(@"^\((?:UTC|GMT)(?:([+-])(\d{1,2}):(\d{2}))?\)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Names already looked up, with the zone and display name found for each.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<TimeZoneInfo, string>> s_TimeZonesByName =
            new Dictionary<string, KeyValuePair<TimeZoneInfo, string>>(StringComparer.OrdinalIgnoreCase);

        private readonly TimeZoneInfo m_TimeZoneInfo;
        private readonly string m_Name;
        private readonly Dictionary<int, DaylightTime> m_DaylightChangesByYear = new Dictionary<int, DaylightTime>();

        /// <summary>
        /// Wraps a system or custom time zone. <paramref name="name"/> is the display name kept for
        /// the ION databases; null builds one from the offset and the zone id.
        /// </summary>
        protected IONTimeZoneBase(TimeZoneInfo timeZoneInfo, string name)
        {
            if (timeZoneInfo == null)
            {
                throw new ArgumentNullException("timeZoneInfo");
            }

            m_TimeZoneInfo = timeZoneInfo;
            m_Name = name ?? BuildDisplayName(timeZoneInfo);
            ObservesDaylightTime = true;
        }

        #region Static members

        /// <summary>
        /// The time zone of this machine.
        /// </summary>
        public static IONTimeZoneBase CurrentIONTimeZone
        {
            get
            {
                TimeZoneInfo local = TimeZoneInfo.Local;
                lock (s_TimeZonesByName)
                {
                    s_TimeZonesByName[local.Id] = new KeyValuePair<TimeZoneInfo, string>(local, null);
                }

                return new IONTimeZoneBase(local, null);
            }
        }

        /// <summary>
        /// The time zone of this machine; hides <see cref="TimeZone.CurrentTimeZone"/> so that its
        /// <see cref="StandardName"/> is one that <see cref="GetTimeZone"/> finds again.
        /// </summary>
        public static new IONTimeZoneBase CurrentTimeZone
        {
            get
            {
                return CurrentIONTimeZone;
            }
        }

        /// <summary>
        /// Finds a time zone by id, standard name, daylight name or display name (with either the
        /// "(GMT" or the "(UTC" prefix). A null or empty name gives the machine's zone. Each call
        /// returns a new object, so changing <see cref="ObservesDaylightTime"/> on one affects no
        /// other caller.
        /// </summary>
        /// <exception cref="TimeZoneNotFoundException">No zone has that name and the name carries no offset.</exception>
        public static IONTimeZoneBase GetTimeZone(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return CurrentIONTimeZone;
            }

            string trimmedName = name.Trim();
            KeyValuePair<TimeZoneInfo, string> known;
            lock (s_TimeZonesByName)
            {
                if (s_TimeZonesByName.TryGetValue(trimmedName, out known))
                {
                    return new IONTimeZoneBase(known.Key, known.Value);
                }
            }

            IONTimeZoneBase found = FindSystemTimeZone(trimmedName) ?? CreateFromDisplayName(trimmedName);
            if (found == null)
            {
                throw new TimeZoneNotFoundException(string.Format(CultureInfo.InvariantCulture, "The time zone '{0}' was not found.", name));
            }

            lock (s_TimeZonesByName)
            {
                s_TimeZonesByName[trimmedName] = new KeyValuePair<TimeZoneInfo, string>(found.m_TimeZoneInfo, found.m_Name);
            }

            return found;
        }

        /// <summary>
        /// All time zones of this machine, ordered by offset and then by name. The machine's own zone is
        /// always among them (Mono's list holds only the geographic zones, so "Etc/UTC" would be missing).
        /// </summary>
        public static IONTimeZoneBase[] GetSystemTimeZones()
        {
            var zones = TimeZoneInfo.GetSystemTimeZones();
            return zones.Concat(zones.Any(zone => zone.Id == TimeZoneInfo.Local.Id) ? new TimeZoneInfo[0] : new[] { TimeZoneInfo.Local })
                .OrderBy(zone => zone.BaseUtcOffset)
                .ThenBy(zone => zone.Id, StringComparer.Ordinal)
                .Select(zone => new IONTimeZoneBase(zone, null))
                .ToArray();
        }

        public static bool IsDisplayNamePrefixGMT(string displayName)
        {
            string prefix = null;
            return IsDisplayNamePrefixGMT(displayName, ref prefix);
        }

        /// <summary>
        /// True when the display name starts with "(GMT"; the prefix is then returned in
        /// <paramref name="prefix"/>, which is left alone otherwise.
        /// </summary>
        public static bool IsDisplayNamePrefixGMT(string displayName, ref string prefix)
        {
            return HasPrefix(displayName, c_PrefixGMT, ref prefix);
        }

        public static bool IsDisplayNamePrefixUTC(string displayName)
        {
            string prefix = null;
            return IsDisplayNamePrefixUTC(displayName, ref prefix);
        }

        /// <summary>
        /// True when the display name starts with "(UTC"; the prefix is then returned in
        /// <paramref name="prefix"/>, which is left alone otherwise.
        /// </summary>
        public static bool IsDisplayNamePrefixUTC(string displayName, ref string prefix)
        {
            return HasPrefix(displayName, c_PrefixUTC, ref prefix);
        }

        /// <summary>
        /// The same display name with the other prefix: "(GMT-05:00) Eastern" gives
        /// "(UTC-05:00) Eastern" and back. A name with neither prefix is returned as it is.
        /// </summary>
        public static string GetAlternateDisplayName(string displayName)
        {
            if (IsDisplayNamePrefixGMT(displayName))
            {
                return c_PrefixUTC + displayName.Substring(c_PrefixGMT.Length);
            }

            if (IsDisplayNamePrefixUTC(displayName))
            {
                return c_PrefixGMT + displayName.Substring(c_PrefixUTC.Length);
            }

            return displayName;
        }

        #endregion

        #region Instance members

        /// <summary>
        /// The name that identifies the zone in job and mapping files: the system zone id, which on
        /// Windows is the zone's standard name. <see cref="GetTimeZone"/> finds the zone by it.
        /// </summary>
        public override string StandardName
        {
            get
            {
                return m_TimeZoneInfo.Id;
            }
        }

        public override string DaylightName
        {
            get
            {
                return m_TimeZoneInfo.DaylightName;
            }
        }

        /// <summary>
        /// True (the default) to follow the zone's daylight-saving rules; false to keep standard
        /// time all year.
        /// </summary>
        public bool ObservesDaylightTime { get; set; }

        /// <summary>
        /// The display name as the ION databases keep it, starting with "(UTC" or "(GMT".
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// The offset of standard time from UTC.
        /// </summary>
        internal TimeSpan BaseUtcOffset
        {
            get
            {
                return m_TimeZoneInfo.BaseUtcOffset;
            }
        }

        /// <summary>
        /// <see cref="Name"/> with the other of the "(GMT" and "(UTC" prefixes.
        /// </summary>
        public string AlternateDisplayName
        {
            get
            {
                return GetAlternateDisplayName(m_Name);
            }
        }

        /// <summary>
        /// Offset from UTC. A UTC time gives the offset at that instant; any other time is read as
        /// local time of this zone, and a local time that occurs twice (the hour when daylight time
        /// ends) counts as daylight time, its first occurrence.
        /// </summary>
        public override TimeSpan GetUtcOffset(DateTime time)
        {
            if (!ObservesDaylightTime)
            {
                return m_TimeZoneInfo.BaseUtcOffset;
            }

            if (time.Kind == DateTimeKind.Utc)
            {
                return m_TimeZoneInfo.GetUtcOffset(time);
            }

            DateTime localTime = DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
            if (m_TimeZoneInfo.IsAmbiguousTime(localTime))
            {
                return m_TimeZoneInfo.GetAmbiguousTimeOffsets(localTime).Max();
            }

            return m_TimeZoneInfo.GetUtcOffset(localTime);
        }

        /// <summary>
        /// Converts a UTC time (any Kind but Local is read as UTC) to the local time of this zone.
        /// </summary>
        public override DateTime ToLocalTime(DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
            {
                time = time.ToUniversalTime();
            }

            DateTime utc = DateTime.SpecifyKind(time, DateTimeKind.Utc);
            return DateTime.SpecifyKind(SafeAdd(utc, GetUtcOffset(utc)), DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Converts a local time of this zone to UTC; a UTC time is returned as it is.
        /// </summary>
        public override DateTime ToUniversalTime(DateTime time)
        {
            if (time.Kind == DateTimeKind.Utc)
            {
                return time;
            }

            return DateTime.SpecifyKind(SafeAdd(time, GetUtcOffset(time).Negate()), DateTimeKind.Utc);
        }

        /// <summary>
        /// The daylight period of the year in local time: Start in standard time, End in daylight
        /// time, as <see cref="TimeZone"/> defines it. A year without daylight time gives
        /// MinValue for both and a zero delta, as does a zone that does not observe daylight time.
        /// </summary>
        public override DaylightTime GetDaylightChanges(int year)
        {
            if (!ObservesDaylightTime)
            {
                return new DaylightTime(DateTime.MinValue, DateTime.MinValue, TimeSpan.Zero);
            }

            lock (m_DaylightChangesByYear)
            {
                DaylightTime changes;
                if (!m_DaylightChangesByYear.TryGetValue(year, out changes))
                {
                    changes = FindDaylightChanges(year);
                    m_DaylightChangesByYear.Add(year, changes);
                }

                return changes;
            }
        }

        /// <summary>
        /// The <see cref="StandardName"/>, so that the text finds the zone again.
        /// </summary>
        public override string ToString()
        {
            return StandardName;
        }

        #endregion

        #region Private helpers

        private static IONTimeZoneBase FindSystemTimeZone(string name)
        {
            try
            {
                return new IONTimeZoneBase(TimeZoneInfo.FindSystemTimeZoneById(name), null);
            }
            catch (Exception lookupError) when (lookupError is TimeZoneNotFoundException || lookupError is InvalidTimeZoneException
                || lookupError is System.Security.SecurityException || lookupError is ArgumentException)
            {
                // Not an id of this machine (Mono reports folder names and other files this way
                // too); the names are searched next.
            }

            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
            {
                string displayName = BuildDisplayName(zone);
                if (IsSameName(name, zone.Id) || IsSameName(name, zone.StandardName) || IsSameName(name, zone.DaylightName)
                    || IsSameName(name, zone.DisplayName) || IsSameName(name, displayName) || IsSameName(name, GetAlternateDisplayName(displayName)))
                {
                    return new IONTimeZoneBase(zone, IsDisplayNamePrefixGMT(name) || IsDisplayNamePrefixUTC(name) ? name : null);
                }
            }

            return null;
        }

        /// <summary>
        /// A fixed zone for a display name that carries its offset, e.g. "(GMT+10:00) Brisbane";
        /// null when the name carries none.
        /// </summary>
        private static IONTimeZoneBase CreateFromDisplayName(string displayName)
        {
            Match match = s_DisplayNameOffsetPattern.Match(displayName);
            if (!match.Success)
            {
                return null;
            }

            TimeSpan offset = TimeSpan.Zero;
            if (match.Groups[1].Success)
            {
                offset = new TimeSpan(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture), 0);
                if (match.Groups[1].Value == "-")
                {
                    offset = offset.Negate();
                }
            }

            TimeZoneInfo zone = TimeZoneInfo.CreateCustomTimeZone(displayName, offset, displayName, displayName);
            return new IONTimeZoneBase(zone, displayName);
        }

        private static string BuildDisplayName(TimeZoneInfo zone)
        {
            if (IsDisplayNamePrefixUTC(zone.DisplayName) || IsDisplayNamePrefixGMT(zone.DisplayName))
            {
                return zone.DisplayName;
            }

            TimeSpan offset = zone.BaseUtcOffset;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2:hh\\:mm}) {3}",
                c_PrefixUTC, offset < TimeSpan.Zero ? "-" : "+", offset, zone.Id);
        }

        private static bool HasPrefix(string displayName, string expectedPrefix, ref string prefix)
        {
            if (displayName != null && displayName.StartsWith(expectedPrefix, StringComparison.OrdinalIgnoreCase))
            {
                prefix = expectedPrefix;
                return true;
            }

            return false;
        }

        private static bool IsSameName(string name, string candidate)
        {
            return string.Equals(name, candidate, StringComparison.OrdinalIgnoreCase);
        }

        private static DateTime SafeAdd(DateTime time, TimeSpan offset)
        {
            long ticks = time.Ticks + offset.Ticks;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return time;
            }

            return new DateTime(ticks, time.Kind);
        }

        /// <summary>
        /// Finds the instants in the year where the offset changes (day by day, then to the minute)
        /// and turns the rise into Start and the fall into End.
        /// </summary>
        private DaylightTime FindDaylightChanges(int year)
        {
            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            TimeSpan delta = TimeSpan.Zero;

            if (year > DateTime.MinValue.Year && year < DateTime.MaxValue.Year)
            {
                DateTime previousDay = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime lastDay = previousDay.AddYears(1);
                TimeSpan previousOffset = m_TimeZoneInfo.GetUtcOffset(previousDay);
                for (DateTime day = previousDay.AddDays(1); day <= lastDay; day = day.AddDays(1))
                {
                    TimeSpan offset = m_TimeZoneInfo.GetUtcOffset(day);
                    if (offset != previousOffset)
                    {
                        DateTime changeUtc = FindChangeInstant(previousDay, day, previousOffset);
                        DateTime changeLocal = DateTime.SpecifyKind(changeUtc + previousOffset, DateTimeKind.Unspecified);
                        if (offset > previousOffset)
                        {
                            start = changeLocal;
                        }
                        else
                        {
                            end = changeLocal;
                        }

                        delta = (offset - previousOffset).Duration();
                        previousOffset = offset;
                    }

                    previousDay = day;
                }
            }

            return new DaylightTime(start, end, delta);
        }

        private DateTime FindChangeInstant(DateTime before, DateTime after, TimeSpan offsetBefore)
        {
            while (after - before > TimeSpan.FromMinutes(1))
            {
                DateTime middle = before.AddTicks((after - before).Ticks / 2);
                if (m_TimeZoneInfo.GetUtcOffset(middle) == offsetBefore)
                {
                    before = middle;
                }
                else
                {
                    after = middle;
                }
            }

            return new DateTime(after.Ticks - after.Ticks % TimeSpan.TicksPerMinute, DateTimeKind.Utc);
        }

        #endregion
    }
}
