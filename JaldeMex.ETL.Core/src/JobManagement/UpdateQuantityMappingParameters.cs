/*
 * Bundles what a quantity mapping update needs: the original source namespace and name, the new
 * start name, lookup-and-replace options for source id and type, downstream mapping switches, and
 * plain source id and type strings. Unlike AddOrUpdateSourceMappingParameters, the namespace here
 * is a plain string rather than lookup options.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public class UpdateQuantityMappingParameters
    {
        /// <summary>
        /// Every argument is stored unchanged, with no validation; nulls stay null.
        /// </summary>
        public UpdateQuantityMappingParameters(
            string originalSourceNamespace,
            string originalSourceName,
            string newSourceStartName,
            LookupAndReplacementOptions sourceIdOptions,
            LookupAndReplacementOptions sourceTypeOptions,
            bool updateDownstreamEntries,
            IDownstreamMappingNameGenerator downstreamMappingNameGenerator,
            bool isManageDownstreamMappingsEnabled,
            string sourceId,
            string sourceType)
        {
            OriginalSourceNamespace = originalSourceNamespace;
            OriginalSourceName = originalSourceName;
            NewSourceStartName = newSourceStartName;
            SourceIdOptions = sourceIdOptions;
            SourceTypeOptions = sourceTypeOptions;
            UpdateDownstreamEntries = updateDownstreamEntries;
            DownstreamMappingNameGenerator = downstreamMappingNameGenerator;
            IsManageDownstreamMappingsEnabled = isManageDownstreamMappingsEnabled;
            SourceId = sourceId;
            SourceType = sourceType;
        }

        public string OriginalSourceNamespace { get; set; }
        public string OriginalSourceName { get; set; }
        public string NewSourceStartName { get; set; }
        /// <summary>
        /// These properties are struct-typed, so reading one returns a copy; to change a single
        /// field, read the value, edit it and assign it back.
        /// </summary>
        public LookupAndReplacementOptions SourceIdOptions { get; set; }
        public LookupAndReplacementOptions SourceTypeOptions { get; set; }
        public bool UpdateDownstreamEntries { get; set; }
        public IDownstreamMappingNameGenerator DownstreamMappingNameGenerator { get; set; }
        public bool IsManageDownstreamMappingsEnabled { get; set; }
        public string SourceId { get; set; }
        public string SourceType { get; set; }
    }
}
