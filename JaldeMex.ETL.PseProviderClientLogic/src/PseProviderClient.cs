using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.DataSourceBus;
using Framework.Interfaces.Extract;
using Framework.Interfaces.Inventory;
using JaldeMex.ETL.Instrumentation;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    ///     Class for various interactions of the PSE Provider client.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public class PseProviderClient : IPseProviderClientLogic
    {
        /// <summary>
        /// Static lock shared by all client instances, while the connection field it guards belongs
        /// to each instance.
        /// </summary>
        private static readonly object SProviderEngineConnectionLock = new object();

        /// <summary>
        /// Defaults used when the caller sets no endpoint, server or port.
        /// </summary>
        private string _endPointName = "CoreServiceHost/Data/RequestHandler";

        private Framework.Interfaces.Inventory.HostedService _providerEngineHostedService;

        private string _serverName = "localhost";

        private ushort _port = 23103;

        /// <summary>
        /// Timer type ids 22500 and 22501 identify this client's metrics; the engine tools use the
        /// 22600 range.
        /// </summary>
        public const int TimerTypeIdForConnectToProviderEngine = 22500;

        /// <summary>
        ///     Timer to optionally use to capture how long invoking the PSE provider took.
        /// </summary>
        public const int TimerTypeIdForInvokeGetDataCompressed = 22501;

        /// <summary>
        ///     Gets or sets the port number on which PSE Provider Engine is listening.
        /// </summary>
        public ushort Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        /// <summary>
        ///     Gets or sets the name of the server on which PSE Provider is hosted.
        /// </summary>
        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        /// <summary>
        ///     Gets or sets the endpoint name of the PSE Provider Engine.
        /// </summary>
        public string EndPointName
        {
            get
            {
                return _endPointName;
            }
            set
            {
                _endPointName = value;
            }
        }

        public bool IsInstrumentationEnabled
        {
            get;
            set;
        }

        /// <summary>
        ///     Connects to the provider engine.
        /// </summary>
        public void ConnectToProviderEngine()
        {
            // If at the moment the connection is not established, perform the logic that's creating it.
            if (_providerEngineHostedService == null)
            {
                // Double-checked locking, so only the first thread creates the hosted service; the
                // field is not volatile.
                lock (SProviderEngineConnectionLock)
                {
                    // Note that we need to repeat the inner-most logical operator a second time because by the time the lock is obtained
                    // the situation might change.
                    if (_providerEngineHostedService == null)
                    {
                        // This writes a static flag, so the last client to connect decides
                        // instrumentation for every caller of the engine tools.
                        PseProviderEngineClientTools.IsInstrumentationEnabled = IsInstrumentationEnabled;
                        // If at the moment the connection is not yet established create it.
                        bool unusedConnectionSuccessResultIgnored;
                        // The success flag is ignored; Connect always builds a netTcp
                        // HostedService description without contacting the server, so failures
                        // show up only on the first request.
                        _providerEngineHostedService = PseProviderEngineClientTools.Connect(
                            new ProviderEngineConnectionParameters
                            {
                                ServerName = ServerName,
                                Port = Port,
                                EndPointName = EndPointName,
                                ProviderMethodManager = null
                            },
                            out unusedConnectionSuccessResultIgnored
                            );
                    }
                }
            }
        }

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
        public TransportDataObject InvokeGetDataByStreamRangeCompressedProvider(InvokeGetDataByStreamRangeCompressedProviderParameters invokeGetDataCompressedParameters)
        {
            // Null parameters return null without connecting.
            TransportDataObject result = null;

            if (invokeGetDataCompressedParameters != null)
            {
                // DO NOT manage the resources of an instance of this type. It is owned and managed by the 
                // instance of the invokeGetDataCompressedParameters type.
                TimerManager timers = invokeGetDataCompressedParameters?.Timers;

                // Timing is recorded only when the parameters carry a TimerManager and
                // instrumentation is enabled.
                Stopwatch timerConnectToProviderEngine = CreateAndStartTimer(TimerTypeIdForConnectToProviderEngine, timers);
                ConnectToProviderEngine(); // NOTE: connection is a singleton so a handful of threads trying to connect, first one wins.
                StopTimer(timerConnectToProviderEngine);

                Stopwatch timerInvokeGetResults = CreateAndStartTimer(TimerTypeIdForInvokeGetDataCompressed, timers);
                // Returns null if the request fails, is cancelled or faults while polling, not
                // only when the inputs are bad.
                result = PseProviderEngineClientTools.InvokeGetDataByStreamRangeCompressedProvider(
                    _providerEngineHostedService,
                    invokeGetDataCompressedParameters.DeviceIdTopicIdsAndStreamRangeInfo,
                    timers);
                StopTimer(timerInvokeGetResults);
            }
            return result;
        }

        /// <summary>
        ///     Interacts with PSE to determine the recommended CRUD pairs.
        /// </summary>
        /// <param name="deviceNameRetriever">Retrieves the device name given the physical device, logical device Id or alias of the device.</param>
        /// <param name="deviceObjectProvider">Factory style provider to return a non-null device instance.</param>
        /// <param name="results">
        ///     Container holding the XObject pairs. This results parameter will only be used with this method and
        ///     once the invocation is complete the results parameter will contain the desired results.
        /// </param>
        public void GetRecommendedPairs(IDeviceNameRetriever deviceNameRetriever, IDeviceObjectProvider deviceObjectProvider, ITopicObjectProvider topicObjectProvider,
            IGetRecommendedPairsResults results, TimerManager timers)
        {
            // All four collaborators are checked before any network call, so a bad argument never
            // starts a request.
            if (deviceNameRetriever == null)
            {
                throw new ArgumentNullException("deviceNameRetriever", "Parameter 'deviceNameRetriever' cannot be null.");
            }
            if (results == null)
            {
                throw new ArgumentNullException("results", "The 'results' parameter cannot be null.");
            }
            if (deviceObjectProvider == null)
            {
                throw new ArgumentNullException("deviceObjectProvider", "The 'deviceObjectProvider' parameter cannot be null.");
            }
            if (topicObjectProvider == null)
            {
                throw new ArgumentNullException("topicObjectProvider", "The 'topicObjectProvider' parameter cannot be null.");
            }

            // DO NOT manage the resources of an instance of this type.
            DeviceTopicAvailability sampleAvailability = GetSampleAvailability(timers);
            // A null availability, for example after a failed request, silently adds no pairs.
            if (sampleAvailability != null && sampleAvailability.TopicsPerDevice != null)
            {
                var topicNamesByTopicId = new System.Collections.Generic.Dictionary<long, string>();
                // We want to get the TopicId and associated name for all topics.
                if (sampleAvailability.Topics != null)
                {
                    // Duplicate topic ids in Topics make Add throw and abort the whole call.
                    sampleAvailability.Topics.ToList().ForEach(x => topicNamesByTopicId.Add(x.TopicId, x.DisplayName));
                }

                // For each device...
                foreach (var deviceTopics in sampleAvailability.TopicsPerDevice)
                {
                    if (deviceTopics.Value == null)
                    {
                        continue;
                    }

                    long deviceId = deviceTopics.Key.DeviceId;
                    string deviceIdAsString = deviceId.ToString(CultureInfo.InvariantCulture);
                    string deviceName = deviceTopics.Key.Name;

                    // The device object is requested once per device, even if none of its topics
                    // yields a pair.
                    object deviceObject = deviceObjectProvider.GetDeviceObject(deviceName, deviceIdAsString);

                    // For each topic available by the device...
                    foreach (DsbTopicSamplePeriod topicSamplePeriod in deviceTopics.Value)
                    {
                        long topicId = topicSamplePeriod.TopicId;
                        string topicIdAsString = topicId.ToString(CultureInfo.InvariantCulture);
                        // Topics without a usable display name get a synthetic name, e.g. id 42
                        // becomes "TopicWithId_42".
                        string topicName =
                            topicNamesByTopicId.ContainsKey(topicId)
                            && !string.IsNullOrWhiteSpace(topicNamesByTopicId[topicId])
                                ? topicNamesByTopicId[topicId]
                                : string.Format("{0}{1}", "TopicWithId_", topicIdAsString);

                        object topicObject = topicObjectProvider.GetTopicObject(topicName, topicIdAsString);

                        // A pair is added only when both providers return non-null objects; other
                        // combinations are skipped without notice.
                        if (deviceObject != null && topicObject != null)
                        {
                            results.AddPair(deviceObject, topicObject);
                        }
                    }
                }
            }
        }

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
        public DeviceTopicAvailability GetSampleAvailability(TimerManager timers)
        {
            // Sends the current UI culture name, so display names in the reply may depend on the
            // calling thread's culture.
            ConnectToProviderEngine();
            DeviceTopicAvailability result = PseProviderEngineClientTools.InvokeGetSampleAvailabilityProvider(_providerEngineHostedService, timers);
            return result;
        }

        private Stopwatch CreateAndStartTimer(int timerTypeId, TimerManager timers)
        {
            // Returns null when no TimerManager is given; StopTimer is then called with null.
            return timers?.CreateAndStartTimer(timerTypeId, IsInstrumentationEnabled);
        }

        private void StopTimer(Stopwatch timer)
        {
            TimerManager.StopTimer(timer, IsInstrumentationEnabled);
        }
    }
}
