namespace JaldeMex.ETL.DelimitedFileLoadV2.Interfaces
{
    /// <summary>
    /// Settings for a prefix on a field's name header. HeaderPrefix and IsHeaderPrefixEnabled are
    /// independent, so a prefix can stay stored while disabled.
    /// </summary>
    public interface IDynamicHeaderConfigurablePrefix
    {
        /// <summary>
        /// Defines the header prefix used for name header
        /// </summary>
        string HeaderPrefix { get; set; }

        /// <summary>
        /// Defines whether the header prefix used for name header
        /// is enabled.
        /// </summary>
        bool IsHeaderPrefixEnabled { get; set; }
    }
}
