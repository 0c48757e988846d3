/*
 * Loads source-quantity pair data by handing each operation to a lazily created
 * PmeLoadTaskCoreLogic, while this abstract base holds and persists the task settings. Connection
 * settings for the ION_Data and ION_Network databases are kept as separate server, catalog,
 * authentication-mode, user-name and password properties. Composite connection-string properties
 * are built from those parts and split back into them. Encrypted forms of the composites and of
 * the passwords are what XML serialization sees. The core logic calls back into this object only
 * through delegates wired on first access and a Task reference, so it reads the settings current
 * at each call. Pair loads can be timed, and Finish lets the core logic finish before any
 * collected timings go to the debug log.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Data.SqlClient;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.Editors;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification.ResourceLookup;
using JaldeMex.Common.DataUtilities;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Common.DataResourceMapping.NameMappers;
using JaldeMex.ETL.Core.Data.Interfaces;
using JaldeMex.ETL.Core.Interfaces;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.Instrumentation;
using JaldeMex.ETL.IONEnterprise.Common;

namespace JaldeMex.ETL.IONEnterprise.Base
{
    /// <summary>
    /// Derived classes must supply ApplicationModulesDatabaseConnectionInfo. They may override
    /// SetCoreLogicProperties to adjust the core logic after the base wiring, and may override the
    /// virtual settings to change defaults or hide options.
    /// </summary>
    public abstract class PairCentricPmeLoadTaskBase : SQThreadLoadTask, IPmeLoadTaskFeatures, IPmeLoadTaskCoreLogic,
        ISourceNameMapperProvider, IQuantityNameMapperProvider, IQuantityNameMapperConfiguration, IBrowsableSettingsTask,
        ILoadPairLookupProvider,
        IUpgradeCompatibleTask,
        ICategorizedConnectionInformationProvider
    {
        #region Private fields

        /// <summary>
        /// Stays null until the first read of LoadTaskCoreLogic, which creates and wires the
        /// instance. Only the property getter should create it, so the wiring is never skipped.
        /// </summary>
        private PmeLoadTaskCoreLogic _loadTaskCoreLogic;

        /// <summary>
        /// Marker written in place of the real password whenever a composite connection string is
        /// built. The setters recognise it and keep the stored credential, so feeding a getter's
        /// output back in never wipes the password.
        /// </summary>
        private const string c_PasswordPlaceholder = "_h&Y8@+&!&";

        /// <summary>
        /// Key passed to Utils.Encrypt/Decrypt for ConnectionString and to
        /// CryptoHelper.DecryptViaSymmetricAlgorithm as the second decryption attempt for the
        /// Application Modules and network strings.
        /// </summary>
        private const string c_decryption_key = "<ENCRYPTION_KEY_PLACEHOLDER>";

        #endregion

        #region Protected fields

        /// <summary>
        /// These defaults use integrated security. They also serve as fallbacks whenever parsing,
        /// encrypting or decrypting a connection string fails.
        /// </summary>
        protected const string c_DefaultConnectionString_IONData = "server=localhost\\ION;database=ION_Data;Trusted_Connection=true;";
        protected const string c_DefaultConnectionString_IONNetwork = "server=localhost\\ION;database=ION_Network;Trusted_Connection=true;";
        protected const string c_DefaultConnectionString_ApplicationModules = "server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;";

        #endregion

        #region Constructors

        /// <summary>
        /// Field initializers have already run when this body runs. Each assignment goes through a
        /// property setter, so the component properties are filled. Because the defaults contain
        /// Trusted_Connection=true, both ION databases start in Windows mode with an empty user
        /// name and an empty credential item. The TopicInfo assignment ends in the
        /// ApplicationModulesDatabaseConnectionString validation.
        /// </summary>
        protected PairCentricPmeLoadTaskBase()
        {
            TopicInfoDatabaseConnectionString = c_DefaultConnectionString_ApplicationModules;
            IONDataDatabaseConnectionStringTaskSetting = c_DefaultConnectionString_IONData;
            IONNetworkDatabaseConnectionStringTaskSetting = c_DefaultConnectionString_IONNetwork;
        }

        /// <summary>
        /// This method is called whenever the <see cref="LoadTaskCoreLogic"/> getter is called for the 
        /// first time (i.e. when the member is initialized)
        /// </summary>
        /// <param name="loadTaskCoreLogic">the newly initialized member</param>
        protected virtual void SetCoreLogicProperties(PmeLoadTaskCoreLogic loadTaskCoreLogic)
        {            
        }

        #endregion

        #region Task Settings

        /// <summary>
        /// Encapsulates the relevant business logic into a separate, testable class
        /// </summary>
        protected PmeLoadTaskCoreLogic LoadTaskCoreLogic
        {
            // Creates the core logic on first read and wires its logging delegates,
            // connection-info callbacks and Task reference before any caller can use it. Later
            // reads return the same instance.
            get
            {
                if (_loadTaskCoreLogic == null)
                {
                    _loadTaskCoreLogic = new PmeLoadTaskCoreLogic();
                    _loadTaskCoreLogic.AddWarningLevelLogMessage = LogWarn;
                    _loadTaskCoreLogic.AddErrorLevelLogMessage = LogError;
                    _loadTaskCoreLogic.AddDebugLevelLogMessage = LogDebug;
                    _loadTaskCoreLogic.AddInfoLevelLogMessage = LogInfo;
                    // These are method-group delegates, not values. The core logic therefore gets
                    // fresh connection info on every call, and it sees setting edits made after it
                    // was created. Derived overrides of the three Get…ConnectionInfo methods also
                    // take effect through them.
                    _loadTaskCoreLogic.GetApplicationModulesDatabaseConnectionInfoFunction = GetApplicationModulesDatabaseConnectionInfo;
                    _loadTaskCoreLogic.GetIonDataConnectionInfoFunction = GetIonDataConnectionInfo;
                    _loadTaskCoreLogic.GetIonNetworkConnectionInfoFunction = GetIonNetworkConnectionInfo;
                    // Gives the core logic access to the task's own settings and features beyond
                    // the wired delegates.
                    _loadTaskCoreLogic.Task = this;
                    
                    // The hook runs last, so an override sees a fully wired instance and can
                    // replace any delegate assigned above.
                    SetCoreLogicProperties(_loadTaskCoreLogic);
                }

                return _loadTaskCoreLogic;
            }
            private set { _loadTaskCoreLogic = value; }
        }

        /// <summary>
        /// The base always reports false and discards writes, so the option stays off and hidden
        /// unless a derived class overrides it. It is one of the three flags that decide
        /// DuplicateDataHandling.
        /// </summary>
        [Browsable(false)]
        [Category("Load Options")]
        [DisplayName("Use optimized procedure to insert data for multiple source quantity pairs")]
        [Description("Enables/Disables the use of the \"multi-source quantity pair, multi-value stored procedure\" when inserting interval data to the Power Monitoring Expert database. Only enable this option if the stored procedure exists in the Power Monitoring Expert database. If this setting is enabled, the \"Enable Duplicate Check On Each Record\" and \"Enable DataLogStamp Existence Check On Each Record\" settings are ignored. (The optimized procedure performs both these checks.)")]
        public virtual bool IsBulkTableStoredProcedureInsertionEnabled { get { return false; } set { } }

        /// <summary>
        /// Nothing is stored here. Each read composes a string from the IonData* component
        /// properties, and each write splits a string back into them. It is excluded from XML, so
        /// the persisted form is the encrypted ConnectionString.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string IONDataDatabaseConnectionStringTaskSetting
        {
            get
            {
                try
                {
                    // IntegratedSecurity is true only in Windows mode. Any other mode is treated
                    // as SQL Server authentication.
                    SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = IonDataSqlServer,
                        InitialCatalog = IonDataInitialCatalog,
                        IntegratedSecurity = (IonDataAuthenticationMode == SqlServerAuthenticationMode.Windows)
                    };

                    // For SQL authentication, only the user name and the marker are written, never
                    // the real password. For example, server "srv\inst", catalog "ION_Data" and
                    // user "etl" give "Data Source=srv\inst;Initial Catalog=ION_Data;Integrated
                    // Security=False;User ID=etl;Password=" followed by the marker.
                    if (!conBuilder.IntegratedSecurity)
                    {
                        conBuilder.UserID = IonDataSqlUserName;
                        conBuilder.Password = c_PasswordPlaceholder;
                    }

                    return conBuilder.ConnectionString;
                }
                catch
                {
                    // Any builder exception, such as one from a null component value, yields the
                    // factory default instead of propagating out of the getter.
                    LogWarn("Exception caught while parsing the ION_Data connection string. Reverting to the factory default value.");
                    return c_DefaultConnectionString_IONData;
                }
            }

            set
            {
                // Starts as an empty builder, so the finally block always has an instance to read
                // from.
                SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder();

                try
                {
                    try
                    {
                        // A value with invalid connection-string syntax makes the builder throw.
                        // Control then goes to the default below.
                        conBuilder = new SqlConnectionStringBuilder(value);
                    }
                    catch (Exception)
                    {
                        // The factory default replaces the unparseable value, and the components
                        // are then synchronized from it.
                        conBuilder = new SqlConnectionStringBuilder(c_DefaultConnectionString_IONData);

                        LogWarn("Exception caught while parsing the ION_Data connection string. Reverting to the factory default value.");
                    }
                }
                finally
                {
                    //synchronize the ConnectionString task setting with its virtually-contained elements
                    IonDataSqlServer = conBuilder.DataSource;
                    // Runs whichever builder was chosen, so the components always reflect either
                    // the given string or the default.
                    IonDataInitialCatalog = conBuilder.InitialCatalog;

                    if (conBuilder.IntegratedSecurity)
                    {
                        // Windows mode needs no credentials, so the user name is cleared and the
                        // stored password is replaced with an empty item.
                        IonDataAuthenticationMode = SqlServerAuthenticationMode.Windows;
                        IonDataSqlUserName = String.Empty;
                        IonDataCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        IonDataAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        IonDataSqlUserName = conBuilder.UserID;
                        // The builder returns an empty string when the input has no Password
                        // keyword. Such a SQL-auth string therefore replaces the credential with
                        // an empty password.
                        var passwordValue = conBuilder.Password;

                        // The marker means the string came from the getter above. The existing
                        // credential is kept, so a round trip does not erase it. Any other
                        // password, including an empty one, becomes the new credential: for
                        // example, "...;User ID=etl;Password=abc" stores "abc" as a SecureString.
                        if (!passwordValue.Equals(c_PasswordPlaceholder))
                        {
                            IonDataCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(passwordValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new object from the current component values on each read, and passes the real
        /// password rather than the marker. A null credential item becomes an empty SecureString
        /// instead of a null argument.
        /// </summary>
        protected virtual IDataStoreConnectionInfo IonDataConnectionInfo
        {
            get
            {
                return new DataStoreConnectionInfo(
                    IonDataSqlServer, IonDataInitialCatalog,
                    IonDataAuthenticationMode.Equals(SqlServerAuthenticationMode.Windows), IonDataSqlUserName,
                    (IonDataCredentialItem != null) ? IonDataCredentialItem.ConfigurationItemValue : new SecureString());
            }
        }


        /// <summary>
        /// Overridden only to attach property-grid attributes; the value lives in the base class.
        /// It decides whether pair loads are timed and whether Finish writes the timing log.
        /// </summary>
        [Category("Verbose Logging")]
        [Browsable(true)]
        [DisplayName("Capture Timing Information")]
        [Description("If set to true, additional timing information will be captured and written to the trace log file during job execution. Enable the trace log feature on this job to see these messages.")]
        public override bool IsInstrumentationEnabled
        {
            get { return base.IsInstrumentationEnabled; }
            set { base.IsInstrumentationEnabled = value; }
        }

        /// <summary>
        /// This property and the other IonData* components are excluded from XML. They are
        /// persisted only through the encrypted ConnectionString, and the password through
        /// EncryptedIonDataConfigurationItem. The leading tabs in the DisplayName values sort the
        /// grid entries, with more tabs first, giving the order server, database, mode, user,
        /// password.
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
        /// Starts as an empty item, so the credential is non-null before any settings are loaded or
        /// set.
        /// </summary>
        private SingleConfigurationItem _ionDataCredentialItem = new SingleConfigurationItem();
        
        /// <summary>
        /// Holds the password in a SecureString inside the item. It is excluded from XML. The
        /// setter accepts any value, including null, which IonDataConnectionInfo turns into an
        /// empty SecureString.
        /// </summary>
        [Category("Database Settings (ION_Data)")]
        [DisplayName("SQL Password")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")]
        [XmlIgnore]
        [TypeConverter(typeof (SingleConfigurationItemConverter))]
        [Editor(typeof (SingleConfigurationItemEditor), typeof (System.Drawing.Design.UITypeEditor))]
        public SingleConfigurationItem IonDataCredentialItem { 
            get {
                return _ionDataCredentialItem;
            }
            set {
                _ionDataCredentialItem = value;
            }
        }

        /// <summary>
        /// The serialized form of the ION_Data password. Reading encrypts the current credential's
        /// SecureString, and writing decrypts the text into a new credential item.
        /// </summary>
        [Browsable(false)]
        public string EncryptedIonDataConfigurationItem {
            get {
                return CryptoUtilities.Encrypt(IonDataCredentialItem.ConfigurationItemValue);
            }
            set {
                IonDataCredentialItem = new SingleConfigurationItem( CryptoUtilities.Decrypt(value));
            }
        }


        /// <summary>
        /// The serialized form of the ION_Data connection settings. It is the composite string
        /// (carrying the marker, not the password) encrypted with c_decryption_key.
        /// </summary>
        [Browsable(false)]
        public string ConnectionString
        {
            get
            {
                try
                {
                    return Utils.Encrypt(IONDataDatabaseConnectionStringTaskSetting, c_decryption_key);
                }
                catch (CryptographicException)
                {
                    // The fallback is the plain default string, not an encrypted one. It still
                    // loads back correctly because the setter passes plain-text connection strings
                    // through without decrypting them.
                    LogWarn("Exception caught while encrypting the ION_Data connection string. Reverting to the factory default value.");
                    return c_DefaultConnectionString_IONData;
                }
            }
            set
            {
                try
                {
                    // Older or hand-written plain-text values are accepted as they are. Anything
                    // else is treated as ciphertext. Both paths end in the composite setter, which
                    // splits the result into components.
                    IONDataDatabaseConnectionStringTaskSetting = SqlUtilities.IsPlainTextSqlConnectionString(value) ? value : Utils.Decrypt(value, c_decryption_key);
                }
                catch (CryptographicException)
                {
                    LogWarn("Exception caught while decrypting the ION_Data connection string. Reverting to the factory default value.");
                    // A failed decryption resets the components to the default
                    // Windows-authentication connection rather than leaving the previous settings
                    // in place.
                    IONDataDatabaseConnectionStringTaskSetting = c_DefaultConnectionString_IONData;
                }
            }
        }




        /// <summary>
        /// Mirrors IONDataDatabaseConnectionStringTaskSetting for the network database. Reads
        /// compose from the IonNetwork* components, with the marker standing in for the password.
        /// Writes split into those components. It is persisted through
        /// NetworkDatabaseConnectionString and is also the value GetBrowsableTaskSettings exposes.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string IONNetworkDatabaseConnectionStringTaskSetting
        {
            get
            {
                try
                {
                    // As for ION_Data, IntegratedSecurity is true only in Windows mode.
                    SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = IonNetworkSqlServer,
                        InitialCatalog = IonNetworkInitialCatalog,
                        IntegratedSecurity = (IonNetworkAuthenticationMode == SqlServerAuthenticationMode.Windows)
                    };

                    // Only the user name and the marker are written, so callers of this property
                    // never receive the network password.
                    if (!conBuilder.IntegratedSecurity)
                    {
                        conBuilder.UserID = IonNetworkSqlUserName;
                        conBuilder.Password = c_PasswordPlaceholder;
                    }

                    return conBuilder.ConnectionString;
                }
                catch
                {
                    // A builder exception, such as one from a null component, makes the read
                    // return the factory default.
                    LogWarn("Exception caught while parsing the ION_Network connection string. Reverting to the factory default value.");
                    return c_DefaultConnectionString_IONNetwork;
                }
            }

            set
            {
                SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder();

                try
                {
                    try
                    {
                        // Unparseable syntax throws here and falls through to the default string
                        // below.
                        conBuilder = new SqlConnectionStringBuilder(value);
                    }
                    catch (Exception)
                    {
                        conBuilder = new SqlConnectionStringBuilder(c_DefaultConnectionString_IONNetwork);

                        LogWarn("Exception caught while parsing the ION_Network connection string. Reverting to the factory default value.");
                    }
                }
                finally
                {
                    //synchronize the ConnectionString task setting with its virtually-contained elements
                    IonNetworkSqlServer = conBuilder.DataSource;
                    // The finally block synchronizes the components from whichever builder
                    // survived, so they never keep stale values after a write.
                    IonNetworkInitialCatalog = conBuilder.InitialCatalog;

                    if (conBuilder.IntegratedSecurity)
                    {
                        IonNetworkAuthenticationMode = SqlServerAuthenticationMode.Windows;
                        IonNetworkSqlUserName = String.Empty;
                        // Windows mode clears the user name and replaces the stored network
                        // password with an empty item.
                        IonNetworkCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        IonNetworkAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        IonNetworkSqlUserName = conBuilder.UserID;
                        var passwordValue = conBuilder.Password;

                        // A marker password means the string was produced by the getter, so the
                        // current credential stays. Any other value, including the empty string
                        // returned when the input lacks Password, replaces it.
                        if (!passwordValue.Equals(c_PasswordPlaceholder))
                        {
                            IonNetworkCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(passwordValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new connection-info object per read, carrying the real network password. A
        /// null credential item becomes an empty SecureString.
        /// </summary>
        protected virtual IDataStoreConnectionInfo IonNetworkConnectionInfo
        {
            get
            {
                return new DataStoreConnectionInfo(
                    IonNetworkSqlServer, IonNetworkInitialCatalog,
                    IonNetworkAuthenticationMode.Equals(SqlServerAuthenticationMode.Windows), IonNetworkSqlUserName,
                    (IonNetworkCredentialItem != null) ? IonNetworkCredentialItem.ConfigurationItemValue : new SecureString());
            }
        }

        /// <summary>
        /// The IonNetwork* components are excluded from XML. They are persisted through
        /// NetworkDatabaseConnectionString, and the password through
        /// EncryptedIonNetworkConfigurationItem. Leading tabs order the grid entries as for
        /// ION_Data.
        /// </summary>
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


        /// <summary>
        /// Starts as an empty item, so the network credential is non-null before settings are
        /// applied.
        /// </summary>
        private SingleConfigurationItem _ionNetworkCredentialItem = new SingleConfigurationItem();

        /// <summary>
        /// Holds the network password as a SecureString. The setter stores whatever it is given,
        /// including null, which IonNetworkConnectionInfo replaces with an empty SecureString.
        /// </summary>
        [Category("Database Settings (ION_Network)")]
        [DisplayName("SQL Password")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")]
        [XmlIgnore]
        [TypeConverter(typeof(SingleConfigurationItemConverter))]
        [Editor(typeof(SingleConfigurationItemEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SingleConfigurationItem IonNetworkCredentialItem
        {
            get
            {
                return _ionNetworkCredentialItem;
            }
            set
            {
                _ionNetworkCredentialItem = value;
            }
        }

        /// <summary>
        /// The serialized form of the network password. Reading encrypts the credential's
        /// SecureString, and writing decrypts the text into a new credential item.
        /// </summary>
        [Browsable(false)]
        public string EncryptedIonNetworkConfigurationItem
        {
            get
            {
                return CryptoUtilities.Encrypt(IonNetworkCredentialItem.ConfigurationItemValue);
            }
            set
            {
                IonNetworkCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value));
            }
        }

        /// <summary>
        /// The serialized form of ApplicationModulesDatabaseConnectionString, which is itself
        /// excluded from XML.
        /// </summary>
        [Browsable(false)]
        public string TopicInfoDatabaseConnectionString
        {
            get
            {
                bool errorOccurred = false;
                // CryptoHelper.Encrypt receives the default as a fallback and reports failure
                // through errorOccurred. The returned value is used either way, so this method
                // only adds the warning.
                string encryptedConnectionString = CryptoHelper.Encrypt(
                    ApplicationModulesDatabaseConnectionString, 
                    c_DefaultConnectionString_ApplicationModules,
                    out errorOccurred);

                if (errorOccurred)
                {
                    LogWarn("Exception caught while encrypting the Application Modules connection string. Reverting to the factory default value.");
                }

                return encryptedConnectionString;
             }

            set
            {
                bool errorOccurred;
                // First decryption attempt. It receives the default as a fallback and reports
                // failure through errorOccurred.
                SecureString securetConnectionString =
                   CryptoHelper.DecryptConnectionString(value, c_DefaultConnectionString_ApplicationModules, out errorOccurred);
                    
                if (errorOccurred)
                {
                    LogWarn("Exception caught while decrypting the Application Modules connection string. Reverting to the factory default value.");
                }

                // A null or empty result from the first attempt triggers a second attempt, which
                // uses the symmetric key with the same default. A non-empty result is converted
                // from its SecureString to plain text.
                string connectionString = ((securetConnectionString == null) || (securetConnectionString.Length == 0)) ?
                    CryptoHelper.DecryptViaSymmetricAlgorithm(value, c_DefaultConnectionString_ApplicationModules, c_decryption_key) :
                    CryptoUtilities.ConvertSecureStringToString(securetConnectionString);
                
                // The Application Modules setter validates the string. A result that is not a
                // plain-text connection string throws ApplicationException out of this setter.
                ApplicationModulesDatabaseConnectionString = connectionString;
            }
        }

        /// <summary>
        /// The serialized form of the network connection settings: the composite network string,
        /// with the marker instead of the password, encrypted. ReadOnly(true) affects only the
        /// property grid; code and serialization can still write it.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual string NetworkDatabaseConnectionString
        {
            get
            {
                bool errorOccurred;
                // A cryptographic failure yields the default value and sets errorOccurred, which
                // only adds a warning.
                string encryptedConnectionString = CryptoHelper.EncryptInputOrDefaultValueOnCryptographicException(
                    IONNetworkDatabaseConnectionStringTaskSetting,
                    c_DefaultConnectionString_IONNetwork,
                    out errorOccurred);

                if (errorOccurred)
                {
                    LogWarn("Exception caught while encrypting the ION_Network connection string. Reverting to the factory default value.");
                }

                return encryptedConnectionString;
            }

            set
            {
                bool errorOccurred;
                // Same two-stage decryption as TopicInfoDatabaseConnectionString, using the
                // network default as the fallback value.
                SecureString securetConnectionString =
                   CryptoHelper.DecryptConnectionString(value, c_DefaultConnectionString_IONNetwork, out errorOccurred);

                if (errorOccurred)
                {
                    LogWarn("Exception caught while decrypting the ION_Network connection string. Reverting to the factory default value.");
                }

                // A null or empty first result falls back to decryption with c_decryption_key.
                // Otherwise the SecureString is converted to plain text.
                string connectionString = ((securetConnectionString == null) || (securetConnectionString.Length == 0)) ?
                    CryptoHelper.DecryptViaSymmetricAlgorithm(value, c_DefaultConnectionString_IONNetwork, c_decryption_key) :
                    CryptoUtilities.ConvertSecureStringToString(securetConnectionString);

                // Passing the result through the composite setter splits it into the IonNetwork*
                // components. An unparseable result resets them to the default.
                IONNetworkDatabaseConnectionStringTaskSetting = connectionString;
            }
        }

        /// <summary>
        /// Backed by m_IsNullValueInsertionEnabled, which defaults to false.
        /// </summary>
        [Category("Null Values")]
        [Description("If this setting is disabled, the task will ignore any incoming null values.  If its enabled, all incoming null values will be inserted to the database.")]
        [DisplayName("Allow Null Values")]
        public bool IsNullValueInsertionEnabled
        {
            get { return m_IsNullValueInsertionEnabled; }
            set { m_IsNullValueInsertionEnabled = value; }
        }

        /// <summary>
        /// Defaults to false through m_IsRecorderAndChannelCreationEnabled.
        /// </summary>
        [Category("Recorders and Channels")]
        [Description("If this setting is disabled, ETL will not create any recorders and channels while inserting data. If you have enabled source creation, you should enable this setting as well so you can view the imported data in Vista.  If you are loading data against sources and quantities that already exist in the ION_Data database, you should disable this setting.")]
        [DisplayName("Enable Recorder and Channel Creation")]
        public virtual bool IsRecorderAndChannelCreationEnabled
        {
            get { return m_IsRecorderAndChannelCreationEnabled; }
            set { m_IsRecorderAndChannelCreationEnabled = value; }
        }

        /// <summary>
        /// Fixed identifier for this load mapper; the getter ignores all settings.
        /// </summary>
        public override string LoadMapperIdentifier
        {
            get { return "ION Enterprise Historical Data Load"; }
        }

        /// <summary>
        /// Defaults to "presumed downstream device" from m_DefaultSourceType. The companion flag
        /// IsSourceTypeOverrideEnabled defaults to true.
        /// </summary>
        [Category("Source Type Settings")]
        [Description("The source type to use when creating sources.")]
        [DisplayName("Source Type Override")]
        public virtual string SourceTypeOverride
        {
            get { return m_DefaultSourceType; }
            set { m_DefaultSourceType = value; }
        }

        /// <summary>
        /// Defaults to "IONEnterprise" from m_DefaultSourceNamespace.
        /// </summary>
        [Category("Source Namespace Settings")]
        [Description("Default namespace given to all sources that do not have a namespace or are created during this Load Task.")]
        [DisplayName("Source Namespace Override")]
        public virtual string DefaultSourceNamespace
        {
            get { return m_DefaultSourceNamespace; }
            set { m_DefaultSourceNamespace = value; }
        }

        /// <summary>
        /// m_IsSourceCreationEnabled has no initializer, so the setting starts as false.
        /// </summary>
        [Category("Source And Quantity Creation Settings")]
        [Description("Enables/Disables creating sources if they are not already in the ION_Data Database.")]
        [DisplayName("Enable Source Creation in ION_Data")]
        public virtual bool IsSourceCreationEnabled
        {
            get { return m_IsSourceCreationEnabled; }
            set { m_IsSourceCreationEnabled = value; }
        }

        /// <summary>
        /// Defaults to false through m_IsQuantityCreationEnabled.
        /// </summary>
        [Category("Source And Quantity Creation Settings")]
        [Description("Enables/Disables creating quantities if they are not already in the ION_Data Database.")]
        [DisplayName("Enable Quantity Creation")]
        public virtual bool IsQuantityCreationEnabled
        {
            get { return m_IsQuantityCreationEnabled; }
            set { m_IsQuantityCreationEnabled = value; }
        }

        /// <summary>
        /// Defaults to "ImportedGroup". The companion IsGroupNameEnabled flag defaults to false.
        /// </summary>
        [Category("Group Name Settings")]
        [Description("When this feature is enabled, the task will add this Group Name prefix to all sources that do not already have one.  Ex: A source from the extract task called Meter1 would be renamed ImportedGroup.Meter1 before being created in Power Monitoring Expert.  Enable this feature if you want all sources created by this task to have a grouping prefix.  This can be useful when you are auto-discovering sources, but is not needed in most cases.")]
        [DisplayName("Group Name")]
        public virtual string GroupName
        {
            get { return m_GroupName; }
            set { m_GroupName = value; }
        }

        /// <summary>
        /// Defaults to false through m_IsGroupNameEnabled.
        /// </summary>
        [Category("Group Name Settings")]
        [Description("If this task setting is enabled, the task will add the 'Group Name' prefix to all sources that do not already have one. This is done to align with the traditional naming convention of 'GroupName.MeterName'.")]
        [DisplayName("Add the 'Group Name' Prefix to Sources if Needed")]
        public virtual bool IsGroupNameEnabled
        {
            get { return m_IsGroupNameEnabled; }
            set { m_IsGroupNameEnabled = value; }
        }

        /// <summary>
        /// Defaults to true through m_IsSourceTypeIDOverrideEnabled.
        /// </summary>
        [Category("Source Type Settings")]
        [Description("Enables/Disables the use of the 'Source Type Override' value when creating sources.")]
        [DisplayName("Override Source Type")]
        public virtual bool IsSourceTypeOverrideEnabled
        {
            get { return m_IsSourceTypeIDOverrideEnabled; }
            set { m_IsSourceTypeIDOverrideEnabled = value; }
        }

        /// <summary>
        /// Defaults to true. It is hidden and read-only in the grid but still serialized and
        /// writable from code.
        /// </summary>
        [Category("Recommended Source-Quantity Pairs Settings")]
        [Description("Enabling this field allows the Recommend Pairs feature to fill in the quantity end names for you.  If this field is disabled, quantity end names will be the same as start names for recommended pairs.")]
        [DisplayName("Enable End Name Lookup for Recommended Quantity Mappings")]
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual bool IsQuantityMappingEnabled
        {
            get { return m_IsQuantityMappingEnabled; }
            set { m_IsQuantityMappingEnabled = value; }
        }

        /// <summary>
        /// Auto-property, so it starts as false.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsMapQuantitiesUsingPdmTopicEnabled { get; set; }

        /// <summary>
        /// Defaults to false through m_EnableNetworkSourceCreation.
        /// </summary>
        [Category("Source And Quantity Creation Settings")]
        [Description("Enables/Disables creating sources in the ION_Network database.")]
        [DisplayName("Enable Source Creation in ION_Network")]
        public virtual bool EnableNetworkSourceCreation
        {
            get { return m_EnableNetworkSourceCreation; }
            set { m_EnableNetworkSourceCreation = value; }
        }

        /// <summary>
        /// Defaults to true through m_EnableSetCurrentConfigurationFlagForChannels.
        /// </summary>
        [Category("Recorders and Channels")]
        [Description("Set this to True when dealing with Power Monitoring Expert (or any product in the Power Monitoring Expert line since ION Enterprise 6.0 SP1) so that all new channels are marked as non-current.  This allows Power Monitoring Expert to make the decision on whether or not to mark the channel as the 'current configuration'.")]
        [DisplayName("Set the IsCurrentConfiguration Flag to False for New Channels")]
        public virtual bool EnableSetCurrentConfigurationFlagForNewChannels
        {
            get { return m_EnableSetCurrentConfigurationFlagForChannels; }
            set { m_EnableSetCurrentConfigurationFlagForChannels = value; }
        }

        /// <summary>
        /// A PME-specific load task feature.
        /// </summary>
        [Browsable(true)]
        [Category("Mapping Options - Source and Quantity End Names")]
        [DisplayName("Populate Button - Automatically Set Source 'End Names' to 'Start Names'")]
        [Description("This setting affects the behavior of the Populate Button on the Mappingspage. When this is set to True, all source 'End Names' will be filled in and given the same value as the 'Start Name' column. When this is set to False, all source 'End Names' will be left blank.")]
        public override bool IsSetSourceEndNameOnPopulateAllowed
        {
            // Overridden only to attach the grid attributes and make the base setting browsable;
            // storage stays in the base class.
            get { return base.IsSetSourceEndNameOnPopulateAllowed; }
            set { base.IsSetSourceEndNameOnPopulateAllowed = value; }
        }

        /// <summary>
        /// A PME-specific load task feature.
        /// </summary>
        [Browsable(true)]
        [Category("Mapping Options - Source and Quantity End Names")]
        [DisplayName("Populate Button - Automatically Set Quantity 'End Names' to 'Start Names'")]
        [Description("This setting affects the behavior of the Populate Button on the Mappingspage. When this is set to True, all quantity 'End Names' will be filled in and given the same value as the 'Start Name' column. When this is set to False, all quantity 'End Names' will be left blank.")]
        public override bool IsSetQuantityEndNameOnPopulateAllowed
        {
            // Same as the source setting: the override only re-attaches attributes, and the value
            // lives in the base class.
            get { return base.IsSetQuantityEndNameOnPopulateAllowed; }
            set { base.IsSetQuantityEndNameOnPopulateAllowed = value; }
        }


        [Browsable(false)]
        [ReadOnly(true)]
        public virtual bool IsVerboseLoggingEnabled
        {
            // Always reports false and ignores writes.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Hidden auto-property that starts as false; nothing in this class reads it.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsTargetSystemPme72OrLater { get; set; }

        #endregion

        #region AppMod Connection Info

        #region  Task properties

        /// <summary>
        /// Method used by LoadTaskCoreLogic to obtain a connection to the AppMods database
        /// </summary>
        /// <returns>Connection information</returns>
        protected virtual IDataStoreConnectionInfo GetApplicationModulesDatabaseConnectionInfo()
        {
            // Wired into the core logic as a delegate, so each call re-reads the abstract property
            // a derived class implements.
            return ApplicationModulesDatabaseConnectionInfo;
        }

        /// <summary>
        /// Method used by LoadTaskCoreLogic to obtain a connection to the ION Data database
        /// </summary>
        /// <returns>Connection information</returns>
        protected virtual IDataStoreConnectionInfo GetIonDataConnectionInfo()
        {
            // Wired as a delegate; each call builds new connection info from the current IonData*
            // settings.
            return IonDataConnectionInfo;
        }

        /// <summary>
        /// Method used by LoadTaskCoreLogic to obtain a connection to the ION Network database
        /// </summary>
        /// <returns>Connection information</returns>
        protected virtual IDataStoreConnectionInfo GetIonNetworkConnectionInfo()
        {
            // Wired as a delegate; each call builds new connection info from the current
            // IonNetwork* settings.
            return IonNetworkConnectionInfo;
        }

        #endregion
        #region Abstract properties

       
        /// <summary>
        /// Obtains the connection info for the AppMods database from derived classes
        /// </summary>
        protected abstract IDataStoreConnectionInfo ApplicationModulesDatabaseConnectionInfo { get; }
        #endregion

        #endregion

        #region Data Load (Insertion)

        private static object s_LockForDuplicateDataCheck = new object();
        protected bool m_IsSourceCreationEnabled;
        protected IONEnterpriseSourceQuantityHelper m_sqHelper;
        protected IDictionary<string, Dictionary<string, object>> m_ExistingDataForDuplicateCheck;
        protected bool m_IsNullValueInsertionEnabled = false;
        private bool m_IsMultiValueStoredProcedureInsertionEnabled = false;
        private bool m_IsOverwriteValuesEnabled = false;
        protected bool m_IsRecorderAndChannelCreationEnabled = false;
        protected bool m_IsQuantityCreationEnabled = false;
        protected bool m_IsQuantityMappingEnabled = true;
        /// <summary>
        /// Backing field for IsReplaceNaNAndInfiniteValuesWithNull; defaults to true.
        /// </summary>
        protected bool _IsReplaceNaNAndInfiniteValuesWithNull = true;



        // ReSharper disable once InconsistentNaming
        protected DuplicateSourceStrategyType m_DuplicateSourceStrategy =
            DuplicateSourceStrategyType.KeepOriginalNamespaceAndName;

        // ReSharper disable once InconsistentNaming
        protected string m_DefaultSourceType = "presumed downstream device";

        // ReSharper disable once InconsistentNaming
        protected string m_DefaultSourceNamespace = "IONEnterprise";

        // ReSharper disable once InconsistentNaming
        protected bool m_IsSourceTypeIDOverrideEnabled = true;

        // ReSharper disable once InconsistentNaming
        protected bool m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs = true;

        // ReSharper disable once InconsistentNaming
        protected bool m_IsGroupNameEnabled = false;

        // ReSharper disable once InconsistentNaming
        protected string m_GroupName = "ImportedGroup";

        /// <summary>
        /// Timer type for pair loads. PopulateOperationDisplayNamesByTimerTypeId maps it to "Load
        /// pair data" for the timing log.
        /// </summary>
        private const int TimerTypeIdForLoadSourceQuantityDataOperation = 701;
        /// <summary>
        /// Set by this initializer before the constructor body runs, then assigned again through
        /// TopicInfoDatabaseConnectionString in the constructor.
        /// </summary>
        private string _applicationModulesConnectionString = c_DefaultConnectionString_ApplicationModules;

        /// <summary>
        /// Defaults of false for network source and device creation, and true for the channel flag,
        /// used by the properties below.
        /// </summary>
        private bool m_EnableNetworkSourceCreation = false;
        private bool m_EnableSetCurrentConfigurationFlagForChannels = true;
        private bool m_EnableNetworkDeviceCreation = false;

        /// <summary>
        /// The per-record duplicate check starts off and the DataLogStamp existence check starts
        /// on.
        /// </summary>
        private bool m_IsDuplicateCheckEnabled = false;
        private bool m_IsDataLogExistenceCheckEnabled = true;
        private bool m_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = false;
        private bool m_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = false;
        private bool m_IsSetMeasurementQuantityTripleStorePropertyEnabled = false;

        /// <summary>
        /// Wraps each pair load in a timer of type 751 and passes the pair to the core logic.
        /// Whether the timer records anything is decided by TimerManager from
        /// IsInstrumentationEnabled.
        /// </summary>
        protected override void LoadSourceQuantity(SQData pair)
        {
            Stopwatch timer = CreateAndStartTimer(TimerTypeIdForLoadSourceQuantityDataOperation);

            LoadTaskCoreLogic.LoadSourceQuantity(pair);

            StopTimer(timer);
        }

        //Set to 1 hour
        private int m_CommandTimeout = 3600;

        /// <summary>
        /// Specify whether  the ActiveFlag is tobe set to 1 (default is off) this needs to be  set for PME 7.2 and above
        /// </summary>
        protected bool m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = false;

        #endregion


        /// <summary>
        /// Creates or gets a recorder with the desired source ID and quantity ID.
        /// </summary>
        /// <param name="sourceID">The source ID for which to create the new recorder</param>
        /// <param name="quantityID">The quantity ID for which to create the new recorder</param>
        /// <param name="channelID">The ID of the channel that represents the recorder.</param>
        /// <returns></returns>
        protected virtual int? CreateOrGetRecorder(int sourceID, Int16 quantityID, out int? channelID)
        {
            // Delegates to the core logic, which supplies both the nullable recorder ID and the
            // out channel ID.
            return LoadTaskCoreLogic.CreateOrGetRecorder(sourceID, quantityID, out channelID);
        }



        #region Instrumentation

        /// <summary>
        /// Provides instance methods to create and stop timers and log the timer results for performance metric measurements
        /// </summary>
        private TimerManager Timers = new TimerManager();

        /// <summary>
        /// Instrumented operations => quantity and type (element) strings
        /// </summary>
        private Dictionary<int, string> _operationDisplayNamesByTimerTypeId = PopulateOperationDisplayNamesByTimerTypeId();

        /// <summary>
        /// Loops through each instrumented operation and writes log-debug statements that detail the timing of each invocation
        /// </summary>
        private void LogElapsedTimeResults()
        {
            // Without a manager or its timer table there is nothing to report, so the method
            // returns without logging.
            if ((Timers == null) || (Timers.TimerInstancesByTypeId == null))
            {
                return;
            }

            var dictionaryOfDictionariesOfTimers = Timers.TimerInstancesByTypeId;
            foreach (var dictionaryOfTimers in dictionaryOfDictionariesOfTimers)
            {
                // A timer type with no timer collection is skipped rather than logged with zero
                // entries.
                if (dictionaryOfTimers.Value == null)
                {
                    continue;
                }

                int typeId = dictionaryOfTimers.Key;

                // Registered IDs use their friendly name, and any other ID prints as its number.
                // For example, 751 logs as "Load pair data", while an unregistered ID logs as its
                // digits in invariant culture.
                string displayName = ((_operationDisplayNamesByTimerTypeId?.ContainsKey(typeId)) ?? false) 
                    ? _operationDisplayNamesByTimerTypeId[typeId] 
                    : typeId.ToString(CultureInfo.InvariantCulture);

                // The timers recorded for this type are turned into a list and formatted into one
                // results string.
                var timerListForType = dictionaryOfTimers.Value?.Values.ToList();
                var resultsString = TimerManager.GetTimerResultsAsString(timerListForType, true);

                // One debug line per timer type, showing the display name, the number of timers (0
                // when the list is null) and the formatted results.
                LogDebug(String.Format(CultureInfo.InvariantCulture, 
                    LoadTaskResources.TimerResultsFormatString, displayName, timerListForType?.Count ?? 0, resultsString));
            }
        }

        /// <summary>
        /// Craetes a dictionary that translates the instrumentation operation identifiers into user friendly strings
        /// </summary>
        private static Dictionary<int, string> PopulateOperationDisplayNamesByTimerTypeId()
        {
            // Static because it is called from a field initializer, which cannot use instance
            // members.
            var dictionaryOfTimerTypeIdToOperationName = new Dictionary<int, string>();
            dictionaryOfTimerTypeIdToOperationName.Add(TimerTypeIdForLoadSourceQuantityDataOperation, "Load pair data");
            return dictionaryOfTimerTypeIdToOperationName;
        }

        /// <summary>
        /// Creates a new timer for the desired instrumentation operation
        /// </summary>
        /// <param name="timerTypeId">The operation to instrument</param>
        /// <returns>A Stopwatch object to be used for collecting timer results</returns>
        private Stopwatch CreateAndStartTimer(int timerTypeId)
        {
            // Passes the instrumentation flag so TimerManager decides whether timing happens.
            // Returns null if no manager exists, and StopTimer then receives that null.
            return Timers?.CreateAndStartTimer(timerTypeId, IsInstrumentationEnabled);
        }

        /// <summary>
        /// Stops a timer that was previously obtained from calling <see cref="CreateAndStartTimer"/>
        /// </summary>
        /// <param name="timer">The timer to stop</param>
        private void StopTimer(Stopwatch timer)
        {
            // Uses the static TimerManager.StopTimer with the same flag as at creation, so start
            // and stop follow the same setting.
            TimerManager.StopTimer(timer, IsInstrumentationEnabled);
        }
        #endregion

        #region IPmeLoadTaskCoreLogic implementation

        /// <summary>
        /// Delegates the implementation to <see cref="LoadTaskCoreLogic"/>
        /// </summary>
        public override List<DataResource> GetSources()
        {
            // Reading LoadTaskCoreLogic creates and wires the core logic if this is the first use.
            return LoadTaskCoreLogic.GetSources();
        }

        /// <summary>
        /// Delegates the implementation to <see cref="LoadTaskCoreLogic"/>
        /// </summary>
        public override List<DataResource> GetQuantities()
        {
            // Also goes through the lazy getter, so calling it before any load still gives a fully
            // wired core logic.
            return LoadTaskCoreLogic.GetQuantities();
        }

        /// <summary>
        /// Delegates the implementation to <see cref="LoadTaskCoreLogic"/>
        /// </summary>
        public virtual ISourceNameMapper GetSourceNameMapper(string extractTaskName)
        {
            // The extract task name is passed unchanged; the core logic decides which mapper to
            // return.
            return LoadTaskCoreLogic.GetSourceNameMapper(extractTaskName);          
        }

        /// <summary>
        /// Delegates the implementation to <see cref="LoadTaskCoreLogic"/>
        /// </summary>
        public virtual IQuantityNameMapper GetQuantityNameMapper(string extractTaskName)
        {
            // Passes the extract task name unchanged; the core logic chooses the quantity name
            // mapper.
            return LoadTaskCoreLogic.GetQuantityNameMapper(extractTaskName);
        }
        #endregion

        #region IBrowsableSettingsTask implementation
        /// <summary>
        /// Builds a new dictionary on each call, exposing settings by fixed key names.
        /// </summary>
        public IDictionary<string, object> GetBrowsableTaskSettings()
        {
            var bag = new Dictionary<string, object>();

            // This value is the composed string, so it carries the password marker, never the real
            // network password.
            bag.Add("IonNetworkDatabaseConnectionString", IONNetworkDatabaseConnectionStringTaskSetting);

            // String == is an ordinal, case-sensitive comparison. Only an exact match of the
            // extract mapper identifier adds the mapping provider.
            if(this.ExtractionMapperIdentifier == "EGX300 File Extract")
            {
                // Each call adds a new provider instance under the "IonSQPairMappingKeyProvider"
                // key.
                var provider = new TwidoToSpmTopicMapping();
                bag.Add("IonSQPairMappingKeyProvider", provider);
            }            

            return bag;
        }


        #endregion


        #region ILoadPairLookupProvider Implementation

        /// <summary>
        /// Defaults to a SourceMeasurementLookup. The property is excluded from XML, so a loaded
        /// task starts with this default again.
        /// </summary>
        private ILoadPairLookup m_loadPairLookupManager = new SourceMeasurementLookup();

        [XmlIgnore]
        [Browsable(false)]
        public ILoadPairLookup LoadPairLookupManager
        {
            get
            {
                return m_loadPairLookupManager;
            }

            set { m_loadPairLookupManager = value; }
        }
        #endregion




        #region ILoadPairLookupConfiguration Implementation

        /// <summary>
        /// Defaults to false. The property is excluded from XML, so it is not persisted.
        /// </summary>
        private bool m_IsLoadPairLookupEnabled = false;

        [XmlIgnore]
        [Browsable(false)]
        public bool IsLoadPairLookupEnabled
        {
            get { return m_IsLoadPairLookupEnabled; }
            set { m_IsLoadPairLookupEnabled = value; }
        }
        #endregion



        #region IUpgradeCompatibleTask

        /// <summary>
        /// The base class declares no upgrade path in either direction; derived classes override
        /// these members to support one.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsUpgradeSupportedFrom(Task upgradeSource)
        {
            // Always false in the base, whatever the source task is.
            return false;
        }

        [Browsable(false)]
        public virtual bool IsUpgradeSupportedTo(Task upgradeTarget)
        {
            // Always false in the base, whatever the target task is.
            return false;
        }

        [Browsable(false)]
        public virtual bool IsUpgradeFromFeatureAvailable
        {
            get
            {
                // Always false in the base, and writes are discarded.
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
                // Always false in the base, and writes are discarded.
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Backed by _IsReplaceNaNAndInfiniteValuesWithNull, which defaults to true. It is hidden
        /// from the grid but still serialized.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsReplaceNaNAndInfiniteValuesWithNull
        {
            get
            {
                return _IsReplaceNaNAndInfiniteValuesWithNull;
            }
            set
            {
                _IsReplaceNaNAndInfiniteValuesWithNull = value;
            }
        }

        /// <summary>
        /// The base performs no upgrade work.
        /// </summary>
        public virtual void UpgradeFrom(Task upgradeSource)
        {
        }

        public virtual Task UpgradeTo(Task upgradeSource)
        {
            // Returns null to show that no upgraded task is produced.
            return null;
        }

        #endregion

        /// <summary>
        /// Defaults to true. It is hidden and read-only in the grid but can still be set from code
        /// and serialization.
        /// </summary>
        [Category("Recommended Source-Quantity Pairs Settings")]
        [Description("If this setting is enabled, the recommend pairs feature will exclude quantities that do not have a known mapping between the extract data store and Power Monitoring Expert. If this setting is disabled, no pairs will be excluded based on this criteria, and the mapping end name will be set to the start name.")]
        [DisplayName("Limit Recommended Pairs to Known Quantities")]
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual bool ExcludeUnsuccesfullyMappedQuantities
        {
            get { return m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs; }
            set { m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs = value; }
        }

        /// <summary>
        /// Excluded from XML, so it always starts as false after loading.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool EnableNetworkDeviceCreation
        {
            get { return m_EnableNetworkDeviceCreation; }
            set { m_EnableNetworkDeviceCreation = value; }
        }

        /// <summary>
        /// Defaults to false. Enabling it alone is enough to make DuplicateDataHandling report
        /// HandlesDuplicateEtlRuns.
        /// </summary>
        [Category("Load Options")]
        [DisplayName("Enable Duplicate Check On Each Record")]
        [Description("Enables/Disables the duplicate check prior to inserting each record. If this value is set to True, new records will be ignored if there is already a record in the database with the same source, quantity, and timestamp (UTC).")]
        public virtual bool IsDuplicateCheckEnabled
        {
            get { return m_IsDuplicateCheckEnabled; }
            set { m_IsDuplicateCheckEnabled = value; }
        }

        /// <summary>
        /// Defaults to true through m_IsDataLogExistenceCheckEnabled.
        /// </summary>
        [Category("Load Options")]
        [DisplayName("Enable DataLogStamp Existence Check On Each Record")]
        [Description("Enables/Disables the DataLogStamp existence check prior to inserting each record. This reduces the number of records added by ETL because existing DataLogStamp records are reused for new data when possible. Enabling this feature may slow down the ETL process.")]
        public virtual bool IsDataLogExistenceCheckEnabled
        {
            get { return m_IsDataLogExistenceCheckEnabled; }
            set { m_IsDataLogExistenceCheckEnabled = value; }
        }

        /// <summary>
        /// Determines whether the multi value stored procedure will be used to insert data
        /// </summary>
        [Category("Load Options")]
        [DisplayName("Use optimized procedure to insert data")]
        [Description("Enables/Disables the use of the \"multi-value stored procedure\" when inserting interval data to the ION Enterprise database. Only enable this option if the stored procedure exists in the ION Enterprise database. If this is enabled, the \"Enable Duplicate Check On Each Record\" and \"Enable DataLogStamp Existence Check On Each Record\" settings are ignored. (The optimized procedure performs both these checks.)")]
        public virtual bool IsMultiValueStoredProcedureInsertionEnabled
        {
            // Defaults to false. It is one of the flags that switch DuplicateDataHandling to
            // HandlesDuplicateEtlRuns.
            get { return m_IsMultiValueStoredProcedureInsertionEnabled; }
            set { m_IsMultiValueStoredProcedureInsertionEnabled = value; }
        }


        /// <summary>
        /// Hidden from the grid and defaults to false through m_IsOverwriteValuesEnabled.
        /// </summary>
        [Browsable(false)]
        [Category("Overwrite Values")]
        [DisplayName("Allow existing values to be overwritten.")]
        [Description("Enables/Disables overwriting existing data records when loading data into PME.  When this setting is True, the insert data operation behaves as follows: if a data record exists in PME with the same timestamp, source, and quantity as a new record inbound from ETL, the existing record is replaced by the new inbound record.")]
        public virtual bool IsOverwriteValuesStoredProcedureEnabled
        {
            get { return m_IsOverwriteValuesEnabled; }
            set { m_IsOverwriteValuesEnabled = value; }
        }


        /// <summary>
        /// Derived from the insertion settings rather than stored. It returns
        /// HandlesDuplicateEtlRuns when any of three flags is on, otherwise the enum's default
        /// value. For example, with the multi-value procedure on and the duplicate check off, the
        /// result is still HandlesDuplicateEtlRuns. In the base, the bulk-table flag is always
        /// false.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override DuplicateDataHandlingOptions DuplicateDataHandling
        {
            get
            {
                var handling = default(DuplicateDataHandlingOptions);
                if (IsBulkTableStoredProcedureInsertionEnabled || IsMultiValueStoredProcedureInsertionEnabled || IsDuplicateCheckEnabled)
                {
                    handling = DuplicateDataHandlingOptions.HandlesDuplicateEtlRuns;
                }
                
                return handling;
            }
        }

        /// <summary>
        /// Value in seconds, defaulting to 3600. No range check is applied, so any integer is
        /// stored.
        /// </summary>
        [Category("Database Settings")]
        [Description("The wait time in seconds before stopping the attempt to execute a SQL command and generating an error")]
        [DisplayName("SQL Command Timeout")]
        public int CommandTimeout
        {
            get { return m_CommandTimeout; }
            set { m_CommandTimeout = value; }
        }

        /// <summary>
        /// Excluded from XML and hidden; it is persisted through the encrypted
        /// TopicInfoDatabaseConnectionString.
        /// </summary>
        [Category("Database Settings")]
        [Description("A database connection string for PME topic lookups.")]
        [DisplayName("ApplicationModules Database Connection String")]
        [Editor(typeof(System.Web.UI.Design.ConnectionStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [XmlIgnore]
        [Browsable(false)]
        public virtual string ApplicationModulesDatabaseConnectionString
        {
            get
            {
                return _applicationModulesConnectionString;
            }

            set
            {
                // Only plain-text connection strings are accepted. Anything else throws, and the
                // previous value stays.
                if (!SqlUtilities.IsPlainTextSqlConnectionString(value))
                {
                    throw new ApplicationException("Database connection string is not properly formed.");
                }

                _applicationModulesConnectionString = value;
            }
        }
        

        #region Source and Quantity CRUD

        /// <summary>
        /// Hidden and defaults to false through m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled.
        /// </summary>
        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Active Flag for All New Sources")]
        [Description("Set this to True when dealing with PME 7.2 or later. This causes all new sources to be marked as 'active'.")]
        public virtual bool IsSetActiveFlagOnIonNetworkSourceCreationEnabled
        {
            get { return m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled; }
            set { m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = value; }
        }

        /// <summary>
        /// Hidden; this setting and the two measurement-name settings below all default to false.
        /// </summary>
        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Measurement's Quantity (energy, current, voltage, count, unknown, etc)")]
        [Description("Enables/Disables setting the 'Quantity' of new measurements to 'unknown'")]
        public virtual bool IsSetMeasurementQuantityTripleStorePropertyEnabled
        {
            get { return m_IsSetMeasurementQuantityTripleStorePropertyEnabled; }
            set { m_IsSetMeasurementQuantityTripleStorePropertyEnabled = value; }
        }

        /// <summary>
        /// Hidden and defaults to false.
        /// </summary>
        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Measurement Engineering Name")]
        [Description("Enables/Disables setting the 'Engineering Name' of new measurements.")]
        public virtual bool IsSetMeasurementEngineeringNameTripleStorePropertyEnabled
        {
            get { return m_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled; }
            set { m_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = value; }
        }

        /// <summary>
        /// Hidden and defaults to false.
        /// </summary>
        [Browsable(false)]
        [Category("Source And Quantity Creation Settings")]
        [DisplayName("Set Measurement Descriptive Name")]
        [Description("Enables/Disables setting the 'Descriptive Name' of new measurements.")]
        public virtual bool IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled
        {
            get { return m_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled; }
            set { m_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = value; }
        }
        #endregion

        #region ICategorizedConnectionInformationProvider Implementation
        /// <summary>
        /// Matches the key exactly and case-sensitively. "ION_Data" and "ION_Network" each return
        /// new connection info carrying the real password, and any other key, including null,
        /// returns null. Derived classes can override this to add keys.
        /// </summary>
        public virtual IDataStoreConnectionInfo GetConnectionStringByKey(string key)
        {
            IDataStoreConnectionInfo result = null;

            switch (key)
            {
                case "ION_Data":
                    result = IonDataConnectionInfo;
                    break;
                case "ION_Network":
                    result = IonNetworkConnectionInfo;
                    break;
                default:
                    break;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// The core logic finishes first, so any work it does there falls before the timing report.
        /// This call also creates the core logic if no load ever happened.
        /// </summary>
        public override void Finish()
        {
            LoadTaskCoreLogic.Finish();

            if (IsInstrumentationEnabled)
            {
                // Timings are logged only when instrumentation is enabled, matching the flag the
                // timers were created with.
                LogElapsedTimeResults(); 
            }
        }

        protected override bool ExaminePairsPriorToLoad(TaskData data, out string errorMessage)
        {
            // The core logic decides whether the pairs may load and supplies the error message
            // through the out parameter.
            return LoadTaskCoreLogic.ExaminePairsPriorToLoad(data, out errorMessage);
        }
    }
}
