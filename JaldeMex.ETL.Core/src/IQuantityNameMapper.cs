namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Single-argument mapper; IQuantityNameMapperExtended also takes the source, for mappings that
    /// depend on it.
    /// </summary>
    public interface IQuantityNameMapper
    {
        /// <summary>
        /// Extract tasks should call this method whenever they have data that represents 
        /// a quantity that can be mapped to a "normalized" quantity name, and perhaps scaled by some factor
        /// </summary>
        /// <returns>true if mapping succeeded, false if mapping failed</returns>
		bool MapQuantityName(DataResource quantity, out string endQuantityName, out double scalingFactor);
    }
}
