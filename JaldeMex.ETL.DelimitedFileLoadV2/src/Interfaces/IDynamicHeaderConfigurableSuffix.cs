namespace JaldeMex.ETL.DelimitedFileLoadV2.Interfaces
{
    /// <summary>
    /// Settings for a suffix on a field's name header. HeaderSuffix and IsHeaderSuffixEnabled are
    /// independent, so a suffix can stay stored while disabled.
    /// </summary>
    public interface IDynamicHeaderConfigurableSuffix
    {
        /// <summary>
        /// Defines the header suffix used for name header
        /// </summary>
        string HeaderSuffix { get; set; }

        /// <summary>
        /// Defines whether the header suffix used for name header
        /// is enabled.
        /// </summary>
        bool IsHeaderSuffixEnabled { get; set; }
    }
}
