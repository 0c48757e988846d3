namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	/// <summary>
	/// This class generates options for sources that are to be identified as power
	/// quality recorders in ION Enterprise.
	/// </summary>
	public class RecorderOptions
	{
		/// <summary>The ION source ID of the 3020/7600 that will be uses as a PQ recorder.</summary>
		public int SourceID;

		/// <summary>The name of the PQ recorder.</summary>
		public string Name;

		/// <summary>The label of the PQ recorder.</summary>
		public string Label;

		/// <summary>True if the 3020/7600 is to be identified as a PQ recorder.</summary>
		public bool IsCreateRecorderEnabled;

		#region [constructor and destructor]
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="label"></param>
		public RecorderOptions(string name, string label)
			: this()
		{
			Name = name;
			Label = label;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RecorderOptions()
		{
			// Recorder creation is enabled by default and must be turned off explicitly.
			IsCreateRecorderEnabled = true;
		}
		#endregion
	}
}
