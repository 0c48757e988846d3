namespace JaldeMex.ETL.Core
{
    using System;
    using log4net;
    using log4net.Core;
    using log4net.Repository;
    using log4net.Util;

    /// <summary>
    /// Implementation of Logging for typical customer messages. 
    /// </summary>
    public class CustomerLogImpl : LogImpl, ICustomerLog
    {
        /// <summary>
        /// The level customer static property
        /// </summary>
        private static readonly Level s_DefaultLevelCustomer = new Level(50000, "CUSTOMER");

        /// <summary>
        /// The this declaring type
        /// </summary>
        private static readonly Type ThisDeclaringType = typeof (CustomerLogImpl);

        /// <summary>
        /// The member level customer.
        /// </summary>
        private Level m_LevelCustomer;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerLogImpl"/> class.
        /// </summary>
        /// <param name="logger">The logger to wrap.</param>
        public CustomerLogImpl(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Reload the levels configured for this logger
        /// </summary>
        /// <param name="repository"> The repository in which to look up the logging levels</param>
        /// <remarks>The customer level is looked up in the level map of the repository; if the repository
        /// does not define it, the default customer level is used.</remarks>
        protected override void ReloadLevels(ILoggerRepository repository)
        {
            // The base levels are reloaded first so that the customer level is added on top of the
            // standard levels for this repository.
            base.ReloadLevels(repository);
            // Looks up a level named CUSTOMER in this repository; if there is none, the default at
            // value 50000 is added. That is the same value as log4net's NOTICE, so a
            // LevelRangeFilter set to NOTICE..NOTICE lets these messages through, because levels
            // are compared by value.
            m_LevelCustomer = repository.LevelMap.LookupWithDefault(s_DefaultLevelCustomer);
        }

        /// <summary>
        /// Logs the customer message as an Object
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <remarks>Logs the message at the customer level. Filtering is left to the repository and the appenders.</remarks>
        public void Log(object message)
        {
            // There is no enabled check here: Logger.Log compares the level against the logger
            // itself. The message is passed as an object, so it is only turned into a string if an
            // appender writes it.
            Logger.Log(ThisDeclaringType, m_LevelCustomer, message, null);
        }

        /// <summary>
        /// Logs the customer message as an Object and a possible exception error
        /// </summary>
        /// <param name="message">The customer message.</param>
        /// <param name="t">The exception.</param>
        /// <remarks>Logs the message at the customer level; the exception message, if any, is appended to the text.
        /// Filtering is left to the repository and the appenders.</remarks>
        public void Log(object message, Exception t)
        {
            
                // Only the exception's Message text goes into the log. The exception itself is
                // never passed on, so no stack trace or inner exception appears in the customer
                // log.
                string combinedMessage;
                if (t == null)
                {
                    // The message must not be null when there is no exception, because ToString is
                    // called on it directly.
                    combinedMessage = message.ToString();
                }
                else
                {
                    // For example, "Load failed" with an exception message "Timeout" gives "Load
                    // failed -- The exact error message is: Timeout".
                    combinedMessage = string.Format("{0} -- The exact error message is: {1}", message, t.Message);
                }

                Logger.Log(ThisDeclaringType, m_LevelCustomer, combinedMessage, null);
           
        }
        
        /// <summary>
        /// Logs as a formatted object. The message is only formatted when the customer level is enabled.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The args.</param>
        /// <remarks>Logs the message at the customer level using the invariant culture.
        /// Filtering is left to the repository and the appenders.</remarks>
        public void LogFormat(string format, params object[] args)
        {
            // The level is checked first so that no SystemStringFormat is created when nothing
            // would be written. The text is only formatted later, when an appender renders it.
            if (IsCustomerLogEnabled)
            {
                Logger.Log(ThisDeclaringType, m_LevelCustomer, new SystemStringFormat(System.Globalization.CultureInfo.InvariantCulture, format, args), null);
            }
        }

        /// <summary>
        /// Logs a formatted message at the customer level, using the given format provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">The args.</param>
        /// <remarks>Logs the message at the customer level. Filtering is left to the repository and the appenders.</remarks>
        public void LogFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsCustomerLogEnabled)
            {
                Logger.Log(ThisDeclaringType, m_LevelCustomer, new SystemStringFormat(provider, format, args), null);
            }
        }

        /// <summary>
        /// Checks to see if the customer level is enabled
        /// </summary>
        /// <returns>true if the customer level is enabled in the underlying Log</returns>
        public bool IsCustomerLogEnabled
        {
            // This is re-evaluated on every call, so it follows changes to the repository
            // threshold or logger level at runtime.
            get { return Logger.IsEnabledFor(m_LevelCustomer); }
        }
    }
}
