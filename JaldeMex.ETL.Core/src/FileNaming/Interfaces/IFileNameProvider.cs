namespace JaldeMex.ETL.Core.FileNaming.Interfaces
{
	public interface IFileNameProvider
	{
		/// <summary>
		/// Returns a result object; check WasOperationSuccessful before using FileName, and read
		/// ErrorMessage otherwise.
		/// </summary>
		IGetFileNameResult GetFileName(IGetFileNameParameters parameters);
	}

	/// <summary>
	/// Additional property in addition to the existing IFileNameProvider,
	/// because we need the ability to control a filter for filename providers,
	/// based on scanning the filesystem for candidate files.
	/// 
	/// When we scan the filesystem for candidate files, we must exclude files that cannot
	/// yield data because they use an unsupported name provider.
	/// Unfortunately using filter predicates makes this intractibly difficult to implement,
	/// so we must ask providers themselves whether they wish to be included or excluded.
	/// To force providers to answer this question, we needed a separate interface!
	/// </summary>
	public interface IFileNameProviderFeature : IFileNameProvider
	{
		/// <summary>
		/// False excludes this provider's files when the filesystem is scanned for candidate files.
		/// </summary>
		bool IsFileNameProviderFeatureEnabled { get; }
	}
}
