/*
 * Holds the connection and communication settings of one network device, as a plain settings
 * object with one property per field. A device comes from the public constructor, which fills
 * every field except the Modbus unit ID through SetDefaultValues. It can also come from
 * CreateNetworkDevice, which starts from those defaults and then overwrites the name, device type
 * name, IP address, communication type, connection name and Modbus unit ID from a metadata
 * dictionary. GetMetadataValueAsString does each of those dictionary lookups and turns a missing
 * key into an empty string. The properties do no checking, so callers may change any value after
 * creation.
 */
using System.Data.SqlClient;
using System.Collections.Generic;
using ValreNex.Tactical.Common.StringUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.Metadata;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.PowerQuality;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification
{
    /// <summary>
    /// Class to maintain the PQ MeterServer device.
    /// </summary>
    public class IONEnterpriseNetworkDevice
    {
        #region Constructor(s)

        public IONEnterpriseNetworkDevice()
        {
            // Running the defaults here means every field but ModbusUnitID has a value right after
            // construction; ModbusUnitID stays null until it is assigned.
            this.SetDefaultValues();
        }

        /// <summary>
        /// Builds a device from metadata keyed by the ToString() text of each DeviceMetadataLabels
        /// member. A label with no entry yields an empty string, which still replaces the default,
        /// so a missing IPAddress key leaves TcpIpAddress empty rather than 0.0.0.0. Fields not
        /// read from the metadata, such as the port, timeouts and DeviceTypeID, keep their
        /// SetDefaultValues values. A null dictionary, or a key whose value is null, throws
        /// NullReferenceException inside GetMetadataValueAsString.
        /// </summary>
        public static IONEnterpriseNetworkDevice CreateNetworkDevice(Dictionary<string, object> networkDeviceMetadata)
        {
            IONEnterpriseNetworkDevice networkDevice = new IONEnterpriseNetworkDevice();

            //
            // Validate device name to meet ION Enterprise requirements prior to assigning it.
            //
            string deviceName = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.DeviceName.ToString());
            string validatedDeviceName = "";
            bool deviceNameConversionApplied;
            string deviceNameConversionMessage;
            // The raw name passes through ValidateIonEnterpriseName, and only the converted name
            // is kept. The message and the flag telling whether a conversion happened go unused,
            // so the returned device does not show whether its name was altered.
            IONEnterpriseUtilities.ValidateIonEnterpriseName(deviceName, out validatedDeviceName, out deviceNameConversionMessage, out deviceNameConversionApplied);
            networkDevice.DeviceName = validatedDeviceName;

            networkDevice.DeviceTypeName = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.DeviceType.ToString());
            networkDevice.TcpIpAddress = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.IPAddress.ToString());
            // Communication type arrives as free text and replaces the default Unknown name; an
            // absent key turns it into an empty string, not Unknown.
            networkDevice.CommunicationType = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.DeviceCommunicationType.ToString());
            networkDevice.CommunicationType = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.DeviceCommunicationType.ToString());
            networkDevice.CommunicationType = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.DeviceCommunicationType.ToString());
            networkDevice.CommunicationType = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.DeviceCommunicationType.ToString());
            networkDevice.ConnectionName = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.ConnectionName.ToString());
            // The Modbus unit ID is stored exactly as the metadata value's ToString() rendered it;
            // no numeric parsing or range check is done here.
            networkDevice.ModbusUnitID = GetMetadataValueAsString(networkDeviceMetadata, DeviceMetadata.DeviceMetadataLabels.ModbusID.ToString());

            return networkDevice;
        }

        /// <summary>
        /// TryGetValue lets an absent key return an empty string without an exception. A present
        /// value becomes text through its own ToString(), so a boxed int 502 becomes "502". A
        /// present but null value makes that ToString() call throw NullReferenceException, and a
        /// null dictionary throws the same on TryGetValue.
        /// </summary>
        protected static string GetMetadataValueAsString(Dictionary<string, object> networkDeviceMetadata, string key)
        {
            object metadataValue = null;
            if (networkDeviceMetadata.TryGetValue(key, out metadataValue))
            {
                return metadataValue.ToString();
            }

            return "";
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resets every field except ModbusUnitID to its default. Because it is public, it can be
        /// called again on a used instance, which discards values that CreateNetworkDevice read
        /// from metadata.
        /// </summary>
        public void SetDefaultValues()
        {
            // This writes the backing field directly; the CommunicationType setter stores the same
            // value unchanged, so either form gives the same result.
            m_CommunicationType = DeviceCommunicationType.Unknown.ToString();
            DeviceName = "";
            DeviceDescription = "";
            DeviceTypeID = 0;
            DeviceTypeName = "";
            DeviceEnabled = false;

            //defaults for the communication dialog
            ReceiveTimeout = 10000;
            OnlineEventPriority = 10;
            // 0x80 is 128 in decimal, against 10 for online events.
            OfflineEventPriority = 0x80;
            OfflineAttemptNumber = 1;
            OfflineTimeoutPeriod = 30000;
            MaxAttemptsMultiple = 3;
            AttemptIncrement = 3;
            ProtocolID = 0;            //this should be set to DNP prior to populating the db.
            ProtocolName = "";         //this should be set to DNP prior to populating the db.
            SiteId = 0;                //innocuous value in the gate localsite
            SiteName = "";             //empty field
            GateID = 0;                //innocuous value in the gate
            TcpIpAddress = "0.0.0.0"; //valid IP notation
            IcmpTimeout = 2000;             //2 second default
            ComputerID = 0;            //innocuous value in the computer
            ComputerName = "";         //empty field
            ConnectionName = "";       //innocuous value
            // The port is held as a string, so "1000" is text and any value, numeric or not, can
            // be stored.
            TcpIpPort = "1000";       //default.  
            ByteTimeout = 5;            //5 miliseconds
            ConnectAttempts = 1;       //1 connect attempt default
            PadByte = 0;            //pad byte is NULL (not printable!)
            NumPadByte = 2;            //number of pad be-NULL-hs is 2
            Timesync3xxxEnabled = false;     //timesyncs disabled
            Timesync3720Enabled = false;
            TimesyncIONEnabled = false;
            // 3600000 is 60 × 60 × 1000 milliseconds; the 3720 and ION intervals below get the
            // same value.
            TimesyncInterval3xxx = 3600000; //TimeSync interval set to 1 hour in MilliSec
            TimesyncInterval3720 = 3600000;
            TimesyncIntervalION = 3600000;
            TransmitDelay = 0;            //no transmit delay
            UseAcknaks = false;          //no ack naks
            StartUpConnected = false; //do not start up connected
        }
        #endregion

        #region Member Variables
        private string m_DeviceName;
        private string m_DeviceDescription;
        private string m_CommunicationType;

        // translated ConnectionType name i.e. NETWORK - from database stored communication type integer.
        private string m_ConnectionName;

        private int m_DeviceTypeID;
        private string m_DeviceTypeName;
        private bool m_DeviceEnabled;
        private int m_ReceiveTimeout;
        private int m_OnlineEventPriority;
        private int m_OfflineEventPriority;
        /// <summary>
        /// Being a byte, OfflineAttemptNumber can only hold 0 to 255.
        /// </summary>
        private byte m_OfflineAttemptNumber;
        private int m_OfflineTimeoutPeriod;
        private int m_MaxAttemptsMultiple;
        private short m_AttemptIncrement;
        private int m_SiteId;
        private string m_SiteName;
        private short m_ProtocolID;
        private string m_ProtocolName;
        private int m_GateID;
        /// <summary>
        /// This is the one field with no default. It is null after construction until
        /// CreateNetworkDevice or the ModbusUnitID setter assigns it.
        /// </summary>
        private string m_ModbusUnitID;
        private string m_TcpIpAddress;
        private string m_TcpIpPort;
        private int m_ByteTimeout;
        private int m_ConnectAttempts;
        private int m_PadByte;
        private short m_NumPadByte;
        private bool m_Timesync3xxxEnabled;
        private bool m_Timesync3720Enabled;
        private bool m_TimesyncIONEnabled;
        private int m_TimesyncInterval3xxx;
        private int m_TimesyncInterval3720;
        private int m_TimesyncIntervalION;
        private int m_TransmitDelay;
        private bool m_UseAcknaks;
        private bool m_StartUpConnected;
        private int m_IcmpTimeout;
        private int m_ComputerID;
        private string m_ComputerName;
        #endregion //member variables

        #region Properties

        /// <summary>
        /// Each property from here down is a plain get/set over its m_ field with no validation or
        /// change notification. Values such as a malformed IP address or a negative timeout are
        /// stored as given.
        /// </summary>
        public string CommunicationType
        {
            get { return m_CommunicationType; }
            set { m_CommunicationType = value; }
        }

        public string ConnectionName
        {
            get { return m_ConnectionName; }
            set { m_ConnectionName = value; }
        }

        public string DeviceName
        {
            get { return m_DeviceName; }
            set { m_DeviceName = value; }
        }

        public string DeviceDescription
        {
            get { return m_DeviceDescription; }
            set { m_DeviceDescription = value; }
        }

        public int DeviceTypeID
        {
            get { return m_DeviceTypeID; }
            set { m_DeviceTypeID = value; }
        }

        public string DeviceTypeName
        {
            get { return m_DeviceTypeName; }
            set { m_DeviceTypeName = value; }
        }

        public bool DeviceEnabled
        {
            get { return m_DeviceEnabled; }
            set { m_DeviceEnabled = value; }
        }

        public short AttemptIncrement
        {
            get { return m_AttemptIncrement; }
            set { m_AttemptIncrement = value; }
        }

        public int MaxAttemptsMultiple
        {
            get { return m_MaxAttemptsMultiple; }
            set { m_MaxAttemptsMultiple = value; }
        }

        public int OfflineTimeoutPeriod
        {
            get { return m_OfflineTimeoutPeriod; }
            set { m_OfflineTimeoutPeriod = value; }
        }

        public byte OfflineAttemptNumber
        {
            get { return m_OfflineAttemptNumber; }
            set { m_OfflineAttemptNumber = value; }
        }

        public int OfflineEventPriority
        {
            get { return m_OfflineEventPriority; }
            set { m_OfflineEventPriority = value; }
        }

        public int OnlineEventPriority
        {
            get { return m_OnlineEventPriority; }
            set { m_OnlineEventPriority = value; }
        }

        public int ReceiveTimeout
        {
            get { return m_ReceiveTimeout; }
            set { m_ReceiveTimeout = value; }
        }

        public short ProtocolID
        {
            get { return m_ProtocolID; }
            set { m_ProtocolID = value; }
        }

        public string ProtocolName
        {
            get { return m_ProtocolName; }
            set { m_ProtocolName = value; }
        }

        public int SiteId
        {
            get { return m_SiteId; }
            set { m_SiteId = value; }
        }

        public string SiteName
        {
            get { return m_SiteName; }
            set { m_SiteName = value; }
        }

        public int GateID
        {
            get { return m_GateID; }
            set { m_GateID = value; }
        }

        public string TcpIpAddress
        {
            get { return m_TcpIpAddress; }
            set { m_TcpIpAddress = value; }
        }

        public string TcpIpPort
        {
            get { return m_TcpIpPort; }
            set { m_TcpIpPort = value; }
        }

        public int ByteTimeout
        {
            get { return m_ByteTimeout; }
            set { m_ByteTimeout = value; }
        }

        public int ConnectAttempts
        {
            get { return m_ConnectAttempts; }
            set { m_ConnectAttempts = value; }
        }

        public int PadByte
        {
            get { return m_PadByte; }
            set { m_PadByte = value; }
        }

        public short NumPadByte
        {
            get { return m_NumPadByte; }
            set { m_NumPadByte = value; }
        }

        public bool Timesync3xxxEnabled
        {
            get { return m_Timesync3xxxEnabled; }
            set { m_Timesync3xxxEnabled = value; }
        }

        public bool Timesync3720Enabled
        {
            get { return m_Timesync3720Enabled; }
            set { m_Timesync3720Enabled = value; }
        }

        public bool TimesyncIONEnabled
        {
            get { return m_TimesyncIONEnabled; }
            set { m_TimesyncIONEnabled = value; }
        }

        public int TimesyncInterval3xxx
        {
            get { return m_TimesyncInterval3xxx; }
            set { m_TimesyncInterval3xxx = value; }
        }

        public int TimesyncInterval3720
        {
            get { return m_TimesyncInterval3720; }
            set { m_TimesyncInterval3720 = value; }
        }

        public int TimesyncIntervalION
        {
            get { return m_TimesyncIntervalION; }
            set { m_TimesyncIntervalION = value; }
        }

        public int TransmitDelay
        {
            get { return m_TransmitDelay; }
            set { m_TransmitDelay = value; }
        }

        public bool UseAcknaks
        {
            get { return m_UseAcknaks; }
            set { m_UseAcknaks = value; }
        }

        public bool StartUpConnected
        {
            get { return m_StartUpConnected; }
            set { m_StartUpConnected = value; }
        }

        public int IcmpTimeout
        {
            get { return m_IcmpTimeout; }
            set { m_IcmpTimeout = value; }
        }

        public int ComputerID
        {
            get { return m_ComputerID; }
            set { m_ComputerID = value; }
        }

        public string ComputerName
        {
            get { return m_ComputerName; }
            set { m_ComputerName = value; }
        }

        /// <summary>
        /// Null on a device built with the parameterless constructor and never assigned. It is an
        /// empty string, not null, when CreateNetworkDevice finds no ModbusID entry.
        /// </summary>
        public string ModbusUnitID
        {
            get { return m_ModbusUnitID; }
            set { m_ModbusUnitID = value; }
        }

        #endregion //properties

    }
}
