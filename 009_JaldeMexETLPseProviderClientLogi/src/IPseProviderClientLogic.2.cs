using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.Extract;
using JaldeMex.ETL.Instrumentation;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    /// Client for the provider engine: connect, check availability, find recommended pairs and
    /// fetch compressed data.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="Pse", Justification="Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public interface IPseProviderClientLogic
    {
        #region Properties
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
        #endregion Properties

        #region Methods
        /// <summary>
        /// Connects to the engine named by the server, port and endpoint properties, so those
        /// should be set first.
        /// </summary>
        void ConnectToProviderEngine();
        DeviceTopicAvailability GetSampleAvailability(TimerManager timers);
        /// <summary>
        /// Results are written into the passed results object rather than returned; the name
        /// retriever and the device and topic providers are passed in for the client to use.
        /// </summary>
        void GetRecommendedPairs(IDeviceNameRetriever deviceNameRetriever, IDeviceObjectProvider deviceObjectProvider, ITopicObjectProvider topicObjectProvider, IGetRecommendedPairsResults results, TimerManager timers);
        /// <summary>
        /// Fetches compressed data for the stream range described by the parameters.
        /// </summary>
        TransportDataObject InvokeGetDataByStreamRangeCompressedProvider(InvokeGetDataByStreamRangeCompressedProviderParameters invokeGetDataCompressedParameters);
        #endregion Methods
    }
}
