/*
 * Tests the client's rules without any network: how stream ranges are built from a
 * device-to-topics map and a position-counter manager, and how sample periods and topics are read
 * from device topic availability. Counters, defined with the client tests, supplies position
 * counters keyed "device/topic", and T0 gives every counter a fixed base time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.DataSourceBus;
using Framework.Interfaces.Extract;
using JaldeMex.ETL.PseProviderClientLogic;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class ProviderClientRulesTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void StreamRangesRunFromEachPairsCounterToNow()
        {
            // Topic 7 is listed twice for device 5 and must yield one range, and device 6 has a
            // null topic list and is expected to be left out, so only key 5 survives.
            var topics = new Dictionary<long, List<long>> { { 5, new List<long> { 7, 8, 7 } }, { 6, null } };
            var counters = new Counters(new Dictionary<string, DateTime> { { "5/7", T0 }, { "5/8", T0.AddHours(1) } });

            // The time is taken before the call so the range end, set to the current time inside
            // the call, can be bounded on both sides.
            DateTime before = DateTime.UtcNow;
            IDictionary<long, Dictionary<long, StreamRange>> ranges = StreamRangeUtilities.GetStreamRangeInfoDictionary(topics, counters);

            Assert.Equal(new long[] { 5 }, ranges.Keys);
            Assert.Equal(new long[] { 7, 8 }, ranges[5].Keys);
            StreamRange range = ranges[5][8];
            // Boxing the three fields into one array checks them in a single assertion; the start
            // must equal the 5/8 counter, T0 plus one hour, not the 5/7 one.
            Assert.Equal(new object[] { 5L, 8L, T0.AddHours(1) }, new object[] { range.LogicalDeviceId, range.TopicId, range.StartTime.ToDateTime() });
            Assert.InRange(range.EndTime.ToDateTime(), before, DateTime.UtcNow);
        }

        [Fact]
        public void StreamRangesFailWhenAPairHasNoCounter()
        {
            var topics = new Dictionary<long, List<long>> { { 5, new List<long> { 7, 9 } } };
            // Pair 5/9 has no counter, so the whole call throws and the message names topic 9.
            var ex = Assert.Throws<ApplicationException>(() => StreamRangeUtilities.GetStreamRangeInfoDictionary(topics, new Counters(new Dictionary<string, DateTime> { { "5/7", T0 } })));
            Assert.Contains("topic ID 9", ex.Message);
        }

        /// <summary>
        /// The three cases are no topics with a valid manager, topics with no manager, and topics
        /// with a manager whose IsValid is false (isValid is !withTopics); each must give an empty
        /// result.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void NoStreamRangesWithoutTopicsOrAValidCounterManager(bool withTopics, bool withManager)
        {
            var topics = withTopics ? new Dictionary<long, List<long>> { { 5, new List<long> { 7 } } } : null;
            var counters = withManager ? new Counters(new Dictionary<string, DateTime> { { "5/7", T0 } }, isValid: !withTopics) : null;
            Assert.Empty(StreamRangeUtilities.GetStreamRangeInfoDictionary(topics, counters));
        }

        /// <summary>
        /// Topic 7 is declared with 300 and again with 60, and the first is expected to win; topic
        /// 8 is declared with 0 and is expected at 900; topics 10 and 11 and device 6 are not in
        /// the first entry and give 0.
        /// </summary>
        [Theory]
        [InlineData(5, 7, 300)]
        [InlineData(5, 8, 900)]
        [InlineData(5, 10, 0)]
        [InlineData(6, 7, 0)]
        [InlineData(5, 11, 0)]
        public void SamplePeriodTellsAbsentFromDefault(long deviceId, long topicId, int expected)
        {
            var availability = new DeviceTopicAvailability
            {
                TopicsPerDevice = new Dictionary<DsbDevice, DsbTopicSamplePeriod[]>
                {
                    { new DsbDevice { DeviceId = 5 }, new[] { Period(7, 300), Period(8, 0), Period(7, 60) } },
                    // A second entry for the same device is never read.
                    { new DsbDevice { DeviceId = 5 }, new[] { Period(11, 60) } },
                }
            };

            Assert.Equal(expected, availability.GetSamplePeriod(deviceId, topicId));
        }

        [Fact]
        public void AvailabilityWithoutDevicesHasNoTopics()
        {
            Assert.Empty(new DeviceTopicAvailability().GetDeviceTopics(5));
            // A null availability must throw ArgumentNullException rather than
            // NullReferenceException, so GetSamplePeriod checks its receiver.
            Assert.Throws<ArgumentNullException>(() => ((DeviceTopicAvailability)null).GetSamplePeriod(5, 7));
        }

        private static DsbTopicSamplePeriod Period(long topicId, int seconds)
        {
            return new DsbTopicSamplePeriod { TopicId = topicId, TopicSamplePeriod = seconds };
        }
    }
}
