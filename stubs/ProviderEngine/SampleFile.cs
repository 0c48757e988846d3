// Stand-in for the provider engine (a data server that cannot be had): its answers, worked out
// from a CSV file of samples.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.DataSourceBus;
using Framework.Interfaces.Extract;

namespace ProviderEngine
{
    /// <summary>
    /// One line of the data file: device id, device name, topic id, topic name, UTC timestamp,
    /// value, quality (a <see cref="DataQuality"/> name). A first line that does not start with a
    /// number is a header.
    /// </summary>
    public class SampleRow
    {
        public long DeviceId;
        public string DeviceName;
        public long TopicId;
        public string TopicName;
        public DateTime TimestampUtc;
        public double Value;
        public DataQuality Quality;
    }

    public static class SampleFile
    {
        public static List<SampleRow> Read(string path)
        {
            var rows = new List<SampleRow>();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] f = lines[i].Split(',').Select(x => x.Trim()).ToArray();
                long deviceId;
                if (lines[i].Trim().Length == 0 || (i == 0 && !long.TryParse(f[0], out deviceId)))
                {
                    continue;
                }

                DataQuality quality;
                if (f.Length != 7 || !Enum.TryParse(f[6], true, out quality))
                {
                    throw new FormatException(string.Format("{0} line {1}: expected device id, device name, topic id, topic name, UTC timestamp, value, quality", path, i + 1));
                }

                rows.Add(new SampleRow
                {
                    DeviceId = long.Parse(f[0], CultureInfo.InvariantCulture),
                    DeviceName = f[1],
                    TopicId = long.Parse(f[2], CultureInfo.InvariantCulture),
                    TopicName = f[3],
                    TimestampUtc = DateTime.Parse(f[4], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal),
                    Value = double.Parse(f[5], CultureInfo.InvariantCulture),
                    Quality = quality
                });
            }

            return rows;
        }

        /// <summary>
        /// The devices and their topics; a topic's sample period is the shortest gap (in whole
        /// seconds) between two of its samples, 0 with fewer than two.
        /// </summary>
        public static DeviceTopicAvailability GetSampleAvailability(List<SampleRow> rows)
        {
            var topicsPerDevice = new Dictionary<DsbDevice, DsbTopicSamplePeriod[]>();
            foreach (IGrouping<long, SampleRow> device in rows.GroupBy(r => r.DeviceId))
            {
                DsbTopicSamplePeriod[] topics = device.GroupBy(r => r.TopicId).Select(topic =>
                {
                    List<DateTime> times = topic.Select(r => r.TimestampUtc).Distinct().OrderBy(t => t).ToList();
                    int period = times.Count < 2 ? 0 : (int)times.Zip(times.Skip(1), (a, b) => (b - a).TotalSeconds).Min();
                    return new DsbTopicSamplePeriod { TopicId = topic.Key, TopicSamplePeriod = period };
                }).ToArray();
                topicsPerDevice.Add(new DsbDevice { DeviceId = device.Key, Name = device.First().DeviceName }, topics);
            }

            return new DeviceTopicAvailability
            {
                TopicsPerDevice = topicsPerDevice,
                Topics = rows.GroupBy(r => r.TopicId).Select(t => new DsbTopic { TopicId = t.Key, DisplayName = t.First().TopicName }).ToArray()
            };
        }

        /// <summary>
        /// The samples inside [start, end) of each range, as text "device#topic^ticks,value,quality^…#topic…"
        /// with one part per device joined by '|', compressed.
        /// </summary>
        public static string GetDataCompressed(List<SampleRow> rows, StreamRange[] ranges)
        {
            var sampleSets = new List<string>();
            foreach (IGrouping<long, StreamRange> device in ranges.GroupBy(r => r.LogicalDeviceId))
            {
                var text = new StringBuilder(device.Key.ToString(CultureInfo.InvariantCulture));
                foreach (StreamRange range in device)
                {
                    DateTime start = range.StartTime.ToDateTime();
                    DateTime end = range.EndTime.ToDateTime();
                    text.Append('#').Append(range.TopicId.ToString(CultureInfo.InvariantCulture));
                    IEnumerable<SampleRow> samples = rows
                        .Where(r => r.DeviceId == range.LogicalDeviceId && r.TopicId == range.TopicId && r.TimestampUtc >= start && r.TimestampUtc < end)
                        .OrderBy(r => r.TimestampUtc);
                    foreach (SampleRow r in samples)
                    {
                        text.AppendFormat(CultureInfo.InvariantCulture, "^{0},{1:R},{2}", r.TimestampUtc.Ticks, r.Value, r.Quality);
                    }
                }

                sampleSets.Add(text.ToString());
            }

            return Compress(string.Join("|", sampleSets));
        }

        /// <summary>
        /// Base64 of the 4-byte little-endian length of the UTF-8 text followed by its GZip data.
        /// </summary>
        public static string Compress(string text)
        {
            byte[] raw = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                output.Write(BitConverter.GetBytes(raw.Length), 0, 4);
                using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    gzip.Write(raw, 0, raw.Length);
                }

                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
