namespace JaldeMex.ETL.Core.Data
{
	/// <summary>
	/// Outcome of extracting one item. Unsupported differs from failure, which is signalled by an
	/// exception instead.
	/// </summary>
	public enum DataExtractionStatus
	{
		Unknown, // this status is currently still considered "supported" for purposes of reporting
		Successful,
		Unsuccessful,
		Duplicate,
		Unsupported // the reason we need this is that we wish to distinguish it from the concept of the task failing, 
			// which would take the form of an exception thrown by the processing method of the task. 
			// A task can be successful but unsupported, e.g. unsupported file format.
	}
}
