/*
 * A serializable pair of a device id and a topic id. The parameterless constructor leaves both ids
 * at zero.
 */
using System;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    [Serializable]
    public class DeviceTopic
    {
        public long DeviceId { get; set; }

        public long TopicId { get; set; }

        public DeviceTopic()
        {
        }

        public DeviceTopic(long deviceId, long topicId)
        {
            DeviceId = deviceId;
            TopicId = topicId;
        }
    }
}
