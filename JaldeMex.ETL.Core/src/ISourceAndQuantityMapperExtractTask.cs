namespace JaldeMex.ETL.Core
{
    public interface ISourceAndQuantityMapperExtractTask
    {
		/// <summary>
		/// Not all extract tasks support the mapping of both sources and quantities.
		/// </summary>
		bool IsTaskSourceAndQuantityMappingEnabled { get; }
		bool GetEndSourceName(DataResource source, out string endSourceName);
		/// <summary>
		/// The scaling factor is nullable, so null can mean no scaling was given, unlike the plain
		/// double in IQuantityNameMapper.
		/// </summary>
		bool GetEndQuantityName(DataResource quantity, out string endQuantityName, out double? scalingFactor);
	}
}
