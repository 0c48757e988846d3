namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Result of a quantity mapping: an optional new name plus a multiplier, such as 0.001 to turn
    /// watts into kilowatts.
    /// </summary>
    public interface IQuantityMappingTarget
    {
		/// <summary>
		/// Some quantity mapping configurations allow specification of a new target quantity name
		/// </summary>
        string Name { get; }

		/// <summary>
		/// When we found the one quantity name, but need to ask: is it in kilowatts, megawatts?
		/// </summary>
		double ScalingFactor { get; }
    }
}
