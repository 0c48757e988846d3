using System.Diagnostics.CodeAnalysis;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.Extract;
using JaldeMex.ETL.Instrumentation;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    ///     Defines the functionality that any implementor wanting to interact with PSE must implement.  The
    ///     functionality is super set to what could be required by a publish or subscribe scenario.
    /// </summary>
    /// <remarks>
    /// Client for the provider engine: connect, check availability, find recommended pairs and
    /// fetch compressed data.
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public interface IPseProviderClientLogic
    {
        #region Properties
        /// <summary>
        /// Connection settings are read only when the first connection is made, so changing them
        /// afterwards has no effect on an existing connection.
        /// </summary>
        ushort Port { get; set; }

        string ServerName { get; set; }

        string EndPointName { get; set; }

        /// <summary>
        /// Controls whether timers passed in by callers actually record; with a null TimerManager
        /// nothing is recorded either way.
        /// </summary>
        bool IsInstrumentationEnabled { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Connects to the engine named by the server, port and endpoint properties, so those
        /// should be set first.
        /// </summary>
        void ConnectToProviderEngine();

        /// <summary>
        ///     Invokes the PSE provider TransportDataObjectByTimeRange using the specified invokeGetDataCompressedParameters.
        ///     This call retrieves raw data given a start and end time (start time is inclusive; end time is exclusive).
        ///     Data retrieved is decompressed and stored in an instance of TransportDataObject.
        /// </summary>
        /// <param name="invokeGetDataCompressedParameters">
        ///     The parameters to use when invoking the provider; this parameter can be .
        /// </param>
        /// <returns>
        ///     If inputs are as expected then returns an instance of TransportDataObject that is populated with the results of the
        ///     PSE provider invocation
        ///     based on the input parameters; any other returns result in null.
        /// </returns>
        /// <remarks>
        /// Fetches compressed data for the stream range described by the parameters.
        /// </remarks>
        TransportDataObject InvokeGetDataByStreamRangeCompressedProvider(InvokeGetDataByStreamRangeCompressedProviderParameters invokeGetDataCompressedParameters);

        /// <summary>
        ///     Interacts with PSE to determine the recommended CRUD pairs.
        /// </summary>
        /// <param name="deviceNameRetriever">Retrieves the device name given the physical device, logical device Id or alias of the device.</param>
        /// <param name="deviceObjectProvider">Factory style provider to return a non-null device instance.</param>
        /// <param name="results">
        ///     Container holding the XObject pairs. This results parameter will only be used with this method and
        ///     once the invocation is complete the results parameter will contain the desired results.
        /// </param>
        /// <remarks>
        /// Results are written into the passed results object rather than returned; the name
        /// retriever and the device and topic providers are passed in for the client to use.
        /// </remarks>
        void GetRecommendedPairs(IDeviceNameRetriever deviceNameRetriever, IDeviceObjectProvider deviceObjectProvider, ITopicObjectProvider topicObjectProvider,
            IGetRecommendedPairsResults results, TimerManager timers);

        /// <summary>
        ///     Retrieves the DeviceTopicAvailability based on the server address, port and endpoint.
        /// </summary>
        /// <param name="timers">
        ///     State container to use to report time based metrics. If null then no instrumentation data will be
        ///     reported.
        /// </param>
        /// <returns>
        ///     Non-null instance of the DeviceTopicAvailability class if the invocation was successful. Invocation can
        ///     fail due to several reasons such as wrong parameters passed for the connection or erroneous or internal server
        ///     errors.
        /// </returns>
        DeviceTopicAvailability GetSampleAvailability(TimerManager timers);
        #endregion Methods
    }
}
