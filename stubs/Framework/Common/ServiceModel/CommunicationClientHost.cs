// Stand-in for the provider engine's client library: the WCF client of a hosted service.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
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
        private readonly ChannelFactory<T> _factory;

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
            _factory = new ChannelFactory<T>(new CustomBinding(encoding, transport), address);
            Channel = _factory.CreateChannel();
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
