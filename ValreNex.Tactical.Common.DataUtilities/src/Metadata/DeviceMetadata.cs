using System;
using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities.Metadata
{
	 /// <summary>
	 /// This is a stateful implementation of a device metadata object. This is used to bring in
	 /// the root element that is mapped to the parent element called CustomConnectionInformation
	 /// inside the LoadPairing project. The object in question is the MetadataServiceConfigurationXmlMapping
	 /// child of that root element.
	 /// </summary>
	 public class DeviceMetadata : IMetadataCollectionProvider
	 {
		  #region Protected Fields

		  /// <summary>
		  /// Fields start as empty strings so the dictionary values are never null unless a setter
		  /// assigns null.
		  /// </summary>
		  protected string m_IPAddress = string.Empty;
		  protected string m_DeviceName = string.Empty;
		  protected string m_DeviceNamespace = string.Empty;
		  protected string m_DeviceType = string.Empty;

		  #endregion Protected Fields

		  #region Private Fields

		  private string m_ConnectionName = string.Empty;
		  private string m_ModbusID = string.Empty;
		  private string m_TimeOut = string.Empty;
		  /// <summary>
		  /// Stored as the enum name text, so a new instance reports "Unknown" until set.
		  /// </summary>
		  private string m_CommunicationType = DeviceCommunicationType.Unknown.ToString();

		  #endregion Private Fields

		  #region Public Methods

		  /// <summary>
		  /// This returns a dictionary, once the inner classes are injected properly via the
		  /// properties and the methods are called to pull the data out of the properties.
		  /// </summary>
		  /// <returns></returns>
		  public IDictionary<string, object> GetMetadataCollection()
		  {
				// A fresh dictionary is built on each call, so callers may change it without
				// affecting this object.
				Dictionary<string, object> returnMetadataDictionary = new Dictionary<string, object>();
				// Keys are the DeviceMetadataLabels names; Add throws on duplicates, so each label
				// must be used once.
				string label = DeviceMetadataLabels.DeviceName.ToString();
				returnMetadataDictionary.Add( label, this.DeviceName );
				label = DeviceMetadataLabels.DeviceNamespace.ToString();
				returnMetadataDictionary.Add( label, this.DeviceNamespace );
				label = DeviceMetadataLabels.DeviceType.ToString();
				returnMetadataDictionary.Add( label, this.DeviceType );
				label = DeviceMetadataLabels.IPAddress.ToString();
				returnMetadataDictionary.Add( label, this.IPAddress );
				label = DeviceMetadataLabels.ConnectionName.ToString();
				returnMetadataDictionary.Add( label, this.ConnectionName );
				label = DeviceMetadataLabels.ModbusID.ToString();
				returnMetadataDictionary.Add( label, this.ModbusID );
				label = DeviceMetadataLabels.TimeOut.ToString();
				returnMetadataDictionary.Add( label, this.TimeOut );
				// The key is the DeviceCommunicationType label while the value comes from
				// CommunicationType.
				label = DeviceMetadataLabels.DeviceCommunicationType.ToString();
				returnMetadataDictionary.Add( label, this.CommunicationType );

				return returnMetadataDictionary;
		  }

		  #endregion Public Methods

		  #region Public Properties

		  /// <summary>
		  /// Communication type (for example, Modbus, Ethernet, or Serial).
		  /// </summary>
		  public string CommunicationType
		  {
				set
				{
					 m_CommunicationType = value;
				}
				get
				{
					 return m_CommunicationType;
				}
		  }

		  /// <summary>
		  /// The device name for use on the device connection.
		  /// </summary>
		  public string DeviceName
		  {
				set
				{
					 m_DeviceName = value;
				}
				get
				{
					 return m_DeviceName;
				}
		  }

		  /// <summary>
		  /// This holds the device namespace in
		  /// </summary>
		  public string DeviceNamespace
		  {
				set
				{
					 m_DeviceNamespace = value;
				}
				get
				{
					 return m_DeviceNamespace;
				}
		  }

		  /// <summary>
		  /// This holds the Device Type for the connection to make.
		  /// </summary>
		  public string DeviceType
		  {
				set
				{
					 m_DeviceType = value;
				}
				get
				{
					 return m_DeviceType;
				}
		  }

		  /// <summary>
		  /// This is the accessor for the IPAddress element from the configuration file.
		  /// </summary>
		  public string IPAddress
		  {
				set
				{
					 m_IPAddress = value;
				}
				get
				{
					 return m_IPAddress;
				}
		  }

		  /// <summary>
		  /// This relates to the socket connection timeout value
		  /// </summary>
		  public string TimeOut
		  {
				set
				{
					 m_TimeOut = value;
				}
				get
				{
					 return m_TimeOut;
				}
		  }

		  /// <summary>
		  /// This is the accessor to the connection name property.
		  /// </summary>
		  public string ConnectionName
		  {
				set
				{
					 m_ConnectionName = value;
				}
				get
				{
					 return m_ConnectionName;
				}
		  }

		  /// <summary>
		  /// This is the connection modbus id accessor.
		  /// </summary>
		  public string ModbusID
		  {
				set
				{
					 m_ModbusID = value;
				}
				get
				{
					 return m_ModbusID;
				}
		  }

		  #endregion Public Properties

		  #region Public Enums

		  /// <summary>
		  /// The enum names are used as dictionary keys, so renaming a member changes the key
		  /// consumers look up.
		  /// </summary>
		  public enum DeviceMetadataLabels
		  {
				DeviceName,
				DeviceNamespace,
				DeviceCommunicationType,
				DeviceType,
				IPAddress,
				ConnectionName,
				ModbusID,
				TimeOut
		  }

		  #endregion Public Enums
	 }
}
