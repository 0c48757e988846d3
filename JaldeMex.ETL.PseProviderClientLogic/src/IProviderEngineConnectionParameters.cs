/*
 * Declares settable connection settings for a provider engine, namely server name, port and
 * endpoint name, together with the method manager and the request-handling client host to use.
 */
using Framework.Common.ServiceModel;
using Framework.Interfaces.ProviderEngine;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    public interface IProviderEngineConnectionParameters
    {
        string ServerName
        {
            get;
            set;
        }

        ushort Port
        {
            get;
            set;
        }

        string EndPointName
        {
            get;
            set;
        }

        IProviderMethodManager ProviderMethodManager { get; set; }
        CommunicationClientHost<IRequest> RequestHandler { get; set; }
    }
}
