// Stand-in for the provider engine's client library: a UTC point in time as DateTime ticks.
using System;
using System.Runtime.Serialization;

namespace Framework.Interfaces.CommonDataStructures
{
    /// <summary>
    /// A point in time kept as the ticks of a UTC DateTime.
    /// </summary>
    [DataContract]
    public class Timestamp
    {
        public Timestamp(long ticks)
        {
            Ticks = ticks;
        }

        public Timestamp(DateTime value)
            : this(value.Ticks)
        {
        }

        [DataMember]
        public long Ticks { get; set; }

        public DateTime ToDateTime()
        {
            return new DateTime(Ticks, DateTimeKind.Utc);
        }
    }
}
