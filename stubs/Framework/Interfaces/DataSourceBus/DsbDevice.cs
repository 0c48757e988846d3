// Stand-in for the provider engine's client library: a device known to the data source bus.
using System.Runtime.Serialization;

namespace Framework.Interfaces.DataSourceBus
{
    [DataContract]
    public class DsbDevice
    {
        [DataMember]
        public long DeviceId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
