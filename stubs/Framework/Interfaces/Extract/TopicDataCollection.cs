// Stand-in for the provider engine's client library: the samples of one topic of a device.
using System.Collections.ObjectModel;

namespace Framework.Interfaces.Extract
{
    public class TopicDataCollection : Collection<TimeValuePair>
    {
    }
}
