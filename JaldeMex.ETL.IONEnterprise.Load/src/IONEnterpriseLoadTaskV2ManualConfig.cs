using System.Xml.Serialization;
using JaldeMex.ETL.Core;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using JaldeMex.ETL.IONEnterprise.Base;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.Editors;
using IDataStoreConnectionInfo = ValreNex.Tactical.Common.DataUtilities.IDataStoreConnectionInfo;

namespace JaldeMex.ETL.IONEnterprise.Load
{
    /// <summary>
    /// Task for loading source quantity data into an ION Enterprise historical database.
    /// </summary>
    [TaskInfo(
        "ManualConfigLoadTaskV2Name",    // Task name localization key.
        "ManualConfigLoadTaskV2Description",   // Task description localization key.
        typeof(ResourcesForLoadTasks))] // ResourceManager for localization settings.
    public class IONEnterpriseLoadTaskV2ManualConfig : IONEnterpriseLoadTaskBaseV2
    {
        #region Private constants

        /// <summary>
        /// This is read from the resources once, when the instance is built. Name keeps the text of
        /// the culture in effect at that moment.
        /// </summary>
        private readonly string _taskName = ResourcesForLoadTasks.ManualConfigLoadTaskV2Name;
        private readonly string _taskDescription = ResourcesForLoadTasks.ManualConfigLoadTaskV2Description;
        /// <summary>
        /// The getter writes this value where the stored password would go, and the setter ignores
        /// it when it comes back. A get-then-set round trip keeps the password in
        /// ApplicationModulesCredentialItem.
        /// </summary>
        private const string DefaultSqlPassword = "_h&Y8@+&!&";

        #endregion

        #region ITask Members

        /// <summary>
        /// Gets a human readable name for this task.
        /// </summary>
        public override string Name
        {
            get { return _taskName; }
        }

        /// <summary>
        /// Gets a human readable description of this task.
        /// </summary>
        public override string Description
        {
            get { return _taskDescription; }
        }

        #endregion

        /// <summary>
        /// The default is false, so a new task uses the legacy stored procedures until this is
        /// turned on.
        /// </summary>
        private bool _isUseMultiValueStoredProcEnabled = false;

        /// <summary>
        /// Determines whether to use the MultiValueInsert stored procedure. (false = use the legacy stored procedures: AddNewCalDataDQValues)
        /// </summary>
        public override bool IsMultiValueStoredProcedureInsertionEnabled
        {
            get { return _isUseMultiValueStoredProcEnabled; }
            set { _isUseMultiValueStoredProcEnabled = value; }
        }

        #region Properties

        /// <summary>
        /// Unlike the connection string property, this passes the real credential value rather than
        /// DefaultSqlPassword, so the usable password travels only through here.
        /// </summary>
        protected override IDataStoreConnectionInfo ApplicationModulesDatabaseConnectionInfo
        {
            get { return new DataStoreConnectionInfo(ApplicationModulesSqlServer, ApplicationModulesInitialCatalog, ApplicationModulesAuthenticationMode == SqlServerAuthenticationMode.Windows, ApplicationModulesSqlUserName, ApplicationModulesCredentialItem.ConfigurationItemValue); }
        }

        /// <summary>
        /// Gets or sets the database connection string for the Application Modules database.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override string ApplicationModulesDatabaseConnectionString
        {
            get
            {
                // Build connection string from each of the individual values.
                try
                {
                    // A failure anywhere in building goes to the catch, which returns the
                    // localhost Windows-authentication string rather than an empty one.
                    var appModsBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = ApplicationModulesSqlServer,
                        InitialCatalog = ApplicationModulesInitialCatalog,
                        IntegratedSecurity = (ApplicationModulesAuthenticationMode ==
                                              SqlServerAuthenticationMode.Windows)
                    };

                    if (!appModsBuilder.IntegratedSecurity)
                    {
                        appModsBuilder.UserID = ApplicationModulesSqlUserName;
                        // Only DefaultSqlPassword is written into the string; the stored password
                        // never is.
                        appModsBuilder.Password = DefaultSqlPassword;
                    }

                    return appModsBuilder.ConnectionString;
                }
                catch
                {
                    // empty string causes UI issues because it becomes the same as the default parameter to the property.
                    return "server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;";
                }
            }
            set
            {
                // The base keeps the value before parsing, and the parse reads the base's copy,
                // not value directly.
                base.ApplicationModulesDatabaseConnectionString = value;

                // Destructure the connection string into separate values (for UI binding)
                var appModsBuilder = new SqlConnectionStringBuilder();

                // The finally block fills the individual properties from whichever builder ends up
                // assigned, parsed or fallback.
                try
                {
                    // Try to build the value from the passed in string
                    try
                    {
                        appModsBuilder = new SqlConnectionStringBuilder(base.ApplicationModulesDatabaseConnectionString);
                    }
                    // If we can't build the SqlConnectionStringBuilder from that, revert to the default connection string.
                    catch (Exception)
                    {
                        // Input that cannot be parsed becomes server localhost\ION, database
                        // ApplicationModules, Windows authentication.
                        appModsBuilder = new SqlConnectionStringBuilder("server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;");
                    }
                }
                finally
                {
                    // Set all the properties - no matter where we got our string
                    ApplicationModulesSqlServer = appModsBuilder.DataSource;
                    ApplicationModulesInitialCatalog = appModsBuilder.InitialCatalog;

                    // If it's an integrated security account, no credentials are needed
                    if (appModsBuilder.IntegratedSecurity)
                    {
                        ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.Windows;

                        // Windows mode empties the user name and swaps in a blank credential item,
                        // so no earlier password survives a later switch to SQL Server mode.
                        ApplicationModulesSqlUserName = string.Empty;
                        ApplicationModulesCredentialItem = new SingleConfigurationItem();
                    }
                    // Otherwise, set credentials too
                    else
                    {
                        ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        ApplicationModulesSqlUserName = appModsBuilder.UserID;

                        // If the password is a default password we don't want to set it.
                        var pass = appModsBuilder.Password;
                        // Password is empty rather than null when no password key is present. An
                        // empty password therefore replaces the stored one here.
                        if (!pass.Equals(DefaultSqlPassword))
                        {
                            // The credential item changes only for a password other than
                            // DefaultSqlPassword; otherwise the existing item is kept.
                            ApplicationModulesCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(pass));
                        }
                    }
                }
            }
        }

        #region Application Modules Database Settings

        /// <summary>
        /// Gets the ION Enterprise database server to connect to.
        /// </summary>
        [Category("Database Settings (Application Modules)")]
        [DisplayName("\t\t\t\tSQL Server Name")]
        [Description("The name, and optionally instance, of the SQL Server to connect to. Examples are \"localhost\" or \"pmeserver\\ion\".")]
        [XmlIgnore]
        public string ApplicationModulesSqlServer { get; set; }

        /// <summary>
        /// Gets the database name to target in the key database provider.
        /// </summary>
        [Category("Database Settings (Application Modules)")]
        [DisplayName("\t\t\tDatabase Name")]
        [Description("The name of the database to target. This is normally \"ApplicationModules\".")]
        [XmlIgnore]
        public string ApplicationModulesInitialCatalog { get; set; }

        /// <summary>
        /// Gets the authentication mode to use to connect to the key database.
        /// </summary>
        [Category("Database Settings (Application Modules)")]
        [DisplayName("\t\tAuthentication Mode")]
        [Description("The authentication mode to use when connecting to the database. Windows Authentication means to use the current user's credentials when connecting to the database. SQL Server Authentication means to use a specific database user name and password.")]
        [TypeConverter(typeof(EnumToStringUsingDescriptionConverter))]
        [XmlIgnore]
        public SqlServerAuthenticationMode ApplicationModulesAuthenticationMode { get; set; }

        /// <summary>
        /// Gets the SQL User Name to use - this is only required if Authentication Mode is SQL Server Authentication.
        /// </summary>
        [Category("Database Settings (Application Modules)")]
        [DisplayName("\tSQL User Name")]
        [Description("If Authentication Mode is set to SQL Server Authentication, this is the user name to use for credentials.")]
        [XmlIgnore]
        public string ApplicationModulesSqlUserName { get; set; }

        /// <summary>
        /// This starts non-null so the connection info and the encrypted property can read
        /// ConfigurationItemValue before any assignment. The leading tabs in the display names
        /// above, four down to none, make the grid's alphabetical sort show server, database, mode,
        /// user name, then password.
        /// </summary>
        private SingleConfigurationItem _appModsCredentialItem = new SingleConfigurationItem();

        /// <summary>
        /// Gets the SQL Password to use - this is only required if Authentication Mode is SQL Server Authentication.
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
        /// Encrypted version of ApplicationMOdulesConfigurationItem.ConfigurationItemValue
        /// </summary>
        [Browsable(false)]
        public string EncryptedApplicationModulesConfigurationItem
        {
            // Without XmlIgnore, this encrypted form is what XML serialization stores for the
            // password; the credential item itself is ignored.
            get { return CryptoUtilities.Encrypt(ApplicationModulesCredentialItem.ConfigurationItemValue); }
            // This assigns a new credential item instead of modifying the current one.
            set { ApplicationModulesCredentialItem = new SingleConfigurationItem(CryptoUtilities.Decrypt(value)); }
        }

        #endregion

        #endregion

    }
}
