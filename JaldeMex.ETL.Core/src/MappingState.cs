namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// States that a mapping can have _after_ fetching a set of mappings
	/// from the TIER,
	/// as viewed from the Toolkit.
	/// </summary>
	public enum MappingState
	{
		/// <summary>
		/// The mapping is the same as when it was fetched.
		/// </summary>
		Unchanged,
		New,
		Modified
	}
}
