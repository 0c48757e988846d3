using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Framework.Common;
using Framework.Common.ProviderEngine;
using Framework.Common.ServiceModel;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.Extract;
using Framework.Interfaces.Inventory;
using Framework.Interfaces.ProviderEngine;
using JaldeMex.ETL.Instrumentation;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    ///     provides helper classes to use the provider engine
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pse", Justification = "Using the 'Pse' casing for consistency with other parts of the codebase.")]
    public static class PseProviderEngineClientTools
    {
        /// <summary>
        /// Declared but not used by any timing shown here.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "ForGet", Justification = "For Get is intended as two distinct terms (as opposed to forget)")]
        public const int TimerTypeIdForGetStreamRangeArray = 22600;

        /// <summary>
        ///     Timer to optionally use to capture how long interacting with the provider results after the provider is complete.
        /// </summary>
        public const int TimerTypeIdForInvokeGetResults = 22601;

        public const int TimerTypeIdForPayloadSerialize = 22602;

        public const int TimerTypeIdForClaimCheck = 22603;

        public const int TimerTypeIdForDeserializeResults = 22604;

        /// <summary>
        /// Static and shared by all callers; PseProviderClient overwrites it whenever it connects.
        /// </summary>
        public static bool IsInstrumentationEnabled { get; set; }

        /// <summary>
        /// Establishes a WCF connection with PSE Provider Engine.
        /// If connectionSuccess bool is false means connection had some problem.
        /// If connectionSuccess is true, this means the connection went successful, but may
        /// return a null instance of HostedService - in this case no providers are available in the PSE Engine.
        /// </summary>
        /// <param name="parameters">These are ProviderEngine specific parameters.
        /// They extend IProviderEngineConnectionParameters.
        /// Never passed null. The receiving method must handle and react on all the the properties being set to null.</param>
        /// <returns>Defines the WCF connection between the caller and the PSE Provider Engine
        /// including the name of the server on which PSE Provider Engine has been hosted,
        /// the port number on which the PSE Provider Engine is listening and
        /// the endpoint name of the PSE Provider Engine. After creating this connection we call
        /// SubmitRequest on the PSE Provider Engine to invoke certain provider. HostedService also
        /// provides information about the provider engine.
        /// Return value is null if the connection has not been successful.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#", Justification = "In the future we could look at creating a class that encapsulates both the HostedService and the bool connectionSuccess. Project time/scope/budget does not allow for this to happen at this time.")]
        public static HostedService Connect(IProviderEngineConnectionParameters parameters, out bool connectionSuccess)
        {
            // connectionSuccess is false only for null parameters; otherwise it is always true.
            connectionSuccess = false;
            if (parameters == null)
            {
                return null;
            }

            HostedService connection = Connect(parameters.ServerName,
                                               parameters.Port,
                                               parameters.EndPointName,
                                               out connectionSuccess);
            return connection;
        }

        /// <summary>
        ///     Invoke and retrieve the results from the PSE provider GetSampleAvailability.
        /// </summary>
        /// <param name="timers">
        ///     State container to use to report time based metrics. If null then no instrumentation data will be
        ///     reported.
        /// </param>
        public static DeviceTopicAvailability InvokeGetSampleAvailabilityProvider(Framework.Interfaces.Inventory.HostedService hostedService,
            TimerManager timers)
        {
            Guid providerGuidGetSampleAvailability = PseProviderGuids.ProviderGuidGetSampleAvailability;
            // The culture name is the single string argument; typeHints must match the parameters
            // one to one for PayloadXml.
            object[] parameters = { CultureInfo.CurrentCulture.Name };
            var typeHints = new[] { typeof(string) };

            Stopwatch timerInvokeGetResults = CreateAndStartTimer(TimerTypeIdForInvokeGetResults, timers);
            DeviceTopicAvailability result = GetResults<DeviceTopicAvailability>(hostedService,
                providerGuidGetSampleAvailability,
                parameters,
                typeHints,
                300,
                ProviderResultsUtilities.GetProviderResultsAsClientDeviceTopicAvailability,
                timers
                );
            StopTimer(timerInvokeGetResults);

            return result;
        }

        /// <summary>
        ///     Invokes and retrieves compressed results from the PSE provider GetDataCompressedByTimeRange.
        /// </summary>
        /// <param name="topicIdsAndStreamRangeInfoByDeviceId">
        ///     Dictionary where the keys are device Ids and the value(s) are a
        ///     Dictionary that contain the individual topic(s) for the associated device id. The topic id dictionaries are keyed
        ///     on the individual topic id and the values are an array of stream ranges - currently an array of length one.
        /// </param>
        /// <param name="timers">
        ///     State container to use to report time based metrics. If null then no instrumentation data will be
        ///     reported.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        public static TransportDataObject InvokeGetDataByStreamRangeCompressedProvider(
            Framework.Interfaces.Inventory.HostedService hostedService,
            IDictionary<long, Dictionary<long, StreamRange>> topicIdsAndStreamRangeInfoByDeviceId,
            TimerManager timers)
        {
            Guid providerGuid = PseProviderGuids.ProviderGuidGetDataByStreamRangeCompressed;
            object[] parameters =
            {
                // Serializing TransportDataObject is problematic depending on the 'level' of DataQuality used. This is a workaround
                // until a decision is made (reengineer and live with problem, fix TDO serialized or fix the PSE provider).
                GetStreamRangeArray(topicIdsAndStreamRangeInfoByDeviceId)
            };
            var typeHints = new[] { typeof(StreamRange[]) };

            // Polls every 100 ms, more often than the availability request.
            TransportDataObject result = GetResults<TransportDataObject>(hostedService, providerGuid, parameters, typeHints, 100, ProviderResultsUtilities.GetProviderResultsAsTransportDataObjectCompressed, timers);

            return result;
        }

        /// <summary>
        ///     Get the results of an already invoked PSE provider.
        /// </summary>
        /// <param name="timers">
        ///     State container to use to report time based metrics. If null then no instrumentation data will be
        ///     reported.
        /// </param>
        private static T GetResults<T>(Framework.Interfaces.Inventory.HostedService hostedService, Guid providerId, object[] parameters, Type[] typeHints,
            int sleepTimeMs, Func<RequestDescription, CommunicationClientHost<IRequest>, T> deserializer, TimerManager timers)
        {
            // Serialize the parameters (as an XML string) to place in the request.
            var serializer = new PayloadXml();
            // Contractually obligated to use "using" semantics - thanks to Microsoft.
            using (var requestHandler = new CommunicationClientHost<IRequest>(hostedService))
            {
                Stopwatch timerPayloadSerialize = CreateAndStartTimer(TimerTypeIdForPayloadSerialize, timers);
                string xmlSerializedParameters = serializer.Serialize(parameters, typeHints);
                StopTimer(timerPayloadSerialize);
                if (String.IsNullOrWhiteSpace(xmlSerializedParameters))
                {
                    throw new SerializationException("Failed to serialize parameters");
                }

                var bodyWriter = new ResultBodyWriter(xmlSerializedParameters);
                // Contractually obligated to use "using" semantics (to dispose message buffers and associated streams)
                // - thanks to Microsoft.
                using (Message message = Message.CreateMessage(MessageVersion.Soap11, "SubmitRequest", bodyWriter))
                {
                    // The provider GUID travels in a "Provider" header with an empty namespace;
                    // that header is how the engine selects the provider.
                    var messageHeader = MessageHeader.CreateHeader("Provider", string.Empty, providerId);
                    message.Headers.Add(messageHeader);

                    // NOTE: Per ClaimCheck own and dipose message (comes from here).
                    ClaimCheck claimCheck = requestHandler.Channel.SubmitRequest(message);
                    // The token is read without a null check, so a null claim check throws here
                    // before the status check can return false.
                    var requestDescription = new RequestDescription(claimCheck.RequestToken);

                    Stopwatch timerClaimCheck = CreateAndStartTimer(TimerTypeIdForClaimCheck, timers);
                    bool checkUntilComplete = CheckRequestStatusUntilComplete(requestHandler, sleepTimeMs, claimCheck);
                    StopTimer(timerClaimCheck);

                    // Delegate populating the result pending completion of the claim check.
                    var result = default(T);
                    if (checkUntilComplete)
                    {
                        Stopwatch timerDeserialize = CreateAndStartTimer(TimerTypeIdForDeserializeResults, timers);
                        result = deserializer(requestDescription, requestHandler);
                        StopTimer(timerDeserialize);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        ///     Consumes the Dictionary coming from the client and unwraps it to have a data structure suitable for sending
        ///     to the provider. This avoids some WCF/XML serialization issues that were too vague to be resolved at this time.
        /// </summary>
        private static object GetStreamRangeArray(IDictionary<long, Dictionary<long, StreamRange>> topicIdsAndStreamRangeInfoByDeviceId)
        {
            var result = new List<StreamRange>();

            if (topicIdsAndStreamRangeInfoByDeviceId != null)
            {
                foreach (KeyValuePair<long, Dictionary<long, StreamRange>> deviceToTopicIdAndTimes in topicIdsAndStreamRangeInfoByDeviceId)
                {
                    if (deviceToTopicIdAndTimes.Value == null)
                    {
                        continue;
                    }

                    foreach (KeyValuePair<long, StreamRange> topicTimes in deviceToTopicIdAndTimes.Value)
                    {
                        // A null StreamRange value throws NullReferenceException here.
                        result.Add(new StreamRange
                        {
                            LogicalDeviceId = deviceToTopicIdAndTimes.Key,
                            TopicId = topicTimes.Key,
                            StartTime = topicTimes.Value.StartTime,
                            EndTime = topicTimes.Value.EndTime
                        });
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        ///     Method to access a few ProviderEngine run time information.
        /// </summary>
        /// <param name="requestHandler">ProviderEngine client host passed as input.</param>
        /// <param name="millisecondSleepTimeBetweenChecks">
        ///     This property defines the time between each request to PSE to complete the request; this property exists as a means
        ///     of determining the resolution of the request.
        /// </param>
        /// <param name="claimCheck">Claim check identifying the task running in the provider engine.</param>
        /// <returns>Boolean value indicating whether the request succeeded or not.</returns>
        private static bool CheckRequestStatusUntilComplete(CommunicationClientHost<IRequest> requestHandler,
            int millisecondSleepTimeBetweenChecks,
            ClaimCheck claimCheck)
        {
            bool hasSucceeded = false;

            if (claimCheck == null)
            {
                return false;
            }

            try
            {
                bool endCheckLoop = false;
                while (!endCheckLoop)
                {
                    TicketStatusReport currentStatus = requestHandler.Channel.GetRequestStatus(claimCheck);

                    // Complete is the only success state; Failed, Unknown and CancelRequested all
                    // stop polling and report failure.
                    switch (currentStatus.CurrentState)
                    {
                        case RequestState.Complete:
                            endCheckLoop = true;
                            hasSucceeded = true;
                            break;
                        case RequestState.Failed:
                        case RequestState.Unknown:
                            endCheckLoop = true;
                            break;
                        case RequestState.CancelRequested:
                            endCheckLoop = true;
                            break;
                        default:
                            Thread.Sleep(millisecondSleepTimeBetweenChecks);
                            break;
                    }
                }
            }
            catch (FaultException)
            {
                hasSucceeded = false;
            }

            return hasSucceeded;
        }

        /// <summary>
        ///     Establishes a WCF connection with PSE Provider Engine.
        ///     If connectionSuccess bool is false means connection had some problem. 
        ///     If connectionSuccess is true, this means the connection went successful, but may
        ///     return a null instance of HostedService - in this case no providers are available in the PSE Engine.
        /// </summary>
        /// <param name="serverName">Name of the server on which PSE Provider Engine has been hosted.</param>
        /// <param name="port">Port number on which the PSE Provider Engine is listening.</param>
        /// <param name="endpointName">Endpoint name of the PSE Provider Engine.</param>
        /// <returns>Defines the WCF connection between the caller and the PSE Provider Engine
        /// including the name of the server on which PSE Provider Engine has been hosted,
        /// the port number on which the PSE Provider Engine is listening and
        /// the endpoint name of the PSE Provider Engine. After creating this connection we call
        /// SubmitRequest on the PSE Provider Engine to invoke certain provider. HostedService also
        /// provides information about the provider engine.
        /// Return value is null if the connection has not been successful.</returns>
        private static HostedService Connect(string serverName, ushort port, string endpointName, out bool connectionSuccess)
        {
            var result = new HostedService
            {
                Binding = BindingType.netTcp.ToString(),
                ServerName = serverName,
                Port = port,
                EndpointName = endpointName
            };
            connectionSuccess = true;

            return result;
        }

        private static Stopwatch CreateAndStartTimer(int timerTypeId, TimerManager timers)
        {
            return timers?.CreateAndStartTimer(timerTypeId, IsInstrumentationEnabled);
        }

        private static void StopTimer(Stopwatch timer)
        {
            TimerManager.StopTimer(timer, IsInstrumentationEnabled);
        }
    }
}
