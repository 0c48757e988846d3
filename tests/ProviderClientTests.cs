/*
 * Runs the provider client against a provider engine server opened in-process on a free loopback
 * port and fed from a temporary CSV file. xUnit builds a new instance for each test, so each test
 * gets its own file, written in the constructor and deleted in Dispose. A second group of tests
 * covers decoding of compressed results: Compress builds a payload, and Decode serves it from a
 * single-answer WCF service and reads it back through the same utility the client uses. Row turns
 * each sample into "time value quality" text so expected rows are easy to compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;
using Framework.Common.ServiceModel;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.Extract;
using Framework.Interfaces.Inventory;
using Framework.Interfaces.ProviderEngine;
using JaldeMex.ETL.PseProviderClientLogic;
using ProviderEngine;
using Xunit;

// The provider stand-in runs in the test process; under Mono its WCF host shares the thread pool with
// the tests, so test classes run one after another rather than side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaldeMexETL.Tests
{
    /// <summary>
    /// The provider client (JaldeMex.ETL.PseProviderClientLogic) against the provider engine stand-in on a loopback port.
    /// </summary>
    public class ProviderClientTests : IDisposable
    {
        private static readonly DateTime T0 = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly string _dataFile = Path.GetTempFileName();

        public ProviderClientTests()
        {
            // Device 5 topic 7 has rows five minutes apart, at 00:00, 00:05 and 00:10; topic 8 has
            // a single row and an empty topic name; device 6 has one row for topic 7.
            File.WriteAllLines(_dataFile, new[]
            {
                "device id,device name,topic id,topic name,timestamp,value,quality",
                "5,Meter A,7,Energy,2024-01-01T00:00:00Z,1.5,Good",
                "5,Meter A,7,Energy,2024-01-01T00:05:00Z,2.25,Bad",
                "5,Meter A,7,Energy,2024-01-01T00:10:00Z,3.5,Good",
                "5,Meter A,8,,2024-01-01T00:00:00Z,10,Unknown",
                "6,Meter B,7,Energy,2024-01-01T00:00:00Z,4,Good",
            });
        }

        public void Dispose()
        {
            File.Delete(_dataFile);
        }

        [Fact]
        public void SampleAvailabilityAndRecommendedPairsComeFromTheEngine()
        {
            ushort port = FreePort();
            using (ProviderEngineServer.Open(_dataFile, port))
            {
                var client = new PseProviderClient { Port = port };
                DeviceTopicAvailability availability = client.GetSampleAvailability(null);

                // Device 5 topic 7 is expected at 300 seconds, the spacing of its rows; topic 8,
                // with a single row, at 900; and pair 6/8, absent from the file, at 0.
                Assert.Equal(300, availability.GetSamplePeriod(5, 7));
                Assert.Equal(900, availability.GetSamplePeriod(5, 8));
                Assert.Equal(0, availability.GetSamplePeriod(6, 8));

                var results = new PairResults();
                client.GetRecommendedPairs(new Names(), new Names(), new Names(), results, null);
                // Names turns each device and topic into "name=id", and the empty name of topic 8
                // comes back as TopicWithId_8; the order is not fixed, so pairs are sorted first.
                Assert.Equal(new[] { "Meter A=5/Energy=7", "Meter A=5/TopicWithId_8=8", "Meter B=6/Energy=7" }, results.Pairs.OrderBy(x => x));
            }
        }

        [Fact]
        public void DataByStreamRangeReturnsTheRowsAfterEachPositionCounter()
        {
            ushort port = FreePort();
            using (ProviderEngineServer.Open(_dataFile, port))
            {
                // With 5/7 at 00:05 the rows at 00:05 and 00:10 are returned but not 00:00, so the
                // start is inclusive; the 6/7 counter is a day past every row, so device 6 drops
                // out of the result entirely.
                var counters = new Counters(new Dictionary<string, DateTime>
                {
                    { "5/7", T0.AddMinutes(5) },
                    { "5/8", T0 },
                    { "6/7", T0.AddDays(1) },
                });
                var topics = new Dictionary<long, List<long>> { { 5, new List<long> { 7, 8 } }, { 6, new List<long> { 7 } } };
                var parameters = new InvokeGetDataByStreamRangeCompressedProviderParameters(StreamRangeUtilities.GetStreamRangeInfoDictionary(topics, counters));

                TransportDataObject data = new PseProviderClient { ServerName = "127.0.0.1", Port = port }.InvokeGetDataByStreamRangeCompressedProvider(parameters);

                DeviceDataCollection device = Assert.Single(data.Devices);
                Assert.Equal(5, device.LogicalDeviceId);
                Assert.Equal(new[] { "00:05:00 2.25 Bad", "00:10:00 3.5 Good" }, device.TopicDataDictionary[7].Select(Row));
                Assert.Equal(new[] { "00:00:00 10 Unknown" }, device.TopicDataDictionary[8].Select(Row));
            }
        }

        [Fact]
        public void FailedRequestGivesNoAvailabilityAndNoPairs()
        {
            ushort port = FreePort();
            // The data file does not exist, so engine requests fail; the client must turn that
            // into a null availability and no pairs instead of throwing.
            using (ProviderEngineServer.Open(_dataFile + ".missing", port))
            {
                var client = new PseProviderClient { Port = port };
                Assert.Null(client.GetSampleAvailability(null));

                var results = new PairResults();
                client.GetRecommendedPairs(new Names(), new Names(), new Names(), results, null);
                Assert.Empty(results.Pairs);
            }
        }

        [Fact]
        public void CompressedResultsDecodeEverySampleSet()
        {
            // Devices are separated by '|', a device id is followed by '#' topic groups, and each
            // topic id by '^' samples of "ticks,value,quality"; quality 1 must decode as Good, 4E3
            // as 4000, and topic 8, which has no samples, must be absent.
            string text = string.Format("5#7^{0},1.5,Good^{1},-2,1#8|6#9^{0},4E3,Bad", T0.Ticks, T0.AddHours(1).Ticks);
            TransportDataObject data = Decode(Compress(text));

            Assert.Equal(new long[] { 5, 6 }, data.Devices.Select(d => d.LogicalDeviceId));
            DeviceDataCollection first = data.Devices.First();
            Assert.Equal(new[] { "00:00:00 1.5 Good", "01:00:00 -2 Good" }, first.TopicDataDictionary[7].Select(Row));
            Assert.False(first.TopicDataDictionary.ContainsKey(8));
            Assert.Equal(new[] { "00:00:00 4000 Bad" }, data.Devices.Last().TopicDataDictionary[9].Select(Row));
        }

        [Fact]
        public void DecimalPointValuesDecodeUnderACommaDecimalCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator, so this shows values are parsed with
            // the point; the old culture is restored in finally because the thread may run other
            // tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                TransportDataObject data = Decode(Compress(string.Format("5#7^{0},1.5,Good", T0.Ticks)));
                Assert.Equal(new[] { "00:00:00 1.5 Good" }, data.Devices.Single().TopicDataDictionary[7].Select(Row));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnknownQualityFailsTheWholeResponse()
        {
            // One unknown quality among good samples makes the whole decode throw, and the message
            // names the bad value.
            var ex = Assert.Throws<ArgumentException>(() => Decode(Compress(string.Format("5#7^{0},1,Good^{0},2,Excellent", T0.Ticks))));
            Assert.Contains("Excellent", ex.Message);
        }

        [Fact]
        public void DecompressRejectsMalformedPayloads()
        {
            Assert.Throws<FormatException>(() => ProviderResultsUtilities.Decompress("not base64!"));
            // Two bytes cannot hold the four-byte length prefix that Compress writes; ThrowsAny
            // accepts any ArgumentException subclass.
            Assert.ThrowsAny<ArgumentException>(() => ProviderResultsUtilities.Decompress(Convert.ToBase64String(new byte[] { 1, 2 })));
        }

        private static string Row(TimeValuePair p)
        {
            // Invariant formatting keeps 1.5 from printing as 1,5 under another culture, and only
            // the time is shown because every sample falls on T0's date.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:HH:mm:ss} {1} {2}", p.TimestampUtc.ToDateTime(), p.Value, p.Quality);
        }

        internal static ushort FreePort()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and
            // released for the server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Compress(string text)
        {
            byte[] raw = Encoding.UTF8.GetBytes(text);
            var output = new MemoryStream();
            // The uncompressed length goes first, as four bytes in the machine's byte order, ahead
            // of the gzip data.
            output.Write(BitConverter.GetBytes(raw.Length), 0, 4);
            // Disposing the gzip stream writes its final block, and leaveOpen keeps the memory
            // stream open for ToArray.
            using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
            {
                gzip.Write(raw, 0, raw.Length);
            }

            return Convert.ToBase64String(output.ToArray());
        }

        /// <summary>
        /// Decodes a compressed payload the way the client reads an engine's results, served by
        /// an engine that has this one answer.
        /// </summary>
        private static TransportDataObject Decode(string payload)
        {
            ushort port = FreePort();
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8), new TcpTransportBindingElement());
            // Hosting a service instance needs InstanceContextMode.Single on its class, which
            // OneAnswer declares.
            var host = new ServiceHost(new OneAnswer(payload));
            // The address is built from the same server name, port and endpoint name that the
            // HostedService below carries.
            host.AddServiceEndpoint(typeof(IRequest), binding, "net.tcp://127.0.0.1:" + port + "/e");
            host.Open();
            try
            {
                var service = new HostedService { Binding = "netTcp", ServerName = "127.0.0.1", Port = port, EndpointName = "e" };
                using (var handler = new CommunicationClientHost<IRequest>(service))
                {
                    return ProviderResultsUtilities.GetProviderResultsAsTransportDataObjectCompressed(new RequestDescription("t"), handler);
                }
            }
            finally
            {
                // The host is closed even when decoding throws, freeing the port.
                host.Close();
            }
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class OneAnswer : IRequest
        {
            private readonly string _payload;

            public OneAnswer(string payload)
            {
                _payload = payload;
            }

            /// <summary>
            /// Decode relies only on GetResults; a call to this or GetRequestStatus fails the test.
            /// </summary>
            public ClaimCheck SubmitRequest(Message request)
            {
                throw new NotSupportedException();
            }

            public TicketStatusReport GetRequestStatus(ClaimCheck claimCheck)
            {
                throw new NotSupportedException();
            }

            public Message GetResults(ClaimCheck claimCheck)
            {
                // The message body is the payload string itself, whatever claim check is passed.
                return Message.CreateMessage(MessageVersion.Soap11, "GetResultsResponse", _payload);
            }
        }

        /// <summary>
        /// Devices and topics are plain "name=id" strings, so the device name is the object itself
        /// cast back to a string.
        /// </summary>
        private class Names : IDeviceNameRetriever, IDeviceObjectProvider, ITopicObjectProvider
        {
            public string GetDeviceName(object device)
            {
                return (string)device;
            }

            public object GetDeviceObject(string name, string id)
            {
                return name + "=" + id;
            }

            public object GetTopicObject(string name, string id)
            {
                return name + "=" + id;
            }
        }

        private class PairResults : IGetRecommendedPairsResults
        {
            public readonly List<string> Pairs = new List<string>();

            public IDictionary<long, List<long>> TopicIdsByDeviceId
            {
                // Throws so that any read of this property by GetRecommendedPairs fails the test.
                get { throw new NotSupportedException(); }
            }

            public void AddPair(object device, object topic)
            {
                Pairs.Add(device + "/" + topic);
            }
        }
    }

    /// <summary>
    /// Position counters by "device/topic".
    /// </summary>
    internal class Counters : IPairPositionCounterManager
    {
        /// <summary>
        /// Keys are "deviceId/topicId", built the same way by GetPairPositionCounter.
        /// </summary>
        private readonly IDictionary<string, DateTime> _counters;

        public Counters(IDictionary<string, DateTime> counters, bool isValid = true)
        {
            _counters = counters;
            IsValid = isValid;
        }

        /// <summary>
        /// StreamRangeUtilities yields no ranges when this is false.
        /// </summary>
        public bool IsValid { get; private set; }

        public bool GetPairPositionCounter(long deviceId, long topicId, out DateTime positionCounterValue)
        {
            // A missing pair returns false and the out value is the default DateTime.
            return _counters.TryGetValue(deviceId + "/" + topicId, out positionCounterValue);
        }

        public string GetCurrentOrDefaultPositionCounterValue(long deviceId, long topicId)
        {
            throw new NotSupportedException();
        }
    }
}
