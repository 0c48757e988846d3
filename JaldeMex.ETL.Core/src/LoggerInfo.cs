namespace JaldeMex.ETL.Core
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Repository;

    /// <summary>
    /// Holds the log4net settings of the application and sets up
    /// logging repositories from them.
    /// </summary>
    public class LoggerInfo
    {
        /// <summary>
        /// Contains the settings for the logger
        /// </summary>
        private XmlElement logSettings;

        #region LogSettingsContent s_defaultCustomerMessageSettingsXml has been copy from JaldeMex.ETL.Core/Logging.Config, The Messages must be synced if you change anything here
        // Default settings of the customer message appender
        private const string defaultCustomerMessageSettingsXml = "" +
                "<appender name=\"" + APPENDER_CUSTOMER + "\" type=\"log4net.Appender.RollingFileAppender\">" +
                  "      <file value=\"Log\\customer.log\" />" +
                  "      <appendToFile value=\"true\" />" +
                  "      <lockingModel type=\"log4net.Appender.FileAppender+MinimalLock\" />" +
                  "      <rollingStyle value=\"size\" />" +
                  "      <maxSizeRollBackups value=\"10\" />" +
                  "      <maximumFileSize value=\"10MB\" />" +
                  "      <filter type=\"log4net.Filter.LevelRangeFilter\">" +
                  "        <levelMin value=\"NOTICE\" />" +
                  "        <levelMax value=\"NOTICE\" />" +
                  "      </filter>" +
                  "      <layout type=\"log4net.Layout.PatternLayout\">" +
                  "        <header value=\"[ETL Run Started]&#13;&#10;\" />" +
                  "        <footer value=\"[ETL Run Finished]&#13;&#10;\" />" +
                  "        <conversionPattern value=\"%date{yyyy'-'MM'-'dd HH':'mm':'ss'.'fff},%message%newline\" />" +
                  "      </layout>" +
                  "    </appender>";

        // Default log settings that show debug, error, customer, windows eventlog and smtp
        // This variable has been copy from Logging.config. Please ensure this value is synced with logging.config.
        private const string defaultLogSettingsXml = "" +
            "<log4net>" +
            "			<appender name=\"" + APPENDER_DEBUGLOG + "\" type=\"log4net.Appender.RollingFileAppender\">" +
                    "				<threshold value=\"debug\" />" +
                    "					<file value=\"Log\\trace.log\" />" +
                    "				<appendToFile value=\"true\" />" +
                    "					<lockingModel type=\"log4net.Appender.FileAppender+MinimalLock\" />" +
                    "				<rollingStyle value=\"size\" />" +
                    "					<maxSizeRollBackups value=\"10\" />" +
                    "				<maximumFileSize value=\"1MB\" />" +
                    "					<layout type=\"log4net.Layout.PatternLayout\">" +
                    "				<header value=\"[Job Logger Started]&#13;&#10;\" />" +
                    "					<footer value=\"[Job Logger Finished]&#13;&#10;\" />" +
                    "				<conversionPattern value=\"%date %-5level %logger - %message%newline\" />" +
                    "					</layout>" +
                    "			</appender>" +
                    "			<appender name=\"" + APPENDER_ERRORLOG + "\" type=\"log4net.Appender.RollingFileAppender\">" +
                    "				<threshold value=\"error\" />" +
                    "					<file value=\"Log\\error.log\" />" +
                    "				<appendToFile value=\"true\" />" +
                    "					<lockingModel type=\"log4net.Appender.FileAppender+MinimalLock\" />" +
                    "				<rollingStyle value=\"size\" />" +
                    "					<maxSizeRollBackups value=\"10\" />" +
                    "				<maximumFileSize value=\"1MB\" />" +
                    "					<layout type=\"log4net.Layout.PatternLayout\">" +
                    "				<header value=\"[Job Logger Started]&#13;&#10;\" />" +
                    "					<footer value=\"[Job Logger Finished]&#13;&#10;\" />" +
                    "				<conversionPattern value=\"%date %-5level %logger - %message%newline\" />" +
                    "					</layout>" +
                    "			</appender>" + defaultCustomerMessageSettingsXml +
                    "			<appender name=\"" + APPENDER_EVENTLOG + "\" type=\"log4net.Appender.EventLogAppender\">" +
                    "				<applicationName value=\"ETL Engine\" />" +
                    "					<logName value=\"ETL Engine\" />" +
                    "				<threshold value=\"warn\" />" +
                    "					<layout type=\"log4net.Layout.PatternLayout\">" +
                    "				<conversionPattern value=\"%date %-5level %logger - %message%newline\" />" +
                    "					</layout>" +
                    "			</appender>" +
                    "			<appender name=\"" + APPENDER_SMTP + "\" type=\"log4net.Appender.SmtpAppender\">" +
                    "				<threshold value=\"error\" />" +
                    "					<to value=\"to@domain.com\" />" +
                    "				<from value=\"from@domain.com\" />" +
                    "					<subject value=\"ETL Engine Errors\" />" +
                    "				<smtpHost value=\"localhost\" />" +
                    "					<authentication value=\"none\" />" +
                    "				<bufferSize value=\"20\" />" +
                    "					<lossy value=\"false\" />" +
                    "				<layout type=\"log4net.Layout.PatternLayout\">" +
                    "					<conversionPattern value=\"%date %-5level %logger - %message%newline\" />" +
                    "						</layout>" +
                    "			</appender>" +
                    "            <root>" +
                    "				<level value=\"ALL\" />" +
                    "				<appender-ref ref=\"" + APPENDER_ERRORLOG + "\" />" +
                    "				<appender-ref ref=\"" + APPENDER_EVENTLOG + "\" />" +
                    "            <appender-ref ref=\"" + APPENDER_CUSTOMER + "\" />" +
                    "		</root>" +
                    "	</log4net>";
        #endregion
        /// <summary>
        /// The constant for the appender for the debug log
        /// </summary>
        private const string APPENDER_DEBUGLOG = "DebugFileAppender";

        /// <summary>
        /// The constant for the appender for the error log
        /// </summary>
        private const string APPENDER_ERRORLOG = "ErrorFileAppender";

        /// <summary>
        /// The constant for the appender for the event log
        /// </summary>
        private const string APPENDER_EVENTLOG = "WindowsEventLog";

        /// <summary>
        /// The constant for the appender for the smtp log
        /// </summary>
        private const string APPENDER_SMTP = "SmtpAppender";

        /// <summary>
        /// The constant for the appender for the customer log
        /// </summary>
        private const string APPENDER_CUSTOMER = "CustomerMessageFileAppender";

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerInfo"/> class.
    /// </summary>
    public LoggerInfo()
    {
      // Create the XML settings from the default values
      var doc = new XmlDocument();
      // The constructor always starts from the built-in defaults. In those defaults the debug and
      // SMTP appenders are defined but not referenced from root, so they start out disabled.
      doc.LoadXml(defaultLogSettingsXml);
      // All properties read and write this element in place, so changes show up in XmlSettings
      // straight away.
      this.logSettings = doc.DocumentElement;
    }

        /// <summary>
        /// Gets or sets the logger xml settings.
        /// </summary>
        /// <value>The logger xml settings.</value>
        public XmlElement XmlSettings
        {
            get
            {
                return logSettings;
            }
            set
            {
                // Add the customer message section if the settings don't include it
                logSettings = AddCustomerMessageSectionToXmlDocument(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the debug log is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the debug log is enabled; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsDebugLogEnabled
        {
            get
            {
                // "Enabled" means root holds an appender-ref to this appender. The appender
                // definition itself stays in the XML either way.
                return this.DoesAppenderExist(APPENDER_DEBUGLOG);
            }

            set
            {
                this.SetAppenderState(APPENDER_DEBUGLOG, value);
            }
        }

        /// <summary>
        /// Gets or sets the debug log file location.
        /// </summary>
        /// <value>The debug log file location.</value>
        [XmlIgnore]
        public string DebugLogFileLocation
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_DEBUGLOG, "file");
            }

            set
            {
                // If the appender or its file element is missing, the setter returns false and the
                // value is dropped without notice.
                this.SetAppenderPropertyValue(APPENDER_DEBUGLOG, "file", value);
            }
        }

        /// <summary>
        /// Gets or sets the debug log maximum file size.
        /// </summary>
        /// <value>The debug log maximum file size.</value>
        [XmlIgnore]
        public string DebugLogMaximumFileSize
        {
            get
            {
                var size = this.GetAppenderPropertyValue(APPENDER_DEBUGLOG, "maximumFileSize");
                // The stored value carries an MB suffix that is stripped for display, for example
                // "1MB" becomes "1". Other units such as "KB" are returned unchanged.
                size = size.Replace("MB", string.Empty); // 1MB
                return size;
            }

            set
            {
                // The setter expects a bare number and appends the unit, for example "5" is stored
                // as "5MB". Passing "5MB" would store "5MBMB".
                this.SetAppenderPropertyValue(APPENDER_DEBUGLOG, "maximumFileSize", value + "MB");
            }
        }

        /// <summary>
        /// Gets or sets the debug log number of backups.
        /// </summary>
        /// <value>The debug log number of backups.</value>
        [XmlIgnore]
        public string DebugLogNumberOfBackups
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_DEBUGLOG, "maxSizeRollBackups");
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_DEBUGLOG, "maxSizeRollBackups", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the error log is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the error log is enabled; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsErrorLogEnabled
        {
            get
            {
                return this.DoesAppenderExist(APPENDER_ERRORLOG);
            }

            set
            {
                this.SetAppenderState(APPENDER_ERRORLOG, value);
            }
        }

        /// <summary>
        /// Gets or sets the error log file location.
        /// </summary>
        /// <value>The error log file location.</value>
        [XmlIgnore]
        public string ErrorLogFileLocation
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_ERRORLOG, "file");
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_ERRORLOG, "file", value);
            }
        }

        /// <summary>
        /// Gets or sets the error log maximum file size.
        /// </summary>
        /// <value>The error log maximum file size.</value>
        [XmlIgnore]
        public string ErrorLogMaximumFileSize
        {
            get
            {
                var size = this.GetAppenderPropertyValue(APPENDER_ERRORLOG, "maximumFileSize");
                size = size.Replace("MB", string.Empty); // 1MB
                return size;
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_ERRORLOG, "maximumFileSize", value + "MB");
            }
        }

        /// <summary>
        /// Gets or sets the error log number of backups.
        /// </summary>
        /// <value>The error log number of backups.</value>
        [XmlIgnore]
        public string ErrorLogNumberOfBackups
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_ERRORLOG, "maxSizeRollBackups");
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_ERRORLOG, "maxSizeRollBackups", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Windows Event Log is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the Windows Event Log is enabled; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsWindowsEventLogEnabled
        {
            get
            {
                return this.DoesAppenderExist(APPENDER_EVENTLOG);
            }
            set
            {
                this.SetAppenderState(APPENDER_EVENTLOG, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the SMTP notification is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the SMTP notification is enabled; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsSMTPNotificationEnabled
        {
            get
            {
                return this.DoesAppenderExist(APPENDER_SMTP);
            }
            set
            {
                this.SetAppenderState(APPENDER_SMTP, value);
            }
        }

        /// <summary>
        /// Gets or sets the SMTP host server.
        /// </summary>
        /// <value>The SMTP host server.</value>
        [XmlIgnore]
        public string SMTPHostServer
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_SMTP, "smtpHost");
            }
            set
            {
                this.SetAppenderPropertyValue(APPENDER_SMTP, "smtpHost", value);
            }
        }

        /// <summary>
        /// Gets or sets the SMTP destination address.
        /// </summary>
        /// <value>The SMTP destination address.</value>
        [XmlIgnore]
        public string SMTPDestinationAddress
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_SMTP, "to");
            }
            set
            {
                this.SetAppenderPropertyValue(APPENDER_SMTP, "to", value);
            }
        }

        /// <summary>
        /// Gets or sets the SMTP source address.
        /// </summary>
        /// <value>The SMTP source address.</value>
        [XmlIgnore]
        public string SMTPSourceAddress
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_SMTP, "from");
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_SMTP, "from", value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the Windows Event Log.
        /// </summary>
        /// <value>The name of the windows event log.</value>
        [XmlIgnore]
        public string WindowsEventLogName
        {
            get
            {
                // An empty or missing logName falls back to "ETL Engine", the same value as the
                // defaults.
                return this.GetAppenderPropertyValue(APPENDER_EVENTLOG, "logName") == string.Empty ? "ETL Engine" : this.GetAppenderPropertyValue(APPENDER_EVENTLOG, "logName");
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_EVENTLOG, "logName", value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the Windows Event Application.
        /// </summary>
        /// <value>The name of the Windows Event Application.</value>
        [XmlIgnore]
        public string WindowsEventApplicationName
        {
            get
            {
                return this.GetAppenderPropertyValue(APPENDER_EVENTLOG, "applicationName") == string.Empty ? "ETL Engine" : this.GetAppenderPropertyValue(APPENDER_EVENTLOG, "applicationName");
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_EVENTLOG, "applicationName", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the customer log is enabled. 
        /// </summary>
        /// <value>
        /// <c>true</c> if the customer log is enabled; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsCustomerLogEnabled
        {
            get
            {
                return this.DoesAppenderExist(APPENDER_CUSTOMER);
            }

            set
            {
                this.SetAppenderState(APPENDER_CUSTOMER, value);
            }
        }

        /// <summary>
        /// Gets or sets the customer log file location.
        /// </summary>
        /// <value>The customer log file location.</value>
        [XmlIgnore]
        public string CustomerLogFileLocation
        {
            get 
            {
                string logLocation = this.GetAppenderPropertyValue(APPENDER_CUSTOMER, "file");
                if (string.IsNullOrEmpty(logLocation))
                {
                    // These defaults match the values in the built-in customer appender settings,
                    // so settings that lack the element still show sensible values.
                    logLocation = @"Log\customer.log";
                }

                return logLocation;
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_CUSTOMER, "file", value);
            }
        }

        /// <summary>
        /// Gets or sets the customer log maximum file size.
        /// </summary>
        /// <value>The customer log maximum file size.</value>
        [XmlIgnore]
        public string CustomerLogMaximumFileSize
        {
            get
            {
                var size = this.GetAppenderPropertyValue(APPENDER_CUSTOMER, "maximumFileSize");
                size = size.Replace("MB", string.Empty); // 1MB
                // A missing element reads as an empty string, so the 10MB default is shown.
                if (string.IsNullOrEmpty(size.Trim()))
                {
                    size = "10"; // Setting the default value
                }

                return size;
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_CUSTOMER, "maximumFileSize", value + "MB");
            }
        }

        /// <summary>
        /// Gets or sets the customer log number of backups.
        /// </summary>
        /// <value>The customer log number of backups.</value>
        [XmlIgnore]
        public string CustomerLogNumberOfBackups
        {
            get
            {
                var backups = this.GetAppenderPropertyValue(APPENDER_CUSTOMER, "maxSizeRollBackups");
                // A missing element reads as an empty string, so the default of 10 backups is
                // shown.
                if (string.IsNullOrEmpty(backups.Trim()))
                {
                    backups = "10"; // Setting the default value
                }

                return backups;
            }

            set
            {
                this.SetAppenderPropertyValue(APPENDER_CUSTOMER, "maxSizeRollBackups", value);
            }
        }

        /// <summary>
        /// Sets up logging.
        /// </summary>
        public void SetupLogging(string repositoryName)
        {
            // A repository is configured only once per name. Changes made to the settings after
            // the first call do not reach an existing repository.
            if (!SystemLog.RepositoryExists(repositoryName))
            {
                ILoggerRepository repository = LogManager.CreateRepository(repositoryName);
                // The current settings element is applied as it stands, including any
                // appender-refs added or removed through the properties.
                XmlConfigurator.Configure(repository, this.logSettings);
            }
        }

        /// <summary>
        /// Sets the state of the appender.
        /// </summary>
        /// <param name="appender">The appender.</param>
        /// <param name="shouldItExist">if set to <c>true</c> the appender should get created.</param>
        private void SetAppenderState(string appender, bool shouldItExist)
        {
            var rootNodes = this.logSettings.GetElementsByTagName("root");
            // Only the first root element is used. If there is none, the indexer returns null and
            // the exception below is thrown.
            var rootElement = rootNodes[0] as XmlElement;
            if (rootElement == null)
            {
                throw new ApplicationException("The rootElement is null.");
            }
            
            XmlElement elementFound = null;

            foreach (XmlElement element in rootElement.ChildNodes)
            {
                // If several references match, the last one is kept, and only that one is removed
                // when disabling.
                if (element.GetAttribute("ref") == appender)
                {
                    elementFound = element;
                }
            }

            // Adding happens only when no reference exists yet, so enabling twice never creates a
            // duplicate.
            if (elementFound == null & shouldItExist)
            {
                var newElement = this.logSettings.OwnerDocument.CreateElement("appender-ref");
                newElement.SetAttribute("ref", appender);
                rootElement.AppendChild(newElement);
            }

            if (elementFound != null && !shouldItExist)
            {
                // Only the reference under root is removed; the appender definition stays, so
                // enabling it again restores its earlier settings.
                rootElement.RemoveChild(elementFound);
            }
        }

        /// <summary>
        /// Checks to see if the appender exists
        /// </summary>
        /// <param name="appender">The appender name to search for in the file</param>
        /// <returns>
        /// True is the appender exists; otherwise, false.
        /// </returns>
        private bool DoesAppenderExist(string appender)
        {
            var rootNodes = this.logSettings.GetElementsByTagName("root");
            var rootElement = rootNodes[0] as XmlElement;
            if (rootElement == null)
            {
                throw new ApplicationException("The rootElement is null.");
            }

            foreach (XmlElement element in rootElement.ChildNodes)
            {
                if (element.GetAttribute("ref") == appender)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the appender property value.
        /// </summary>
        /// <param name="appender">The appender.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The appender property value or string.empty</returns>
        private string GetAppenderPropertyValue(string appender, string propertyName)
        {
            var appenderNodes = this.logSettings.GetElementsByTagName("appender");

            foreach (XmlElement element in appenderNodes)
            {
                // Only the first appender with this name is searched; the break stops the loop
                // even if the property is missing there.
                if (element.GetAttribute("name") == appender)
                {
                    // This is a search of all descendants, so the first element with this tag name
                    // anywhere inside the appender is used, for example one nested inside layout.
                    var propertyValues = element.GetElementsByTagName(propertyName);
                    if (propertyValues.Count > 0)
                    {
                        var propertyElement = propertyValues[0] as XmlElement;
                        if (propertyElement != null)
                        {
                            // A missing value attribute gives an empty string, the same result as
                            // a missing element.
                            return propertyElement.GetAttribute("value");
                        }
                    }

                    break;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the appender property value.
        /// </summary>
        /// <param name="appender">The appender.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns>True is the value has been set; otherwise, false.</returns>
        private bool SetAppenderPropertyValue(string appender, string propertyName, string newValue)
        {
            var appenderNodes = this.logSettings.GetElementsByTagName("appender");

            foreach (XmlElement element in appenderNodes)
            {
                if (element.GetAttribute("name") == appender)
                {
                    var propertyValues = element.GetElementsByTagName(propertyName);
                    if (propertyValues.Count > 0)
                    {
                        var propertyElement = propertyValues[0] as XmlElement;
                        if (propertyElement != null)
                        {
                            // Only an existing element is updated; no element is created, so the
                            // property must already be present in the XML.
                            propertyElement.SetAttribute("value", newValue);
                            return true;
                        }
                    }

                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the customer message section to XML document.
        /// </summary>
        /// <param name="rootNode">The XML document node.</param>
        /// <returns>The settings XML element.</returns>
        private static XmlElement AddCustomerMessageSectionToXmlDocument(XmlNode rootNode)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            // Check if node has customer message section exists.
            foreach (XmlElement element in rootNode.ChildNodes)
            {
                // Only direct children are checked, so the settings must be the log4net element
                // itself, with appenders directly beneath it.
                if (element.GetAttribute("name") == APPENDER_CUSTOMER)
                {
                    // Customer message appender has existed.
                    return rootNode as XmlElement;
                }
            }

            // Start to add customer message section into current settings.
            // Copy and import node from rootNode
            var doc = new XmlDocument();
            // The node is imported into a fresh document so that the caller's XML is never
            // changed.
            rootNode = doc.ImportNode(rootNode, true);
            doc.AppendChild(rootNode);

            // Create a new XML document from customer message section string
            XmlDocument messageSettings = new XmlDocument();
            var readerSettings = new XmlReaderSettings();

            // avoid any DTD based attack on the XML being parsed
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;

            using(StringReader objStringReader = new StringReader(defaultCustomerMessageSettingsXml))
            using(XmlReader objXmlReader = XmlReader.Create(objStringReader, readerSettings))
            {
                // DTD processing is prohibited while reading, so the fixed fragment is parsed
                // without resolving any DTD.
                messageSettings.Load(objXmlReader);
            }

            // Import node from customer message section document node
            XmlNode importNode = doc.ImportNode(messageSettings.FirstChild, true);

            // Since the first child node always is "appender" node, insert it as the first node in the xml node point (logSettings).
            rootNode.InsertBefore(importNode, rootNode.FirstChild);

            // The caller receives the copy held by the new document, with the customer appender as
            // its first child.
            return rootNode as XmlElement;
        }
    }
}
