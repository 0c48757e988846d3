// Stand-in for the provider engine's client library: the ticket of a submitted request.
using System.ServiceModel;

namespace Framework.Interfaces.ProviderEngine
{
    [MessageContract]
    public class ClaimCheck
    {
        [MessageBodyMember]
        public string RequestToken { get; set; }
    }
}
