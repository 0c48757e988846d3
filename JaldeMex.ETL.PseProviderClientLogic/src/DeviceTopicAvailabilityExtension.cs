/*
 * Looks up a device's topics, and one topic's sample period, inside a DeviceTopicAvailability.
 * GetSamplePeriod calls GetDeviceTopic, which calls GetDeviceTopics. Each of the three throws
 * ArgumentNullException when the availability is null.
 */
using System;
using System.Linq;
using Framework.Interfaces.DataSourceBus;
using Framework.Interfaces.Extract;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    ///     Topic availability for a device.
    /// </summary>
    public static class DeviceTopicAvailabilityExtension
    {
        public static int GetSamplePeriod(this DeviceTopicAvailability sampleAvailability, long deviceId, long topicId)
        {
            if (sampleAvailability == null)
            {
                throw new ArgumentNullException("sampleAvailability");
            }

            DsbTopicSamplePeriod deviceTopic = GetDeviceTopic(sampleAvailability, deviceId, topicId);

            if (deviceTopic != null)
            {
                // A non-positive period falls back to 900 seconds. So a stored 0 or -5 returns
                // 900, while 60 returns 60.
                return deviceTopic.TopicSamplePeriod > 0 ? deviceTopic.TopicSamplePeriod : 900; // 15 minutes or 900 seconds is the Core default.
            }

            // Zero means the device or topic was not found, which callers can tell apart from the
            // 900 default.
            return 0;
        }

        public static DsbTopicSamplePeriod[] GetDeviceTopics(this DeviceTopicAvailability sampleAvailability, long deviceId)
        {
            if (sampleAvailability == null)
            {
                throw new ArgumentNullException("sampleAvailability");
            }

            // Any runs before FirstOrDefault because a missing device would otherwise give a
            // default pair with a null Value. A null TopicsPerDevice also yields the empty array.
            if (sampleAvailability.TopicsPerDevice != null && sampleAvailability.TopicsPerDevice.Any(x => x.Key.DeviceId == deviceId))
            {
                return sampleAvailability.TopicsPerDevice
                    .FirstOrDefault(x => x.Key.DeviceId == deviceId)
                    .Value;
            }

            return new DsbTopicSamplePeriod[0];
        }

        public static DsbTopicSamplePeriod GetDeviceTopic(this DeviceTopicAvailability sampleAvailability, long deviceId, long topicId)
        {
            if (sampleAvailability == null)
            {
                throw new ArgumentNullException("sampleAvailability");
            }

            // The empty array returned for an unknown device makes this return null rather than
            // throw. An unknown topic also gives null.
            return GetDeviceTopics(sampleAvailability, deviceId).FirstOrDefault(x => x.TopicId == topicId);
        }
    }
}
