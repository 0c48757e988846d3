// Stand-in for the provider engine's client library: the time window asked for one device and topic.
using System.Runtime.Serialization;

namespace Framework.Interfaces.CommonDataStructures
{
    /// <summary>
    /// Asks for the samples of one topic of one device from StartTime (inclusive) to EndTime
    /// (exclusive).
    /// </summary>
    [DataContract]
    public class StreamRange
    {
        [DataMember]
        public long LogicalDeviceId { get; set; }

        [DataMember]
        public long TopicId { get; set; }

        [DataMember]
        public Timestamp StartTime { get; set; }

        [DataMember]
        public Timestamp EndTime { get; set; }
    }
}
