namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	/// <summary>
	/// <para>Class: IonWaveformDatabase</para>
    /// <para>Purpose: Compare common name is used to return values from database tables.</para>
	/// </summary>
	public class IonDatabaseType
	{
		//================================================================
		#region [public and protected class constants]
		//================================================================
        /// <summary>
        /// ion data table.
        /// </summary>
		public const string IonData = "ION_Data";

        /// <summary>
        /// ion node table.
        /// </summary>
		public const string IonNetwork = "ION_Network";

        /// <summary>
        /// application modules
        /// </summary>
		public const string ApplicationModules = "ApplicationModules";

		public const string IonSystemLog = "ION_SystemLog";
		#endregion
	}
}
