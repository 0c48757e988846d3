/*
 * Exception derived from ApplicationException with the usual empty, message, message-plus-inner
 * and protected serialization constructors, each passing its arguments straight to the base class.
 */
namespace JaldeMex.ETL.Core.Data.Exceptions
{
    using System;
    using System.Runtime.Serialization;

	/// <summary>
	/// Summary description for DiscoveryException.
	/// </summary>
	public class DiscoveryException : ApplicationException
	{
        public DiscoveryException() : base() { }

        public DiscoveryException(string message) : base(message) { }

        public DiscoveryException(string message, Exception innerException) : base(message, innerException) { }

        protected DiscoveryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
