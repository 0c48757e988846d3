namespace JaldeMex.ETL.DelimitedFileLoadV2.Interfaces
{
    /// <summary>
    /// Marks a field whose header name comes from a provider at run time rather than from fixed
    /// configuration. The provider is settable and may be replaced after creation, so the name is
    /// only known once it is assigned.
    /// </summary>
    public interface IDynamicHeaderField
    {
        /// <summary>
        /// Defines a provider used to create a dynamic field header provider.
        /// </summary>
        IDynamicHeaderNameProvider DynamicHeaderNameProvider { get; set; }
    }

    // <summary>
    // Defines provider used to create field header 
    // </summary>
    public interface IDynamicHeaderNameProvider
    {
        /// <summary>
        /// Dynamic header name provider. The header names are set based on a
        /// provider rather that by simple configuration as column names header
        /// is not available. Header names may be specific to the environment or
        /// unavaible at all during the design phase.
        /// </summary>
        bool IsHeaderNameDynamic{ get; set; }
        
        /// <summary>
        /// Creates a dynamic header name.
        /// </summary>
        string GetDynamicFieldHeaderName(Core.SQData pair);
    }
}
