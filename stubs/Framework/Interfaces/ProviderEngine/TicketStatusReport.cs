// Stand-in for the provider engine's client library: the state of a submitted request.
using System.ServiceModel;

namespace Framework.Interfaces.ProviderEngine
{
    [MessageContract]
    public class TicketStatusReport
    {
        [MessageBodyMember]
        public RequestState CurrentState { get; set; }
    }
}
