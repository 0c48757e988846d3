using System.Diagnostics.CodeAnalysis;

namespace ValreNex.Tactical.Common.DataUtilities
{
	 /// <summary>
	 /// This contains a root contract of constants used as keys for the connection string mapping dictionary that creates a rudimentary
	 /// namespace / mapping between an enum like PmeIonDataDatabaseConnectionString and a connection string found via the
	 /// <see cref="IConnectionInfoByName"/> interface implementation, which is where the connection string is defined for that
	 /// enum type usage.
	 /// </summary>
	 public static class CommonConnectionKeys
	 {
		  /// <summary>
		  /// This is a const used as a lookup table entry defined in the <see cref="IConnectionInfoByName"/> interface where the
		  /// connection string is mapped to a data node directory which contains the measurand information used by the application.
		  /// This value is associated with the connection element with name="ION_Data" in the connectionstrings.config file.
		  /// </summary>
		  public const string PmeIonDataDatabaseConnectionString = "ION_Data";
		  /// <summary>
		  /// The numbered keys allow up to ten extra ION_Data connections, each needing a matching
		  /// name in the connection configuration.
		  /// </summary>
		  public const string PmeIonDataDatabaseConnectionString1 = "ION_Data1";
		  public const string PmeIonDataDatabaseConnectionString2 = "ION_Data2";
		  public const string PmeIonDataDatabaseConnectionString3 = "ION_Data3";
		  public const string PmeIonDataDatabaseConnectionString4 = "ION_Data4";
		  public const string PmeIonDataDatabaseConnectionString5 = "ION_Data5";
		  public const string PmeIonDataDatabaseConnectionString6 = "ION_Data6";
		  public const string PmeIonDataDatabaseConnectionString7 = "ION_Data7";
		  public const string PmeIonDataDatabaseConnectionString8 = "ION_Data8";
		  public const string PmeIonDataDatabaseConnectionString9 = "ION_Data9";
		  public const string PmeIonDataDatabaseConnectionString10 = "ION_Data10";
		  /// <summary>
		  /// This is a const used as a lookup table entry defined in the <see cref="IConnectionInfoByName"/> interface where the
		  /// connection string is mapped to a network node directory which contains the measurand information used by the application.
		  /// This value is associated with the connection element with name="ION_Network" in the connectionstrings.config file.
		  /// </summary>
		  public const string PmeIonNetworkDatabaseConnectionString = "ION_Network";
		  /// <summary>
		  /// Numbered network keys, same pattern as the data keys; each must match a configured
		  /// connection name exactly.
		  /// </summary>
		  public const string PmeIonNetworkDatabaseConnectionString1 = "ION_Network1";
		  public const string PmeIonNetworkDatabaseConnectionString2 = "ION_Network2";
		  public const string PmeIonNetworkDatabaseConnectionString3 = "ION_Network3";
		  public const string PmeIonNetworkDatabaseConnectionString4 = "ION_Network4";
		  public const string PmeIonNetworkDatabaseConnectionString5 = "ION_Network5";
		  public const string PmeIonNetworkDatabaseConnectionString6 = "ION_Network6";
		  public const string PmeIonNetworkDatabaseConnectionString7 = "ION_Network7";
		  public const string PmeIonNetworkDatabaseConnectionString8 = "ION_Network8";
		  public const string PmeIonNetworkDatabaseConnectionString9 = "ION_Network9";
		  public const string PmeIonNetworkDatabaseConnectionString10 = "ION_Network10";
		  /// <summary>
		  /// This is a const used as a lookup table entry defined in the <see cref="IConnectionInfoByName"/> interface where the
		  /// connection string is mapped to an element that holds lookup/configuration information that the application needs to function.
		  /// This value is associated with the connection element with name="ApplicationModules" in the connectionstrings.config file.
		  /// </summary>
		  public const string PmeApplicationModulesDatabaseConnectionString = "ApplicationModules";
		  /// <summary>
		  /// Numbered ApplicationModules keys; lookups by name are exact string matches, so the
		  /// text must not change.
		  /// </summary>
		  public const string PmeApplicationModulesDatabaseConnectionString1 = "ApplicationModules1";
		  public const string PmeApplicationModulesDatabaseConnectionString2 = "ApplicationModules2";
		  public const string PmeApplicationModulesDatabaseConnectionString3 = "ApplicationModules3";
		  public const string PmeApplicationModulesDatabaseConnectionString4 = "ApplicationModules4";
		  public const string PmeApplicationModulesDatabaseConnectionString5 = "ApplicationModules5";
		  public const string PmeApplicationModulesDatabaseConnectionString6 = "ApplicationModules6";
		  public const string PmeApplicationModulesDatabaseConnectionString7 = "ApplicationModules7";
		  public const string PmeApplicationModulesDatabaseConnectionString8 = "ApplicationModules8";
		  public const string PmeApplicationModulesDatabaseConnectionString9 = "ApplicationModules9";
		  public const string PmeApplicationModulesDatabaseConnectionString10 = "ApplicationModules10";
	 }
}
