namespace JaldeMex.ETL.PowerMonitoringExpert.Load
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Linq;

    using JaldeMex.ETL.Core;
    using JaldeMex.ETL.PowerMonitoringExpert.Base.Load;

    using ValreNex.Tactical.Common.DataUtilities;
    using System.Drawing.Design;
    using ValreNex.Tactical.Common.DataUtilities.Editors;
    using System.Xml.Serialization;

    /// <summary>
    /// Standalone load task with the same split connection settings as the pair-group variant, plus
    /// its own credential item and encrypted persistence of that credential.
    /// </summary>
    [JaldeMex.ETL.Core.TaskInfo(
        "PmeLoadTaskName",
        "PmeLoadTaskDescription",
        typeof(LoadTaskResources)
    )]
    public class PowerMonitoringExpertLoadTask
        : PowerMonitoringExpertLoadTaskBase
    {
        #region Fields / Constants

        /// <summary>
        /// Long text used as the property-grid description for
        /// ExcludeUnsuccesfullyMappedQuantities; it is a const so it can be used inside an
        /// attribute argument.
        /// </summary>
        protected const string loc_Desc_IsQuantityExclusionFromPmeRecPairsEnabled = "This setting is only used when your job uses an extract task with a known quantity mapping to PME.  Refer to solution documentation for more information.  If this setting is active and set to True, the recommend pairs feature will exclude quantities that do not have a known mapping between the extract data store and PME. If this setting is active and set to False, no pairs will be excluded based on this criteria, and the mapping end name will be set to the start name.";
        protected const string loc_TaskSettingCategory_Database_TopicLookupSuffix = "Topic Lookup";
        protected const string loc_TaskSettingCategory_Database_TopicLookup = "Database Settings - Topic Lookup";

        /// <summary>
        /// Default value for is set measurement descriptive name enabled.
        /// </summary>
        private bool _isSetMeasurementDescriptiveNameEnabled = true;

        /// <summary>
        /// Default value for is set measurement engineering name triple store property
        /// </summary>
        private bool _isSetMeasurementEngineeringNameTripleStorePropertyEnabled = true;

        /// <summary>
        /// Default value for Set the SetIsActiveFlag to True
        /// </summary>
        private bool _pmeTaskIsSetActiveFlagOnIonNetworkSourceCreationEnabled = true;

        #endregion

        #region Task Overrides

        public override string Name
        {
            get
            {
                return LoadTaskResources.PmeLoadTaskName;
            }
        }
        public override string Description
        {
            get
            {
                return LoadTaskResources.PmeLoadTaskDescription;
            }
        }
        #endregion  // end Task Overrides


        #region Task Settings Overrides

        /// <summary>
        /// Gets or sets a value indicating whether is set active flag on ion network source creation is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if is set active flag on ion network source creation is enabled; otherwise, <c>false</c>.
        /// </value>
        public override bool IsSetActiveFlagOnIonNetworkSourceCreationEnabled
        {
            get
            {
                // Backed by a local field that defaults to true, so this task enables the flag
                // unless it is switched off.
                return this._pmeTaskIsSetActiveFlagOnIonNetworkSourceCreationEnabled;
            }
            set
            {
                this._pmeTaskIsSetActiveFlagOnIonNetworkSourceCreationEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable set currentconfiguration flag for new channels].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable set currentconfiguration flag for new channels]; otherwise, <c>false</c>.
        /// </value>
        [
            System.ComponentModel.Category("Recorders and Channels")
            , System.ComponentModel.Description("Set this to True when dealing with Power Monitoring Expert (or any product in the Power Monitoring Expert line since ION Enterprise 6.0 SP1) so that all new channels are marked as non-current.  This allows Power Monitoring Expert to make the decision on whether or not to mark the channel as the 'current configuration'.")
            , System.ComponentModel.DisplayName("Set the IsCurrentConfiguration Flag to False for New Channels")
        ]
        public override bool EnableSetCurrentConfigurationFlagForNewChannels
        {
            get
            {
                // Only redeclared to attach grid category, description and display name; the value
                // lives in the base.
                return base.EnableSetCurrentConfigurationFlagForNewChannels;
            }
            set
            {
                base.EnableSetCurrentConfigurationFlagForNewChannels = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [set measurement descriptive name triple store property enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [set measurement descriptive name triple store property enabled]; otherwise, <c>false</c>.
        /// </value>
        [System.ComponentModel.Browsable(true)]
        public override bool IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled
        {
            get
            {
                // Defaults to true through the local field, independent of whatever default the
                // base uses.
                return this._isSetMeasurementDescriptiveNameEnabled;
            }
            set
            {
                this._isSetMeasurementDescriptiveNameEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [set measurement engineering name triple store property enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [set measurement engineering name triple store property enabled]; otherwise, <c>false</c>.
        /// </value>
        [System.ComponentModel.Browsable(true)]
        public override bool IsSetMeasurementEngineeringNameTripleStorePropertyEnabled
        {
            get
            {
                // Defaults to true through the local field as well.
                return this._isSetMeasurementEngineeringNameTripleStorePropertyEnabled;
            }
            set
            {
                this._isSetMeasurementEngineeringNameTripleStorePropertyEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the exclude unsuccesfully mapped quantities.
        /// </summary>
        /// <value>
        /// The exclude unsuccesfully mapped quantities.
        /// </value>
        [
            System.ComponentModel.Browsable(true)
            , System.ComponentModel.ReadOnly(false)
            , System.ComponentModel.Description(loc_Desc_IsQuantityExclusionFromPmeRecPairsEnabled)
        ]
        public override bool ExcludeUnsuccesfullyMappedQuantities
        {
            get
            {
                // Redeclared to make the setting browsable and editable with its own description;
                // storage stays in the base.
                return base.ExcludeUnsuccesfullyMappedQuantities;
            }
            set
            {
                base.ExcludeUnsuccesfullyMappedQuantities = value;
            }
        }
        #endregion

        // Catagory - Database (Application Modules) Settings

        #region Database (Application Modules)
        
        #region ApplicationModulesSqlServer

        /// <summary>
        /// Gets or sets the SQL Server name or instance.
        /// </summary>
        /// <value>
        /// The SQL Server name or instance.
        /// </value>
        [
            System.ComponentModel.Category("Database Settings (Application Modules)")
            , System.ComponentModel.DisplayName("\t\t\t\tSQL Server Name")
            , System.ComponentModel.Description("The name, and optionally instance, of the SQL Server to connect to. Examples are \"localhost\" or \"pmeserver\\ion\".")
            , System.Xml.Serialization.XmlIgnore
        ]
        public string ApplicationModulesSqlServer { get; set; }
        #endregion ApplicationModulesSqlServer

        #region ApplicationModulesInitialCatalog

        /// <summary>
        /// Gets or sets the name of the application modules database.
        /// </summary>
        /// <value>
        /// The name of the application modules database.
        /// </value>
        [
            System.ComponentModel.Category("Database Settings (Application Modules)")
            , System.ComponentModel.DisplayName("\t\t\tDatabase Name")
            , System.ComponentModel.Description("The name of the database to target. This is normally \"ApplicationModules\".")
            , System.Xml.Serialization.XmlIgnore
        ]
        public string ApplicationModulesInitialCatalog { get; set; }

        #endregion ApplicationModulesInitialCatalog

        #region ApplicationModulesAuthenticationMode

        /// <summary>
        /// Gets or sets the application modules authentication mode.
        /// </summary>
        /// <value>
        /// The application modules authentication mode.
        /// </value>
        [
            System.ComponentModel.Category("Database Settings (Application Modules)")
            , System.ComponentModel.DisplayName("\t\tAuthentication Mode")
            , System.ComponentModel.Description("The authentication mode to use when connecting to the database. Windows Authentication means to use the current user's credentials when connecting to the database. SQL Server Authentication means to use a specific database user name and password.")
            , System.ComponentModel.TypeConverter(typeof(EnumToStringUsingDescriptionConverter))
            , System.Xml.Serialization.XmlIgnore
        ]
        public SqlServerAuthenticationMode ApplicationModulesAuthenticationMode { get; set; }

        #endregion ApplicationModulesAuthenticationMode

        #region ApplicationModulesSqlUserName

        /// <summary>
        /// Gets or sets the name of the application modules database SQL user.
        /// </summary>
        /// <value>
        /// The name of the application modules database SQL user.
        /// </value>
        [
            System.ComponentModel.Category("Database Settings (Application Modules)")
            , System.ComponentModel.DisplayName("\tSQL User Name")
            , System.ComponentModel.Description("If Authentication Mode is set to SQL Server Authentication, this is the user name to use for credentials.")
            , System.Xml.Serialization.XmlIgnore
        ]
        public string ApplicationModulesSqlUserName { get; set; }

        #endregion ApplicationModulesSqlUserName

        #region ApplicationModulesCredentialItem

        /// <summary>
        /// Gets or sets the application modules SQL user password.
        /// </summary>
        /// <value>
        /// The application modules SQL user password.
        /// </value>
        [
            System.ComponentModel.Category("Database Settings (Application Modules)")
            , System.ComponentModel.DisplayName("SQL Password")
            , System.ComponentModel.Description("If Authentication Mode is set to SQL Server Authentication, this is the password to use for credentials.")
            , System.Xml.Serialization.XmlIgnore
        ]
        [TypeConverter(typeof(SingleConfigurationItemConverter))]
        [Editor(typeof(SingleConfigurationItemEditor), typeof(UITypeEditor))]
        public SingleConfigurationItem ApplicationModulesCredentialItem
        {
            // The setter accepts null; readers such as ApplicationModulesDatabaseConnectionInfo
            // guard against it, but EncryptedApplicationModulesConfigurationItem does not.
            get { return this._appModsCredentialItem; }
            set { this._appModsCredentialItem = value; }
        }
        /// <summary>
        /// Starts as an empty item so the encrypted property can be read on a newly created task.
        /// </summary>
        private SingleConfigurationItem _appModsCredentialItem = new SingleConfigurationItem();

        /// <summary>
        /// Gets or sets the encrypted item's value that is associated with this configuration item.
        /// </summary>
        [
            System.ComponentModel.Browsable(false)
        ]
        public String EncryptedApplicationModulesConfigurationItem
        {
            // This is the persisted form of the password (the plain credential property is
            // XmlIgnore); it is not hidden from serialization like the other settings.
            get
            {
                // Throws if the credential item has been set to null.
                return CryptoUtilities.Encrypt(this.ApplicationModulesCredentialItem.ConfigurationItemValue);
            }
            set
            {
                // Loading replaces the whole item, so any earlier credential object is discarded
                // rather than updated.
                this.ApplicationModulesCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value));
            }
        }

        #endregion ApplicationModulesCredentialItem

        // Property Helpers

        #region Property Helpers

        /// <summary>
        /// Gets or sets the application modules database connection string.
        /// </summary>
        /// <value>
        /// The application modules database connection string.
        /// </value>
        [
            System.ComponentModel.Browsable(false)
            , System.Xml.Serialization.XmlIgnore
        ]
        public override string ApplicationModulesDatabaseConnectionString
        {
            // Connection string for display and persistence only; the SQL password is always the
            // fixed placeholder, and the real secret lives in the credential item.
            get
            {
                try
                {
                    SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
                    connectionString.DataSource = this.ApplicationModulesSqlServer;
                    connectionString.InitialCatalog = this.ApplicationModulesInitialCatalog;
                    // Windows mode means no user name or password is written; any other mode
                    // writes both.
                    connectionString.IntegratedSecurity = this.ApplicationModulesAuthenticationMode == SqlServerAuthenticationMode.Windows;
                    if (!connectionString.IntegratedSecurity)
                    {
                        connectionString.UserID = this.ApplicationModulesSqlUserName;
                        // Must match the literal checked in the setter exactly, or re-applying
                        // this string would store the placeholder as the password.
                        connectionString.Password = "_h&Y8@+&!&";
                    }
                    return connectionString.ConnectionString;
                }
                catch
                {
                    // A builder failure returns a default Windows-authenticated local connection
                    // instead of throwing from a getter.
                    return "server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;";
                }
            }

            set
            {
                // The value is stored in the base first and then read back, so parsing works on
                // what the base actually keeps.
                base.ApplicationModulesDatabaseConnectionString = value;
                // Ensures the finally block has a builder even if the fallback parse also throws.
                SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder(); // just in case the property set throws creating connectionString
                try
                {
                    connectionString = new SqlConnectionStringBuilder(base.ApplicationModulesDatabaseConnectionString);
                }
                catch (Exception)
                {
                    // An unparsable string falls back to the same default the getter returns.
                    connectionString = new SqlConnectionStringBuilder("server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;");
                }
                finally
                {
                    // Always runs, so the split properties are rebuilt from the parsed string or
                    // from the default.
                    this.ApplicationModulesSqlServer = connectionString.DataSource;
                    this.ApplicationModulesInitialCatalog = connectionString.InitialCatalog;
                    // we consider the password to be a config item, not part of the connection info defaults, so assign it
                    if (connectionString.IntegratedSecurity)
                    {
                        this.ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.Windows;
                        this.ApplicationModulesSqlUserName = string.Empty;
                        // Switching to Windows mode drops any stored SQL credential by replacing
                        // it with an empty item.
                        this.ApplicationModulesCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        this.ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        this.ApplicationModulesSqlUserName = connectionString.UserID;
                        string password = connectionString.Password;
                        // Skipping the placeholder keeps the stored credential when the getter's
                        // own output is fed back. An absent password parses as an empty string and
                        // does overwrite it.
                        if (!password.Equals("_h&Y8@+&!&"))
                        {
                            this.ApplicationModulesCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(password));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides a means for setting connection properties in an application modules database.
        /// </summary>
        /// <value></value>
        /// <returns>The connection properties to access an application modules database.
        /// </returns>
        protected override IDataStoreConnectionInfo ApplicationModulesDatabaseConnectionInfo
        {
            // A new connection info is built per read; this is the path that carries the real
            // password as a SecureString.
            get
            {
                bool integratedSecurity = this.ApplicationModulesAuthenticationMode.Equals(SqlServerAuthenticationMode.Windows);
                string sqlUserName = this.ApplicationModulesSqlUserName;
                System.Security.SecureString password;
                // Guards against a null credential item from the public setter, passing an empty
                // SecureString instead.
                if (null != this.ApplicationModulesCredentialItem)
                {
                    password = this.ApplicationModulesCredentialItem.ConfigurationItemValue;
                }
                else
                {
                    password = new System.Security.SecureString();
                }
                DataStoreConnectionInfo connectionInfo = new DataStoreConnectionInfo(this.ApplicationModulesSqlServer, this.ApplicationModulesInitialCatalog, integratedSecurity, sqlUserName, password);
                return connectionInfo;
            }
        }
        #endregion Property Helpers

        #endregion Database Catagory

    }   // end class PowerMonitoringExpertLoadTask

}   // end namespace JaldeMex.ETL.PowerMonitoringExpert.Load
