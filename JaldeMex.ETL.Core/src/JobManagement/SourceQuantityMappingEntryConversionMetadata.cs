/*
 * Pairs a source-quantity mapping entry with its original count of associated quantity mapping
 * entries and a new-entry flag.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public class SourceQuantityMappingEntryConversionMetadata
    {
        public SourceQuantityMapping MappingEntry { get; set; }
        public int OriginalNumberOfAssociatedQuantityMappingEntries { get; set; }

        public SourceQuantityMappingEntryConversionMetadata(SourceQuantityMapping mappingEntry, int originalNumberOfAssociatedQuantityMappingEntries, bool isNewMappingEntry)
        {
            MappingEntry = mappingEntry;
            OriginalNumberOfAssociatedQuantityMappingEntries = originalNumberOfAssociatedQuantityMappingEntries;
            IsNewMappingEntry = isNewMappingEntry;
        }

        /// <summary>
        /// This property is protected, so the flag passed to the constructor is readable only
        /// inside this class and derived types.
        /// </summary>
        protected bool IsNewMappingEntry { get; set; }
    }
}
