using System.Collections.Generic;

namespace JaldeMex.ETL.Core.JobManagement
{
    /// <summary>
    /// The add source quantity mapping entry parameters.
    /// </summary>
    public class AddSourceQuantityMappingEntryParameters
    {
        /// <summary>
        /// Gets or sets the source id.
        /// </summary>
        public string SourceId { get; set; }

        /// <summary>
        /// Gets or sets the source name.
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Gets or sets the source type.
        /// </summary>
        public string SourceType { get; set; }

        /// <summary>
        /// Gets or sets the source namespace.
        /// </summary>
        public string SourceNamespace { get; set; }

        /// <summary>
        /// Gets or sets the source end name.
        /// </summary>
        public string SourceEndName { get; set; }

        /// <summary>
        /// Gets or sets the quantity id.
        /// </summary>
        public string QuantityId { get; set; }

        /// <summary>
        /// Gets or sets the quantity name.
        /// </summary>
        public string QuantityName { get; set; }

        /// <summary>
        /// Gets or sets the quantity type.
        /// </summary>
        public string QuantityType { get; set; }

        /// <summary>
        /// Gets or sets the quantity namespace.
        /// </summary>
        public string QuantityNamespace { get; set; }

        /// <summary>
        /// Gets or sets the quantity end name.
        /// </summary>
        public string QuantityEndName { get; set; }

        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddSourceQuantityMappingEntryParameters"/> class.
        /// </summary>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="sourceName">
        /// The source name.
        /// </param>
        /// <param name="sourceType">
        /// The source type.
        /// </param>
        /// <param name="sourceNamespace">
        /// The source namespace.
        /// </param>
        /// <param name="sourceEndName">
        /// The source end name.
        /// </param>
        /// <param name="quantityId">
        /// The quantity id.
        /// </param>
        /// <param name="quantityName">
        /// The quantity name.
        /// </param>
        /// <param name="quantityType">
        /// The quantity type.
        /// </param>
        /// <param name="quantityNamespace">
        /// The quantity namespace.
        /// </param>
        /// <param name="quantityEndName">
        /// The quantity end name.
        /// </param>
        /// <param name="timeZone">
        /// The time zone.
        /// </param>
        public AddSourceQuantityMappingEntryParameters(
            string sourceId,
            string sourceName,
            string sourceType,
            string sourceNamespace,
            string sourceEndName,
            string quantityId,
            string quantityName,
            string quantityType,
            string quantityNamespace,
            string quantityEndName,
            string timeZone)
        {
            this.SourceId = sourceId;
            this.SourceName = sourceName;
            this.SourceType = sourceType;
            this.SourceNamespace = sourceNamespace;
            this.SourceEndName = sourceEndName;
            this.QuantityId = quantityId;
            this.QuantityName = quantityName;
            this.QuantityType = quantityType;
            this.QuantityNamespace = quantityNamespace;
            this.QuantityEndName = quantityEndName;
            this.TimeZone = timeZone;
        }
    }

    /// <summary>
    /// The get source quantity mapping end names parameters.
    /// </summary>
    public class GetSourceQuantityMappingEndNamesParameters : AddSourceQuantityMappingEntryParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetSourceQuantityMappingEndNamesParameters"/> class.
        /// </summary>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="sourceName">
        /// The source name.
        /// </param>
        /// <param name="sourceType">
        /// The source type.
        /// </param>
        /// <param name="sourceNamespace">
        /// The source namespace.
        /// </param>
        /// <param name="quantityId">
        /// The quantity id.
        /// </param>
        /// <param name="quantityName">
        /// The quantity name.
        /// </param>
        /// <param name="quantityType">
        /// The quantity type.
        /// </param>
        /// <param name="quantityNamespace">
        /// The quantity namespace.
        /// </param>
        public GetSourceQuantityMappingEndNamesParameters(
            string sourceId,
            string sourceName,
            string sourceType,
            string sourceNamespace,
            string quantityId,
            string quantityName,
            string quantityType,
            string quantityNamespace)
            : base(sourceId, sourceName, sourceType, sourceNamespace, string.Empty, quantityId, quantityName, quantityType, quantityNamespace, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Gets or sets the replacement mapping information.
        /// </summary>
        public GetSourceQuantityMappingEndNamesParameters ReplacementMappingInformation { get; set; }

    }

    /// <summary>
    /// The mapping api.
    /// </summary>
    public class MappingApi
    { 
        /// <summary>
        /// Gets the Source Mapping entries from the supplied Static Resource Mapper Pair
        /// that match the source name defined in the supplied Source Mapping entry.
        /// Returns a copy of each match.
        /// </summary>
        /// <param name="staticResourceMapper">
        /// The Static Resource Mapper Pair containing source mappings to search through.
        /// </param>
        /// <param name="mapping">
        /// The Source Mapping containing information to search with.
        /// </param>
        /// <param name="isNonEmptyEndNameRequiredForMatch">
        /// A flag to indicate whether or not a non-empty MAPPED_END_NAME is required for entries to match.
        /// </param>
        /// <param name="foundAtLeastOneMatch">
        /// A value indicating that at least one matching entry was found.
        /// </param>
        /// <returns>
        /// A clone of the source mapping from the supplied Source Mapping array with a matching name if found.
        /// </returns>
        public static List<SourceMapping> GetMatchingSourceMappingEntries(StaticResourceMapper staticResourceMapper, SourceMapping mapping, bool isNonEmptyEndNameRequiredForMatch, out bool foundAtLeastOneMatch)
        {
            foundAtLeastOneMatch = false;

            // A non-null list is always returned, empty when nothing matches or there is nothing
            // to search.
            var returnValue = new List<SourceMapping>();
            if (staticResourceMapper != null && staticResourceMapper.SourceMappings != null)
            {
                // Safe to use Count here because the overload returns null only when the guard
                // above already failed.
                var matchingEntries = GetMatchingSourceMappingEntries(staticResourceMapper, mapping, isNonEmptyEndNameRequiredForMatch);

                if (matchingEntries.Count > 0)
                {
                    foreach (var matchingEntry in matchingEntries)
                    {
                        // Null entries in the mapper list can pass the filter only if mapping
                        // fields are read from null, so they are skipped before cloning.
                        if (matchingEntry == null)
                        {
                            continue;
                        }

                        // Clones keep callers from changing the mapper's own entries.
                        returnValue.Add(matchingEntry.Clone());
                        // Set only when at least one non-null entry is added, so it agrees with
                        // the list being non-empty.
                        foundAtLeastOneMatch = true;
                    }
                }
            }

            return returnValue;
        }


        /// <summary>
        /// Gets the Source Mapping entries from the supplied Quantity Mapping Pair
        /// that match the source name defined in the supplied Source Mapping entry.
        /// </summary>
        /// <param name="staticResourceMapper">
        /// The Static Resource Mapper Pair containing source mappings to search through.
        /// </param>
        /// <param name="mapping">
        /// The Source Mapping containing information to search with.
        /// </param>
        /// <param name="isNonEmptyEndNameRequiredForMatch">
        /// A flag to indicate whether or not a non-empty MAPPED_END_NAME is required for entries to match.
        /// </param>
        /// <returns>
        /// The matching Source Mapping entries, or null if there were no source mappings to search.
        /// </returns>
        public static List<SourceMapping> GetMatchingSourceMappingEntries(StaticResourceMapper staticResourceMapper, SourceMapping mapping, bool isNonEmptyEndNameRequiredForMatch)
        {
            // Unlike the overload with the out flag, this one returns null, not an empty list,
            // when there is nothing to search.
            List<SourceMapping> returnValue = null;

            // The argument mapping itself is not checked; a null mapping with a non-empty list
            // throws inside the predicate.
            if (staticResourceMapper != null && staticResourceMapper.SourceMappings != null)
            {
                // Search for all name hits
                returnValue = staticResourceMapper.SourceMappings.FindAll(
                    target =>

                    // Names must match
                        (target.StartID == mapping.StartID) && 
                        (target.StartName == mapping.StartName) &&
                        (target.StartNameSpace == mapping.StartNameSpace) && 
                        (target.ResourceType == mapping.ResourceType) &&

                        // If we need a non-empty end name...
                        (!isNonEmptyEndNameRequiredForMatch || !string.IsNullOrEmpty(target.EndName)));
            }

            // This may be null
            return returnValue;
        }

        /// <summary>
        /// Gets the Quantity Mapping entries from the supplied Static Resource Mapper Pair
        /// that match the source name defined in the supplied Quantity Mapping entry.
        /// Returns a copy of each match.
        /// </summary>
        /// <param name="staticResourceMapper">
        /// The Static Resource Mapper Pair containing quantity mappings to search through.
        /// </param>
        /// <param name="mapping">
        /// The Quantity Mapping containing information to search with.
        /// </param>
        /// <param name="isNonEmptyEndNameRequiredForMatch">
        /// A flag to indicate whether or not a non-empty MAPPED_END_NAME is required for entries to match.
        /// </param>
        /// <param name="foundAtLeastOneMatch">
        /// A value indicating that at least one matching entry was found.
        /// </param>
        /// <returns>
        /// A clone of the quantity mapping from the supplied Quantity Mapping array with a matching name if found.
        /// </returns>
        public static List<QuantityMapping> GetMatchingQuantityMappingEntries(StaticResourceMapper staticResourceMapper, QuantityMapping mapping, bool isNonEmptyEndNameRequiredForMatch, out bool foundAtLeastOneMatch)
        {
            foundAtLeastOneMatch = false;

            // A non-null list is always returned, empty when nothing matches or there is nothing
            // to search.
            var returnValue = new List<QuantityMapping>();
            if (staticResourceMapper != null && staticResourceMapper.QuantityMappings != null)
            {
                // Safe to use Count because the overload returns null only when the guard above
                // already failed.
                var matchingEntries = GetMatchingQuantityMappingEntries(staticResourceMapper, mapping, isNonEmptyEndNameRequiredForMatch);

                if (matchingEntries.Count > 0)
                {
                    foreach (var matchingEntry in matchingEntries)
                    {
                        if (matchingEntry == null)
                        {
                            continue;
                        }

                        // Clones keep callers from changing the mapper's own entries.
                        returnValue.Add(matchingEntry.Clone());
                        foundAtLeastOneMatch = true;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the Quantity Mapping entries from the supplied Quantity Mapping Pair
        /// that match the source name defined in the supplied Quantity Mapping entry.
        /// </summary>
        /// <param name="staticResourceMapper">
        /// The Static Resource Mapper Pair containing quantity mappings to search through.
        /// </param>
        /// <param name="mapping">
        /// The Quantity Mapping containing information to search with.
        /// </param>
        /// <param name="isNonEmptyEndNameRequiredForMatch">
        /// A flag to indicate whether or not a non-empty MAPPED_END_NAME is required for entries to match.
        /// </param>
        /// <returns>
        /// The matching Quantity Mapping entries, or null if there were no quantity mappings to search.
        /// </returns>
        public static List<QuantityMapping> GetMatchingQuantityMappingEntries(StaticResourceMapper staticResourceMapper, QuantityMapping mapping, bool isNonEmptyEndNameRequiredForMatch)
        {
            // Returns null, not an empty list, when there is nothing to search.
            List<QuantityMapping> returnValue = null;

            if (staticResourceMapper != null && staticResourceMapper.QuantityMappings != null)
            {
                // Search for all name hits
                returnValue = staticResourceMapper.QuantityMappings.FindAll(
                    target =>

                    // Names must match
                        (target.StartID == mapping.StartID) && 
                        (target.StartName == mapping.StartName) &&
                        (target.StartNameSpace == mapping.StartNameSpace) && 
                        (target.ResourceType == mapping.ResourceType) &&

                        // If we need a non-empty end name...
                        (!isNonEmptyEndNameRequiredForMatch || !string.IsNullOrEmpty(target.EndName)));
            }

            // This may be null
            return returnValue;
        }
    }

    /// <summary>
    /// Wraps a pair of position counters, an old one and a new one.
    /// </summary>
    public class PositionCounterConversionMetadata
    {
        /// <summary>
        /// Gets or sets the old position counter.
        /// </summary>
        public PositionCounter OldPositionCounter { get; set; }
        
        /// <summary>
        /// Gets or sets the new position counter.
        /// </summary>
        public PositionCounter NewPositionCounter { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionCounterConversionMetadata"/> class.
        /// </summary>
        /// <param name="oldPositionCounter">
        /// The old position counter.
        /// </param>
        /// <param name="newPositionCounter">
        /// The new position counter.
        /// </param>
        public PositionCounterConversionMetadata(PositionCounter oldPositionCounter, PositionCounter newPositionCounter)
        {
            this.OldPositionCounter = oldPositionCounter;
            this.NewPositionCounter = newPositionCounter;
        }
    }
}
