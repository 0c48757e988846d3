// Stand-in for the provider engine's client library: which topics each device has samples of.
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Interfaces.DataSourceBus;

namespace Framework.Interfaces.Extract
{
    /// <summary>
    /// The answer of the sample availability provider: the topics (with their sample periods) of
    /// each device, and the names of all topics.
    /// </summary>
    [DataContract]
    public class DeviceTopicAvailability
    {
        [DataMember]
        public Dictionary<DsbDevice, DsbTopicSamplePeriod[]> TopicsPerDevice { get; set; }

        [DataMember]
        public DsbTopic[] Topics { get; set; }
    }
}
