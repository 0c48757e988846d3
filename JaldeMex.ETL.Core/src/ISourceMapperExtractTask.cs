/*
 * Flags whether source mapping is enabled and maps start source names to end names.
 */
namespace JaldeMex.ETL.Core
{
    public interface ISourceMapperExtractTask
    {
        bool IsTaskSourceMappingEnabled { get; }
        string GetEndSourceName(string startSourceName);
    }
}
