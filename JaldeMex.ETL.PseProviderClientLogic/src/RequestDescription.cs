using System;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    ///     Helper class to keep the request ID of a PSE invocation and some other information about the request.
    /// </summary>
    /// <remarks>
    ///     This is an immutable type - it is thread safe once initialized.
    /// </remarks>
    public class RequestDescription
    {
        /// <summary>
        ///     Creates an instance of a design time structure to keep some information about the PSE request.
        /// </summary>
        public RequestDescription(string requestToken)
        {
            RequestToken = requestToken;
            // Local time is recorded with its offset at construction, just after the request is
            // submitted.
            InvocationTime = DateTimeOffset.Now;
        }

        /// <summary>
        ///     Unique request human-readable name by which this request is identified by PSE.
        /// </summary>
        public string RequestToken { get; private set; }

        /// <summary>
        ///     Time where the request was sent to provider to process.
        /// </summary>
        public DateTimeOffset InvocationTime { get; private set; }
    }
}
