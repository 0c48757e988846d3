/*
 * Same shape as DiscoveryException: an ApplicationException subclass whose four constructors,
 * including the protected one used by runtime serialization, pass their arguments unchanged to the
 * base class.
 */
namespace JaldeMex.ETL.Core.Data.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Summary description for GeneralApplicationException.
    /// </summary>
    public class GeneralApplicationException : ApplicationException
    {
        public GeneralApplicationException() : base() { }

        public GeneralApplicationException(string message) : base(message) { }

        public GeneralApplicationException(string message, Exception innerException) : base(message, innerException) { }

        protected GeneralApplicationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
