// Stand-in for the provider engine's client library: the WCF client of a hosted service.
// The channel is opened here, with a bounded wait and a few tries on new connections: Mono's
// net.tcp listener can lose a client it has accepted (AcceptTcpClient fails on an earlier,
// closing session's socket), and Mono's open then waits for the preamble ack for ever,
// whatever the open timeout says.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Framework.Interfaces.Inventory;

namespace Framework.Common.ServiceModel
{
    /// <summary>
    /// Opens a channel of contract <typeparamref name="T"/> to the service a <see cref="HostedService"/>
    /// describes. netTcp means SOAP 1.1 text messages over TCP, at
    /// net.tcp://ServerName:Port/EndpointName.
    /// </summary>
    public sealed class CommunicationClientHost<T> : IDisposable where T : class
    {
        private static readonly TimeSpan OpenTimeout = TimeSpan.FromSeconds(10);

        private const int OpenAttempts = 3;

        private ChannelFactory<T> _factory;

        public CommunicationClientHost(HostedService hostedService)
        {
            if (hostedService == null)
            {
                throw new ArgumentNullException("hostedService");
            }

            BindingType bindingType;
            if (!Enum.TryParse(hostedService.Binding, out bindingType) || bindingType != BindingType.netTcp)
            {
                throw new NotSupportedException("Binding not supported: " + hostedService.Binding);
            }

            var encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8);
            encoding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            var transport = new TcpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", hostedService.ServerName, hostedService.Port, hostedService.EndpointName));
            for (int attempt = 1; ; attempt++)
            {
                // An aborted factory is disposed under Mono, so each try takes a new one.
                _factory = new ChannelFactory<T>(new CustomBinding(encoding, transport), address);
                Channel = _factory.CreateChannel();
                var channel = (ICommunicationObject)Channel;
                Task opening = Task.Run(() => channel.Open());
                if (((IAsyncResult)opening).AsyncWaitHandle.WaitOne(OpenTimeout))
                {
                    try
                    {
                        // Rethrows the open's own error, such as EndpointNotFoundException.
                        opening.GetAwaiter().GetResult();
                    }
                    catch
                    {
                        _factory.Abort();
                        throw;
                    }

                    return;
                }

                channel.Abort();
                _factory.Abort();
                if (attempt == OpenAttempts)
                {
                    throw new TimeoutException(string.Format("Could not open a connection to {0} in {1} tries.", address, OpenAttempts));
                }
            }
        }

        /// <summary>
        /// The proxy through which the service's operations are called.
        /// </summary>
        public T Channel { get; private set; }

        public void Dispose()
        {
            var channel = Channel as ICommunicationObject;
            try
            {
                if (channel != null && channel.State != CommunicationState.Faulted)
                {
                    channel.Close();
                }

                _factory.Close();
            }
            catch (CommunicationException)
            {
                _factory.Abort();
            }
            catch (TimeoutException)
            {
                _factory.Abort();
            }
        }
    }
}
