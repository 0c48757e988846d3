// Stand-in for the provider engine's client library: a topic of a device with its sample period.
using System.Runtime.Serialization;

namespace Framework.Interfaces.DataSourceBus
{
    [DataContract]
    public class DsbTopicSamplePeriod
    {
        [DataMember]
        public long TopicId { get; set; }

        /// <summary>
        /// Seconds between samples; 0 when not known.
        /// </summary>
        [DataMember]
        public int TopicSamplePeriod { get; set; }
    }
}
