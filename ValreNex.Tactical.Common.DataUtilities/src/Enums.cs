using System.ComponentModel;

namespace ValreNex.Tactical.Common.DataUtilities
{
	 /// <summary>
	 /// Defines the pattern options for <see cref="Utilities.ConvertDataFileNameToRegExPattern"/>
	 /// </summary>
	 public enum RegExPatternGenerationOptions
	 {
		  /// <summary>
		  /// No group definitions required.
		  /// </summary>
		  NoGroups,
		  /// <summary>
		  /// The regex pattern defines groups in the RegEx pattern.
		  /// </summary>
		  IncludeGroups,

		  /// <summary>
		  /// The regex pattern defines named groups in the RegEx pattern.
		  /// </summary>
		  IncludeNamedGroups,
	 }

	 /// <summary>
	 /// This is the naming constants for the columns in the Resource table loaded from the configuration database.
	 /// </summary>
	 public enum ResourceColumnNames
	 {
		  /// <summary>
		  /// The Resource table column name for the ID element.
		  /// </summary>
		  ID,
		  /// <summary>
		  /// The Resource table column name for the Name element.
		  /// </summary>
		  Name,
		  /// <summary>
		  /// The Resource table column name for the Type element.
		  /// </summary>
		  Type,
		  /// <summary>
		  /// The Resource table column name for the Namespace element.
		  /// </summary>
		  Namespace,
	 }

	 /// <summary>
	 /// This is the types of authentication for a direct connection to a SQL Server database.
	 /// </summary>
	 public enum SqlServerAuthenticationMode
	 {
		  /// <summary>
		  /// Description text is what a user sees; the member name is what code compares.
		  /// </summary>
		  [Description( "Windows Authentication" )]
		  Windows,

		  [Description( "SQL Server Authentication" )]
		  SqlServer,
	 }

	 /// <summary>
	 /// This enumeration holds the types of SQL Server aggregation to allow for the user to
	 /// select.
	 /// </summary>
	 public enum SqlAggregationTypes
	 {
		  /// <summary>
		  /// SQL Avg function
		  /// </summary>
		  AVG,
		  /// <summary>
		  /// SQL Count function
		  /// </summary>
		  COUNT,
		  /// <summary>
		  /// SQL Min function
		  /// </summary>
		  MIN,
		  /// <summary>
		  /// SQL Max function
		  /// </summary>
		  MAX,
		  /// <summary>
		  /// SQL Sum function
		  /// </summary>
		  SUM
	 }

	 /// <summary>
	 /// Explicit values keep stored numbers stable if members are reordered.
	 /// </summary>
	 public enum DeviceCommunicationType
	 {
		  Unknown = 0,
		  ModbusTCP = 1,
		  Ethernet = 2,
		  Serial = 3
	 }

	 /// <summary>
	 /// InvalidType is first, so a default value of this enum is InvalidType.
	 /// </summary>
	 public enum DeviceTypes
	 {
		  InvalidType,
		  CircuitMonitor2000,
		  CircuitMonitor3000,
		  CircuitMonitor4000,
		  PowerMeter700,
		  PowerMeter800,
		  Micrologic_A,
		  Micrologic_P,
		  Micrologic_H,
		  BCPM,
		  CompactNSX_A,
		  CompactNSX_E,
		  FOP,
		  Capacitor,
		  Load,
		  Instrument_Transformer,
		  Switch,
		  Other_Device,
		  IED,
		  Meter_Other,
		  Meter_Basic,
		  Meter_Power_Quality,
	 }
}
