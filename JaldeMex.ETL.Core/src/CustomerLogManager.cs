namespace JaldeMex.ETL.Core
{
    using System;
    using System.Reflection;
    using log4net.Core;

    /// <summary>
    /// Using the log4net API -- This wrapper class represents a CustomerLogManager
    /// </summary>
    /// <remarks>
    /// The CustomerLogManager is an adapter for logging.
    /// </remarks>
    public class CustomerLogManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerLogManager"/> class.
        /// </summary>
        private CustomerLogManager()
        {
            // Needed so that a user cannot create an instance of this object
        }

        /// <summary>
        /// Static Wrapper Handler for wrapping the logger object
        /// </summary>
        private static readonly WrapperMap s_WrapperMap = new WrapperMap(WrapperCreationHandler);

        /// <summary>
        /// Returns the named logger if it exists.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the named logger exists (in the default repository) then it
        /// returns a reference to the logger, otherwise it returns
        /// <c>null</c>.
        /// </para>
        /// </remarks>
        /// <param name="name">The fully qualified logger name to look for.</param>
        /// <returns>
        /// The logger found using the name passed, Null otherwise.
        /// </returns>
        /// <remarks>
        /// <para>
        /// If the named logger does not exist then <c>null</c> is returned.
        /// </para>
        /// </remarks>
        public static ICustomerLog Exists(string name)
        {
                       // GetCallingAssembly has to be called here, in the public entry point. If
                       // it were called inside a helper, the helper's assembly, not the caller's,
                       // would pick the repository.
                       return Exists(Assembly.GetCallingAssembly(), name);
        }

        /// <summary>
        /// Returns the named logger if it exists.
        /// </summary>
        /// <param name="domain">The domain to lookup in.</param>
        /// <param name="name">The fully qualified logger name to look for.</param>
        /// <returns>
        /// The logger found using the name passed, Null otherwise.
        /// </returns>
        /// <remarks>
        /// <para>
        /// If the named logger exists (in the specified domain) then it
        /// returns a reference to the logger, otherwise it returns
        /// <c>null</c>.
        /// </para>
        /// <para>
        /// If the named logger does not exist then <c>null</c> is returned.
        /// </para>
        /// </remarks>
        public static ICustomerLog Exists(string domain, string name)
        {
                        // If the logger does not exist, LoggerManager.Exists returns null and the
                        // wrapper map passes the null through. Callers must check for null.
                        return WrapLogger(LoggerManager.Exists(domain, name));
        }

        /// <summary>
        /// Returns the named logger if it exists.
        /// </summary>
        /// <param name="assembly">The assembly to use to lookup the domain.</param>
        /// <param name="name">The fully qualified logger name to look for.</param>
        /// <returns>
        /// The logger found using the name passed, Null otherwise.
        /// </returns>
        /// <remarks>
        /// <para>
        /// The <paramref name="assembly"/> specifies the domain to lookup 
        /// the logger in.
        /// </para>
        /// <para>
        /// If the named logger exists (in the specified domain) then it returns a 
        /// reference to the logger, otherwise it returns<c>null</c>.
        /// </para>
        /// </remarks>
        public static ICustomerLog Exists(Assembly assembly, string name)
        {
                        // The assembly is mapped to a repository by log4net's repository selector;
                        // the name is looked up only within that repository.
                        return WrapLogger(LoggerManager.Exists(assembly, name));
        }

        /// <summary>
        /// Returns all the currently defined loggers in the default domain
        /// </summary>
        /// <returns> An array of loggers</returns>
        public static ICustomerLog[] GetCurrentLoggers()
        {
                        // As with Exists, the calling assembly is resolved here so that the
                        // caller's repository is used.
                        return GetCurrentLoggers(Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Returns all the currently defined loggers in the specified domain.
        /// </summary>
        /// <param name="domain">The domain to lookup in</param>
        /// <returns> An array of loggers</returns>
        /// <remarks>
        /// <para>
        /// The <paramref name="domain"/> parameter specifies the domain
        /// to lookup the loggers in.
        /// </para>
        /// </remarks>
        public static ICustomerLog[] GetCurrentLoggers(string domain)
        {
                        // Every logger in the repository is wrapped, including loggers first
                        // created through the plain log4net ILog API.
                        return WrapLoggers(LoggerManager.GetCurrentLoggers(domain));
        }

        /// <summary>
        /// Returns all the currently defined loggers in the same domain as the
        /// specified assembly.
        /// </summary>
        /// <param name="assembly">The assembly to use to lookup the domain</param>
        /// <returns> An array of loggers</returns>
        /// <remarks>
        /// <para>
        /// The <paramref name="assembly"/> parameter specifies the domain
        /// to lookup the loggers in. 
        /// </para>
        /// </remarks>
        public static ICustomerLog[] GetCurrentLoggers(Assembly assembly)
        {
                        // The result has one wrapper per logger, in the order log4net returns
                        // them.
                        return WrapLoggers(LoggerManager.GetCurrentLoggers(assembly));
        }

        /// <summary>
        /// Returns the named Customer logger, creating it if necessary.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method uses <see cref="Assembly.GetCallingAssembly" /> to
        /// determine the domain to create the logger in.
        /// </para>
        /// <para>
        /// This method will return the <see cref="ICustomerLog" />
        /// for the specified <paramref name="name" />. If the requested logger
        /// does not already exist it will be created. The name of the
        /// created <see cref="ICustomerLog" />
        /// will be set to <paramref name="name" />.
        /// </para>
        /// </remarks>
        /// <param name="name">The fully qualified logger name to return.</param>
        /// <returns> 	An instantiated  <see cref="ICustomerLog"/> 
        /// object.</returns>
        /// <seealso cref="ICustomerLog"/>
        public static ICustomerLog GetLogger(string name)
        {
                        // The calling assembly is captured in this frame before delegating, so the
                        // logger is created in the caller's repository.
                        return GetLogger(Assembly.GetCallingAssembly(), name);
        }

        /// <summary>
        /// Gets a <see cref="ICustomerLog" /> for the specified domain
        /// and with the specified name.
        /// </summary>
        /// <param name="domain">The domain to lookup the logger in.</param>
        /// <param name="name">The fully qualified logger name to return.</param>
        /// <returns>The <see cref="ICustomerLog" />
        /// will be set to <paramref name="name" />.</returns>
        /// <remarks>
        /// <para>
        /// This method will return the <see cref="ICustomerLog" />
        /// for the specified <paramref name="name" />. If the requested logger
        /// does not already exist it will be created. The name of the
        /// created <see cref="ICustomerLog" />
        /// will be set to <paramref name="name" />.
        /// </para>
        /// </remarks>
        public static ICustomerLog GetLogger(string domain, string name)
        {
                        // SystemLog passes the job's repository name as the domain here, so each
                        // job's customer messages go to that repository's appenders.
                        return WrapLogger(LoggerManager.GetLogger(domain, name));
        }

        /// <summary>
        /// Gets a <see cref="ICustomerLog" /> for the specified assembly
        /// and with the specified name.
        /// </summary>
        /// <param name="assembly">The assembly to lookup the domain in.</param>
        /// <param name="name">The fully qualified logger name to return.</param>
        /// <returns>The <see cref="ICustomerLog" /> will be set to <paramref name="name" />.</returns>
        /// <remarks>
        /// <para>
        /// This method will return the <see cref="ICustomerLog" />
        /// for the specified <paramref name="name" />. If the requested logger
        /// does not already exist it will be created. The name of the
        /// created <see cref="ICustomerLog" />
        /// will be set to <paramref name="name" />.
        /// </para>
        /// </remarks>
        public static ICustomerLog GetLogger(Assembly assembly, string name)
        {
            // Repeated calls with the same name return the same log4net logger, and through the
            // wrapper map the same CustomerLogImpl.
            return WrapLogger(LoggerManager.GetLogger(assembly, name));
        }

        /// <summary>
        /// Gets a <see cref="ICustomerLog" /> for the type of the calling 
        /// object in the 
        /// calling <see cref="Assembly" />.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The <see cref="ICustomerLog" />
        /// with name <see cref="Type.FullName" />.
        /// </returns>
        /// <remarks>
        /// <para>
        /// Creates a new customer Logger for the <paramref name="type"/> object. The
        /// calling <c>Assembly</c> is used to look up the log domain.
        /// A logger will be instantiated with
        /// name <see cref="Type.FullName" />.
        /// </para>
        /// <para>
        /// This method will return the <see cref="ICustomerLog" />
        /// for the name. If the requested logger
        /// does not already exist it will be created. The name of the
        /// created <see cref="ICustomerLog" />
        /// will be set accordingly.
        /// </para>
        /// </remarks>
        public static ICustomerLog GetLogger(Type type)
        {
                        // The logger name is the type's FullName, so the same type always maps to
                        // the same logger within a repository.
                        return GetLogger(Assembly.GetCallingAssembly(), type.FullName);
        }

        /// <summary>
        /// Method to return a <see cref="ICustomerLog" />
        /// </summary>
        /// <param name="domain">The domain to lookup the logger in</param>
        /// <param name="type">The type to lookup a <see cref="ICustomerLog" /></param>
        /// <returns>The <see cref="ICustomerLog" />
        /// with name <see cref="Type.FullName" />.
        /// </returns>
        /// <remarks>
        /// <para>
        /// Creates a new Customer logger for the <paramref name="type"/> object
        /// in the given domain. A logger will be instantiated with
        /// name <see cref="Type.FullName" />.
        /// </para>
        /// <para>
        /// This method will return the <see cref="ICustomerLog" />
        /// for the name. If the requested logger
        /// does not already exist it will be created. The name of the
        /// created <see cref="ICustomerLog" />
        /// will be set accordingly.
        /// </para>
        /// </remarks>
        public static ICustomerLog GetLogger(string domain, Type type)
        {
                        // log4net names this logger after type.FullName, matching GetLogger(Type).
                        return WrapLogger(LoggerManager.GetLogger(domain, type));
        }

        /// <summary>
        /// Method to return a <see cref="ICustomerLog" />
        /// </summary>
        /// <param name="assembly">The assembly to use to get the domain to lookup the logger in.</param>
        /// <param name="type">The type to lookup a logger for</param>
        /// <returns>The <see cref="ICustomerLog" />
        /// with name <see cref="Type.FullName" />.
        /// </returns>
        /// <remarks>	
        /// <para>
        /// Creates a new customer logger for the <paramref name="type"/> object. The
        /// <paramref name="assembly"/> determines the log domain.
        /// A logger will be instantiated with
        /// name <see cref="Type.FullName" />.
        /// </para>
        /// <para>
        /// This method will return the <see cref="ICustomerLog" />
        /// for the name. If the requested logger
        /// does not already exist it will be created. The name of the
        /// created <see cref="ICustomerLog" />
        /// will be set accordingly.
        /// </para>
        /// </remarks>		
        public static ICustomerLog GetLogger(Assembly assembly, Type type)
        {
                        // The assembly picks the repository and the type picks the logger name.
                        return WrapLogger(LoggerManager.GetLogger(assembly, type));
        }

        /// <summary>
        /// The wrapper creation handler
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <returns>A <see cref="CustomerLogImpl"/> wrapping the logger.</returns>
        private static ILoggerWrapper WrapperCreationHandler(ILogger logger)
        {
            // This is the only place wrappers are created. Every logger handed out by this class
            // is therefore a CustomerLogImpl, which makes the cast in WrapLogger valid.
            return new CustomerLogImpl(logger);
        }

        /// <summary>
        /// Takes an existing logger and wraps it inside a customer logger
        /// </summary>
        /// <param name="logger">The logger to wrap.</param>
        /// <remarks>This method returns a wrapped logger.</remarks>
        /// <returns>The wrapped logger.</returns>
        private static ICustomerLog WrapLogger(ILogger logger)
        {
            // The wrapper map caches one wrapper per logger, so the customer level is resolved
            // once per logger and not on every call.
            return (ICustomerLog)s_WrapperMap.GetWrapper(logger);
        }

        /// <summary>
        /// Wraps a set of loggers
        /// </summary>
        /// <param name="loggers">A set of loggers to wrap</param>
        /// <remarks>An array of loggers is taken here. For each logger in the array a wrapper object is created
        /// The wrapper is created through the static method <see cref="WrapperCreationHandler"/>
        /// </remarks>
        /// <returns>The wrapped loggers.</returns>
        private static ICustomerLog[] WrapLoggers(ILogger[] loggers)
        {
            // The result array always has the same length as the input; an empty input gives an
            // empty array.
            var results = new ICustomerLog[loggers.Length];

            for (int i = 0; i < loggers.Length; i++)
            {
                results[i] = WrapLogger(loggers[i]);
            }

            return results;
        }
    }
}
