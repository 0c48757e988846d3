using System.Collections.Generic;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// The features a mapper controller requires of the UI it supports
    /// </summary>
    public interface IMapperControllerFeatures
    {
        /// <summary>
        /// An instantiated static resource mapper
        /// </summary>
        StaticResourceMapper Mapper { get; set; }

        /// <summary>
        /// Task the mapper reads source and quantity inputs from during discovery.
        /// </summary>
        ISourceQuantityTask ExtractTask { get; set; }

        /// <summary>
        /// Task whose settings decide the source and quantity name mapping during load discovery.
        /// </summary>
        ISourceQuantityTask LoadTask { get; set; }

        /// <summary>
        /// Lookups keyed both by tag id and by pair key; implementations are expected to keep both
        /// views of the same pairs filled.
        /// </summary>
        IDictionary<string, SourceAndQuantityDataResourcePair> SourceAndQuantityItemsByTagId { get; set; }

        IDictionary<string, string> KnownSourceEndNamesByTagId { get; set; }

        IDictionary<string, string> KnownSourceEndNamesByPairKey { get; set; }

        IDictionary<string, string> KnownQuantityEndNamesByTagId { get; set; }

        IDictionary<string, string> KnownQuantityEndNamesByPairKey { get; set; }

        IDictionary<string, SourceAndQuantityDataResourcePair> SourceAndQuantityItemsByPairKey { get; set; }

        void ExceptionDuringDiscoveryOperationSummary(string message, string caption);

        SourceQuantityMapping ConvertToSourceQuantityMapping(SQData pair);

        void RemoveOrphanedSources(List<DataResource> tags);

        /// <summary>
        /// Update a progress bar
        /// </summary>
        /// <param name="val">number 0-100 percent complete</param>
        /// <param name="message">New message to display</param>
        void DoReportProgress(int val, string message);

        /// <summary>
        /// True when the mapping's target measurement is already known to the controller.
        /// </summary>
        bool TargetMeasurementSourceContains(TagToPairResourceMapping mapping);

        void DoDataLoadSummary(string message, string caption);

        /// <summary>
        /// Resolves a source's end name through the given name mapper.
        /// </summary>
        string RunGetSourceEndName(DataResource source, ISourceNameMapper sourceNameMapper);
    }
}
