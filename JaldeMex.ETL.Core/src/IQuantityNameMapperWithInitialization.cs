namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// InitQuantityNameMapper lets the provider set the mapper up in the configuring task's
	/// context.
	/// </summary>
	public interface IQuantityNameMapperWithInitialization : IQuantityNameMapper
	{
		/// <summary>
		/// Providers can then initialize a quantity name mapper in the toolkit context of the configuring task, 
		/// e.g. access to batch methods is available. 
		/// </summary>
		void InitQuantityNameMapper();
	}
}
