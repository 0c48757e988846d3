namespace JaldeMex.ETL.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using log4net;
    using log4net.Core;
    using log4net.Appender;
    using log4net.Repository;

    /// <summary>
    /// Provides static logging helpers over the log4net repositories
    /// </summary>
    public class SystemLog
    {
        // Default logger if the specified repository doesnt exist
        private static ILog defaultLogger = LogManager.GetLogger("ETLEngine (Default)");
        
        /// <summary>
        /// Customer is not handled by DoLog and makes it throw. Customer messages must go through
        /// LogCustomerMessage.
        /// </summary>
        public enum LoggingLevel
        {
            Debug = 0,
            Info = 1,
            Warn = 2,
            Error = 3,
            Fatal = 4,
            Customer = 5
        }

        /// <summary>
        /// Checks to see if the specified repository exists
        /// </summary>
        /// <param name="repositoryName">The name of the repository</param>
        /// <returns>True if the repository exists; otherwise, false.</returns>
        public static bool RepositoryExists(string repositoryName)
        {
            ILoggerRepository[] repositories = LogManager.GetAllRepositories();
            foreach (ILoggerRepository repo in repositories)
            {
                // The name comparison is ordinal and case-sensitive, so "Job1" and "job1" are
                // different repositories.
                if (repo.Name.Equals(repositoryName))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Logs the message to the default logger repository
        /// </summary>
        /// <param name="level">The logging level</param>
        /// <param name="message">The message to log</param>
        public static void Log(LoggingLevel level, string message)
        {
            Log(level, message, null);
        }

        /// <summary>
        /// Logs the message to the default logger repository
        /// </summary>
        /// <param name="level">The logging level</param>
        /// <param name="message">The message to log</param>
        /// <param name="exception">The exception to log</param>
        public static void Log(LoggingLevel level, string message, Exception exception)
        {
            // Messages go to the "ETLEngine (Default)" logger of log4net's default repository.
            DoLog(defaultLogger, level, message, exception);
        }
        
        /// <summary>
        /// Logs the message to the specified repository
        /// </summary>
        /// <param name="repositoryName">The repository that where the message will be logged to</param>
        /// <param name="level">The logging level</param>
        /// <param name="message">The message to log</param>
        public static void Log(string repositoryName, LoggingLevel level, string message)
        {
            Log(repositoryName, level, message, null);
        }

        /// <summary>
        /// Logs the message to the specified repository
        /// </summary>
        /// <param name="repositoryName">The repository name</param>
        /// <param name="level">The logging level</param>
        /// <param name="message">The message to log</param>
        /// <param name="exception">The exception to log</param>
        public static void Log(string repositoryName, LoggingLevel level, string message, Exception exception)
        {
            // If the repository does not exist, this falls back to the default logger instead of
            // failing.
            var logger = GetLogger(repositoryName);
            DoLog(logger, level, message, exception);
        }

        /// <summary>
        /// Logs the data from a data trace to a file
        /// </summary>
        /// <param name="repositoryName">The repository name</param>
        /// <param name="traceName">The trace name</param>
        /// <param name="data">The SQData representing the trace</param>
        public static void LogDataTrace(string repositoryName, string traceName, List<SQData> data)
        {
            // The path is built by plain concatenation. For example, repository "Job1" and trace
            // "Run" give BaseDirectory + "DataTrace\Job1\Run.htm".
            var filename = AppDomain.CurrentDomain.BaseDirectory + "DataTrace\\" + repositoryName + "\\" + traceName + ".htm";
            // Any error is logged at Debug level and swallowed, so a failed trace never stops the
            // caller.
            LogDataToHTML(filename, data);
        }

        /// <summary>
        /// Logs the message with the given logger
        /// </summary>
        /// <param name="logger">The logger to use</param>
        /// <param name="level">The logging level</param>
        /// <param name="message">The message to log</param>
        /// <param name="exception">The exception to log</param>
        private static void DoLog(ILog logger, LoggingLevel level, string message, Exception exception)
        {
            DoLog(logger, level, message, exception, string.Empty, null);
        }

        /// <summary>
        /// Logs the message, prefixed with the current thread id, with the given logger
        /// </summary>
        /// <param name="logger">The logger to use</param>
        /// <param name="level">The logging level</param>
        /// <param name="message">The message to log</param>
        /// <param name="exception">The exception to log</param>
        /// <param name="fileName">Not used</param>
        /// <param name="data">Not used</param>
        private static void DoLog(ILog logger, LoggingLevel level, string message, Exception exception, string fileName, List<SQData> data)
        {
            // The thread id lets lines from parallel jobs be told apart, for example "Thread ID
            // (7) - Loading".
            string logMessage = string.Format("Thread ID ({0}) - {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, message);

            switch (level)
            {
                case LoggingLevel.Debug:
                    logger.Debug(logMessage, exception);
                    break;
                case LoggingLevel.Info:
                    logger.Info(logMessage, exception);
                    break;
                case LoggingLevel.Warn:
                    logger.Warn(logMessage, exception);
                    break;
                case LoggingLevel.Error:
                    logger.Error(logMessage, exception);
                    break;
                case LoggingLevel.Fatal:
                    logger.Fatal(logMessage, exception);
                    break;

            default:
                // This is reached by LoggingLevel.Customer as well as by any undefined value.
                throw new ApplicationException("Unknown Logging Level");
            }
        }

        
        /// <summary>
        /// Logs the Customer Appender message
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="message">The object message.</param>
        public static void LogCustomerMessage(string repositoryName, object message)
        {
            LogCustomerMessage(repositoryName, message, null);
        }

        /// <summary>
        /// Logs the customer message.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="message">The object log Customer Appender message.</param>
        /// <param name="ex">The exception whose message is appended, if any.</param>
        public static void LogCustomerMessage(string repositoryName, object message, Exception ex)
        {
          // The repository name is used as the log4net domain. Unlike Log, there is no fallback to
          // the default logger here.
          var logger = CustomerLogManager.GetLogger(repositoryName, "ETLEngine (" + repositoryName + ")");
          logger.Log(message, ex);
        }

        /// <summary>
        /// Checks whether any appender of the repository accepts the given level
        /// </summary>
        /// <param name="level">The level to check</param>
        /// <param name="repository">The repository whose appenders are checked</param>
        /// <returns>True if an appender's threshold lets the level through; otherwise, false.</returns>
        private static bool IsAppender(Level level, ILoggerRepository repository)
        {
            IAppender[] appenders = repository.GetAppenders();
            foreach (IAppender appender in appenders)
            {
                AppenderSkeleton skeleton = appender as AppenderSkeleton;
                if (skeleton != null)
                {
                    // An appender accepts the level when its threshold is at or below it, for
                    // example threshold WARN accepts ERROR.
                    if (skeleton.Threshold.CompareTo(level) <= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the logger of the repository, or the default logger if the repository doesn't exist
        /// </summary>
        /// <param name="repositoryName">The repository name</param>
        /// <returns>The logger to use.</returns>
        private static ILog GetLogger(string repositoryName)
        {
            ILog logger = null;

            if (RepositoryExists(repositoryName))
            {
                // The logger name matches the one used for customer messages, so both kinds of
                // message from a job share one logger.
                logger = LogManager.GetLogger(repositoryName, "ETLEngine (" + repositoryName + ")");
            }

            if (logger != null)
            {
                return logger;
            }

            return defaultLogger;
        }

        /// <summary>
        /// Writes the data as an HTML table to the given file
        /// </summary>
        /// <param name="fileName">The file to write</param>
        /// <param name="data">The data to write</param>
        private static void LogDataToHTML(string fileName, List<SQData> data)
        {
            TextWriter writer = null;

            try
            {
                // Remove an existing trace file, or create its folder if needed
                if (File.Exists(fileName))
                {
                    // An existing file is deleted so that each trace starts empty. Its folder then
                    // already exists, so only the else branch needs to create it.
                    File.Delete(fileName);
                }
                else
                {
                    var folder = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }

                writer = new StreamWriter(fileName);
            }
            catch (Exception ex)
            {
                SystemLog.Log(LoggingLevel.Debug, "Cannot create data trace output (" + fileName + ")", ex);
                // Failures are reported at Debug level to the default logger; no file means no
                // output and no exception.
                return;
            }

            try
            {
                // HTML table header row
                writer.Write("<table border=1 cellpadding=1 cellspacing=5><tr><th align=left>Start Source</th><th align=left>End Source</th><th align=left>Start Quantity</th><th align=left>End Quantity</th><th align=left>Value</th><th align=left>Timestamp</th><th align=left>TimestampUTC</th><th align=left>Timezone</th></tr>");

                // HTML rows
                foreach (SQData sqdt in data)
                {
                    // An entry without tuples still gets one row, with empty value and timestamp
                    // cells, so every entry appears in the file. Each row has eight cells,
                    // matching the header.
                    if (sqdt.Tuples.Count <= 0)
                    {
                        writer.Write("<tr>");

                        // Unmapped names fill Start and leave End empty; mapped names show the old
                        // name as Start and the new name as End.
                        if (!sqdt.Source.HasBeenMapped)
                        {
                            writer.Write("<td>" + sqdt.Source.ResourceName + "</td>" + "<td/>");
                        }
                        else
                        {
                        writer.Write("<td>" + sqdt.Source.OldResourceName + "</td>" + "<td>" + sqdt.Source.ResourceName + "</td>");
                        }

                        if (!sqdt.Quantity.HasBeenMapped)
                        {
                            writer.Write("<td>" + sqdt.Quantity.ResourceName + "</td>" + "<td/>");
                        }
                        else
                        {
                            writer.Write("<td>" + sqdt.Quantity.OldResourceName + "</td>" + "<td>" + sqdt.Quantity.ResourceName + "</td>");
                        }

                        writer.Write("<td/><td/><td/></tr>");
                        continue;
                    }

                    foreach(TVTuple tuple in sqdt.Tuples)
                    {
                        writer.Write("<tr>");

                        if (!sqdt.Source.HasBeenMapped)
                        {
                            writer.Write("<td>" + sqdt.Source.ResourceName + "</td>" + "<td/>");
                        }
                        else
                        {
                            writer.Write("<td>" + sqdt.Source.OldResourceName + "</td>" + "<td>" + sqdt.Source.ResourceName + "</td>");
                        }

                        if (!sqdt.Quantity.HasBeenMapped)
                        {
                            writer.Write("<td>" + sqdt.Quantity.ResourceName + "</td>" + "<td/>");
                        }
                        else
                        {
                            writer.Write("<td>" + sqdt.Quantity.OldResourceName + "</td>" + "<td>" + sqdt.Quantity.ResourceName + "</td>");
                        }

                        if (tuple.Val != null)
                        {
                            writer.Write("<td>" + tuple.Val + "</td>");
                        }
                        else
                        {
                            writer.Write("<td/>");
                        }

                        if (tuple.Timestamp != null)
                        {
                            //Write Timestamp
                            DateTime baseTime = tuple.Timestamp.TimestampSourceLocal;
                            // DateTime.MinValue counts as "no timestamp" and is written as an
                            // empty cell.
                            if (tuple.Timestamp.TimestampSourceLocal != DateTime.MinValue)
                            {
                                writer.Write("<td>" + tuple.Timestamp.TimestampSourceLocal + "</td>");
                            }
                            else
                            {
                                writer.Write("<td/>");
                            }

                            //Write Timestamp UTC
                            baseTime = tuple.Timestamp.TimestampUTC;
                            if (tuple.Timestamp.TimestampUTC != DateTime.MinValue)
                            {
                                writer.Write("<td>" + tuple.Timestamp.TimestampUTC + "</td>");
                            }
                            else
                            {
                                writer.Write("<td/>");
                            }

                            if (tuple.Timestamp.Timezone != null)
                            {
                                writer.Write("<td>" + tuple.Timestamp.Timezone.Name + "</td>");
                            }
                            else
                            {
                                writer.Write("<td/>");
                            }
                        }
                        else
                        {
                            // With no timestamp object, three empty cells keep the row aligned
                            // with the Timestamp, TimestampUTC and Timezone columns.
                            writer.Write("<td/><td/><td/>");
                        }

                        writer.Write("</tr>");
                    }
                }

                writer.Write("</table>");
            }
            catch (Exception ex)
            {
                SystemLog.Log(LoggingLevel.Debug, "Cannot write to data trace output (" + fileName + ")", ex);
                // The finally block still runs, so the partly written file is closed.
                return;
            }
            finally // job done -- close off pipe and file handles
            {
                try
                {
                    // The writer is never null here, because the first try block returns before
                    // this point if it could not be created. Errors on close are ignored so that
                    // they cannot hide the result.
                    writer.Close();
                }
                catch
                {

                }
            }
        }
    }
}
