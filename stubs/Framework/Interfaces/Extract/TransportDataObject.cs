// Stand-in for the provider engine's client library: the samples a data request returns.
using System.Collections.Generic;
using Framework.Interfaces.CommonDataStructures;

namespace Framework.Interfaces.Extract
{
    /// <summary>
    /// Samples grouped by device, then by topic, in the order they were added.
    /// </summary>
    public class TransportDataObject
    {
        private readonly Dictionary<long, DeviceDataCollection> _devices = new Dictionary<long, DeviceDataCollection>();

        public IEnumerable<DeviceDataCollection> Devices
        {
            get { return _devices.Values; }
        }

        public void AddRow(long deviceId, long topicId, Timestamp timestampUtc, double value, DataQuality quality)
        {
            DeviceDataCollection device;
            if (!_devices.TryGetValue(deviceId, out device))
            {
                device = new DeviceDataCollection(deviceId);
                _devices.Add(deviceId, device);
            }

            TopicDataCollection topic;
            if (!device.TopicDataDictionary.TryGetValue(topicId, out topic))
            {
                topic = new TopicDataCollection();
                device.TopicDataDictionary.Add(topicId, topic);
            }

            topic.Add(new TimeValuePair { TimestampUtc = timestampUtc, Value = value, Quality = quality });
        }
    }
}
