/*
 * Bundles the inputs for adding or updating a source mapping: lookup-and-replace options for the
 * source namespace, id and type, the original and new start names, and downstream mapping
 * switches. The longer overloads add an end name, a default time zone and quantity options. The
 * constructors chain from the short string form up to the full one, so every path ends in the
 * eight-argument constructor.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public class AddOrUpdateSourceMappingParameters
    {
        /// <summary>
        /// This overload leaves SourceEndName, DefaultTimeZoneName and QuantityMappingOptions null.
        /// </summary>
        public AddOrUpdateSourceMappingParameters(
            LookupAndReplacementOptions sourceNamespaceOptions, 
            string originalSourceName, 
            string newSourceStartName, 
            LookupAndReplacementOptions sourceIdOptions,
            LookupAndReplacementOptions sourceTypeOptions, 
            bool updateDownstreamEntries, 
            IDownstreamMappingNameGenerator downstreamMappingNameGenerator, 
            bool isManageDownstreamMappingsEnabled)
        {
            SourceNamespaceOptions = sourceNamespaceOptions;
            // The originalSourceName argument lands in OriginalSourceStartName.
            OriginalSourceStartName = originalSourceName;
            NewSourceStartName = newSourceStartName;
            SourceIdOptions = sourceIdOptions;
            SourceTypeOptions = sourceTypeOptions;
            UpdateDownstreamEntries = updateDownstreamEntries;
            DownstreamMappingNameGenerator = downstreamMappingNameGenerator;
            IsManageDownstreamMappingsEnabled = isManageDownstreamMappingsEnabled;
        }

        /// <summary>
        /// Runs the eight-argument constructor first, then adds the three extra values.
        /// </summary>
        public AddOrUpdateSourceMappingParameters(
            LookupAndReplacementOptions sourceNamespaceOptions,
            string originalSourceName,
            string newSourceStartName,
            string sourceEndName,
            string defaultTimeZoneName,
            LookupAndReplacementOptions sourceIdOptions,
            LookupAndReplacementOptions sourceTypeOptions,
            bool updateDownstreamEntries,
            IDownstreamMappingNameGenerator downstreamMappingNameGenerator,
            bool isManageDownstreamMappingsEnabled,
            QuantityTransformationOptions quantityTransformationOptions) : this(sourceNamespaceOptions, originalSourceName, newSourceStartName, sourceIdOptions, sourceTypeOptions, updateDownstreamEntries, downstreamMappingNameGenerator, isManageDownstreamMappingsEnabled)
        {
            SourceEndName = sourceEndName;
            DefaultTimeZoneName = defaultTimeZoneName;
            QuantityMappingOptions = quantityTransformationOptions;
        }

        /// <summary>
        /// Builds each option set with matching enabled and the same value to match and to write;
        /// for example, namespace "Plant" gives (true, "Plant", true, "Plant"). The start name
        /// serves as both the original and the new name, downstream updates and management are off,
        /// and the generator and quantity options are null.
        /// </summary>
        public AddOrUpdateSourceMappingParameters(
            string sourceNamespace,
            string sourceStartName,
            string sourceId,
            string sourceType,
            string sourceEndName,
            string defaultTimeZoneName) 
            : this(
                  new LookupAndReplacementOptions(true, sourceNamespace, true, sourceNamespace),
                  sourceStartName,
                  sourceStartName,
                  sourceEndName,
                  defaultTimeZoneName,
                  new LookupAndReplacementOptions(true, sourceId, true, sourceId),
                  new LookupAndReplacementOptions(true, sourceType, true, sourceType),
                  false,
                  null,
                  false,
                  null)
        {
        }

        /// <summary>
        /// LookupAndReplacementOptions is a struct, so these properties return copies. Assigning a
        /// field of p.SourceNamespaceOptions directly does not compile, so a changed value must be
        /// read, edited and set back.
        /// </summary>
        public LookupAndReplacementOptions SourceNamespaceOptions { get; set; }
        public string OriginalSourceStartName { get; set; }
        public string NewSourceStartName { get; set; }
        public string SourceEndName { get; set; }
        public string DefaultTimeZoneName { get; set; }
        public LookupAndReplacementOptions SourceIdOptions { get; set; }
        public LookupAndReplacementOptions SourceTypeOptions { get; set; }
        public IDownstreamMappingNameGenerator DownstreamMappingNameGenerator { get; set; }
        public QuantityTransformationOptions QuantityMappingOptions { get; set; }
        public bool IsManageDownstreamMappingsEnabled { get; set; }
        public bool UpdateDownstreamEntries { get; set; }
    }
}
