using Framework.Common.ServiceModel;
using Framework.Interfaces.ProviderEngine;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    /// Plain settings holder; Connect reads only ServerName, Port and EndPointName, and the client
    /// passes a null ProviderMethodManager.
    /// </summary>
    public class ProviderEngineConnectionParameters : IProviderEngineConnectionParameters
    {
        /// <summary>
        ///     Name of the server hosting the Provider Engine.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        ///     The port number on which the Provider Engine is listening.
        /// </summary>
        public ushort Port { get; set; }

        /// <summary>
        ///     WCF endpoint name to be used to connect to the Provider Engine.
        /// </summary>
        public string EndPointName { get; set; }

        /// <summary>
        ///     Provides the identifiers of the available providers.
        /// </summary>
        public IProviderMethodManager ProviderMethodManager { get; set; }

        /// <summary>
        /// Not read when connecting; the request handler is created per call from the hosted
        /// service instead.
        /// </summary>
        public CommunicationClientHost<IRequest> RequestHandler { get; set; }
    }
}
