/*
 * Abstract base for a load task that writes grouped source-quantity data into SQL Server
 * databases. It holds the user-facing settings and passes the actual loading, source and quantity
 * lookups and recorder creation to a PmeLoadTaskCoreLogic instance, which it builds on first use.
 * When it builds that instance, it wires in this task's logging methods, connection-info callbacks
 * and timer actions. The ION_Data and ION_Network connections are held as separate server,
 * catalog, authentication, user and credential properties. Composite connection-string properties
 * rebuild or parse those parts, and encrypted variants of them carry the values through XML
 * persistence. When instrumentation is on, timings collected during the load and the core logic's
 * insert counters are written to the debug log in Finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Web.UI.Design;
using System.Xml.Serialization;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.Editors;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification.ResourceLookup;
using JaldeMex.Common.DataUtilities;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data;
using JaldeMex.ETL.Core.Data.Interfaces;
using JaldeMex.ETL.Core.Interfaces;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.Core.Common.DataResourceMapping.NameMappers;
using JaldeMex.ETL.IONEnterprise.Base.Resources;
using JaldeMex.ETL.IONEnterprise.Common;
using JaldeMex.ETL.Instrumentation;

namespace JaldeMex.ETL.IONEnterprise.Base
{
    /// <summary>
    /// Exposes load settings through property-grid attributes and answers the many provider
    /// interfaces it implements by delegating to the lazily built core logic. Its threading mode is
    /// fixed to several source-quantity pairs per thread.
    /// </summary>
    public abstract class GroupCentricPmeLoadTaskBase :
        SQListThreadLoadTask,
        IPmeLoadTaskFeatures,
        IPmeLoadTaskCoreLogic,
        ISourceNameMapperProvider,
        IQuantityNameMapperProvider, 
        IQuantityNameMapperConfiguration,
        IBrowsableSettingsTask,
        ILoadPairLookupProvider,
        IUpgradeCompatibleTask,
        ICategorizedConnectionInformationProvider
    {
        #region Private Static Fields

        /// <summary>
        /// Factory default used when the ION_Data connection string cannot be parsed, encrypted or
        /// decrypted, and seeded by the constructor.
        /// </summary>
        protected const string c_DefaultConnectionString_IONData = "server=localhost\\ION;database=ION_Data;Trusted_Connection=true;";
        /// <summary>
        /// Factory default for ION_Network, used on the same failure paths as the ION_Data default.
        /// </summary>
        protected const string c_DefaultConnectionString_IONNetwork = "server=localhost\\ION;database=ION_Network;Trusted_Connection=true;";
        /// <summary>
        /// Factory default for ApplicationModules; it also initialises
        /// _applicationModulesConnectionString and is the fallback passed to CryptoHelper.
        /// </summary>
        protected const string c_DefaultConnectionString_ApplicationModules = "server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;";
        /// <summary>
        /// Timer type key passed to CreateAndStartTimer in LoadSourceQuantities;
        /// PopulateOperationDisplayNamesByTimerTypeId maps it to a readable operation name for the
        /// timing log.
        /// </summary>
        private const int TimerTypeIdForLoadSourceQuantitiesOperation = 801;
        /// <summary>
        /// Initial value of _maxRecordsPerInsert; it is assigned directly to the field, so the
        /// clamp in the setter does not touch it.
        /// </summary>
        private const int MaxRecordsPerInsertDefaultValue = 10000;
        /// <summary>
        /// Lower clamp bound for MaxRecordsPerInsert: assigning 50 stores 100.
        /// </summary>
        private const int MinimumValueForMaxRecordsPerInsert = 100;
        /// <summary>
        /// Upper clamp bound for MaxRecordsPerInsert: assigning 2,000,000 stores 1,000,000.
        /// </summary>
        private const int MaximumValueForMaxRecordsPerInsert = 1000000;

        #endregion

        #region Private Fields

        /// <summary>
        /// Backing field for LoadTaskCoreLogic; it stays null until the property getter first runs.
        /// </summary>
        private PmeLoadTaskCoreLogic _loadTaskCoreLogic;
        protected IONEnterpriseSourceQuantityHelper m_sqHelper;
        protected IDictionary<string, Dictionary<string, object>> m_ExistingDataForDuplicateCheck;

        #endregion

        #region Setting Fields

        protected bool m_IsNullValueInsertionEnabled = false;
        private bool m_IsMultiValueStoredProcedureInsertionEnabled = false;
        private bool m_IsOverwriteValuesEnabled = false;
        protected bool m_IsRecorderAndChannelCreationEnabled = false;
        protected bool m_IsSourceCreationEnabled = true;
        protected bool m_IsQuantityCreationEnabled = false;
        protected bool m_IsQuantityMappingEnabled = true;
        protected bool _IsReplaceNaNAndInfiniteValuesWithNull = true;
        protected bool _IsDisableConstraintsOnLoadDataEnabled = true;
        /// <summary>
        /// Initial duplicate-source strategy; no property in this class exposes or changes it.
        /// </summary>
        protected DuplicateSourceStrategyType m_DuplicateSourceStrategy = DuplicateSourceStrategyType.KeepOriginalNamespaceAndName;
        /// <summary>
        /// Backing value for SourceTypeOverride; it applies only when IsSourceTypeOverrideEnabled
        /// is true, according to that setting's description.
        /// </summary>
        protected string m_DefaultSourceType = "presumed downstream device";
        protected string m_DefaultSourceNamespace = "IONEnterprise";
        protected bool m_IsSourceTypeIDOverrideEnabled = true;
        protected bool m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs = true;
        protected bool m_IsGroupNameEnabled = false;
        protected string m_GroupName = "ImportedGroup";
        private bool m_EnableNetworkSourceCreation = true;
        private bool m_EnableSetCurrentConfigurationFlagForChannels = true;
        private bool m_EnableNetworkDeviceCreation = false;
        private bool m_IsDuplicateCheckEnabled = false;
        private bool m_IsDataLogExistenceCheckEnabled = false;
        private bool m_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = true;
        private bool m_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = true;
        private bool m_IsSetMeasurementQuantityTripleStorePropertyEnabled = false;
        protected bool m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = true;
        protected bool _IsSetDisplayNameOnSourceCreationEnabled = true;
        /// <summary>
        /// Holds the stopwatches created by CreateAndStartTimer, grouped by timer type id.
        /// LogElapsedTimeResults reads them back when Finish runs with instrumentation on.
        /// </summary>
        private TimerManager Timers = new TimerManager();
        /// <summary>
        /// Built per instance by a static helper, so each task gets its own lookup of timer ids to
        /// display names.
        /// </summary>
        private Dictionary<int, string> _operationDisplayNamesByTimerTypeId = PopulateOperationDisplayNamesByTimerTypeId();
        /// <summary>
        /// Default pair lookup; LoadPairLookupManager can replace it.
        /// </summary>
        private ILoadPairLookup m_loadPairLookupManager = new SourceMeasurementLookup();
        private bool m_IsLoadPairLookupEnabled = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Each assignment goes through a property setter, so the default strings are parsed into
        /// the separate server, catalog and authentication properties before any load starts. Field
        /// initialisers have already run, so the credential items exist when the setters touch
        /// them.
        /// </summary>
        protected GroupCentricPmeLoadTaskBase()
        {
            // The value goes through the decrypt path of TopicInfoDatabaseConnectionString and
            // ends in ApplicationModulesDatabaseConnectionString, which rejects anything that is
            // not a plain SQL connection string.
            TopicInfoDatabaseConnectionString = c_DefaultConnectionString_ApplicationModules;
            // The default uses integrated security, so the setter selects Windows authentication
            // and resets the user name and credential item.
            IONDataDatabaseConnectionStringTaskSetting = c_DefaultConnectionString_IONData;
            IONNetworkDatabaseConnectionStringTaskSetting = c_DefaultConnectionString_IONNetwork;
        }
        #endregion

        /// <summary>
        /// Supplied by each subclass. GetApplicationModulesDatabaseConnectionInfo returns it, and
        /// that method is handed to the core logic as a callback.
        /// </summary>
        protected abstract IDataStoreConnectionInfo ApplicationModulesDatabaseConnectionInfo { get; }

        #region Protected Methods
        /// <summary>
        /// Called once, right after the core logic is created and wired. An override can change or
        /// replace any delegate assigned just before the call.
        /// </summary>
        protected virtual void SetCoreLogicProperties(PmeLoadTaskCoreLogic loadTaskCoreLogic)
        {

        }

        #endregion

        #region Protected Object Properties

        /// <summary>
        /// Creates the core logic on first access and returns the same instance afterwards. Every
        /// load, lookup and mapper request in this class goes through it, so its wiring decides
        /// where logs, connections and timings come from.
        /// </summary>
        protected PmeLoadTaskCoreLogic LoadTaskCoreLogic
        {
            get
            {
                if (_loadTaskCoreLogic == null)
                {
                    _loadTaskCoreLogic = new PmeLoadTaskCoreLogic();
                    // The logging levels are routed back to this task's log methods, so core-logic
                    // messages appear in the task's own log.
                    _loadTaskCoreLogic.AddWarningLevelLogMessage = LogWarn;
                    _loadTaskCoreLogic.AddErrorLevelLogMessage = LogError;
                    _loadTaskCoreLogic.AddDebugLevelLogMessage = LogDebug;
                    _loadTaskCoreLogic.AddInfoLevelLogMessage = LogInfo;
                    // Method-group delegates rather than captured values: the connection-info
                    // properties build a new object on every call, so later changes to connection
                    // settings reach the core logic without rebuilding it.
                    _loadTaskCoreLogic.GetApplicationModulesDatabaseConnectionInfoFunction = GetApplicationModulesDatabaseConnectionInfo;
                    _loadTaskCoreLogic.GetIonDataConnectionInfoFunction = GetIonDataConnectionInfo;
                    _loadTaskCoreLogic.GetIonNetworkConnectionInfoFunction = GetIonNetworkConnectionInfo;
                    // The core logic records its own operations, such as the bulk insert timer,
                    // into the same Timers collection that Finish reports on.
                    _loadTaskCoreLogic.CreateAndStartTimerAction = CreateAndStartTimer;
                    _loadTaskCoreLogic.StopTimerAction = StopTimer;
                    // Gives the core logic access to the task, and through it to the setting
                    // properties.
                    _loadTaskCoreLogic.Task = this;
                    // Runs last so that an override sees a fully wired object and can override any
                    // of the defaults above.
                    SetCoreLogicProperties(_loadTaskCoreLogic);
                }
                return _loadTaskCoreLogic;
            }
            private set
            {
                _loadTaskCoreLogic = value;
            }
        }

        #endregion

        #region Insert Options Settings

        #region IsBulkTableUploadEnabled

        /// <summary>
        /// Hidden and read-only. The getter returns true in this class and the setter discards its
        /// value, so DuplicateDataHandling and Finish treat bulk-table insertion as on unless a
        /// subclass overrides this.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("Load Options")]
        [DisplayName("Use optimized procedure to insert data for multiple source quantity pairs")]
        [Description("Enables/Disables the use of the \"multi-source quantity pair, multi-value stored procedure\" when inserting interval data to the Power Monitoring Expert database.")]
        public virtual bool IsBulkTableStoredProcedureInsertionEnabled
        {
            get { return true; }
            set { }
        }

        #endregion

        #region IsDisableConstraintsOnLoadDataEnabled
        /// <summary>
        /// Enables/Disables the constraints on the in-memory table that is used to import data before it is inserted into PME.
        /// </summary>
        [Browsable(true)]
        [Category("Load Options")]
        [DisplayName("Disable in-memory table contraints")]
        [Description("If set to true, constraints are disabled when building up an in-memory table prior to inserting data. This can improve performance of this operation in some cases.")]
        public virtual bool IsDisableConstraintsOnLoadDataEnabled
        {
            // Reads the backing field, which starts as true.
            get { return _IsDisableConstraintsOnLoadDataEnabled; }
            set
            {
                _IsDisableConstraintsOnLoadDataEnabled = value;
            }
        }
        #endregion

        #endregion

        #region Database Settings (IonData)

        /// <summary>
        /// Composite ION_Data connection string, assembled on read from the separate properties and
        /// split into them on write. It is XmlIgnore; persistence goes through ConnectionString
        /// instead.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public string IONDataDatabaseConnectionStringTaskSetting
        {
            get
            {
                try
                {
                    // A new builder on every read, so the result reflects the current property
                    // values.
                    var parser = new SqlConnectionStringBuilder();
                    // SqlConnectionStringBuilder throws ArgumentNullException for a null
                    // DataSource, so an unset server name ends in the catch and returns the
                    // default string.
                    parser.DataSource = IonDataSqlServer;
                    parser.InitialCatalog = IonDataInitialCatalog;
                    // Windows authentication maps to Integrated Security=True; any other mode is
                    // treated as SQL Server authentication.
                    parser.IntegratedSecurity = IonDataAuthenticationMode == SqlServerAuthenticationMode.Windows;
                    if (!parser.IntegratedSecurity)
                    {
                        parser.UserID = IonDataSqlUserName;
                        // The password slot receives this fixed literal instead of the stored
                        // credential. The setter compares against the same literal to tell that a
                        // string came from this getter and to keep the stored credential.
                        parser.Password = "_h&Y8@+&!&";                        
                    }
                    return parser.ConnectionString;
                }
                catch
                {
                    // Any exception while building falls back to the plain default string, after
                    // logging a warning.
                    LogWarn("Exception caught while parsing the ION_Data connection string. Reverting to the factory default value.");
                    return c_DefaultConnectionString_IONData;
                }
            }

            // A string that fails to parse is replaced by the parsed default. The finally block
            // then copies whichever builder is left into the separate properties, so the
            // properties are updated on every call.
            set
            {
                var parser = new SqlConnectionStringBuilder();
                try
                {
                    try
                    {
                        parser = new SqlConnectionStringBuilder(value);
                    }
                    catch (Exception)
                    {
                        parser = new SqlConnectionStringBuilder(c_DefaultConnectionString_IONData);
                        LogWarn("Exception caught while parsing the ION_Data connection string. Reverting to the factory default value.");
                    }
                }
                finally
                {
                    // An absent Data Source or Initial Catalog comes back from the builder as an
                    // empty string, not null.
                    IonDataSqlServer = parser.DataSource;
                    IonDataInitialCatalog = parser.InitialCatalog;

                    // With integrated security, user name and credential have no meaning, so both
                    // are cleared to empty values.
                    if (parser.IntegratedSecurity)
                    {
                        IonDataAuthenticationMode = SqlServerAuthenticationMode.Windows;
                        IonDataSqlUserName = string.Empty;
                        IonDataCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        IonDataAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        IonDataSqlUserName = parser.UserID;
                        var pwd = parser.Password;
                        // If the password equals the literal the getter writes, the existing
                        // credential item is left untouched. A read followed by a write of the
                        // same string therefore keeps the stored password. Any other password,
                        // including an empty one when none is present, replaces the credential.
                        if (!pwd.Equals("_h&Y8@+&!&"))
                        {
                            IonDataCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(pwd));
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The threading mode is pinned for this task family; the setter discards its value so
        /// configuration cannot change it.
        /// </summary>
        [Browsable(false)]
        public override SQThreadingMode ThreadingMode
        {
            get
            {
                return SQThreadingMode.MultipleSQPairsPerThread;
            }

            set
            {
                //Do Nothing
            }
        }

        #region Logging Settings

        /// <summary>
        /// Overridden only to attach property-grid attributes; storage stays in the base class.
        /// </summary>
        [Browsable(true)]
        [Category("Verbose Logging")]
        [DisplayName("Capture Timing Information")]
        [Description("If set to true, additional timing information will be captured and written to the trace log file during job execution. Enable the trace log feature on this job to see these messages.")]
        public override bool IsInstrumentationEnabled
        {
            get { return base.IsInstrumentationEnabled; }
            set { base.IsInstrumentationEnabled = value; }
        }
        #endregion

        /// <summary>
        /// Builds a new connection-info object on each access. A null credential item is replaced
        /// with an empty SecureString so the constructor never receives null.
        /// </summary>
        protected virtual IDataStoreConnectionInfo IonDataConnectionInfo
        {
            get
            {
                var useWindowsAuthentication = IonDataAuthenticationMode.Equals(SqlServerAuthenticationMode.Windows);
                return new DataStoreConnectionInfo(IonDataSqlServer, 
                                                   IonDataInitialCatalog, 
                                                   useWindowsAuthentication, 
                                                   IonDataSqlUserName,
                                                   IonDataCredentialItem != null ? IonDataCredentialItem.ConfigurationItemValue: new SecureString());
            }
        }

        /// <summary>
        /// Like the other ION_Data parts, this is XmlIgnore; its value is persisted inside
        /// ConnectionString.
        /// </summary>
        [Category("Database Settings (ION_Data)")]
        [DisplayName("\t\t\t\tSQL Server Name")]
        [Description("The name, and optionally instance, of the SQL Server to connect to. Examples are \"localhost\" or \"pmeserver\\ion\".")]
        [XmlIgnore]
        public virtual string IonDataSqlServer { get; set; }

        [Category("Database Settings (ION_Data)")]
        [DisplayName("\t\t\tDatabase Name")]
        [Description("The name of the database to target. This is normally \"ION_Data\".")]
        [XmlIgnore]
        public string IonDataInitialCatalog { get; set; }

        /// <summary>
        /// Windows or SQL Server authentication. Only the Windows value changes how the getter
        /// above builds the string; every other value leads to SQL authentication.
        /// </summary>
        [Category("Database Settings (ION_Data)")]
        [DisplayName("\t\tAuthentication Mode")]
        [Description("The authentication mode to use when connecting to the database. Windows Authentication means to use the current user's credentials when connecting to the database. SQL Server Authentication means to use a specific database user name and password.")]
        [TypeConverter(typeof(EnumToStringUsingDescriptionConverter))]
        [XmlIgnore]
        public SqlServerAuthenticationMode IonDataAuthenticationMode { get; set; }

        [Category("Database Settings (ION_Data)")]
        [DisplayName("\tSQL User Name")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the user name to use for credentials.")]
        [XmlIgnore]
        public string IonDataSqlUserName { get; set; }

        /// <summary>
        /// Holds the SQL password as a configuration item. It is not part of the persisted
        /// connection string, so EncryptedIonDataConfigurationItem carries it separately.
        /// </summary>
        [Category("Database Settings (ION_Data)")]
        [DisplayName("SQL Password")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")]
        [XmlIgnore]
        [TypeConverter(typeof(SingleConfigurationItemConverter))]
        [Editor(typeof(SingleConfigurationItemEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SingleConfigurationItem IonDataCredentialItem
        {
            get { return _ionDataCredentialItem; }
            set { _ionDataCredentialItem = value; }
        }

        /// <summary>
        /// Encrypted form of the ION_Data password, used for XML persistence because it has no
        /// XmlIgnore. With SQL authentication, the ConnectionString setter keeps an existing
        /// credential, so the restored password survives in either restore order. With Windows
        /// authentication, a later ConnectionString restore clears it.
        /// </summary>
        [Browsable(false)]
        public string EncryptedIonDataConfigurationItem
        {
            get { return CryptoUtilities.Encrypt(IonDataCredentialItem.ConfigurationItemValue); }
            set { IonDataCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value)); }
        }

        #region Connection String members

        /// <summary>
        /// Persisted form of the ION_Data connection string. Reads encrypt the composite string
        /// with Utils.Encrypt and the key literal; writes decrypt it, or accept it as is.
        /// </summary>
        [Browsable(false)]
        public string ConnectionString
        {
            get
            {
                try
                {
                    // The encrypted string contains the password literal, not the real password,
                    // which is stored only through EncryptedIonDataConfigurationItem.
                    return Utils.Encrypt(IONDataDatabaseConnectionStringTaskSetting, "ENCRYPTION_KEY_PLACEHOLDER");
                }
                catch (CryptographicException)
                {
                    LogWarn("Exception caught while encrypting the ION_Data connection string. Reverting to the factory default value.");
                    // On encryption failure the plain default is returned. On a later load, the
                    // setter sees it as plain text and accepts it without decrypting.
                    return c_DefaultConnectionString_IONData;
                }
            }

            set
            {
                try
                {
                    //Cannot decrypt a pure SQL connection string, only those that have been previously encrypted: that is, may be invalid cipher text
                    IONDataDatabaseConnectionStringTaskSetting = SqlUtilities.IsPlainTextSqlConnectionString(value) ? value : Utils.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
                }
                catch (CryptographicException)
                {
                    LogWarn("Exception caught while decrypting the ION_Data connection string. Reverting to the factory default value.");
                    // Undecryptable input resets all ION_Data parts to the factory default through
                    // the composite setter.
                    IONDataDatabaseConnectionStringTaskSetting = c_DefaultConnectionString_IONData;
                }

            }
        }

        #endregion

        #endregion

        #region Database Settings (IonNetwork)

        /// <summary>
        /// ION_Network counterpart of IONDataDatabaseConnectionStringTaskSetting, with the same
        /// literal-password round trip and the same fallback to the factory default.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public string IONNetworkDatabaseConnectionStringTaskSetting
        {
            get
            {
                try
                {
                    var parser = new SqlConnectionStringBuilder();
                    parser.DataSource = IonNetworkSqlServer;
                    parser.InitialCatalog = IonNetworkInitialCatalog;
                    parser.IntegratedSecurity = IonNetworkAuthenticationMode == SqlServerAuthenticationMode.Windows;
                    if (!parser.IntegratedSecurity)
                    {
                        parser.UserID = IonNetworkSqlUserName;
                        // The same literal as on the ION_Data side, checked again by this
                        // property's setter.
                        parser.Password = "_h&Y8@+&!&";
                    }
                    return parser.ConnectionString;
                }
                catch
                {
                    LogWarn("Exception caught while parsing the ION_Network connection string. Reverting to the factory default value.");
                    return c_DefaultConnectionString_IONNetwork;
                }
            }
            // Parse failure substitutes the ION_Network default. The finally block then copies the
            // parsed parts into the separate ION_Network properties.
            set
            {
                var parser = new SqlConnectionStringBuilder();
                try
                {
                    try
                    {
                        parser = new SqlConnectionStringBuilder(value);
                    }
                    catch (Exception)
                    {
                        parser = new SqlConnectionStringBuilder(c_DefaultConnectionString_IONNetwork);
                        LogWarn("Exception caught while parsing the ION_Network connection string. Reverting to the factory default value.");
                    }
                }
                finally
                {
                    IonNetworkSqlServer = parser.DataSource;
                    IonNetworkInitialCatalog = parser.InitialCatalog;

                    if (parser.IntegratedSecurity)
                    {
                        IonNetworkAuthenticationMode = SqlServerAuthenticationMode.Windows;
                        IonNetworkSqlUserName = string.Empty;
                        IonNetworkCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        IonNetworkAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        IonNetworkSqlUserName = parser.UserID;
                        var pwd = parser.Password;
                        // The literal written by the getter keeps the current credential; any
                        // other password, including an empty one, replaces it.
                        if (!pwd.Equals("_h&Y8@+&!&"))
                        {
                            IonNetworkCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(pwd));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new object on each access, with an empty SecureString standing in for a null
        /// credential item.
        /// </summary>
        protected virtual IDataStoreConnectionInfo IonNetworkConnectionInfo
        {
            get
            {
                var useWindowsAuthentication = IonNetworkAuthenticationMode.Equals(SqlServerAuthenticationMode.Windows);
                return new DataStoreConnectionInfo(IonNetworkSqlServer,
                                                   IonNetworkInitialCatalog,
                                                   useWindowsAuthentication,
                                                   IonNetworkSqlUserName,
                                                   IonNetworkCredentialItem != null ? IonNetworkCredentialItem.ConfigurationItemValue: new SecureString());
            }
        }

        [Category("Database Settings (ION_Network)")]
        [DisplayName("\t\t\t\tSQL Server Name")]
        [Description("The name, and optionally instance, of the SQL Server to connect to. Examples are \"localhost\" or \"pmeserver\\ion\".")]
        [XmlIgnore]
        public string IonNetworkSqlServer { get; set; }

        [Category("Database Settings (ION_Network)")]
        [DisplayName("\t\t\tDatabase Name")]
        [Description("The name of the database to target. This is normally \"ION_Network\".")]
        [XmlIgnore]
        public string IonNetworkInitialCatalog { get; set; }

        [Category("Database Settings (ION_Network)")]
        [DisplayName("\t\tAuthentication Mode")]
        [Description("The authentication mode to use when connecting to the database. Windows Authentication means to use the current user's credentials when connecting to the database. SQL Server Authentication means to use a specific database user name and password.")]
        [TypeConverter(typeof(EnumToStringUsingDescriptionConverter))]
        [XmlIgnore]
        public SqlServerAuthenticationMode IonNetworkAuthenticationMode { get; set; }

        [Category("Database Settings (ION_Network)")]
        [DisplayName("\tSQL User Name")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the user name to use for credentials.")]
        [XmlIgnore]
        public string IonNetworkSqlUserName { get; set; }

        [Category("Database Settings (ION_Network)")]
        [DisplayName("SQL Password")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")]
        [XmlIgnore]
        [TypeConverter(typeof(SingleConfigurationItemConverter))]
        [Editor(typeof(SingleConfigurationItemEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SingleConfigurationItem IonNetworkCredentialItem
        {
            get { return _ionNetworkCredentialItem; }
            set { _ionNetworkCredentialItem = value; }
        }

        /// <summary>
        /// Encrypted form of the ION_Network password, restored separately from
        /// NetworkDatabaseConnectionString.
        /// </summary>
        [Browsable(false)]
        public string EncryptedIonNetworkConfigurationItem
        {
            get { return CryptoUtilities.Encrypt(IonNetworkCredentialItem.ConfigurationItemValue); }
            set { IonNetworkCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value)); }
        }
        #endregion

        #region Database Settings (Application Modules)

        /// <summary>
        /// Credential item for ApplicationModules. The connection string itself is held separately
        /// in _applicationModulesConnectionString.
        /// </summary>
        [Category("Database Settings (Application Modules)")]
        [DisplayName("SQL Password")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")]
        [XmlIgnore]
        [TypeConverter(typeof(SingleConfigurationItemConverter))]
        [Editor(typeof(SingleConfigurationItemEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SingleConfigurationItem ApplicationModulesCredentialItem
        {
            get { return _appModsCredentialItem; }
            set { _appModsCredentialItem = value; }
        }

        /// <summary>
        /// Encrypted form of the ApplicationModules credential, round-tripped with CryptoUtilities
        /// like the other two.
        /// </summary>
        [Browsable(false)]
        public string EncryptedApplicationModulesConfigurationItem
        {
            get { return CryptoUtilities.Encrypt(ApplicationModulesCredentialItem.ConfigurationItemValue); }
            set { ApplicationModulesCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value)); }
        }

        #region Connection String Members

        /// <summary>
        /// Persisted form of the ApplicationModules connection string. It uses CryptoHelper instead
        /// of Utils, and the helper reports fallbacks through useDefault instead of throwing.
        /// </summary>
        [Browsable(false)]
        public string TopicInfoDatabaseConnectionString
        {
            get
            {
                bool useDefault;
                // When CryptoHelper falls back to the default, useDefault is set and only a
                // warning is logged; the helper's result is still returned.
                var result = CryptoHelper.Encrypt(ApplicationModulesDatabaseConnectionString, c_DefaultConnectionString_ApplicationModules, out useDefault);
                if (useDefault)
                {
                    LogWarn("Exception caught while encrypting the Application Modules connection string. Reverting to the factory default value.");
                }
                return result;
            }

            set
            {
                bool useDefault;
                // First tries DecryptConnectionString, which returns a SecureString and flags a
                // fallback through useDefault.
                var securedValue = CryptoHelper.DecryptConnectionString(value, c_DefaultConnectionString_ApplicationModules, out useDefault);
                if (useDefault)
                {
                    LogWarn("Exception caught while decrypting the Application Modules connection string. Reverting to the factory default value.");
                }
                // A null or empty result from the first decryption triggers a second attempt with
                // DecryptViaSymmetricAlgorithm and the key literal, with the ApplicationModules
                // default as fallback.
                var result = (securedValue == null) || (securedValue.Length == 0) ? CryptoHelper.DecryptViaSymmetricAlgorithm(value, c_DefaultConnectionString_ApplicationModules, "ENCRYPTION_KEY_PLACEHOLDER") : CryptoUtilities.ConvertSecureStringToString(securedValue);
                // The setter of ApplicationModulesDatabaseConnectionString throws
                // ApplicationException if the decrypted text is not a plain SQL connection string,
                // so a bad persisted value fails here.
                ApplicationModulesDatabaseConnectionString = result;
            }
        }

        /// <summary>
        /// Persisted form of the ION_Network connection string. It wraps
        /// IONNetworkDatabaseConnectionStringTaskSetting with the same CryptoHelper fallbacks used
        /// for ApplicationModules.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual string NetworkDatabaseConnectionString
        {
            get 
            {
                bool useDefault;
                // On a CryptographicException the helper returns the encrypted or plain default,
                // as its name indicates, and sets useDefault so a warning is logged.
                var result = CryptoHelper.EncryptInputOrDefaultValueOnCryptographicException(IONNetworkDatabaseConnectionStringTaskSetting, c_DefaultConnectionString_IONNetwork, out useDefault);
                if (useDefault)
                {
                    LogWarn("Exception caught while encrypting the ION_Network connection string. Reverting to the factory default value.");
                }
                return result;
            }
            set
            {
                bool useDefault;
                var securedValue = CryptoHelper.DecryptConnectionString(value, c_DefaultConnectionString_IONNetwork, out useDefault);
                if (useDefault)
                {
                    LogWarn("Exception caught while decrypting the ION_Network connection string. Reverting to the factory default value.");
                }
                // The two-step decryption, and its fallback to the ION_Network default, follow the
                // same logic as TopicInfoDatabaseConnectionString. The result is split into the
                // separate ION_Network properties by the composite setter.
                var result = (securedValue == null) || (securedValue.Length == 0) ? CryptoHelper.DecryptViaSymmetricAlgorithm(value, c_DefaultConnectionString_IONNetwork, "ENCRYPTION_KEY_PLACEHOLDER") : CryptoUtilities.ConvertSecureStringToString(securedValue);
                IONNetworkDatabaseConnectionStringTaskSetting = result;
            }
        }

        #endregion

        #endregion

        #region Load Options

        #region MaxRecordsPerInsert

        /// <summary>
        /// Backing field; it is only changed through the clamping setter below.
        /// </summary>
        private int _maxRecordsPerInsert = MaxRecordsPerInsertDefaultValue;

        [Browsable(true)]
        [Category("Load Options")]
        [DisplayName("Maximum records per insert")]
        [Description("Only used if the 'Enable Limit on records per insert' setting is True.  The maximum number of records passed to any one PME stored procedure call.  The load task can break inbound data into batches and invoke the stored procedure for each batch.")]
        public int MaxRecordsPerInsert
        {
            get
            {
                return _maxRecordsPerInsert;
            }

            set
            {
                // Two clamps keep the stored value within the allowed range: 0 becomes 100, 50,000
                // stays 50,000, and int.MaxValue becomes 1,000,000.
                var semiProcessedValue = Math.Max(MinimumValueForMaxRecordsPerInsert, value);
                semiProcessedValue = Math.Min(MaximumValueForMaxRecordsPerInsert, semiProcessedValue);
                _maxRecordsPerInsert = semiProcessedValue;
            }
        }

        #endregion


        /// <summary>
        /// Auto-property that starts false; MaxRecordsPerInsert only matters when this is true,
        /// according to its description.
        /// </summary>
        [Browsable(true)]
        [Category("Load Options")]
        [DisplayName("Enable Limit on records per insert")]
        [Description("If set to true, the 'Maximum records per insert' setting is applied.")]
        public bool IsLimitRecordsPerInsertEnabled { get; set; }

        #endregion

        #region Null Value Settings

        [Category("Null Values")]
        [Description("If this setting is disabled, the task will ignore any incoming null values.  If its enabled, all incoming null values will be inserted to the database.")]
        [DisplayName("Allow Null Values")]
        public bool IsNullValueInsertionEnabled
        {
            // Backing field starts false, so null values are not inserted unless this is enabled.
            get { return m_IsNullValueInsertionEnabled; }
            set { m_IsNullValueInsertionEnabled = value; }
        }
        #endregion

        #region Recorder And Channel Creation Settings
        [Category("Recorders and Channels")]
        [Description("If this setting is disabled, ETL will not create any recorders and channels while inserting data. If you have enabled source creation, you should enable this setting as well so you can view the imported data in Vista.  If you are loading data against sources and quantities that already exist in the ION_Data database, you should disable this setting.")]
        [DisplayName("Enable Recorder and Channel Creation")]
        public virtual bool IsRecorderAndChannelCreationEnabled
        {
            // Starts false; the description advises enabling it together with source creation.
            get { return m_IsRecorderAndChannelCreationEnabled; }
            set { m_IsRecorderAndChannelCreationEnabled = value; }
        }
        #endregion

        #region Load Map Setting
        public override string LoadMapperIdentifier
        {
            // Fixed identifier returned to the base task; it has no setter.
            get { return "ION Enterprise Historical Data Load"; }
        }
        #endregion

        #region Source Type Settings
        [Category("Source Type Settings")]
        [Description("The source type to use when creating sources.")]
        [DisplayName("Source Type Override")]
        public virtual string SourceTypeOverride
        {
            get { return m_DefaultSourceType; }
            set { m_DefaultSourceType = value; }
        }
        #endregion

        #region Source Namespace Settings
        [Category("Source Namespace Settings")]
        [Description("Default namespace given to all sources that do not have a namespace or are created during this Load Task.")]
        [DisplayName("Source Namespace Override")]
        public virtual string DefaultSourceNamespace
        {
            get { return m_DefaultSourceNamespace; }
            set { m_DefaultSourceNamespace = value; }
        }
        #endregion

        #region Source And Quantity Creation Settings
        [Category("Source And Quantity Creation Settings")]
        [Description("Enables/Disables creating sources if they are not already in the ION_Data Database.")]
        [DisplayName("Enable Source Creation in ION_Data")]
        public virtual bool IsSourceCreationEnabled
        {
            // Starts true, so missing sources are created in ION_Data by default.
            get { return m_IsSourceCreationEnabled; }
            set { m_IsSourceCreationEnabled = value; }
        }

        [Category("Source And Quantity Creation Settings")]
        [Description("Enables/Disables creating quantities if they are not already in the ION_Data Database.")]
        [DisplayName("Enable Quantity Creation")]
        public virtual bool IsQuantityCreationEnabled
        {
            // Starts false, so missing quantities are not created unless this is enabled.
            get { return m_IsQuantityCreationEnabled; }
            set { m_IsQuantityCreationEnabled = value; }
        }
        #endregion

        #region Group Name Settings

        [Category("Group Name Settings")]
        [Description("When this feature is enabled, the task will add this Group Name prefix to all sources that do not already have one.  Ex: A source from the extract task called Meter1 would be renamed ImportedGroup.Meter1 before being created in Power Monitoring Expert.  Enable this feature if you want all sources created by this task to have a grouping prefix.  This can be useful when you are auto-discovering sources, but is not needed in most cases.")]
        [DisplayName("Group Name")]
        public virtual string GroupName
        {
            // Prefix applied only while IsGroupNameEnabled is true; the default prefix is
            // "ImportedGroup".
            get { return m_GroupName; }
            set { m_GroupName = value; }
        }

        [Category("Group Name Settings")]
        [Description("If this task setting is enabled, the task will add the 'Group Name' prefix to all sources that do not already have one. This is done to align with the traditional naming convention of 'GroupName.MeterName'.")]
        [DisplayName("Add the 'Group Name' Prefix to Sources if Needed")]
        public virtual bool IsGroupNameEnabled
        {
            get { return m_IsGroupNameEnabled; }
            set { m_IsGroupNameEnabled = value; }
        }

        #endregion

        #region Source Type Settings
        [Category("Source Type Settings")]
        [Description("Enables/Disables the use of the 'Source Type Override' value when creating sources.")]
        [DisplayName("Override Source Type")]
        public virtual bool IsSourceTypeOverrideEnabled
        {
            // Named in terms of the source type ID field; starts true, so SourceTypeOverride
            // applies by default.
            get { return m_IsSourceTypeIDOverrideEnabled; }
            set { m_IsSourceTypeIDOverrideEnabled = value; }
        }
        #endregion

        #region Quantity Lookup Settings

        [Category("Recommended Source-Quantity Pairs Settings")]
        [Description("Enabling this field allows the Recommend Pairs feature to fill in the quantity end names for you.  If this field is disabled, quantity end names will be the same as start names for recommended pairs.")]
        [DisplayName("Enable End Name Lookup for Recommended Quantity Mappings")]
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual bool IsQuantityMappingEnabled
        { 
            // Hidden and read-only in the grid, but the setter still stores its value; it starts
            // true.
            get { return m_IsQuantityMappingEnabled;    }
            set { m_IsQuantityMappingEnabled = value;   }
        }

        [Browsable(false)]
        public virtual bool IsMapQuantitiesUsingPdmTopicEnabled { get; set; }
        #endregion

        #region Output Database
        [Category("Source And Quantity Creation Settings")]
        [Description("Enables/Disables creating sources in the ION_Network database.")]
        [DisplayName("Enable Source Creation in ION_Network")]
        public virtual bool EnableNetworkSourceCreation
        {
            // Starts true, so sources are also created in the ION_Network database.
            get { return m_EnableNetworkSourceCreation;  }
            set { m_EnableNetworkSourceCreation = value; }
        }

        [Category("Recorders and Channels")]
        [Description("Set this to True when dealing with Power Monitoring Expert (or any product in the Power Monitoring Expert line since ION Enterprise 6.0 SP1) so that all new channels are marked as non-current.  This allows Power Monitoring Expert to make the decision on whether or not to mark the channel as the 'current configuration'.")]
        [DisplayName("Set the IsCurrentConfiguration Flag to False for New Channels")]
        public virtual bool EnableSetCurrentConfigurationFlagForNewChannels
        {
            // Starts true, so new channels are marked as not current.
            get { return m_EnableSetCurrentConfigurationFlagForChannels; }
            set { m_EnableSetCurrentConfigurationFlagForChannels = value; }
        }

        #endregion

        #region Mapping Options
        [Browsable(true)]
        [Category("Mapping Options - Source and Quantity End Names")]
        [DisplayName("Populate Button - Automatically Set Source 'End Names' to 'Start Names'")] 
        [Description("This setting affects the behavior of the Populate Button on the Mappingspage. When this is set to True, all source 'End Names' will be filled in and given the same value as the 'Start Name' column. When this is set to False, all source 'End Names' will be left blank.")]
        public override bool IsSetSourceEndNameOnPopulateAllowed
        {
            get
            {
                // Overridden only to attach grid attributes; the value lives in the base class.
                return base.IsSetSourceEndNameOnPopulateAllowed;
            }

            set
            {
                base.IsSetSourceEndNameOnPopulateAllowed = value;
            }
        }

        [Browsable(true)]
        [Category("Mapping Options - Source and Quantity End Names")]
        [DisplayName("Populate Button - Automatically Set Quantity 'End Names' to 'Start Names'")]
        [Description("This setting affects the behavior of the Populate Button on the Mappingspage. When this is set to True, all quantity 'End Names' will be filled in and given the same value as the 'Start Name' column. When this is set to False, all quantity 'End Names' will be left blank.")]
        public override bool IsSetQuantityEndNameOnPopulateAllowed
        {
            get
            {
                // Overridden only to attach grid attributes; the value lives in the base class.
                return base.IsSetQuantityEndNameOnPopulateAllowed;
            }

            set
            {
                base.IsSetQuantityEndNameOnPopulateAllowed = value;
            }
        }
        #endregion

        #region Non-persistant flags

        [Browsable(false)]
        [ReadOnly(true)]
        public virtual bool IsVerboseLoggingEnabled
        {
            // The getter returns false in this class and the setter discards its value.
            get { return false; }
            set { }
        }

        [Browsable(false)]
        public virtual bool IsTargetSystemPme72OrLater
        {
            // Returns true in this class; writes are discarded.
            get { return true; }
            set { }
        }

        #region Set Display Name On Source Creation
        [Browsable(false)]
        public virtual bool IsSetDisplayNameOnSourceCreationEnabled
        {
            // Hidden, but persisted through the backing field, which starts true.
            get { return _IsSetDisplayNameOnSourceCreationEnabled; }
            set { _IsSetDisplayNameOnSourceCreationEnabled = value; }
        }
        #endregion

        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Active Flag for All New Sources")]
        [Description("Set this to True when dealing with PME 7.2 or later. This causes all new sources to be marked as 'active'.")]
        public virtual bool IsSetActiveFlagOnIonNetworkSourceCreationEnabled
        {
            // Starts true, so new ION_Network sources are marked active.
            get { return m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled; }
            set { m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = value; }
        }

        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Measurement's Quantity (energy, current, voltage, count, unknown, etc)")]
        [Description("Enables/Disables setting the 'Quantity' of new measurements to 'unknown'")]
        public virtual bool IsSetMeasurementQuantityTripleStorePropertyEnabled
        {
            // Starts false; unlike the engineering and descriptive name settings, measurement
            // quantity is off by default.
            get { return m_IsSetMeasurementQuantityTripleStorePropertyEnabled; }
            set { m_IsSetMeasurementQuantityTripleStorePropertyEnabled = value; }
        }

        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Measurement Engineering Name")]
        [Description("Enables/Disables setting the 'Engineering Name' of new measurements.")]
        public virtual bool IsSetMeasurementEngineeringNameTripleStorePropertyEnabled
        {
            get { return m_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled; }
            set { m_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = value; }
        }

        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Measurement Descriptive Name")]
        [Description("Enables/Disables setting the 'Descriptive Name' of new measurements.")]
        public virtual bool IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled
        {
            get { return m_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled; }
            set { m_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = value; }
        }
        #region ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs
        /// <summary>
        /// Enables/Disables the strict matching mode of the recommended source quantities pairs logic.
        ///
        /// If there is no successful mapping between an extract quantity and a target quantity,
        /// the default behavior is to exclude the quantity from consideration. When this setting is set
        /// to false, a recommended pair is created with the same start and end name regardless of
        /// whether or not there is a successful mapping. Those pairs can be edited manually
        /// later using the Source and Quantity Mapping grid in the User Interface.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("Recommended Source-Quantity Pairs Settings")]
        [DisplayName("Limit Recommended Pairs to Known Quantities")]
        [Description("If this setting is enabled, the recommend pairs feature will exclude quantities that do not have a known mapping between the extract data store and Power Monitoring Expert. If this setting is disabled, no pairs will be excluded based on this criteria, and the mapping end name will be set to the start name.")]
        public virtual bool ExcludeUnsuccesfullyMappedQuantities
        {
            // Starts true, so pairs without a successful quantity mapping are left out of
            // recommendations.
            get { return m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs; }
            set { m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs = value; }
        }
        #endregion
        [Browsable(false)]
        [XmlIgnore]
        public bool EnableNetworkDeviceCreation
        {
            // XmlIgnore, so this value is never persisted and stays at its initial false after a
            // load.
            get { return m_EnableNetworkDeviceCreation; }
            set { m_EnableNetworkDeviceCreation = value; }
        }

        [Browsable(false)]
        [Category("Load Options")]
        [DisplayName("Enable Duplicate Check On Each Record")]
        [Description("Enables/Disables the duplicate check prior to inserting each record. If this value is set to True, new records will be ignored if there is already a record in the database with the same source, quantity, and timestamp (UTC).")]
        public virtual bool IsDuplicateCheckEnabled { get { return m_IsDuplicateCheckEnabled; } set { m_IsDuplicateCheckEnabled = value; } }

        [Browsable(false)]
        [Category("Load Options")]
        [DisplayName("Enable DataLogStamp Existence Check On Each Record")]
        [Description("Enables/Disables the DataLogStamp existence check prior to inserting each record. This reduces the number of records added by ETL because existing DataLogStamp records are reused for new data when possible. Enabling this feature may slow down the ETL process.")]
        public virtual bool IsDataLogExistenceCheckEnabled { get { return m_IsDataLogExistenceCheckEnabled; } set { m_IsDataLogExistenceCheckEnabled = value; } }

        [Browsable(false)]
        [Category("Load Options")]
        [DisplayName("Use optimized procedure to insert data")]
        [Description("Enables/Disables the use of the \"multi-value stored procedure\" when inserting interval data to the ION Enterprise database. Only enable this option if the stored procedure exists in the ION Enterprise database. If this is enabled, the \"Enable Duplicate Check On Each Record\" and \"Enable DataLogStamp Existence Check On Each Record\" settings are ignored. (The optimized procedure performs both these checks.)")]
        public virtual bool IsMultiValueStoredProcedureInsertionEnabled { get { return m_IsMultiValueStoredProcedureInsertionEnabled; } set { m_IsMultiValueStoredProcedureInsertionEnabled = value; } }

        #region IsOverwriteValuesStoredProcedureEnabled

        [Browsable(false)]
        [Category("Overwrite Values")]
        [DisplayName("Allow existing values to be overwritten.")]
        [Description("Enables/Disables overwriting existing data records when loading data into PME.  When this setting is True, the insert data operation behaves as follows: if a data record exists in PME with the same timestamp, source, and quantity as a new record inbound from ETL, the existing record is replaced by the new inbound record.")]
        public virtual bool IsOverwriteValuesStoredProcedureEnabled { get { return m_IsOverwriteValuesEnabled; } set { m_IsOverwriteValuesEnabled = value; } }
        #endregion

        /// <summary>
        /// Derived, not stored. Any of the three insertion or check settings being true reports
        /// HandlesDuplicateEtlRuns. Because IsBulkTableStoredProcedureInsertionEnabled returns true
        /// in this class, the result is HandlesDuplicateEtlRuns unless a subclass overrides that
        /// property.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override DuplicateDataHandlingOptions DuplicateDataHandling
        {
            get
            {
                DuplicateDataHandlingOptions result = DuplicateDataHandlingOptions.None;
                if (IsBulkTableStoredProcedureInsertionEnabled 
                    || IsMultiValueStoredProcedureInsertionEnabled 
                    || IsDuplicateCheckEnabled) 
                {
                    result = DuplicateDataHandlingOptions.HandlesDuplicateEtlRuns;
                }
                return result;
            }
        }
        #endregion

        #region Database Settings
        private SingleConfigurationItem _ionDataCredentialItem = new SingleConfigurationItem();
        private SingleConfigurationItem _ionNetworkCredentialItem = new SingleConfigurationItem();
        private SingleConfigurationItem _appModsCredentialItem = new SingleConfigurationItem();
        /// <summary>
        /// SQL command timeout in seconds; 3600 is one hour.
        /// </summary>
        private int m_CommandTimeout = 3600;
        private string _applicationModulesConnectionString = c_DefaultConnectionString_ApplicationModules;
        #endregion

        #region Database Settings
        [Category("Database Settings")]
        [Description("The wait time in seconds before stopping the attempt to execute a SQL command and generating an error")]
        [DisplayName("SQL Command Timeout")]
        public int CommandTimeout
        {
            // Returns the stored value. The setter does not validate it, so zero or negative
            // values pass through unchanged.
            get { return m_CommandTimeout; }
            set { m_CommandTimeout = value; }
        }

        [Category("Database Settings")]
        [Description("A database connection string for PME topic lookups.")]
        [DisplayName("ApplicationModules Database Connection String")]
        [Editor(typeof(ConnectionStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [XmlIgnore]
        [Browsable(false)]
        public virtual string ApplicationModulesDatabaseConnectionString
        {
            // XmlIgnore; persisted only in encrypted form through
            // TopicInfoDatabaseConnectionString.
            get 
            {
                return _applicationModulesConnectionString;
            }
            set
            {
                // Rejects anything that SqlUtilities does not classify as a plain connection
                // string, such as cipher text, and leaves the stored value unchanged.
                if (!SqlUtilities.IsPlainTextSqlConnectionString(value))
                {
                    throw new ApplicationException("Database connection string is not properly formed.");
                }
                _applicationModulesConnectionString = value;
            }
        }
        #endregion

        #region Performance Protection Overrides

        /// <summary>
        /// The core logic checks the pairs before loading; a false result comes back with the
        /// reason in errorMessage.
        /// </summary>
        protected override bool ExaminePairsPriorToLoad(TaskData data, out string errorMessage)
        {
            return LoadTaskCoreLogic.ExaminePairsPriorToLoad(data, out errorMessage);
        }

        #endregion  
        
        #region Load Methods

        protected override void LoadSourceQuantities(SQPairsGroup pairsGroup)
        {
            // Times the whole group load under this timer type id; LogElapsedTimeResults lists it
            // as "Load pair groups data operation".
            Stopwatch timer = CreateAndStartTimer(TimerTypeIdForLoadSourceQuantitiesOperation);
            LoadTaskCoreLogic.LoadSourceQuantities(pairsGroup);
            StopTimer(timer);
        }

        protected override void LoadSourceQuantity(SQData pair)
        {
            // Single-pair loads are delegated without timing.
            LoadTaskCoreLogic.LoadSourceQuantity(pair);
        }
        #endregion

        protected virtual int? CreateOrGetRecorder(int sourceID, 
                                                       short quantityID,
                                                       out int? channelID)
        {
            // Kept virtual so a subclass can change recorder and channel lookup without replacing
            // the core logic.
            return LoadTaskCoreLogic.CreateOrGetRecorder(sourceID, quantityID, out channelID);
        }

        /// <summary>
        /// Writes one debug line per timer type: its display name, how many timings were recorded
        /// and the formatted results. Finish calls it only when instrumentation is enabled.
        /// </summary>
        private void LogElapsedTimeResults()
        {
            // No timers means nothing to report, so the method returns without logging.
            if (Timers == null || Timers.TimerInstancesByTypeId == null)
            {
                return;
            }

            foreach (var instance in Timers.TimerInstancesByTypeId)
            {
                if (instance.Value == null)
                {
                    // A timer type with no recorded timings is skipped, not logged with a count of
                    // zero.
                    continue;
               }

                var timerKey = instance.Key;

                //Look up name
                var opName = (_operationDisplayNamesByTimerTypeId != null && _operationDisplayNamesByTimerTypeId.ContainsKey(timerKey))
                             ? _operationDisplayNamesByTimerTypeId[timerKey]
                             : timerKey.ToString(CultureInfo.InvariantCulture);

                var allTimerInstancesForOperation = instance.Value?.Values?.ToList();
                var strTimerInformation = TimerManager.GetTimerResultsAsString(allTimerInstancesForOperation);
                // The count is the number of stopwatches recorded for this operation. The format
                // string comes from LoadTaskResources.
                LogDebug(string.Format(CultureInfo.InvariantCulture, 
                                         LoadTaskResources.TimerResultsFormatString, 
                                         opName,
                                         allTimerInstancesForOperation?.Count ?? 0,
                                         strTimerInformation));
            }
        }

        /// <summary>
        /// Only two operations have names: this class's group load and the core logic's bulk
        /// insert. All other timer ids are logged by number.
        /// </summary>
        private static Dictionary<int, string> PopulateOperationDisplayNamesByTimerTypeId()
        {
            var opNamesLookup = new Dictionary<int, string>();
            opNamesLookup.Add(TimerTypeIdForLoadSourceQuantitiesOperation, "Load pair groups data operation");
            opNamesLookup.Add(PmeLoadTaskCoreLogic.TimerTypeIdForAddDatalogInfoInBulk, "Run insert data stored procedure.");
            return opNamesLookup;
        }

        #region Timers

        private Stopwatch CreateAndStartTimer(int timerTypeId)
        {
            // Returns null if Timers is null. The instrumentation flag is passed through to
            // TimerManager, which decides what to record.
            return Timers?.CreateAndStartTimer(timerTypeId, IsInstrumentationEnabled);
        }

        private void StopTimer(Stopwatch timer)
        {
            // Accepts the stopwatch returned by CreateAndStartTimer. The same instrumentation flag
            // is passed so the stop matches the start.
            TimerManager.StopTimer(timer, IsInstrumentationEnabled);
        }

        #endregion //Timers

        static Object s_LockForDuplicateDataCheck = new Object();

        public override List<DataResource> GetSources()
        {
            // Source list for the mapping UI, read through the core logic from the configured
            // databases.
            return LoadTaskCoreLogic.GetSources();
        }

        public override List<DataResource> GetQuantities()
        {
            // Quantity list, obtained from the core logic in the same way as GetSources.
            return LoadTaskCoreLogic.GetQuantities();
        }

        public virtual ISourceNameMapper GetSourceNameMapper(string extractTaskName)
        {
            // Picks the source name mapper that suits the named extract task.
            return LoadTaskCoreLogic.GetSourceNameMapper(extractTaskName);
        }

        public virtual IQuantityNameMapper GetQuantityNameMapper(string extractTaskName)
        {
            return LoadTaskCoreLogic.GetQuantityNameMapper(extractTaskName);
        }

        /// <summary>
        /// Returns a new dictionary on each call. It holds the composite ION_Network connection
        /// string, with the literal password and not the real one under SQL authentication.
        /// </summary>
        public IDictionary<string, object> GetBrowsableTaskSettings()
        {
            IDictionary<string, object> settings = new Dictionary<string, object>();
            settings.Add("IonNetworkDatabaseConnectionString", IONNetworkDatabaseConnectionStringTaskSetting);

            // A case-sensitive match on one specific extraction mapper identifier also adds a
            // TwidoToSpmTopicMapping under "IonSQPairMappingKeyProvider".
            if (ExtractionMapperIdentifier == "EGX300 File Extract")
            {
                IIonSQPairMappingKeyProvider pmeLookup = new TwidoToSpmTopicMapping();
                settings.Add("IonSQPairMappingKeyProvider",pmeLookup);
            }

            return settings;
        }
        #region ILoadPairLookupProvider Implementation

        [XmlIgnore]
        [Browsable(false)]
        public ILoadPairLookup LoadPairLookupManager
        {
            // XmlIgnore, so a replacement lookup is not persisted and a reloaded task uses a new
            // SourceMeasurementLookup.
            get
            {
                return m_loadPairLookupManager;
            }
            set
            {
                m_loadPairLookupManager = value;
            }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool IsLoadPairLookupEnabled
        {
            // Starts false and is XmlIgnore, so it is off again after every reload.
            get
            {
                return m_IsLoadPairLookupEnabled;
            }
            set
            {
                m_IsLoadPairLookupEnabled = value;
            }
        }
        #endregion

        #region IUpgradeCompatibleTask Members

        [Browsable(false)]
        public virtual bool IsUpgradeSupportedFrom(Task upgradeSource)
        {
            // In this class no upgrade source is accepted; subclasses can override.
            return false;
        }

        [Browsable(false)]
        public virtual bool IsUpgradeSupportedTo(Task upgradeTarget)
        {
           // In this class no upgrade target is accepted either.
           return false;
        }

        [Browsable(false)]
        public virtual bool IsUpgradeFromFeatureAvailable
        {
            get
            {
                // The getter returns false in this class and the setter discards its value.
                return false;
            }
            set
            {
            }
        }

        [Browsable(false)]
        public virtual bool IsUpgradeToFeatureAvailable
        {
            get
            {
                // The getter returns false in this class and the setter discards its value.
                return false;
            }
            set
            {
            }
        }

        #endregion IUpgradeCompatibleTask Members

        #region AllowNaNAndInfiniteValuesAtInsertTime

        [Browsable(false)]
        public virtual bool IsReplaceNaNAndInfiniteValuesWithNull
        {
            get
            {
                // Starts true, so NaN and infinite values are stored as null.
                return _IsReplaceNaNAndInfiniteValuesWithNull;
            }
            set
            {
                _IsReplaceNaNAndInfiniteValuesWithNull = value;
            }
        }

        #endregion AllowNaNAndInfiniteValuesAtInsertTime

        /// <summary>
        /// Empty in this class; it pairs with IsUpgradeSupportedFrom returning false.
        /// </summary>
        public virtual void UpgradeFrom(Task upgradeSource)
        {
        }

        public virtual Task UpgradeTo(Task upgradeSource)
        {
            // Returns null in this class; callers must handle the lack of an upgraded task.
            return null;
        }

        /// <summary>
        /// Matches the key exactly and case-sensitively against "ION_Data" and "ION_Network",
        /// returning a new connection-info object each time. Any other key, including null or
        /// "ion_data", returns null.
        /// </summary>
        public virtual IDataStoreConnectionInfo GetConnectionStringByKey(string key)
        {
            IDataStoreConnectionInfo result = null;
            const string cIonData = @"ION_Data";
            const string cIonNetwork = @"ION_Network";
            
            switch (key) 
            {
                case cIonData:
                    result = IonDataConnectionInfo;
                    break;
                case cIonNetwork:
                    result = IonNetworkConnectionInfo;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Retrieves the Connection Info for the ApplicationModules Database.
        /// </summary>
        protected virtual IDataStoreConnectionInfo GetApplicationModulesDatabaseConnectionInfo()
        {
            // Handed to the core logic as GetApplicationModulesDatabaseConnectionInfoFunction, so
            // this and its ION_Data and ION_Network siblings are how the core logic opens
            // connections.
            return ApplicationModulesDatabaseConnectionInfo;
        }

        /// <summary>
        /// Retrieves the Connection Info for the Ion_Data Database.
        /// </summary>
        protected virtual IDataStoreConnectionInfo GetIonDataConnectionInfo()
        {
            return IonDataConnectionInfo;
        }

        /// <summary>
        /// Retrieves the Connection Info for the Ion_Network Database.
        /// </summary>
        protected virtual IDataStoreConnectionInfo GetIonNetworkConnectionInfo()
        {
            return IonNetworkConnectionInfo;
        }

        /// <summary>
        /// Runs after loading. It logs insert statistics only when instrumentation is on, a
        /// multi-value or bulk-table procedure is in use, and overwriting is off. It then logs
        /// per-operation timings whenever instrumentation is on.
        /// </summary>
        public override void Finish()
        {
            if (IsInstrumentationEnabled && 
                (IsMultiValueStoredProcedureInsertionEnabled || IsBulkTableStoredProcedureInsertionEnabled) &&
                !IsOverwriteValuesStoredProcedureEnabled)
            {
                // Counters accumulated by the core logic during the run. They are only read here,
                // so they cover every stored procedure call made through this task's single
                // core-logic instance.
                int totalNumberOfRecordsInsertedWithDuplicateCheckingEnabled = LoadTaskCoreLogic.TotalRecordCountForLogEntry;
                int totalLoadDataOperationInvokeCount = LoadTaskCoreLogic.TotalStoredProcedureInvokeCount;
                // The format string takes the call count first and the record count second.
                string logEntry = string.Format(CultureInfo.InvariantCulture, LoadTaskResources.LoadDataStatisticsFormatString, totalLoadDataOperationInvokeCount, totalNumberOfRecordsInsertedWithDuplicateCheckingEnabled);
                LogDebug(logEntry);
            }

            if (IsInstrumentationEnabled)
            {
                // Runs after the statistics line so both appear together in the trace log.
                LogElapsedTimeResults();
            }
        }
    }
}
