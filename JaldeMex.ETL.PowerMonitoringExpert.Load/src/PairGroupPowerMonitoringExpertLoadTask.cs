using System;
using System.ComponentModel;
using System.Data.SqlClient;

using JaldeMex.ETL.Core;
using JaldeMex.ETL.IONEnterprise.Base;

using ValreNex.Tactical.Common.DataUtilities;
using System.Xml.Serialization;

namespace JaldeMex.ETL.PowerMonitoringExpert.Load
{
    /// <summary>
    /// Load task whose connection settings are split into separate properties; the connection
    /// string is derived from and parsed back into them rather than stored as one value.
    /// </summary>
    [JaldeMex.ETL.Core.TaskInfo(
        "PairGroupPmeLoadTaskName",
        "PairGroupPmeLoadTaskDescription",
        typeof(LoadTaskResources)
    )]
    public class PairGroupPowerMonitoringExpertLoadTask : JaldeMex.ETL.IONEnterprise.Base.GroupCentricPmeLoadTaskBase
    {        
        // Task Overrides

        #region Task Overrides

        /// <summary>
        /// The user-accessible and -changeable description of this task.</summary>
        /// <value>Please see <see cref="JaldeMex.ETL.Core.TaskBase.Description"/>.</value>
        public override string Description { get { return LoadTaskResources.PairGroupPmeLoadTaskDescription; } }

        /// <summary>
        /// The user-accessible and -changeable friendly name of this task. </summary>
        /// <value>Please see <see cref="JaldeMex.ETL.Core.TaskBase.Name"/>.</value>
        public override string Name { get { return LoadTaskResources.PairGroupPmeLoadTaskName; } }

        #endregion
        // end Task Overrides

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

        // Property Helpers

        #region Property Helpers

        /// <summary>
        /// Provides a means for setting connection properties in an application modules database.
        /// </summary>
        /// <value></value>
        /// <returns>The connection properties to access an application modules database.
        /// </returns>
        protected override IDataStoreConnectionInfo ApplicationModulesDatabaseConnectionInfo
        {
            // Builds a fresh connection info on every read from the split properties, so changes
            // to any of them take effect on the next access.
            get
            {
                // Anything other than Windows mode is treated as SQL Server authentication here.
                bool integratedSecurity = this.ApplicationModulesAuthenticationMode.Equals(SqlServerAuthenticationMode.Windows);
                string sqlUserName = this.ApplicationModulesSqlUserName;
                System.Security.SecureString password;
                // ApplicationModulesCredentialItem is not declared in this class, so a null check
                // is kept; a null item yields an empty password instead of a null reference.
                if (this.ApplicationModulesCredentialItem != null)
                {
                    password = this.ApplicationModulesCredentialItem.ConfigurationItemValue;
                }
                else
                {
                    password = new System.Security.SecureString();
                }
                // The real password travels here as a SecureString; it is never put into the
                // connection string text produced by the string getter.
                DataStoreConnectionInfo connectionInfo = new DataStoreConnectionInfo(this.ApplicationModulesSqlServer, this.ApplicationModulesInitialCatalog, integratedSecurity, sqlUserName, password);
                return connectionInfo;
            }
        }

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
            // Produces a connection string for display and persistence only: the SQL password slot
            // always holds a fixed placeholder, so the secret is never written into the string.
            get
            {
                try
                {
                    SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
                    connectionString.DataSource = this.ApplicationModulesSqlServer;
                    connectionString.InitialCatalog = this.ApplicationModulesInitialCatalog;
                    // Windows mode sets Integrated Security, which makes SQL user name and
                    // password unnecessary, so they are added only in the other mode.
                    connectionString.IntegratedSecurity = this.ApplicationModulesAuthenticationMode == SqlServerAuthenticationMode.Windows;
                    if (!connectionString.IntegratedSecurity)
                    {
                        connectionString.UserID = this.ApplicationModulesSqlUserName;
                        // This placeholder is the marker the setter compares against; both
                        // literals must stay identical or a round trip will overwrite the stored
                        // credential with the placeholder text.
                        connectionString.Password = "_h&Y8@+&!&";
                    }
                    return connectionString.ConnectionString;
                }
                catch
                {
                    // If the builder rejects a value, a default Windows-authenticated local
                    // connection is returned instead of throwing from a property getter.
                    return "server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;";
                }
            }

            // Parses an incoming connection string back into the split properties. The base value
            // is stored first, then re-read, so whatever the base keeps is what gets parsed.
            set
            {
                base.ApplicationModulesDatabaseConnectionString = value;
                // Pre-initialised so the finally block always has a builder to read, even if both
                // parse attempts below fail.
                SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder(); // just in case the property set throws creating connectionString
                try
                {
                    connectionString = new SqlConnectionStringBuilder(base.ApplicationModulesDatabaseConnectionString);
                }
                catch (Exception)
                {
                    // An unparsable string falls back to the same default local Windows connection
                    // the getter uses.
                    connectionString = new SqlConnectionStringBuilder("server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;");
                }
                finally
                {
                    // Runs whether parsing succeeded or fell back, so the split properties are
                    // always reset from some connection string.
                    this.ApplicationModulesSqlServer = connectionString.DataSource;
                    this.ApplicationModulesInitialCatalog = connectionString.InitialCatalog;
                    // we consider the password to be a config item, not part of the connection info defaults, so assign it
                    if (connectionString.IntegratedSecurity)
                    {
                        this.ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.Windows;
                        // Windows mode clears the user name and replaces the credential with an
                        // empty item, so a stale SQL password is not kept.
                        this.ApplicationModulesSqlUserName = string.Empty;
                        this.ApplicationModulesCredentialItem = new SingleConfigurationItem();
                    }
                    else
                    {
                        this.ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
                        this.ApplicationModulesSqlUserName = connectionString.UserID;
                        string password = connectionString.Password;
                        // Only a password that differs from the placeholder replaces the
                        // credential. A string produced by the getter therefore round-trips
                        // without wiping the stored password. A missing Password keyword gives an
                        // empty string, which is not the placeholder and so does replace it.
                        if (!password.Equals("_h&Y8@+&!&"))
                        {
                            this.ApplicationModulesCredentialItem = new SingleConfigurationItem(CryptoUtilities.ToSecureString(password));
                        }
                    }
                }
            }
        }

        #endregion Property Helpers
        #endregion Database

    }   // end class PairGroupPowerMonitoringExpertLoadTask

}   // end namespace JaldeMex.ETL.PowerMonitoringExpert.Load
