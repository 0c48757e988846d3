/*
 * Defines an ApplicationException subtype whose constructors only hand a message, an inner
 * exception or serialization data to the base class, adding no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.ETL.Instrumentation
{
    public class GeneralInstrumentationException : ApplicationException
    {
        public GeneralInstrumentationException()
        {
        }

        public GeneralInstrumentationException(string message) : base(message)
        {
        }

        public GeneralInstrumentationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets serialization rebuild the exception, forwarding both arguments unchanged to the
        /// base class.
        /// </summary>
        protected GeneralInstrumentationException(SerializationInfo info,
                                     StreamingContext context)
                                            : base(info, context)
        {
        }
    }
}
