using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.Inventory;
using JaldeMex.ETL.Instrumentation;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <remarks>
    ///     THREAD SAFETY: The code that utilized this class is thread safe (re-entrant and can be invoked from multiple
    ///     threads). HOWEVER: this class is stateful and an instance of this class should only be use on ONE thread and only
    ///     utilized with ONE invocation of the PSE provider; said it another way, DO NOT use an instance of this class across
    ///     multiple threads and DO NOT re-use an instance of this class unless you are certain the PSE provider (GetData...
    ///     provider in PSE Core) invocation that used this class is complete.
    /// </remarks>
    public class InvokeGetDataByStreamRangeCompressedProviderParameters
    {
        /// <summary>
        /// The dictionary is kept by reference and not copied, so later changes by the caller show
        /// up in the request built from it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        public InvokeGetDataByStreamRangeCompressedProviderParameters(IDictionary<long, Dictionary<long, StreamRange>> deviceIdTopicIdsAndStreamRangeInfo)
        {
            DeviceIdTopicIdsAndStreamRangeInfo = deviceIdTopicIdsAndStreamRangeInfo;
        }

        /// <summary>
        /// Nothing in the client logic shown here reads or writes this property.
        /// </summary>
        public HostedService ProviderEngineHostedService { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        public IDictionary<long, Dictionary<long, StreamRange>> DeviceIdTopicIdsAndStreamRangeInfo { get; private set; }

        /// <summary>
        /// Success and ReasonForRetryOrFailure are not set by the invocation code shown here;
        /// callers must not rely on them being filled in.
        /// </summary>
        public string ReasonForRetryOrFailure { get; set; }

        public bool Success { get; set; }

        /// <summary>
        ///     You will need to manually introspect it after this interaction - it is not updated until the underlying
        ///     provider is done with its work, not while it is working (streaming).
        /// </summary>
        public TimerManager Timers { get; set; }
    }
}
