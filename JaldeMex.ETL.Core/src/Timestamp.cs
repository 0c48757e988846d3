/*
 * Keeps one instant as a UTC time and a source-local time, tied together by a time zone, with
 * DateTime.MinValue marking a side as unset. Constructors that are given a zone fill both sides at
 * once. The two-argument constructor sets only one side, and assigning Timezone afterwards derives
 * the missing side from the other. IsComplete reports whether both sides are set. For XML, the
 * zone travels as a string through TimeZoneXml, while the Timezone property is ignored.
 */
using System;
using System.Xml.Serialization;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core
{

    /// <summary>
    /// represents an ETL timestamp
    /// </summary>
    public class Timestamp
    {
        private DateTime timestampUTC;
        private DateTime timestampSourceLocal;
        private IONTimeZoneBase timezone;

        public bool IsComplete
        {
            get
            {
                // MinValue is the "not set" marker, so a genuine timestamp equal to
                // DateTime.MinValue would count as missing.
                return ((TimestampUTC != DateTime.MinValue) && (TimestampSourceLocal != DateTime.MinValue));
            }
        }


        /// <summary>
        /// The timestamp that corrisponds the UTC time.
        /// </summary>
        [XmlElement("TimestampUTC")]
        public DateTime TimestampUTC
        {
            get { return timestampUTC; }
            set { timestampUTC = value; }
        }

        /// <summary>
        /// The timestamp's local time wrt the source.
        /// </summary>
        [XmlElement("TimestampSourceLocal")]
        public DateTime TimestampSourceLocal
        {
            get { return timestampSourceLocal; }
            set { timestampSourceLocal = value; }
        }

        /// <summary>
        /// The timezone object for calculating all time.
        /// </summary>
        [XmlIgnore]
        public IONTimeZoneBase Timezone
        {
            get { return timezone; }
            set 
            { 
                timezone = value;

                // Only a missing side is derived. Example: new Timestamp(t, false) followed by
                // Timezone = z sets the local time to z.ToLocalTime(t). When both sides are set,
                // or neither is, nothing is recalculated.
                if ((timestampSourceLocal == DateTime.MinValue) && (timestampUTC != DateTime.MinValue))
                {
                    timestampSourceLocal = timezone.ToLocalTime(timestampUTC);
                }
                else if ((timestampUTC == DateTime.MinValue) && (timestampSourceLocal != DateTime.MinValue))
                {
                    timestampUTC = timezone.ToUniversalTime(timestampSourceLocal);
                }
            }
        }

#region xml serialization

        [XmlElement("Timezone")]
        public string TimeZoneXml
        {
            get { return timezone.ToString(); }
            // This sets the field directly, bypassing the Timezone setter, so a missing side is
            // not derived when the zone is set here.
            set {  timezone = IONTimeZoneBase.GetTimeZone(value); }
        }

#endregion //xml serialization

        /// <summary>
        /// instantiate new Timestamp for the specified time
        /// </summary>
        /// <param name="isSourceLocal">true if the time is the source's local time, otherwise UTC</param>
        public Timestamp(DateTime time, bool isSourceLocal)
        {
            // The other side stays MinValue, so IsComplete is false until Timezone is assigned.
            if (isSourceLocal)
            {
                this.timestampSourceLocal = time;
                this.timestampUTC = DateTime.MinValue;
            }
            else
            {
                this.timestampUTC = time;
                this.timestampSourceLocal = DateTime.MinValue;
            }
        }

        public Timestamp(DateTime time, IONTimeZoneBase timeZone, bool isSourceLocal)
        {
            this.timezone = timeZone;

            if (isSourceLocal)
            {
                this.timestampSourceLocal = time;
                this.timestampUTC = timeZone.ToUniversalTime(timestampSourceLocal);
            }
            else
            {
                this.timestampUTC = time;
                this.timestampSourceLocal = timeZone.ToLocalTime(timestampUTC);
            }
        }

        /// <summary>
        /// The two times are stored as given, with no check that they agree under the zone.
        /// </summary>
        public Timestamp(DateTime UTC, DateTime sourceLocal, IONTimeZoneBase timeZone)
        {
            this.timestampUTC = UTC;
            this.timestampSourceLocal = sourceLocal;
            this.timezone = timeZone;
        }

        public Timestamp()
        {
            this.timestampUTC = DateTime.MinValue;
            this.timestampSourceLocal = DateTime.MinValue;
            this.timezone = null;
        }

        public Timestamp(Timestamp copy)
        {
            this.timestampUTC = copy.timestampUTC;
            this.timestampSourceLocal = copy.timestampSourceLocal;
            this.timezone = copy.timezone;
        }
    }
}
