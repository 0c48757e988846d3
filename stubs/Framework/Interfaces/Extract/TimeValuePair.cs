// Stand-in for the provider engine's client library: one sample of a topic.
using Framework.Interfaces.CommonDataStructures;

namespace Framework.Interfaces.Extract
{
    public class TimeValuePair
    {
        public Timestamp TimestampUtc { get; set; }

        public double Value { get; set; }

        public DataQuality Quality { get; set; }
    }
}
