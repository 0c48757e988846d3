using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.Editors;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.IONEnterprise.Base.Resources;
using JaldeMex.ETL.IONEnterprise.Common;
using JaldeMex.ETL.IONEnterprise.Common.ListProviders;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Globalization;
using System.Security;
using System.Text;
using System.Xml.Serialization;

namespace JaldeMex.ETL.IONEnterprise.Base.Extract
{
    /// <summary>
    /// Provides a base ETL extract task for all IONEnterprise ETL tasks that query the IONData dataBase into ION 7.x
    /// and later applications.
    /// </summary>
    public abstract class StruxureWarePowerMonitoringExtractTaskBase : SQThreadExtractTask
    {
        #region Fields

        /// <summary>
        /// The default <see cref="DataLogIdExtractionStartingPoint"/>.
        /// </summary>
        private const long CDefaultDataLogIdStartingPoint = 0L;

        /// <summary>
        /// The value for the <see cref="IsAddGapStartTupleEnabled"/> property's display name.
        /// </summary>
        protected const string CIsAddGapStartTupleEnabledDisplayName = "Add Record at Start of Detected Gaps";

        /// <summary>
        /// The value for the <see cref="IsAddGapStartTupleEnabled"/> property's description.
        /// </summary>
        protected const string CIsAddGapStartTupleEnabledDescription = "When this is set to True, the task will add a new record " +
                                                                       "with a null value at the start of each detected gap. This can be useful or required for certain load tasks. Refer to the documentation " +
                                                                       "specific to your ETL release package for more information.";

        /// <summary>
        /// The value for the <see cref="GapStartTupleOffsetInSeconds"/> property's display name.
        /// </summary>
        protected const string CGapStartTupleOffsetInSecondsDisplayName = "Time stamp offset for gap records (Seconds)";

        /// <summary>
        /// The value for the <see cref="GapStartTupleOffsetInSeconds"/> property's description.
        /// </summary>
        protected const string CGapStartTupleOffsetInSecondsDescription = "This is the offset in seconds used to determine the time stamp of 'gap records'" +
                                                                          " added by this task. These 'gap records' are given a time stamp of the last record " +
                                                                          "prior to the gap plus this offset.  The value of these 'gap records' is set to NULL.";

        /// <summary>
        /// A value used locally to represent the SQL Server password in the extract task <see cref="DatabaseConnectionString"/> when it is known
        /// that <see cref="System.Data.SqlClient.SqlConnectionStringBuilder"/> won't parse it properly, namely a blank password with semicolon before the single
        /// quote delimited.
        /// </summary>
        private const string _sqlCredentialItemPlaceholderValue = @"_h&Y8@+&!&";

        /// <summary>
        /// The default value for the <see cref="DatabaseConnectionString"/> task setting.
        /// </summary>
        protected const string DefaultDatabaseConnectionString =
            "server=localhost\\ION;database=ION_Data;Trusted_Connection=true;"; // do not localize

        /// <summary>
        /// The TaskSettings category used for extract-only tasks.
        /// </summary>
        protected const string CTaskSettingsCategoryExtractionSettings = "Extraction Settings";

        /// <summary>
        /// The value for the TaskSettingsCategory for settings related to gaps.
        /// </summary>
        protected const string CTaskSettingsCategoryGaps = "Gaps";

        /// <summary>
        /// The value for the <see cref="IsExtractNullValuesEnabled"/> property's display name.
        /// </summary>
        protected const string CExtractNullValuesDisplayName = "Extract Null Values";

        /// <summary>
        /// The value for the <see cref="IsExtractNullValuesEnabled"/> property's description.
        /// </summary>
        protected const string CExtractNullValuesDescription = "Set this to 'true' to enable null value extraction. Set this to 'false' "
                                                             + "to ignore all null values";

        /// <summary>
        /// The value for the <see cref="NumRecordsToExtract"/> property's display name.
        /// </summary>
        protected const string CNumRecordsToExtractDisplayName = "Number of Records to Extract Per Pair";

        /// <summary>
        /// The value for the <see cref="MinutesToWaitForLateData"/> property's display name.
        /// </summary>
        protected const string CMinutesToWaitForLateDataDisplayName = "The number of minutes to wait for late-arriving data before giving up and setting the position counter forward.";

        /// <summary>
        /// The value for the <see cref="MinutesToWaitForLateData"/> property's description.
        /// </summary>
        protected const string CMinutesToWaitForLateDataDescription = "Minutes to wait for late-arriving data";

        /// <summary>
        /// The time zone category name for the extraction task.
        /// </summary>
        protected const string CTaskSettingCategoryTimestamps = "Time Stamps and Time Zone - Advanced Settings";

        /// <summary>
        /// The display name for the <see cref="Core.TaskSettings.HasUTCTime"/> setting on an extract task.
        /// </summary>
        protected const string CHasUtcTimeDisplayName = "Extracts UTC Time Stamps";

        /// <summary>
        /// The description for the <see cref="Core.TaskSettings.HasUTCTime"/> setting on an extract task.
        /// </summary>
        protected const string CHasUtcTimeDescription = "When true, indicates that the data time stamps extracted by this " +
                                                        "ETL task are UTC. When false, indicates that the timestamps are " +
                                                        "in source local time.";

        /// <summary>
        /// The value for the <see cref="TimestampIgnoresDST"/> property's description.
        /// </summary>
        protected const string CTimestampIgnoresDstDescription = "Tells the ETL process to ignore daylight savings time when filling in " +
                                                                  "'source local' time stamps in ETL's internal data structures. ETL " +
                                                                  "performs the conversion from UTC to source local time after data " +
                                                                  "has been extracted in UTC time. This setting can be used to accommodate load tasks" +
                                                                  " that have specific requirements about source local time stamps. Note: " +
                                                                  "this setting has no effect on sources whose time zone does not observe " +
                                                                  "daylight savings time.";

        /// <summary>
        /// The value for the <see cref="TimestampIgnoresDST"/> property's display name.
        /// </summary>
        protected const string CTimestampIgnoresDstDisplayName = "Time Stamp Conversion Ignores DST";

        /// <summary>
        /// The value for the <see cref="HasSourceTimeZoneInformation"/> property's display name.
        /// </summary>
        protected const string CHasSourceTimeZoneInformationDisplayName = "Can Extract Time Zone";

        /// <summary>
        /// The value for the <see cref="HasSourceTimeZoneInformation"/> property's description.
        /// </summary>
        protected const string CHasSourceTimeZoneInformationDescription = "Tells the ETL process that the extract task can read time zone information from the data store. If this property is false then timezone is taken from the Mappings tab.";

        #endregion

        #region Abstracts

        /// <summary>
        /// Number of minutes to wait for late data.
        /// </summary>
        public abstract int MinutesToWaitForLateData { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of an <see cref="StruxureWarePowerMonitoringExtractTaskBase"/>.
        /// </summary>
        protected StruxureWarePowerMonitoringExtractTaskBase()
        {
            // Null extraction is on by default, and counters default to data log ids.
            IsExtractNullValuesEnabled = true;
            PositionCounterStrategy = PositionCounterStrategy.DatalogId;
            // Going through the setter fills the server, database and authentication fields from
            // the default.
            DatabaseConnectionString = DefaultDatabaseConnectionString;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="PositionCounterStrategy"/>
        /// </summary>       
        protected PositionCounterStrategy PositionCounterStrategy { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DataLogIdExtractionStartingPoint"/> to use for the datalog id extraction mechanism.
        /// </summary>
        [Browsable(false)]
        public virtual long DataLogIdExtractionStartingPoint
        {
            get { return _dataLogIdExtractionStartingPoint; }
            set { _dataLogIdExtractionStartingPoint = value; }
        }
        private long _dataLogIdExtractionStartingPoint = CDefaultDataLogIdStartingPoint;

        /// <summary>
        /// Gets or sets the timestamp of the default timestamp-based starting point, in UTC.
        /// </summary>
        [Browsable(false)]
        public virtual DateTime TimestampUtcStartingPoint
        {
            get { return DefaultTimestampUtcStartingPoint; }
            set { DefaultTimestampUtcStartingPoint = value; }
        }

        /// <summary>
        /// This protected field's value is the initial value for the <see cref="TimestampUtcStartingPoint"/> property, which can then
        /// be overridden by any logic inside individual extract tasks.
        /// </summary>
        protected DateTime DefaultTimestampUtcStartingPoint = new DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Determines whether this task should extract null values from the DataLog table.
        /// </summary>
        [Category(CTaskSettingsCategoryExtractionSettings)]
        [DisplayName(CExtractNullValuesDisplayName)]
        [Description(CExtractNullValuesDescription)]
        public bool IsExtractNullValuesEnabled { get; set; }

        /// <summary>
        /// Gets or sets the number of records to extract, for each SQL Data pair, in each execution of this ETL extract task.
        /// </summary>
        [Category(CTaskSettingsCategoryExtractionSettings)]
        [DisplayName(CNumRecordsToExtractDisplayName)]
        public override uint NumRecordsToExtract
        {
            get { return base.NumRecordsToExtract; }
            set { base.NumRecordsToExtract = value; }
        }


        /// <summary>
        /// Gets or sets the value for <see cref="DatabaseConnectionString"/>, broken out as SQL server field.
        /// </summary>
        [Category("Connection String")]
        [DisplayName("\t\t\t\tSQL Server Name")]
        [Description(@"The name, and optionally instance, of the SQL Server to connect to. Examples are ""localhost"" or ""pmeserver\ion"".")]
        [XmlIgnore]
        public string SqlServer { get; set; }

        /// <summary>
        /// Gets or sets the value for <see cref="DatabaseConnectionString"/>, broken out as Initial Catalog field.
        /// </summary>
        [Category("Connection String")]
        [DisplayName("\t\t\tDatabase Name")]
        [Description(@"The name of the database to target. This is normally ""ION_Data"".")]
        [XmlIgnore]
        public string InitialCatalog { get; set; }

        /// <summary>
        /// Gets or sets the value for <see cref="DatabaseConnectionString"/>, broken out as Integrated Security field.
        /// </summary>
        [Category("Connection String")]
        [DisplayName("\t\tAuthentication Mode")]
        [Description("The authentication mode to use when connecting to the database. " +
                     "Windows Authentication means to use the current user's credentials when connecting to the database. " +
                     "SQL Server Authentication means to use a specific database user name and password.")]
        [TypeConverter(typeof(EnumToStringUsingDescriptionConverter))]
        [XmlIgnore]
        public SqlServerAuthenticationMode AuthenticationMode { get; set; }

        /// <summary>
        /// Gets or sets the value for <see cref="DatabaseConnectionString"/>, broken out as User ID field.
        /// </summary>
        [Category("Connection String")]
        [DisplayName("\tSQL User Name")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the user name to use for credentials.")]
        [XmlIgnore]
        public string SqlUserName { get; set; }

        /// <summary>
        /// Gets or sets the value for <see cref="DatabaseConnectionString"/>, broken out as Password field.
        /// </summary>
        [Category("Connection String")]
        [DisplayName("SQL Password")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")]
        [XmlIgnore]
        [TypeConverter(typeof(SingleConfigurationItemConverter))]
        [Editor(typeof(SingleConfigurationItemEditor), typeof(UITypeEditor))]
        public SingleConfigurationItem IonDataCredentialItem
        {
            get { return _ionDataCredentialItem; }
            set { _ionDataCredentialItem = value; }
        }
        private SingleConfigurationItem _ionDataCredentialItem = new SingleConfigurationItem();

        /// <summary>
        /// Encrypted representation of <see cref="IonDataCredentialItem"/>, as stored in the Task Configuration file.
        /// </summary>
        [Browsable(false)]
        public string EncryptedConfigurationItem
        {
            get
            {
                // Only the credential value is encrypted into the configuration file. The
                // connection text holds the placeholder instead.
                return CryptoUtilities.Encrypt(IonDataCredentialItem.ConfigurationItemValue);
            }
            set
            {
                // When deserialization sets this after the connection string, it supplies the
                // credential that the placeholder left unset. When the connection string text
                // holds a real password and is set afterwards, that password wins.
                IonDataCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value));
            }
        }

        /// <summary>
        /// Gets or sets the value for the task setting <see cref="DatabaseConnectionString"/>.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public virtual string DatabaseConnectionString
        {
            get
            {
                // Build this value from the individual fields, which may have been set directly.
               
                try
                {
                    // The text is rebuilt from the individual fields on every read. If the builder
                    // rejects a field value, the default connection string is returned instead.
                    var connectionStringBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = SqlServer,
                        InitialCatalog = InitialCatalog,
                        IntegratedSecurity = AuthenticationMode == SqlServerAuthenticationMode.Windows
                    };

                    if (connectionStringBuilder.IntegratedSecurity == false)
                    {
                        // A real password never goes into this text, only the placeholder. The
                        // credential travels separately through DatabaseConnectionInfo.
                        connectionStringBuilder.UserID = SqlUserName;

                        // This tells data utilities code not to really use this value for authentication, but to look it up in the
                        // IDataStoreConnectionInfo instead.
                        connectionStringBuilder.Password = _sqlCredentialItemPlaceholderValue;
                    }

                    return connectionStringBuilder.ConnectionString;
                }
                catch
                {
                    return DefaultDatabaseConnectionString;
                }
            }
            set
            {
                var connectionStringBuilder = new SqlConnectionStringBuilder();

                try
                {
                    // Text the builder cannot parse falls back to the default local trusted
                    // connection.
                    connectionStringBuilder = new SqlConnectionStringBuilder(value);
                }
                catch (Exception)
                {
                    // parsing error: revert to defaults
                    connectionStringBuilder = new SqlConnectionStringBuilder(DefaultDatabaseConnectionString);
                }
                finally
                {
                    // best effort to always fill in the fields
                    SqlServer = connectionStringBuilder.DataSource;
                    // The finally block fills every field even after a parse failure, so the
                    // fields always match some connection string.
                    InitialCatalog = connectionStringBuilder.InitialCatalog;

                    if (connectionStringBuilder.IntegratedSecurity)
                    {
                        AuthenticationMode = SqlServerAuthenticationMode.Windows;
                        SqlUserName = string.Empty;
                        // Windows authentication clears the user name and the stored credential.
                        IonDataCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        AuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        SqlUserName = connectionStringBuilder.UserID;

                        var credentialItem = connectionStringBuilder.Password;
                        // Text produced by the getter carries the placeholder password, so the
                        // credential already held is kept. Only a real password in the text
                        // replaces it.
                        if (!credentialItem.Equals(_sqlCredentialItemPlaceholderValue))
                        {
                            IonDataCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(credentialItem));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="IDataStoreConnectionInfo"/>.
        /// </summary>      
        protected virtual IDataStoreConnectionInfo DatabaseConnectionInfo
        {
            get
            {
                var useWindowsAuthentication = AuthenticationMode.Equals(SqlServerAuthenticationMode.Windows);
                // A null credential item is passed as an empty SecureString.
                return new DataStoreConnectionInfo(SqlServer, InitialCatalog, useWindowsAuthentication, SqlUserName, IonDataCredentialItem != null ? IonDataCredentialItem.ConfigurationItemValue : new SecureString());
            }
        }

        /// <summary>
        /// Gets or sets the encrypted initial database string from the task config file.
        /// </summary>
        [XmlElement("DatabaseConnectionString")]
        [Browsable(false)]
        public string EncryptedDatabaseConnectionString
        {
            // The serialized form is built from the current fields, so editing a field changes
            // what is saved.
            get { return CryptoHelper.Encrypt(DatabaseConnectionString, DefaultDatabaseConnectionString); }
            set
            {
                // The connection-string decryption is tried first. If it yields nothing, symmetric
                // decryption is used instead.
                SecureString ss = CryptoHelper.DecryptConnectionString(value, DefaultDatabaseConnectionString);
                string strConnectionString = (ss == null) || (ss.Length <= 0)
                    ? CryptoHelper.DecryptViaSymmetricAlgorithm(value, DefaultDatabaseConnectionString, "ENCRYPTION_PASSWORD_PLACEHOLDER")
                    : CryptoUtilities.ConvertSecureStringToString(ss);
                // Setting this property splits the text into the individual fields, which are not
                // serialized themselves.
                DatabaseConnectionString = strConnectionString;
            }
        }

        /// <summary>
        /// When this is set to True, the task will add a new record with a null value at the start of each detected gap. 
        /// This can be useful or required for certain load tasks. Refter to the documentation
        /// specific to your ETL release package for more information.
        /// </summary>
        [Browsable(false)]
        [Category(CTaskSettingsCategoryGaps)]
        [DisplayName(CIsAddGapStartTupleEnabledDisplayName)]
        [Description(CIsAddGapStartTupleEnabledDescription)]
        public virtual bool IsAddGapStartTupleEnabled
        {
            get { return _isAddGapStartTupleEnabled; }
            set { _isAddGapStartTupleEnabled = value; }
        }
        /// <summary>
        /// Protected backing field for <see cref="IsAddGapStartTupleEnabled"/>.
        /// </summary>
        protected bool _isAddGapStartTupleEnabled = false;

        /// <summary>
        /// This is the offset in seconds used to determine the time stamp of 'gap records' added by this task.
        /// These 'gap records' are given a time stamp of the last record prior to the
        /// gap plus this offset.  The value of these 'gap records' is set to NULL.
        /// </summary>
        [Browsable(false)]
        [Category(CTaskSettingsCategoryGaps)]
        [DisplayName(CGapStartTupleOffsetInSecondsDisplayName)]
        [Description(CGapStartTupleOffsetInSecondsDescription)]
        public virtual int GapStartTupleOffsetInSeconds
        {
            get { return _gapStartTupleOffsetInSeconds; }
            set { _gapStartTupleOffsetInSeconds = value; }
        }
        /// <summary>
        /// Protected backing field for <see cref="GapStartTupleOffsetInSeconds"/>.
        /// </summary>
        protected int _gapStartTupleOffsetInSeconds = 1;

        /// <summary>
        /// Gets or sets if ETL extracts UTC timestamps.
        /// </summary>
        [Category(CTaskSettingCategoryTimestamps)]
        [DisplayName(CHasUtcTimeDisplayName)]
        [Description(CHasUtcTimeDescription)]
        [Browsable(false)]
        public override bool HasUTCTime
        {
            get { return base.HasUTCTime; }
            set { base.HasUTCTime = value; }
        }

        /// <summary>
        /// Gets or sets the protected <see cref="Core.TaskSettings.TimestampIgnoresDST"/> setting.
        /// </summary>
        [Category(CTaskSettingCategoryTimestamps)]
        [DisplayName(CTimestampIgnoresDstDisplayName)]
        [Description(CTimestampIgnoresDstDescription)]
        public override bool TimestampIgnoresDST
        {
            get { return base.TimestampIgnoresDST; }
            set { base.TimestampIgnoresDST = value; }
        }

        /// <summary>
        /// Gets or sets the time zone extraction protected <see cref="HasSourceTimeZoneInformation"/> setting.
        /// </summary>
        [Category(CTaskSettingCategoryTimestamps)]
        [Description(CHasSourceTimeZoneInformationDescription)]
        [DisplayName(CHasSourceTimeZoneInformationDisplayName)]
        [ReadOnly(true)]
        public override bool HasSourceTimeZoneInformation
        {
            get { return hasSourceTimeZoneInformation; }
            set { hasSourceTimeZoneInformation = value; }
        }

        #endregion

        /// <summary>
        /// Parses the position counter value.
        /// </summary>
        /// <param name="positionCounterValue">The position counter value.</param>
        /// <param name="parseSuccess">if set to <c>true</c> [parse success].</param>
        /// <returns></returns>
        protected virtual PositionCounterValue ParsePositionCounterValue(string positionCounterValue, out bool parseSuccess)
        {
            PositionCounterValue positionCounterValueParsed = null;
            try
            {
                // Any exception from parsing is swallowed. The caller sees parseSuccess false and
                // a null value.
                positionCounterValueParsed = new PositionCounterValue(PositionCounterStrategy, positionCounterValue);
                parseSuccess = true;
            }
            catch (Exception)
            {
                parseSuccess = false;
            }

            return positionCounterValueParsed;
        }

        /// <summary>
        /// Extracts all records for the given pair, given that the pair has been
        /// assigned a source and quantity.
        /// </summary>
        /// <param name="pair">Source-Quantity pair to retrieve records for.</param>
        protected override void ExtractSourceQuantity(SQData pair)
        {
            // A pair with no source or quantity id is skipped. Its position counter is left
            // untouched.
            if (pair == null ||
                pair.Source == null ||
                pair.Quantity == null ||
                string.IsNullOrEmpty(pair.Source.ResourceID) ||
                string.IsNullOrEmpty(pair.Quantity.ResourceID))
            {
                return;
            }

            // The counter is resolved before the ids are parsed, so a bad stored counter raises
            // its own error first.
            var positionCounterValue = GetPositionCounterValue(pair);

            int sourceId;
            short quantityId;
            GetSourceAndQuantityId(pair, out sourceId, out quantityId);

            // The lower boundary is discarded. Only the upper boundary decides where the next run
            // starts.
            ExtractData(
                pair,
                sourceId,
                quantityId,
                (int) NumRecordsToExtract,
                positionCounterValue,
                out _,
                out var upperBoundaryPositionCounter,
                IsExtractNullValuesEnabled);

            // This must run after extraction and before the counter is stored, because it can
            // lower the upper boundary so that held-back data is read again.
            HandleLateArrivingDataScenario(pair, ref upperBoundaryPositionCounter);

            // store position counter
            pair.PositionCounter.Val = upperBoundaryPositionCounter.PositionCounterAsString;
        }

        /// <summary>
        /// Gets the source and quantity id.
        /// </summary>
        private static void GetSourceAndQuantityId(SQData pair, out int sourceId, out short quantityId)
        {
            // NumberStyles.None accepts plain digits only, so values such as "-1", " 12" or
            // "1,000" fail. A source id must also fit in an int.
            if (!int.TryParse(pair.Source.ResourceID, NumberStyles.None, CultureInfo.InvariantCulture, out sourceId))
            {
                throw new ApplicationException(string.Format(
                                                   SpmExtractTaskResources.SourceIdParseError,
                                                   pair.Source.ResourceID));
            }

            // A quantity id must fit in a short. For example, "40000" fails even though it is all
            // digits.
            if (!short.TryParse(pair.Quantity.ResourceID, NumberStyles.None, CultureInfo.InvariantCulture, out quantityId))
            {
                throw new ApplicationException(string.Format(
                                                   SpmExtractTaskResources.QuantityIdParseError,
                                                   pair.Quantity.ResourceID));
            }
        }

        /// <summary>
        /// Gets the position counter value.
        /// </summary>
        private PositionCounterValue GetPositionCounterValue(SQData pair)
        {
            PositionCounterValue positionCounterValue;
            bool positionCounterValueFound;

            // A pair with no stored counter starts from the configured starting point for the
            // current strategy.
            if (pair.PositionCounter == null)
            {
                positionCounterValue = GetInitialPositionCounterValue();
                positionCounterValueFound = true;
            }
            else
            {
                // A stored counter that cannot be parsed under the current strategy leaves
                // positionCounterValueFound false, which raises the error below.
                positionCounterValue = ParsePositionCounterValue(pair.PositionCounter.Val, out positionCounterValueFound);
            }

            if (!positionCounterValueFound)
            {
                // The task stops rather than guess a starting point. Guessing could re-extract
                // data or skip it.
                throw new ApplicationException(string.Format(
                                                   SpmExtractTaskResources.PositionCounterValueNotFoundFormat,
                                                   pair.Source.GetFullyQualifiedName(),
                                                   pair.Quantity.GetFullyQualifiedName()));
            }

            return positionCounterValue;
        }

        /// <summary>
        /// Gets the initial position counter value.
        /// </summary>
        private PositionCounterValue GetInitialPositionCounterValue()
        {
            switch (PositionCounterStrategy)
            {
                case PositionCounterStrategy.DatalogId:
                    // This defaults to 0, so every record is read.
                    return new PositionCounterValue(DataLogIdExtractionStartingPoint);

                case PositionCounterStrategy.Timestamp:
                    // This defaults to 1980-01-01 UTC unless a derived task overrides it.
                    return new PositionCounterValue(TimestampUtcStartingPoint);

                default:
                    // Any strategy other than DataLogId or Timestamp is rejected.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Extracts the data.
        /// </summary>
        private void ExtractData(
            SQData pair,
            int sourceId,
            short quantityId,
            int maxNumberOfRecords,
            PositionCounterValue positionCounterValue,
            out PositionCounterValue lowerBoundaryPositionCounter,
            out PositionCounterValue upperBoundaryPositionCounter,
            bool extractNulls)
        {
            // Both boundaries start at the incoming counter. If no row comes back, the stored
            // counter does not move.
            lowerBoundaryPositionCounter = positionCounterValue;
            upperBoundaryPositionCounter = positionCounterValue;

            var dataTable = IONEnterpriseDataLogDAO.StruxureWarePowerMonitoring70Queries.RunExtractQuery_70AndLater(
                DatabaseConnectionInfo,
                maxNumberOfRecords,
                sourceId.ToString(CultureInfo.InvariantCulture),
                quantityId.ToString(CultureInfo.InvariantCulture),
                positionCounterValue,
                extractNulls);

            string columnNameDataLogId = IONEnterpriseDataLogDAO.StruxureWarePowerMonitoring70Queries.ColumnNameDataLogId;
            string columnNameTimestampUtc = IONEnterpriseDataLogDAO.StruxureWarePowerMonitoring70Queries.ColumnNameTimestampUtc;
            string columnNameValue = IONEnterpriseDataLogDAO.StruxureWarePowerMonitoring70Queries.ColumnNameValue;

            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    var isRecordInvalid = false;
                    bool isDataLogValueNull = false;

                    // Rows without a timestamp or a data log id are skipped entirely and never
                    // move the counter.
                    if (!dataRow.IsNull(columnNameTimestampUtc) &&
                        !dataRow.IsNull(columnNameDataLogId))
                    {
                        long dataLogId = (long) dataRow[columnNameDataLogId];
                        DateTime timestampUtc = (DateTime) dataRow[columnNameTimestampUtc];

                        if (dataRow.IsNull(columnNameValue))
                        {
                            isDataLogValueNull = true;
                            // A null value is dropped when null extraction is off. The row still
                            // widens the counter below, so it is not read again.
                            isRecordInvalid = !extractNulls;
                        }

                        if (!isRecordInvalid)
                        {
                            object pairMeasurement;
                            
                            if (isDataLogValueNull)
                            {
                                pairMeasurement = null;
                            }
                            else
                            {
                                // A non-null value must be stored as a double. Any other column
                                // type fails this cast.
                                pairMeasurement = (double) dataRow[columnNameValue];
                            }

                            var timestamp = new Timestamp(timestampUtc, false);
                            pair.Tuples.Add(new TVTuple(timestamp, pairMeasurement));
                        }

                        // widen the position counter boundaries for every record with a time stamp and data log id
                        switch (PositionCounterStrategy)
                        {
                            case PositionCounterStrategy.DatalogId:
                                // The counter follows the largest data log id seen, whatever the
                                // order of the rows.
                                if (upperBoundaryPositionCounter.DataLogId < dataLogId)
                                {
                                    upperBoundaryPositionCounter.DataLogId = dataLogId;
                                }
                                if (lowerBoundaryPositionCounter.DataLogId > dataLogId)
                                {
                                    lowerBoundaryPositionCounter.DataLogId = dataLogId;
                                }
                                break;

                            case PositionCounterStrategy.Timestamp:
                                // The counter follows the latest timestamp seen in UTC.
                                if (upperBoundaryPositionCounter.TimestampUtc < timestampUtc)
                                {
                                    upperBoundaryPositionCounter.TimestampUtc = timestampUtc;
                                }
                                if (lowerBoundaryPositionCounter.TimestampUtc > timestampUtc)
                                {
                                    lowerBoundaryPositionCounter.TimestampUtc = timestampUtc;
                                }
                                break;

                            default:
                                throw new NotSupportedException();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles the late arriving data scenario.
        /// </summary>
        private void HandleLateArrivingDataScenario(SQData pair, ref PositionCounterValue upperBoundaryPositionCounterValue)
        {
            // logic only applies to timestamp position counter strategy and not in the case where wait time is disabled
            if (PositionCounterStrategy != PositionCounterStrategy.Timestamp ||
                MinutesToWaitForLateData <= 0)
            {
                // This applies only to the timestamp strategy. With DataLogId counters, or when
                // the wait is zero or negative, the upper boundary stays as extracted.
                return;
            }

            // logic is unnecessary when we cannot perform shoulder data algorithm...
            if (pair == null ||
                pair.IntervalMinutes <= 0 ||
                pair.Tuples == null ||
                pair.Tuples.Count == 0)
            {
                // The walk needs a positive interval and at least one tuple. Without them the
                // counter is left as extracted.
                return;
            }

            // verify that our tuple list is sorted appropriately...
            pair.Tuples.SortByTimestamp();

            // enable shoulder data on this SQData, even if it was off before...
            pair.IsSetShoulderDataEnabled = true;

            // if we're in "late data" case, loaded data should not exceed this "buffer" - also considered the "current" timestamp...
            var currentTimestampUtc = DateTime.UtcNow.AddMinutes(-MinutesToWaitForLateData);

            // previous timestamp will 'walk' the scenarios of missing, continuous, or too-recent data as it traverses the tuple list...
            var shoulderTuple = ShoulderDataReader.GetShoulderDataFor("DefaultShoulderDataGroup", pair, pair.Source.StartName, pair.Quantity.StartName);
            // Without shoulder data the walk starts one interval before the first tuple, so that
            // tuple counts as contiguous. For example, with a 15 minute interval and a first tuple
            // at 10:00, the walk starts at 09:45 and expects 10:00.
            var previousTimestamp = shoulderTuple == null ? pair.Tuples[0].Timestamp.TimestampUTC.AddMinutes(-1 * pair.IntervalMinutes) : shoulderTuple.Timestamp.TimestampUTC;

            // flag indicating if the contents of other tuples might have to shift - tendency for this to occur if our data is inconsistently spaced...
            var shouldShiftSubsequentTimestamps = false;

            // this flag indicates whether we need to add a gap marker so such exists in the case of walking the gap...
            var shouldAddGapMarkers = IsAddGapStartTupleEnabled;

            // gap-scenario tuples: unload (too-recent) and new gap markers...
            var tuplesToRemove = new List<TVTuple>();
            var tuplesToAdd = new List<TVTuple>();

            foreach (var t in pair.Tuples)
            {
                // capture timestamps - make convenient timestamp object from DateTime, assume tuple type is engineering units...
                var receivedTimestamp = t.Timestamp.TimestampUTC;
                // A tuple is contiguous when it lands exactly one interval after the previous one,
                // or repeats the previous timestamp. For example, with the previous tuple at 10:00
                // and a 15 minute interval, a tuple at 10:15 or at 10:00 is contiguous, but one at
                // 10:20 or 10:45 is not.
                var expectedTimestamp = previousTimestamp.AddMinutes(pair.IntervalMinutes);

                // determine if the current timestamp is outside of contiguous blob...
                if (!shouldShiftSubsequentTimestamps &&
                    receivedTimestamp != expectedTimestamp &&
                    receivedTimestamp != previousTimestamp)
                {
                    // redefine upper boundary to be that of the last timestamp considered "contiguous"...
                    if (currentTimestampUtc <= expectedTimestamp)
                    {
                        // The first break whose expected time falls inside the late-data window
                        // sets this flag, and it never clears. From then on this tuple and every
                        // later one are dropped. The counter moves back to the last contiguous
                        // timestamp, so the next run reads them again. For example, with a 30
                        // minute wait at 12:00 the window starts at 11:30. If the previous tuple
                        // is at 11:15 with a 15 minute interval, 11:30 is expected, 11:30 <=
                        // 11:30, and the data is held back.
                        shouldShiftSubsequentTimestamps = true;
                        upperBoundaryPositionCounterValue = new PositionCounterValue(previousTimestamp);
                    }
                    else if (shouldAddGapMarkers)
                    {
                        // add a gap marker to the tuples we're returning...
                        var gapTuple = new TVTuple(new Timestamp(previousTimestamp.AddSeconds(GapStartTupleOffsetInSeconds), false), null);

                        // Gap markers are added only for breaks that are older than the late-data
                        // window. Each marker carries a null value and the timestamp of the last
                        // tuple before the gap plus the offset. For example, 10:00 plus the
                        // default offset of 1 second gives 10:00:01.
                        tuplesToAdd.Add(gapTuple);
                    }
                }

                // mark for removal if this is no longer part of the contiguous blob...
                if (shouldShiftSubsequentTimestamps)
                {
                    tuplesToRemove.Add(t);
                }

                // increment current walker...
                previousTimestamp = receivedTimestamp;
            }

            // remove the tuples we should remove from our source tuple collection
            foreach (var t in tuplesToRemove)
            {
                // Removals and additions wait until the walk ends, because changing pair.Tuples
                // inside the foreach would break the enumeration.
                pair.Tuples.Remove(t);
            }

            // add the tuples we should add to the source tuple collection
            foreach (var t in tuplesToAdd)
            {
                pair.Tuples.Add(t);
            }

            // we only need to sort if we added markers
            if (tuplesToAdd.Count > 0)
            {
                // Markers are appended at the end of the list, so a re-sort restores timestamp
                // order. Removing tuples alone keeps the order, so no sort is needed then.
                pair.Tuples.SortByTimestamp();
            }
        }

        /// <inheritdoc cref="IPositionCounter" />
        public override string GetPositionCounterKey(DataResource source, DataResource quantity)
        {
            // The key is the fully qualified source name, the delimiter, then the fully qualified
            // quantity name. Renaming either one changes the key.
            StringBuilder key = new StringBuilder();
            key.Append(source.GetFullyQualifiedName(true));
            key.Append(SpmExtractTaskResources.SPMExtractTaskPositionCounterKeyDelimiter);
            key.Append(quantity.GetFullyQualifiedName(true));

            return key.ToString();
        }

        /// <inheritdoc cref="IPositionCounter" />
        public override string GetInitialPositionCounter()
        {
            // return the initial extraction key
            return Convert.ToString(CDefaultDataLogIdStartingPoint, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public override List<DataResource> GetSources()
        {
            // The sources, quantities and recommended pairs are all read using the current
            // connection fields.
            return SourceAndQuantityListProvider.GetDistinctSources(DatabaseConnectionInfo);
        }

        /// <inheritdoc />       
        public override List<DataResource> GetQuantities()
        {
            return SourceAndQuantityListProvider.GetDistinctQuantities(DatabaseConnectionInfo);
        }

        /// <inheritdoc />
        public override List<SQData> GetRecommendedPairs()
        {
            // List provider implementation use for StruxureWare Power Monitoring
            return SourceAndQuantityListProvider.GetRecommendedSourceQuantityPairs70AndLater(DatabaseConnectionInfo);
        }

        /// <inheritdoc />
        public override bool IsRecommendPairsFeatureAvailable
        {
            // Recommended pairs are always available.
            get { return true; }
        }
    }
}
