// Stand-in for the provider engine's client library: the provider engine's request service contract.
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Framework.Interfaces.ProviderEngine
{
    /// <summary>
    /// A request names its provider in a "Provider" header and carries its parameters as the
    /// body; it is answered by a claim check, polled until done, then its results are fetched.
    /// </summary>
    [ServiceContract]
    public interface IRequest
    {
        [OperationContract(Action = "SubmitRequest", ReplyAction = "SubmitRequestResponse")]
        ClaimCheck SubmitRequest(Message request);

        [OperationContract(Action = "GetRequestStatus", ReplyAction = "GetRequestStatusResponse")]
        TicketStatusReport GetRequestStatus(ClaimCheck claimCheck);

        [OperationContract(Action = "GetResults", ReplyAction = "GetResultsResponse")]
        Message GetResults(ClaimCheck claimCheck);
    }
}
