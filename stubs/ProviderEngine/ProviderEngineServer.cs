// Stand-in for the provider engine (a data server that cannot be had): its request service.
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Xml;
using Framework.Common.ProviderEngine;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.ProviderEngine;

namespace ProviderEngine
{
    /// <summary>
    /// Serves <see cref="IRequest"/> on net.tcp://127.0.0.1:port/CoreServiceHost/Data/RequestHandler
    /// with SOAP 1.1 text messages. Each request is worked out from the data file (read again for
    /// every request) on a thread of its own; its claim check is Pending until the answer is
    /// ready, then Complete (Failed on an error or an unknown provider).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProviderEngineServer : IRequest
    {
        public const ushort DefaultPort = 23103;

        public const string EndpointName = "CoreServiceHost/Data/RequestHandler";

        public static readonly Guid SampleAvailabilityProvider = new Guid("de01d49d-2441-49f9-94b4-126d7a59a41e");

        public static readonly Guid DataByStreamRangeCompressedProvider = new Guid("1D41D954-3F79-475B-ACD9-990F2BC300EB");

        private readonly string _dataFile;

        private readonly ConcurrentDictionary<string, Ticket> _tickets = new ConcurrentDictionary<string, Ticket>();

        public ProviderEngineServer(string dataFile)
        {
            _dataFile = dataFile;
        }

        /// <summary>
        /// Starts serving the samples of <paramref name="dataFile"/> on 127.0.0.1 at <paramref name="port"/>.
        /// </summary>
        public static ServiceHost Open(string dataFile, ushort port)
        {
            var encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8);
            encoding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            var transport = new TcpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            var host = new ServiceHost(new ProviderEngineServer(dataFile));
            host.AddServiceEndpoint(typeof(IRequest), new CustomBinding(encoding, transport), string.Format("net.tcp://127.0.0.1:{0}/{1}", port, EndpointName));
            // Mono keeps a session counted until the client's close arrives; don't let a busy client run out of sessions.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 10000, MaxConcurrentCalls = 10000, MaxConcurrentInstances = 10000 });
            host.Open();
            return host;
        }

        public ClaimCheck SubmitRequest(Message request)
        {
            Guid provider = request.Headers.GetHeader<Guid>("Provider", string.Empty);
            var ticket = new Ticket();
            Func<object> answer = null;

            XmlDictionaryReader reader = request.GetReaderAtBodyContents();
            reader.ReadStartElement(PayloadXml.RootElementName);
            if (provider == SampleAvailabilityProvider)
            {
                answer = () => SampleFile.GetSampleAvailability(SampleFile.Read(_dataFile));
            }
            else if (provider == DataByStreamRangeCompressedProvider)
            {
                var ranges = (StreamRange[])new DataContractSerializer(typeof(StreamRange[])).ReadObject(reader);
                answer = () => SampleFile.GetDataCompressed(SampleFile.Read(_dataFile), ranges);
            }
            else
            {
                Console.Error.WriteLine("No provider {0}", provider);
                ticket.State = RequestState.Failed;
            }

            string token = Guid.NewGuid().ToString("N");
            _tickets[token] = ticket;
            if (answer != null)
            {
                // A thread of its own: under Mono the pool can be held up by the channels' blocking reads.
                new Thread(() => Work(ticket, answer)) { IsBackground = true }.Start();
            }

            return new ClaimCheck { RequestToken = token };
        }

        public TicketStatusReport GetRequestStatus(ClaimCheck claimCheck)
        {
            Ticket ticket;
            if (claimCheck == null || claimCheck.RequestToken == null || !_tickets.TryGetValue(claimCheck.RequestToken, out ticket))
            {
                return new TicketStatusReport { CurrentState = RequestState.Unknown };
            }

            return new TicketStatusReport { CurrentState = ticket.State };
        }

        /// <summary>
        /// Hands out the answer of a complete request once, as the body of the reply.
        /// </summary>
        public Message GetResults(ClaimCheck claimCheck)
        {
            Ticket ticket;
            if (claimCheck == null || claimCheck.RequestToken == null || !_tickets.TryGetValue(claimCheck.RequestToken, out ticket) || ticket.State != RequestState.Complete)
            {
                throw new FaultException("No results for this claim check.");
            }

            _tickets.TryRemove(claimCheck.RequestToken, out ticket);
            return Message.CreateMessage(OperationContext.Current.IncomingMessageVersion, "GetResultsResponse", ticket.Result);
        }

        private static void Work(Ticket ticket, Func<object> answer)
        {
            try
            {
                ticket.Result = answer();
                ticket.State = RequestState.Complete;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                ticket.State = RequestState.Failed;
            }
        }

        private class Ticket
        {
            public volatile RequestState State = RequestState.Pending;

            public object Result;
        }
    }
}
