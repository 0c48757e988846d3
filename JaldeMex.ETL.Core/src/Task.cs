/*
 * Base for pipeline tasks. Execute runs the derived DoWork and turns a failure into a logged
 * error, a FatalError flag and a RuntimeException that wraps the cause, so the caller reads the
 * outcome from properties. Tasks pass batches through InQueue and OutQueue, which are assigned
 * from outside. Every logging overload ends in one private Log, or in LogCustomer. Both format
 * only when arguments are given.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using ValreNex.Tactical.Common.DataUtilities;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Task acts as the base class for all ETL tasks.
	/// </summary>
	public abstract class Task : Plugin, IDuplicateDataHandling, ISourceAndQuantityMappingInputProvider
	{
		/// <summary>
		/// Both queues are set only through the public properties, so they must be assigned before
		/// Execute runs DoWork.
		/// </summary>
		protected TaskDataQueue	inQueue;
		protected TaskDataQueue outQueue;
        private string m_LoggerRepository;
		/// <summary>
		/// Set by Execute on failure and exposed by FatalError; being protected, derived tasks can
		/// also set it.
		/// </summary>
		protected bool m_FatalError = false;
		/// <summary>
		/// Stays null unless Execute caught an exception other than ThreadAbortException.
		/// </summary>
		private Exception runtimeException = null;

		/// <summary>
		/// The user friendly name of this task
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public abstract string Name { get; }

		/// <summary>
		/// A consice but reasonably detailed description of this task.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public abstract string Description { get; }

		/// <summary>
		/// Abtraction for the work to be done
		/// </summary>
		protected abstract void DoWork();

		/// <summary>
		/// Log reads this on every call, so changing it sends later messages to the new repository.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
        public string LoggerRepository
		{
			get { return this.m_LoggerRepository; }
            set { this.m_LoggerRepository = value; }
		}

		[Browsable(false)]
		public virtual bool IsInstrumentationEnabled { get; set;}

		[XmlIgnore]
		[Browsable(false)]
		public TaskDataQueue InQueue
		{
			get {return inQueue;}
			set {inQueue = value;}
		}

		[XmlIgnore]
		[Browsable(false)]
		public TaskDataQueue OutQueue
		{
			get {return outQueue;}
			set {outQueue=value;}
		}

		/// <summary>
		///  Execute method being called from thread
		/// </summary>
		public void Execute()
		{
			// Any exception other than a thread abort is recorded here instead of being rethrown.
			// A thread abort is only logged at Info and leaves FatalError false.
			try
			{
				DoWork();
			}
			catch(System.Threading.ThreadAbortException)
			{
				LogInfo("Thread aborted");
			}
			catch(Exception ex)
			{
				m_FatalError = true;
				LogError(string.Format("Task {0} failed", Name), ex);
				// The wrapper uses the same text as the log entry and keeps the original exception
				// as InnerException.
				runtimeException = new ApplicationException(string.Format("Task {0} failed", Name), ex);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public Exception RuntimeException
		{
			get { return runtimeException; }
		}

		[XmlIgnore]
		[Browsable(false)]
		public bool FatalError
		{
			get { return m_FatalError; }
		}

		/// <summary>
		/// Lifecycle hooks that do nothing unless a derived task overrides them.
		/// </summary>
		public virtual void Init() { }

		public virtual void Finish() { }

        public virtual void Finish(bool didAnyTaskReportFatalError) { }

		/// <summary>
		/// By default a task requests no duplicate-data handling.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public virtual DuplicateDataHandlingOptions DuplicateDataHandling { get { return DuplicateDataHandlingOptions.None; } }

        #region Log Methods
        /// <summary>
        /// Every level except customer messages ends here, with Name and ": " in front, so a task
        /// named Sum logging "done" writes "Sum: done".
        /// </summary>
        private void Log(SystemLog.LoggingLevel level, string format, Exception exception, params object[] args)
        {
            // With no arguments the format is used verbatim. A plain message that contains braces,
            // such as an exception text, never reaches string.Format and cannot throw
            // FormatException.
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            SystemLog.Log(LoggerRepository, level, Name + ": " + message, exception);
        }

        protected void LogDebug(Exception exception)
        {
            // Reads exception.Message directly, so the exception must not be null. The cast to a
            // null array selects the overload with no format arguments.
            LogDebug(exception.Message, exception, (object[])null);
        }
        
        protected void LogDebug(string message)
        {
            LogDebug(message, null, (object[])null);
        }

        protected void LogDebug(string format, params object[] args)
        {
            LogDebug(format, null, args);
        }

        /// <summary>
        /// A call with a string and an Exception binds here rather than to the params overload, so
        /// the exception is attached instead of treated as a format argument.
        /// </summary>
        protected void LogDebug(string message, Exception exception)
        {
            LogDebug(message, exception, (object[])null);
        }

        protected void LogDebug(string format, Exception exception, params object[] args)
        {
            Log(SystemLog.LoggingLevel.Debug, format, exception, args);
        }

        protected void LogInfo(Exception exception)
        {
            LogInfo(exception.Message, exception, (object[])null);
        }

        protected void LogInfo(string message)
        {
            LogInfo(message, null, (object[])null);
        }

        protected void LogInfo(string format, params object[] args)
        {
            LogInfo(format, null, args);
        }

        protected void LogInfo(string message, Exception exception)
        {
            LogInfo(message, exception, (object[])null);
        }        
        
        protected void LogInfo(string format, Exception exception, params object[] args)
        {
            Log(SystemLog.LoggingLevel.Info, format, exception, args);
        }

        protected void LogWarn(Exception exception)
        {
            LogWarn(exception.Message, exception, (object[])null);
        }

        protected void LogWarn(string message)
        {
            LogWarn(message, null, (object[])null);
        }

        protected void LogWarn(string format, params object[] args)
        {
            LogWarn(format, null, args);
        }

        protected void LogWarn(string message, Exception exception)
        {
            LogWarn(message, exception, (object[])null);
        }

        protected void LogWarn(string format, Exception exception, params object[] args)
        {
            Log(SystemLog.LoggingLevel.Warn, format, exception, args);
        }

        protected void LogError(Exception exception)
        {
            LogError(exception.Message, exception, (object[])null);
        }

        protected void LogError(string message)
        {
            LogError(message, null, (object[])null);
        }

        protected void LogError(string format, params object[] args)
        {
            LogError(format, null, args);
        }

        protected void LogError(string message, Exception exception)
        {
            LogError(message, exception, (object[])null);
        }

        protected void LogError(string format, Exception exception, params object[] args)
        {
            Log(SystemLog.LoggingLevel.Error, format, exception, args);
        }

        protected void LogFatal(Exception exception)
        {
            LogFatal(exception.Message, exception, (object[])null);
        }

        protected void LogFatal(string message)
        {
            LogFatal(message, null, (object[])null);
        }

        protected void LogFatal(string format, params object[] args)
        {
            LogFatal(format, null, args);
        }
        
        protected void LogFatal(string message, Exception exception)
        {
            LogFatal(message, exception, (object[])null);
        }

        protected void LogFatal(string format, Exception exception, params object[] args)
        {
            Log(SystemLog.LoggingLevel.Fatal, format, exception, args);
        }

        protected void LogCustomer(string message)
        {
            LogCustomer(message, null, (object[])null);
        }

        protected void LogCustomer(string format, params object[] args)
        {
            LogCustomer(format, null, args);
        }

        protected void LogCustomer(string message, Exception exception)
        {
            LogCustomer(message, exception, (object[])null);
        }

        /// <summary>
        /// Customer messages bypass Log: they get no Name prefix and no level, and go to
        /// SystemLog.LogCustomerMessage.
        /// </summary>
        protected void LogCustomer(string format, Exception exception, params object[] args)
        {
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            SystemLog.LogCustomerMessage(LoggerRepository, message, exception);
        }
        #endregion Log Methods

        #region IMappingInputProviderOptions Members
        [Browsable(false)]
        public virtual bool IsSourceAndQuantityNameMappingInputProviderFeatureEnabled { get { return false; } set { } }

        public virtual MappingInputLookupResults GetSourceAndQuantityMappingInput(List<DataResource> sources, List<DataResource> quantities )
        {
            // Returns null unless overridden, whatever lists are passed.
            return null;
        }
        #endregion
    }
}
