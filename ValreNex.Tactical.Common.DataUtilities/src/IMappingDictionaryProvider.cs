namespace ValreNex.Tactical.Common.DataUtilities
{
	 /// <summary>
	 /// This interface defines a definition object that can be injected in an object that reads in an XML mapping file
	 /// for use in an ad-hoc lookup process used in the application.
	 /// </summary>
	 public interface IMappingDictionaryProvider
	 {
		  /// <summary>
		  /// This returns an <see cref="TS_Dictionary"/> container that holds a mapping dictionary of the <see cref="string"/> in the
		  /// container keyed by the mapping key string.
		  /// </summary>
		  /// <returns></returns>
		  TS_Dictionary<string, string> GetMappingDictionary();
	 }
}
