namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// When true, quantities that fail mapping are dropped instead of kept.
	/// </summary>
	public interface IQuantityNameMapperConfiguration
	{
		/// <summary>
		/// In a specific directory mapper, by default, unsuccessfully mapped 
		/// quantities are still included in the mapping configuration 
		/// if it reaches quantity name mapping
		/// </summary>
		bool ExcludeUnsuccesfullyMappedQuantities { get; }
	}
}
