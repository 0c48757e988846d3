// Stand-in for the provider engine's client library: the samples of one device, by topic id.
using System.Collections.Generic;

namespace Framework.Interfaces.Extract
{
    public class DeviceDataCollection
    {
        public DeviceDataCollection(long logicalDeviceId)
        {
            LogicalDeviceId = logicalDeviceId;
            TopicDataDictionary = new Dictionary<long, TopicDataCollection>();
        }

        public long LogicalDeviceId { get; private set; }

        public IDictionary<long, TopicDataCollection> TopicDataDictionary { get; private set; }
    }
}
