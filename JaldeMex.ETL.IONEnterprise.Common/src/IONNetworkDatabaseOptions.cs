namespace JaldeMex.ETL.IONEnterprise.Common
{
    using ValreNex.Tactical.Common.DataUtilities;

    /// <summary>
    /// Holds the switches that decide which missing network sources, devices and measurements get
    /// created, plus the connection used for that work. Every constructor starts measurement
    /// creation, the active flag and the PME 7.2 target off, and turns name equality on.
    /// </summary>
    public class IONNetworkDatabaseOptions
    {
        /// <summary>
        /// Default constructor.  
        /// Sets both of the network source and device creation options to false.  
        /// </summary>
        public IONNetworkDatabaseOptions()
        {
            IsNetworkSourceCreationEnabled = false;
            IsNetworkDeviceCreationEnabled = false;
            IsNetworkMeasurementCreationEnabled = false;
            IsSetActiveFlagEnabled = false;
            IsTargetSystemPme72OrLater = false;
            IsEnsureDataAndNetworkSourceSystemNamesAreEqual = true;
        }

        /// <summary>
        /// Optional constructor. Allows the user to specify the network creation options.   
        /// </summary>
        /// <param name="enableNetworkSourceCreation"></param>
        /// <param name="enableNetworkDeviceCreation"></param>
        public IONNetworkDatabaseOptions(
            bool enableNetworkSourceCreation,
            bool enableNetworkDeviceCreation)
        {
            // Unlike the other constructors, this one leaves IsNetworkMeasurementCreationEnabled
            // unassigned, so it keeps the bool default of false.
            IsNetworkSourceCreationEnabled = enableNetworkSourceCreation;
            IsNetworkDeviceCreationEnabled = enableNetworkDeviceCreation;
            IsSetActiveFlagEnabled = false;
            IsTargetSystemPme72OrLater = false;
            IsEnsureDataAndNetworkSourceSystemNamesAreEqual = true;
        }

        /// <summary>
        /// Optional constructor. Allows the user to specify the network creation options and database connection
        /// information for use when the corresponding network enabled flag is true.  
        /// </summary>
        /// <param name="enableNetworkSourceCreation"></param>
        /// <param name="enableNetworkDeviceCreation"></param>
        /// <param name="networkDatabaseConnectionInfo"></param>
        public IONNetworkDatabaseOptions(
            bool enableNetworkSourceCreation,
            bool enableNetworkDeviceCreation,
            bool enableNetworkMeasurementCreation,
            IDataStoreConnectionInfo networkDatabaseConnectionInfo)
        {
            IsNetworkSourceCreationEnabled = enableNetworkSourceCreation;
            IsNetworkDeviceCreationEnabled = enableNetworkDeviceCreation;
            IsNetworkMeasurementCreationEnabled = enableNetworkMeasurementCreation;
            // Only this constructor sets the network connection; with the others
            // NetworkDatabaseConnectionInfo stays null until it is assigned.
            NetworkDatabaseConnectionInfo = networkDatabaseConnectionInfo;
            IsSetActiveFlagEnabled = false;
            IsTargetSystemPme72OrLater = false;
            IsEnsureDataAndNetworkSourceSystemNamesAreEqual = true;
        }

        /// <summary>
        /// Flag to enable or disable the automatic creation of Network Sources for data
        /// where they do not exist.  
        /// </summary>
        public bool IsNetworkSourceCreationEnabled { get; set; }

        /// <summary>
        /// Flag to enable or disable the automatic creation of Network Devices for data
        /// where they do not exist.  
        /// </summary>
        public bool IsNetworkDeviceCreationEnabled { get; set; }

        /// <summary>
        /// Flag to enable or disable the automatic creation of Network Measurements for data
        /// where they do not exist. This is ignored when IsTargetSystemPme72OrLater
        /// is false.
        /// (Only used/supported for PME 7.2 or later)  
        /// </summary>
        public bool IsNetworkMeasurementCreationEnabled { get; set; }
        /// <summary>
        /// The connection information for the Network database.  
        /// </summary>
        public IDataStoreConnectionInfo NetworkDatabaseConnectionInfo { get; set; }

        /// <summary>
        /// Flag to enable or disable the setting of the Active Flag. This allows the sources,
        /// devices or measurements to be disabled from the target ION Network database.
        /// This is ignored when the ION target system is PME 6.0sp1 or earlier.
        /// (Only used/supported for PME 7.2 or later)  
        /// </summary>
        public bool IsSetActiveFlagEnabled { get; set; }

        /// <summary>
        /// Flag to indicate whether or not the targeted ION system is PME 7,2 or later. This
        /// indicates whether or not the ION target system supports Network Measurements and
        /// the active flag support. (Only used/supported for PME 7.2 or later)  
        /// </summary>
        public bool IsTargetSystemPme72OrLater { get; set; }

        /// <summary>
        /// Defaults to true in every constructor, unlike the other flags, which all start false.
        /// </summary>
        public bool IsEnsureDataAndNetworkSourceSystemNamesAreEqual { get; set; }
    }
}
