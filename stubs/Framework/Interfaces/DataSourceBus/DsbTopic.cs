// Stand-in for the provider engine's client library: a topic known to the data source bus.
using System.Runtime.Serialization;

namespace Framework.Interfaces.DataSourceBus
{
    [DataContract]
    public class DsbTopic
    {
        [DataMember]
        public long TopicId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }
    }
}
