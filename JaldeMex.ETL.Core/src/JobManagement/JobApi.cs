/*
 * Edits and queries one loaded Job, passed to the constructor, through its resource mapper, and
 * works only when that mapper is a StaticResourceMapper. Source/quantity rows pair one
 * SourceMapping with a list of QuantityMappings, and there are standalone SourceMappings and
 * QuantityMappings lists; update and delete requests go through ManageSourceQuantityMapping into
 * the RunUpdate and RunDelete routines. Those routines can also touch downstream rows whose names
 * come from an IDownstreamMappingNameGenerator. Three dictionary caches, keyed by a DataResource
 * fully qualified name, remember rows this instance has added or renamed, so a repeated call finds
 * the same row. Static helpers build job file paths of the form Jobs/JOB_name.xml beside the
 * executing assembly and save jobs, and a position counter section reads the job's PositionManager
 * through a lazily refreshed dictionary.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic; 
using System.CodeDom.Compiler; 
using System.Xml.Schema; 
using System.Xml.Serialization;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.FileUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core.JobManagement
{
    public class JobApi
    {
        /// <summary>
        /// SaveJob fills the {0} placeholder with the full path of the job file that already
        /// exists.
        /// </summary>
        private const string ErrorMessageFormat_SaveJobOperationFailed_FileAlreadyExists = "The job could not be saved. A job file with the following name already exists, and the caller has specified that overwrite is not allowed: {0}";
        /// <summary>
        /// JOB_FOLDER_NAME, JOB_PREFIX and JOB_EXTENSION together give paths like
        /// Jobs/JOB_Daily.xml for a job named Daily. GetJobNameFromFileName strips the same prefix
        /// and extension, so changing either one stops existing files from being read back.
        /// </summary>
        private const string JOB_FOLDER_NAME = "Jobs";
        private const string JOB_PREFIX = "JOB_";
        private const string JOB_EXTENSION = ".xml";

        #region API Methods For Modifying Source Quantity Mappings

        /// <summary>
        /// This method updates the source's EndName and the quantity's EndName inside of the mapping.
        /// </summary>
        /// <param name="originalSourceNamespace">The original source namespace identifier of the mapping to update (e.g. b1856d63-8dfb-4cb0-a8f5-89d0e932b8a1)</param>
        /// <param name="originalSourceName">The original source entity to update (e.g. CP6.PM8000.Load_Eff)</param>
        /// <param name="newSourceEndName">The new source end name to use (e.g. Efficiency.PM8000.CP6)</param>
        /// <param name="originalQuantityNamespace">The original quantity namespace identifier of the mapping to update (e.g. 51d07408-9d58-4e8d-9b36-546e607c389c)</param>
        /// <param name="originalQuantityName">The original quantity entity to update (e.g. DES34_1.Temp)</param>
        /// <param name="newQuantityEndName">The new quantity end name to use (e.g. DES34_42.Temperature)</param>
        public void UpdateSourceQuantityMappingEndNames(string originalSourceNamespace, string originalSourceName, string newSourceEndName, string originalQuantityNamespace, string originalQuantityName, string newQuantityEndName, bool updateDownstreamMappingNames, IDownstreamMappingNameGenerator downstreamNameGenerator, bool isCreateMappingsEnabled, string sourceId, string quantityId, string quantityType, string quantityNamespace, string timeZoneName, string sourceType)
        {
            // The full overload takes both original quantity values before the two new end names,
            // so the arguments are reordered here relative to this method's own parameter list;
            // keep the two lists in step if either changes.
            ManageSourceQuantityMapping(originalSourceNamespace, originalSourceName, originalQuantityNamespace, originalQuantityName, newSourceEndName, newQuantityEndName, ResourceMappingOperation.Update, updateDownstreamMappingNames, downstreamNameGenerator, isCreateMappingsEnabled, sourceId, quantityId, quantityType, quantityNamespace, timeZoneName, sourceType);
        }

        /// <summary>
        /// Adds a quantity to every source/quantity row whose source StartName equals
        /// parameters.SourceName, or creates a new row when none has that name. Namespace, id and
        /// type are not compared, so two rows with the same source start name in different
        /// namespaces both receive the quantity.
        /// </summary>
        public void AddSourceQuantityMappingEntry(AddSourceQuantityMappingEntryParameters parameters)
        {
            // Returns without a change when the mapper is not static or either name is null or
            // empty.
            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if ((staticResourceMapper == null) || 
                string.IsNullOrEmpty(parameters.SourceName) || 
                string.IsNullOrEmpty(parameters.QuantityName)) 
            {
                return;
            }

            // FindAll returns a new list holding the matching rows themselves, so edits to sqm
            // below change the mapper's rows.
            List<SourceQuantityMapping> sqmCandidates = staticResourceMapper.SourceQuantityMappings.FindAll(
                delegate(SourceQuantityMapping target)
                {
                    return (target.Source.StartName == parameters.SourceName);
                });

            // With no row for this source start name, a new row is built whose only quantity comes
            // from the same parameters.
            if (sqmCandidates.Count == 0)
            {
                // Create a new row for this source/quantity combination
                SourceMapping sqMapping = new SourceMapping();
                sqMapping.StartName = parameters.SourceName;
                sqMapping.StartNameSpace = parameters.SourceNamespace;
                sqMapping.StartID = parameters.SourceId;
                sqMapping.ResourceType = parameters.SourceType;
                sqMapping.Timezone = parameters.TimeZone;
                sqMapping.EndName = parameters.SourceEndName;

                List<QuantityMapping> quantityMappings = new List<QuantityMapping>();
                QuantityMapping qMapping = CreateNewQuantityMappingEntry(parameters);
                quantityMappings.Add(qMapping);
                
                SourceQuantityMapping sqm = new SourceQuantityMapping(sqMapping, quantityMappings);
                staticResourceMapper.SourceQuantityMappings.Add(sqm);
            }
            else
            {
                // The flag is reset for each row, so every candidate row decides on its own
                // whether it already holds the quantity.
                bool isQuantityFoundInExistingMappings = false;
                // Source mapping already exists for this source.  Add a quantity mapping entry if it will not be a duplicate
                foreach (SourceQuantityMapping sqm in sqmCandidates)
                {
                    // A row with a null quantity list gets an empty one, so the Add below can
                    // append to it and the row now stores that list.
                    if (sqm.Quantities == null) { sqm.Quantities = new List<QuantityMapping>(); }
                    isQuantityFoundInExistingMappings = false;
                    foreach (QuantityMapping qm in sqm.Quantities)
                    {
                        // Duplicates are judged by quantity StartName alone, and the loop has no
                        // break, but the outcome is the same once any match sets the flag.
                        if (qm.StartName == parameters.QuantityName)
                        {
                            isQuantityFoundInExistingMappings = true;
                        }
                    }
                    // Example: rows A and B both have source start name S; A already has quantity
                    // Q and B does not, so only B gets a new Q entry.
                    if (!isQuantityFoundInExistingMappings)
                    {
                        QuantityMapping qMapping = CreateNewQuantityMappingEntry(parameters);
                        sqm.Quantities.Add(qMapping);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the quantity entry from the parameter object, with a fixed ScalingFactor of 1.0,
        /// as CreateQuantityMapping also sets.
        /// </summary>
        private static QuantityMapping CreateNewQuantityMappingEntry(AddSourceQuantityMappingEntryParameters parameters)
        {
            QuantityMapping qMapping = new QuantityMapping();
            qMapping.StartName = parameters.QuantityName;
            qMapping.StartID = parameters.QuantityId;
            qMapping.ResourceType = parameters.QuantityType;
            qMapping.StartNameSpace = parameters.QuantityNamespace;
            qMapping.ScalingFactor = 1.0;
            qMapping.EndName = parameters.QuantityEndName;
            return qMapping;
        }


        /// <summary>
        /// Finds the end names stored for one exact source and quantity pair. All four source
        /// fields and all four quantity fields must be equal. When no pair matches, both outputs
        /// stay empty strings.
        /// </summary>
        public void GetSourceQuantityMappingEndNames(GetSourceQuantityMappingEndNamesParameters parameters, 
            out string sourceEndName, out string quantityEndName)
        {
            // Both outputs are set before any early return, as C# requires of out parameters, so
            // every exit gives the caller empty strings at least.
            sourceEndName = string.Empty;
            quantityEndName = string.Empty;

            if ((m_LoadedJob == null) || 
                (m_LoadedJob.ResourceMapper == null) || 
                (parameters == null))
            {
                return;
            }

            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if ((staticResourceMapper == null) || (staticResourceMapper.SourceQuantityMappings == null))
            {
                return;
            }

            List<SourceQuantityMapping> sqmCandidates = staticResourceMapper.SourceQuantityMappings.FindAll(
                delegate(SourceQuantityMapping target)
                {
                    // Rows with a null Source or Quantities are filtered out here, which lets the
                    // loop below read sqm.Source and sqm.Quantities without checking them again.
                    return ((target.Source != null) && (target.Quantities != null)) &&
                        (target.Source.StartName == parameters.SourceName) &&
                        (target.Source.StartID == parameters.SourceId) &&
                        (target.Source.StartNameSpace == parameters.SourceNamespace) &&
                        (target.Source.ResourceType == parameters.SourceType);
                });

            if (sqmCandidates.Count > 0)
            {
                foreach (SourceQuantityMapping sqm in sqmCandidates)
                {
                    if (sqm == null) { continue; }

                    List<QuantityMapping> quantityCandidates = sqm.Quantities.FindAll(
                        delegate(QuantityMapping target)
                        {
                            return (target != null) &&
                                (target.StartID == parameters.QuantityId) &&
                                (target.StartName == parameters.QuantityName) &&
                                (target.StartNameSpace == parameters.QuantityNamespace) &&
                                (target.ResourceType == parameters.QuantityType);
                        });

                    // Within one row only the first matching quantity is used.
                    if ((quantityCandidates.Count > 0) && (quantityCandidates[0] != null))
                    {
                        // There is no break, so when several rows match, the last matching row's
                        // end names are the ones returned.
                        sourceEndName = sqm.Source.EndName;
                        quantityEndName = quantityCandidates[0].EndName;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the standalone SourceMappings list by id, namespace and type, not by name, and
        /// reports the first non-null match through the out values. Returns true only when a match
        /// was found; every out value is an empty string otherwise.
        /// </summary>
        public bool GetSourceMappingWorkingAreaContent(GetSourceQuantityMappingEndNamesParameters parameters, 
            bool isUseReplacementMappingContentOnMatchEnabled,
            out string sourceStartId, out string sourceStartName, out string sourceStartNamespace, 
            out string sourceType, out string sourceEndName)
        {
            bool isMatchFound = false;

            sourceStartId = string.Empty;
            sourceStartName = string.Empty;
            sourceStartNamespace = string.Empty;
            sourceType = string.Empty;
            sourceEndName = string.Empty;

            if ((m_LoadedJob == null) ||
                (m_LoadedJob.ResourceMapper == null) ||
                (parameters == null))
            {
                return false; 
            }

            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if ((staticResourceMapper == null) || (staticResourceMapper.SourceMappings == null))
            {
                return false; 
            }

            // StartName is not part of the match, so mappings that differ only by name are treated
            // as the same source.
            List<SourceMapping> sourceMappingCandidates = staticResourceMapper.SourceMappings.FindAll(
                delegate(SourceMapping target)
                {
                    return (target.StartID == parameters.SourceId) &&
                        (target.StartNameSpace == parameters.SourceNamespace) &&
                        (target.ResourceType == parameters.SourceType);
                });

            if (sourceMappingCandidates.Count > 0)
            {
                foreach (SourceMapping sqm in sourceMappingCandidates)
                {
                    if (sqm == null) { continue; }

                    // The replacement start values are used only when the flag is set and
                    // ReplacementMappingInformation is non-null; the end name still comes from the
                    // matched mapping in both branches.
                    if (isUseReplacementMappingContentOnMatchEnabled &&
                        (parameters.ReplacementMappingInformation != null))
                    {
                        sourceStartId = parameters.ReplacementMappingInformation.SourceId;
                        sourceStartName = parameters.ReplacementMappingInformation.SourceName;
                        sourceStartNamespace = parameters.ReplacementMappingInformation.SourceNamespace;
                        sourceType = parameters.ReplacementMappingInformation.SourceType;
                        sourceEndName = sqm.EndName;
                    }
                    else
                    {
                        sourceStartId = sqm.StartID;
                        sourceStartName = sqm.StartName;
                        sourceStartNamespace = sqm.StartNameSpace;
                        sourceType = sqm.ResourceType;
                        sourceEndName = sqm.EndName;
                    }
                    // The first match wins because of the break, unlike
                    // GetSourceQuantityMappingEndNames, where the last match wins.
                    isMatchFound = true;
                    break;
                }
            }

            return isMatchFound; 
        }

        /// <summary>
        /// Maps the fully qualified name built from the original lookup values to the SourceMapping
        /// that AddSourceMappingEntryToWorkingArea created for them. Nothing in this class clears
        /// it, so entries last for the lifetime of the JobApi instance.
        /// </summary>
        private Dictionary<string, SourceMapping> _workingAreaNewSourcesCache = new Dictionary<string, SourceMapping>();

        /// <summary>
        /// Adds a standalone SourceMapping when nothing matches the lookup values. The cache key
        /// and the search use the original name and the ValueToMatch fields, while the new row
        /// takes NewSourceStartName and the NewValue fields.
        /// </summary>
        public void AddSourceMappingEntryToWorkingArea(AddOrUpdateSourceMappingParameters parameters)
        {
            StaticResourceMapper srm = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if (srm == null)
            {
                return;
            }

            List<SourceMapping> results = new List<SourceMapping>();
            // Recreates the cache if it is null, so the ContainsKey calls below have a dictionary
            // to work on.
            if (_workingAreaNewSourcesCache == null)
            {
                _workingAreaNewSourcesCache = new Dictionary<string, SourceMapping>();
            }
            // The key describes the source being looked up, not the row that may be created. For
            // example, renaming S to T gives a key built from S and the match values.
            DataResource newDRSource = new DataResource(parameters.OriginalSourceStartName, parameters.SourceNamespaceOptions.ValueToMatch, 
                parameters.SourceIdOptions.ValueToMatch, parameters.SourceTypeOptions.ValueToMatch);

            string key = newDRSource.GetFullyQualifiedName();
            // A cache hit puts the previously created row into results, so results.Count is 1 and
            // nothing more is added for this key.
            if (_workingAreaNewSourcesCache.ContainsKey(key))
            {
                results.Add(_workingAreaNewSourcesCache[key]);
            }
            else
            {
                // StartName must equal the original name; namespace, id and type are compared only
                // when their IsMatchRequiredDuringLookup is true. Example: with the namespace flag
                // off, a mapping named S in any namespace counts as a match.
                results = srm.SourceMappings.FindAll(delegate(SourceMapping target)
                {
                    return ((target.StartName == parameters.OriginalSourceStartName) &&
                        ((!parameters.SourceNamespaceOptions.IsMatchRequiredDuringLookup) || (target.StartNameSpace == parameters.SourceNamespaceOptions.ValueToMatch)) &&
                        ((!parameters.SourceIdOptions.IsMatchRequiredDuringLookup) || (target.StartID == parameters.SourceIdOptions.ValueToMatch)) &&
                        ((!parameters.SourceTypeOptions.IsMatchRequiredDuringLookup) || (target.ResourceType == parameters.SourceTypeOptions.ValueToMatch)));
                });
            }

            // Only when nothing matched is a new mapping built, with the new values and the
            // caller's default time zone.
            if (results.Count == 0)
            {
                SourceMapping sqMapping = new SourceMapping();
                sqMapping.StartID = parameters.SourceIdOptions.NewValue;
                sqMapping.StartName = parameters.NewSourceStartName;
                sqMapping.EndName = parameters.SourceEndName;
                sqMapping.ResourceType = parameters.SourceTypeOptions.NewValue;
                sqMapping.StartNameSpace = parameters.SourceNamespaceOptions.NewValue;
                sqMapping.Timezone = parameters.DefaultTimeZoneName;

                // Adding both the row and its cache entry lets a later call with the same original
                // values stop at the cache lookup instead of searching the list again.
                if (!_workingAreaNewSourcesCache.ContainsKey(key))
                {
                    srm.SourceMappings.Add(sqMapping);
                    _workingAreaNewSourcesCache.Add(key, sqMapping);
                }
            }
        }


        /// <summary>
        /// Does the same as GetSourceMappingWorkingAreaContent over the standalone QuantityMappings
        /// list: it matches on id, namespace and type, lets the first non-null match win, and can
        /// swap in the replacement start values.
        /// </summary>
        public bool GetQuantityMappingWorkingAreaContent(GetSourceQuantityMappingEndNamesParameters parameters, 
            bool isUseReplacementMappingContentOnMatchEnabled,
            out string quantityStartId, out string quantityStartName, out string quantityStartNamespace, 
            out string quantityType, out string quantityEndName)
        {
            bool isMatchFound = false;

            quantityStartId = string.Empty;
            quantityStartName = string.Empty;
            quantityStartNamespace = string.Empty;
            quantityType = string.Empty;
            quantityEndName = string.Empty;

            if ((m_LoadedJob == null) ||
                (m_LoadedJob.ResourceMapper == null) ||
                (parameters == null))
            {
                return false; 
            }

            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if ((staticResourceMapper == null) || (staticResourceMapper.QuantityMappings == null))
            {
                return false; 
            }

            // As with sources, StartName is not compared, so quantities that differ only by name
            // count as the same entry.
            List<QuantityMapping> quantityMappingCandidates = staticResourceMapper.QuantityMappings.FindAll(
                delegate(QuantityMapping target)
                {
                    return (target.StartID == parameters.QuantityId) &&
                        (target.StartNameSpace == parameters.QuantityNamespace) &&
                        (target.ResourceType == parameters.QuantityType);
                });

            if (quantityMappingCandidates.Count > 0)
            {
                foreach (QuantityMapping qm in quantityMappingCandidates)
                {
                    if (qm == null) { continue; }

                    // The replacement values need both the flag and a non-null
                    // ReplacementMappingInformation; quantityEndName comes from the stored mapping
                    // either way.
                    if (isUseReplacementMappingContentOnMatchEnabled &&
                        (parameters.ReplacementMappingInformation != null))
                    {
                        quantityStartId = parameters.ReplacementMappingInformation.QuantityId;
                        quantityStartName = parameters.ReplacementMappingInformation.QuantityName;
                        quantityStartNamespace = parameters.ReplacementMappingInformation.QuantityNamespace;
                        quantityType = parameters.ReplacementMappingInformation.QuantityType;
                        quantityEndName = qm.EndName;
                    }
                    else
                    {
                        quantityStartId = qm.StartID;
                        quantityStartName = qm.StartName;
                        quantityStartNamespace = qm.StartNameSpace;
                        quantityType = qm.ResourceType;
                        quantityEndName = qm.EndName;
                    }
                    isMatchFound = true;
                    break;
                }
            }

            return isMatchFound; 
        }

        /// <summary>
        /// Maps the fully qualified name of a quantity to the QuantityMapping that
        /// AddQuantityMappingEntryToWorkingArea created for it, for the life of this instance.
        /// </summary>
        private Dictionary<string, QuantityMapping> _workingAreaNewQuantitiesCache = new Dictionary<string, QuantityMapping>();

        /// <summary>
        /// Adds a standalone QuantityMapping unless one with the same name, namespace, id and type
        /// exists or was created earlier. Unlike the source version, every field is required in the
        /// match, and the new row reuses the same values it was matched on.
        /// </summary>
        public void AddQuantityMappingEntryToWorkingArea(AddQuantityMappingWorkingAreaEntryParameters parameters)
        {
            StaticResourceMapper srm = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if (srm == null)
            {
                return;
            }

            List<QuantityMapping> results = new List<QuantityMapping>();
            if (_workingAreaNewQuantitiesCache == null)
            {
                _workingAreaNewQuantitiesCache = new Dictionary<string, QuantityMapping>();
            }
            // The key is built from the same four values used for the match and for the new row,
            // so a second call with identical parameters hits the cache.
            DataResource newDRQuantity = new DataResource(parameters.QuantityStartName, 
                parameters.QuantityStartNamespace, 
                parameters.QuantityStartId, 
                parameters.QuantityType);

            string key = newDRQuantity.GetFullyQualifiedName();
            if (_workingAreaNewQuantitiesCache.ContainsKey(key))
            {
                results.Add(_workingAreaNewQuantitiesCache[key]);
            }
            else
            {
                results = srm.QuantityMappings.FindAll(delegate(QuantityMapping target)
                {
                    return ((target.StartName == parameters.QuantityStartName) &&
                        (target.StartNameSpace == parameters.QuantityStartNamespace) &&
                        (target.StartID == parameters.QuantityStartId) &&
                        (target.ResourceType == parameters.QuantityType));
                });
            }

            // Only a miss in both the cache and the list leads to a new entry.
            if (results.Count == 0)
            {
                QuantityMapping qMapping = new QuantityMapping();
                qMapping.StartID = parameters.QuantityStartId;
                qMapping.StartName = parameters.QuantityStartName;
                qMapping.EndName = parameters.QuantityEndName;
                qMapping.ResourceType = parameters.QuantityType;
                qMapping.StartNameSpace = parameters.QuantityStartNamespace;

                // The entry and its cache record are added together, so the list and the cache
                // stay in step for keys this method creates.
                if (!_workingAreaNewQuantitiesCache.ContainsKey(key))
                {
                    srm.QuantityMappings.Add(qMapping);
                    _workingAreaNewQuantitiesCache.Add(key, qMapping);
                }
            }
        }


        /// <summary>
        /// Returns an empty string when there is no job or mapper, or when the mapper is not
        /// static; otherwise it returns the mapper's DefaultTimezone as stored, which may itself be
        /// null.
        /// </summary>
        public string GetDefaultTimeZone()
        {
            string results = string.Empty;
            if (m_LoadedJob != null && m_LoadedJob.ResourceMapper != null)
            {
                StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
                if (staticResourceMapper != null)
                {
                    results = staticResourceMapper.DefaultTimezone;
                }
            }
            return results;
        }

        /// <summary>
        /// Returns the quantities of the first source/quantity row whose source namespace, id, name
        /// and type all equal those of sourceMapping. When nothing matches, or the input is null,
        /// it returns a new empty list.
        /// </summary>
        public List<QuantityMapping> LookupAssociatedQuantityMappings(SourceMapping sourceMapping)
        {
            List<QuantityMapping> results = new List<QuantityMapping>();
            if (m_LoadedJob != null && m_LoadedJob.ResourceMapper != null && sourceMapping != null)
            {
                StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
                if (staticResourceMapper != null)
                {
                    List<SourceQuantityMapping> sqMappingsCandidates = staticResourceMapper.SourceQuantityMappings.FindAll(
                        delegate(SourceQuantityMapping target)
                        {
                            return target != null &&
                            (target.Source.StartNameSpace == sourceMapping.StartNameSpace &&
                            target.Source.StartID == sourceMapping.StartID &&
                            target.Source.StartName == sourceMapping.StartName && 
                            target.Source.ResourceType == sourceMapping.ResourceType);
                        });
                    if (sqMappingsCandidates.Count > 0)
                    {
                        // This is the row's own Quantities reference, not a copy, so a caller that
                        // changes the returned list changes that row; it is null if the row's list
                        // is null.
                        results = sqMappingsCandidates[0].Quantities;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Maps the fully qualified name of the original lookup values to the source/quantity row
        /// that AddOrUpdateSourceQuantityMappingEntry last renamed or created for them.
        /// </summary>
        private Dictionary<string, SourceQuantityMapping> _officialMappingsNewSourcesCache = new Dictionary<string, SourceQuantityMapping>();

        /// <summary>
        /// Renames the source side of every row matching the lookup and appends quantities to it,
        /// or creates a new row when none matches. The result holds one metadata entry per row
        /// renamed or created, carrying the row, its quantity count before the change, and whether
        /// it is new; it is empty when the mapper is not static.
        /// </summary>
        public List<SourceQuantityMappingEntryConversionMetadata> AddOrUpdateSourceQuantityMappingEntry(AddOrUpdateSourceMappingParameters parameters)
        {            
            List<SourceQuantityMappingEntryConversionMetadata> results = new List<SourceQuantityMappingEntryConversionMetadata>();

            StaticResourceMapper srm = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if (srm == null)
            {
                return results;
            }

            List<SourceQuantityMapping> sqmCandidates = new List<SourceQuantityMapping>();
            if (_officialMappingsNewSourcesCache == null)
            {
                _officialMappingsNewSourcesCache = new Dictionary<string, SourceQuantityMapping>();
            }

            DataResource newDRSource = new DataResource(parameters.OriginalSourceStartName, 
                parameters.SourceNamespaceOptions.ValueToMatch,
                parameters.SourceIdOptions.ValueToMatch,
                parameters.SourceTypeOptions.ValueToMatch);

            string key = newDRSource.GetFullyQualifiedName();

            // On a cache hit the row was already renamed by an earlier call, so the rename and
            // metadata steps are skipped and only quantities are appended. Example: two calls with
            // the same original values: the first renames and reports the row, the second only
            // adds quantities.
            bool isDuplicateCheckNeeded = true;
            if (_officialMappingsNewSourcesCache.ContainsKey(key))
            {
                sqmCandidates.Add(_officialMappingsNewSourcesCache[key]);
                isDuplicateCheckNeeded = false;
            }
            else
            {
                // Uses the same matching scheme as the working area: StartName is required, and
                // the other three fields only when their IsMatchRequiredDuringLookup flag is set.
                sqmCandidates = srm.SourceQuantityMappings.FindAll(
                    delegate(SourceQuantityMapping target)
                    {
                        return ((target.Source.StartName == parameters.OriginalSourceStartName) &&
                            ((!parameters.SourceNamespaceOptions.IsMatchRequiredDuringLookup) || (target.Source.StartNameSpace == parameters.SourceNamespaceOptions.ValueToMatch)) &&
                            ((!parameters.SourceIdOptions.IsMatchRequiredDuringLookup) || (target.Source.StartID == parameters.SourceIdOptions.ValueToMatch)) &&
                            ((!parameters.SourceTypeOptions.IsMatchRequiredDuringLookup) || (target.Source.ResourceType == parameters.SourceTypeOptions.ValueToMatch)));
                    });
            }

            if (sqmCandidates.Count > 0)
            {
                foreach (SourceQuantityMapping sqm in sqmCandidates)
                {
                    // Rows without a Source or quantity list are skipped, and they produce no
                    // metadata.
                    if ((sqm == null) || (sqm.Source == null) || (sqm.Quantities == null)) { continue; }

                    // Update the existing mapping
                    if (isDuplicateCheckNeeded)
                    {
                        // Add metadata about the conversion that occurred for this mapping
                        int origQuantityCount = sqm.Quantities.Count;

                        // StartName is always replaced, but namespace, id and type change only
                        // when their UpdateValueAfterSuccesfulMatch flag is set.
                        sqm.Source.StartName = parameters.NewSourceStartName;
                        if (parameters.SourceNamespaceOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.StartNameSpace = parameters.SourceNamespaceOptions.NewValue; }
                        if (parameters.SourceIdOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.StartID = parameters.SourceIdOptions.NewValue; }
                        if (parameters.SourceTypeOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.ResourceType = parameters.SourceTypeOptions.NewValue; }

                        results.Add(new SourceQuantityMappingEntryConversionMetadata(sqm, origQuantityCount, false));
                    }
                    // The quantity lookup receives sqm.Source after the rename above, so a copy
                    // from another job searches by the renamed values, whereas the create branch
                    // searches by the original values.
                    List<QuantityMapping> quantityMappingsToAdd = GetQuantityMappingEntriesToAdd(parameters, sqm.Source);
                    // AddRange does not check for quantities already in the row, so repeated calls
                    // can add the same quantity more than once.
                    sqm.Quantities.AddRange(quantityMappingsToAdd);
                    // When several rows match, the key ends up pointing at the last row processed.
                    _officialMappingsNewSourcesCache[key] = sqm;                    
                }
            }
            else
            {
                // The new row takes the new values and the default time zone;
                // originalSourceMapping holds only the match values, for the quantity lookup and
                // the key.
                SourceMapping sqMapping = new SourceMapping();
                sqMapping.StartID = parameters.SourceIdOptions.NewValue;
                sqMapping.StartName = parameters.NewSourceStartName;
                sqMapping.EndName = parameters.SourceEndName;
                sqMapping.ResourceType = parameters.SourceTypeOptions.NewValue;
                sqMapping.StartNameSpace = parameters.SourceNamespaceOptions.NewValue;
                sqMapping.Timezone = parameters.DefaultTimeZoneName;

                SourceMapping originalSourceMapping = new SourceMapping();
                originalSourceMapping.StartID = parameters.SourceIdOptions.ValueToMatch;
                originalSourceMapping.StartName = parameters.OriginalSourceStartName;
                originalSourceMapping.ResourceType = parameters.SourceTypeOptions.ValueToMatch;
                originalSourceMapping.StartNameSpace = parameters.SourceNamespaceOptions.ValueToMatch;

                List<QuantityMapping> quantityMappingsToAdd = GetQuantityMappingEntriesToAdd(parameters, originalSourceMapping);

                // Double-check for a duplicate before adding a new entry
                newDRSource = new DataResource(originalSourceMapping.StartName, 
                    originalSourceMapping.StartNameSpace, 
                    originalSourceMapping.StartID, 
                    originalSourceMapping.ResourceType);
                key = newDRSource.GetFullyQualifiedName();
                // The new row, its cache entry and its metadata are added only when the key is not
                // yet cached.
                if (!_officialMappingsNewSourcesCache.ContainsKey(key))
                {
                    SourceQuantityMapping newSQM = new SourceQuantityMapping(sqMapping, quantityMappingsToAdd);
                    srm.SourceQuantityMappings.Add(newSQM);
                    _officialMappingsNewSourcesCache.Add(key, newSQM);

                    // A new row is reported with an original quantity count of 0 and the new-row
                    // flag set to true.
                    results.Add(new SourceQuantityMappingEntryConversionMetadata(newSQM, 0, true));
                    sqmCandidates.Add(newSQM);
                }
            }

            return results;
        }

        /// <summary>
        /// A helper method for getting quantity mappings
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="originalSourceMapping"></param>
        /// <returns>The list of quantity mappings that should be added to the job</returns>
        private List<QuantityMapping> GetQuantityMappingEntriesToAdd(AddOrUpdateSourceMappingParameters parameters, 
            SourceMapping originalSourceMapping)
        {
            // Copying from another job takes precedence over creating new quantities. When
            // QuantityMappingOptions is null or neither option is enabled with its input present,
            // an empty list is returned.
            List<QuantityMapping> quantityMappingsToAdd = new List<QuantityMapping>();

            if (parameters.QuantityMappingOptions != null &&
                parameters.QuantityMappingOptions.IsCopyFromExistingJobEnabled &&
                parameters.QuantityMappingOptions.JobApiForQuantityMappingLookup != null)
            {
                // The list comes from the other JobApi's LookupAssociatedQuantityMappings and is
                // that job row's own list, so the QuantityMapping objects end up shared between
                // the two jobs.
                quantityMappingsToAdd = parameters.QuantityMappingOptions.JobApiForQuantityMappingLookup.LookupAssociatedQuantityMappings(originalSourceMapping);
            }
            else if (parameters.QuantityMappingOptions != null &&
                parameters.QuantityMappingOptions.IsCreateNewEnabled &&
                parameters.QuantityMappingOptions.NewQuantitiesToCreate != null)
            {
                // The caller's NewQuantitiesToCreate list is returned as is, and its entries are
                // then added to the target row.
                quantityMappingsToAdd = parameters.QuantityMappingOptions.NewQuantitiesToCreate;
            }

            return quantityMappingsToAdd;
        }

        /// <summary>
        /// Updates a source mapping that exists.
        /// </summary>
        /// <param name="parameters">The method parameters that define what source and target fields need to be updated</param>
        /// <returns>A list of preexisting SourceQuantityMapping objects that should be updated if record fields did not have to be renamed when doing the job update operation</returns>
        public List<SourceQuantityMapping> UpdateSourceMappingEntries(AddOrUpdateSourceMappingParameters parameters)
        {
            // Returns null when the mapper is not static, which callers must tell apart from an
            // empty list meaning no match.
            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if (staticResourceMapper == null)
            {
                return null;
            }

            // Uses the same match rule as AddOrUpdateSourceQuantityMappingEntry, but with no
            // cache, no quantity changes and no metadata.
            List<SourceQuantityMapping> sqmCandidates = staticResourceMapper.SourceQuantityMappings.FindAll(
                delegate(SourceQuantityMapping target)
                {
                    return ((target.Source.StartName == parameters.OriginalSourceStartName) &&
                        ((!parameters.SourceNamespaceOptions.IsMatchRequiredDuringLookup) || (target.Source.StartNameSpace == parameters.SourceNamespaceOptions.ValueToMatch)) &&
                        ((!parameters.SourceIdOptions.IsMatchRequiredDuringLookup) || (target.Source.StartID == parameters.SourceIdOptions.ValueToMatch)) &&
                        ((!parameters.SourceTypeOptions.IsMatchRequiredDuringLookup) || (target.Source.ResourceType == parameters.SourceTypeOptions.ValueToMatch)));
                });

            if (sqmCandidates.Count > 0)
            {
                foreach (SourceQuantityMapping sqm in sqmCandidates)
                {
                    // Rows skipped here for a null Source or Quantities are still included in the
                    // returned list.
                    if ((sqm == null) || (sqm.Source == null) || (sqm.Quantities == null)) { continue; }
                    
                    // Update the existing mapping
                    sqm.Source.StartName = parameters.NewSourceStartName;
                    // StartName is always set, while namespace, id and type each follow their own
                    // UpdateValueAfterSuccesfulMatch flag.
                    if (parameters.SourceNamespaceOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.StartNameSpace = parameters.SourceNamespaceOptions.NewValue; }
                    if (parameters.SourceIdOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.StartID = parameters.SourceIdOptions.NewValue; }
                    if (parameters.SourceTypeOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.ResourceType = parameters.SourceTypeOptions.NewValue; }
                }
            }

            // The returned list holds the mapper's own row objects, already updated.
            return sqmCandidates;
        }

        /// <summary>
        /// Updates a quantity mapping.
        /// </summary>
        /// <param name="parameters">The method parameters that define what source and target fields need to be updated</param>
        public void UpdateQuantityMappingStartNameAndId(UpdateQuantityMappingParameters parameters)
        {
            // Updates the source side of rows, matched exactly by source namespace and name plus
            // optional id and type checks. The quantities inside those rows are left unchanged,
            // and the source namespace is never rewritten here.
            if (parameters == null) { return; }

            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if (staticResourceMapper == null)
            {
                return;
            }

            List<SourceQuantityMapping> sqmCandidates = staticResourceMapper.SourceQuantityMappings.FindAll(
                delegate(SourceQuantityMapping target)
                {
                    // Namespace and name are always required, unlike UpdateSourceMappingEntries,
                    // where namespace is optional.
                    return ((target.Source.StartNameSpace == parameters.OriginalSourceNamespace) && 
                    (target.Source.StartName == parameters.OriginalSourceName) &&
                    ((!parameters.SourceIdOptions.IsMatchRequiredDuringLookup) || (target.Source.StartID == parameters.SourceIdOptions.ValueToMatch)) &&
                    ((!parameters.SourceTypeOptions.IsMatchRequiredDuringLookup) || (target.Source.ResourceType == parameters.SourceTypeOptions.ValueToMatch)));
                });

            if (sqmCandidates.Count > 0)
            {
                foreach (SourceQuantityMapping sqm in sqmCandidates)
                {
                    if (sqm == null) { continue; }
                    
                    // Update the existing mapping
                    sqm.Source.StartName = parameters.NewSourceStartName;
                    // Id and type change only when their own update flags are set; StartName is
                    // replaced unconditionally above.
                    if (parameters.SourceIdOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.StartID = parameters.SourceIdOptions.NewValue; }
                    if (parameters.SourceTypeOptions.UpdateValueAfterSuccesfulMatch) { sqm.Source.ResourceType = parameters.SourceTypeOptions.NewValue; }
                }
            }
        }

        /// <summary>
        /// This method removes a mapping entry from the Source
        /// and quantity mappings.  It also matches the mapping deletion with any downstream mappings
        /// that derived from the targeted mapping.
        /// </summary>
        /// <param name="originalSourceNamespace">The original source namespace identifier of the mapping to delete (e.g. b1856d63-8dfb-4cb0-a8f5-89d0e932b8a1)</param>
        /// <param name="originalSourceName">The original source entity to delete (e.g. CP6.PM8000.Load_Eff)</param>
        /// <param name="originalQuantityNamespace">The original quantity namespace identifier of the mapping to update (e.g. 51d07408-9d58-4e8d-9b36-546e607c389c)</param>
        /// <param name="originalQuantityName">The original quantity entity to delete (e.g. DES34_1.Temp)</param>
        public void DeleteMappingEntries(string originalSourceNamespace, 
            string originalSourceName, 
            string originalQuantityNamespace, 
            string originalQuantityName,
            bool updateDownstreamMappingNames,
            IDownstreamMappingNameGenerator downstreamNameGenerator)
        {
            // Passes empty new end names, creation off and empty ids and types, none of which the
            // delete routine reads.
            ManageSourceQuantityMapping(originalSourceNamespace,
                originalSourceName,
                originalQuantityNamespace,
                originalQuantityName,
                string.Empty,
                string.Empty,
                ResourceMappingOperation.Delete,
                updateDownstreamMappingNames,
                downstreamNameGenerator,
                false,
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        #endregion // API Methods For Modifying Source Quantity Mappings



        #region Private methods for Modifying Source Quantity Mappings

        /// <summary>
        /// This method is a precursor to creating a new source quantity mapping pair.  Prerequisites
        /// are planned to be that this new mapping pair must not exist when this method is called.
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="originalSourceNamespace"></param>
        /// <param name="originalSourceName"></param>
        /// <param name="originalQuantityName"></param>
        /// <param name="quantityId"></param>
        /// <param name="newQuantityEndName"></param>
        /// <param name="quantityType"></param>
        /// <param name="quantityNamespace"></param>
        /// <param name="sourceId"></param>
        /// <param name="newSourceEndName"></param>
        /// <param name="timeZoneName"></param>
        /// <param name="sourceType"></param>
        private static void RunUpdateMappingEntriesRoutine(StaticResourceMapper mapper,
            string originalSourceNamespace, string originalSourceName, bool isCreateMappingsEnabled, 
            string originalQuantityName, string quantityId, string newQuantityEndName, string quantityType, 
            string quantityNamespace, string sourceId, string newSourceEndName, string timeZoneName, string sourceType,
            string originalQuantityNamespace, bool isManageDownstreamMappingsEnabled, 
                IDownstreamMappingNameGenerator downstreamNameGenerator)
        {
            // Find the source and source namespace
            List<SourceQuantityMapping> targetSourceCandidates = mapper.SourceQuantityMappings.FindAll(
                delegate(SourceQuantityMapping target)
                {
                    // Source rows are matched by source namespace and StartName only, so rows that
                    // differ in id or type are updated together.
                    return (target.Source.StartNameSpace == originalSourceNamespace &&
                        target.Source.StartName == originalSourceName);
                });

            // With no matching source row, a new one-quantity row is created only when creation is
            // enabled. Its grouping prefix comes from the new source end name when that is
            // non-empty, or from the start name otherwise.
            if (targetSourceCandidates.Count == 0)
            {
                // A mapping that wasn't found may need to be created
                if (isCreateMappingsEnabled)
                {
                    CreateNewSourceQuantityMapping(mapper, originalSourceNamespace, originalSourceName, originalQuantityName, quantityId, newQuantityEndName, quantityType, quantityNamespace, sourceId, newSourceEndName, timeZoneName, sourceType, false, !string.IsNullOrEmpty(newSourceEndName));
                }
            }
            else
            {
                // There could be multiple instances of this source end name with various different quantities, so this block is needed to ensure every instance gets updated accordingly.
                foreach (SourceQuantityMapping sourceQ in targetSourceCandidates)
                {
                    // Each matching row has its source end name replaced, even when it does not
                    // hold the target quantity.
                    if (sourceQ == null) { continue; }

                    // Update the source end name
                    sourceQ.Source.EndName = newSourceEndName;

                    // Find the quantity namespace and quantity
                    int indexOfTargetQ = sourceQ.Quantities.FindIndex(
                        delegate(QuantityMapping targetQuantity)
                        {
                            // Only the first quantity with this namespace and name is renamed,
                            // because FindIndex stops at the first hit.
                            return (targetQuantity.StartNameSpace == originalQuantityNamespace &&
                                targetQuantity.StartName == originalQuantityName);
                        });

                    if (indexOfTargetQ != -1)
                    {
                        sourceQ.Quantities[indexOfTargetQ].EndName = newQuantityEndName;
                    }
                    else
                    {
                        // A mapping that wasn't found may need to be created
                        if (isCreateMappingsEnabled)
                        {
                            // A missing quantity is appended to this existing row when creation is
                            // enabled; its IsDownstream flag is not set here.
                            QuantityMapping newQ = CreateQuantityMapping(originalQuantityName, quantityId, newQuantityEndName, quantityType, quantityNamespace);
                            if (newQ != null)
                            {
                                sourceQ.Quantities.Add(newQ);
                            }
                        }
                    }

                    // Double the capability for selecting source/quantity pairs while maintaining the original mapping pair choice of user
                    if (isManageDownstreamMappingsEnabled && (downstreamNameGenerator != null))
                    {
                        // Identify the quantity candidate whose name brought us to the current iteration of this
                        // loop.  We need this identification since downstream mappings will either be
                        // deleted or updated based on the records that we find have this particular name b/c
                        // the assumption is that this is an intermediary file that was automatically generated by
                        // ETL and was not modified by the user (so source name, namespaces, quantity names, etc) 
                        // should match up how the downstream logic generates the entries.
                        List<QuantityMapping> derivedQuantityCandidatesList = sourceQ.Quantities.FindAll(
                            delegate(QuantityMapping targetQuantityMapping)
                            {
                                // This search matches on originalQuantityNamespace, or on
                                // quantityNamespace for a quantity that was just created.
                                return ((targetQuantityMapping.StartNameSpace == originalQuantityNamespace ||
                                    targetQuantityMapping.StartNameSpace == quantityNamespace) &&
                                    targetQuantityMapping.StartName == originalQuantityName);
                            });
                        // The candidates include a quantity just created with quantityNamespace as
                        // well as one found under the original namespace. For each, the generator
                        // gives the downstream row's source name and namespace.
                        foreach (QuantityMapping qMapping in derivedQuantityCandidatesList)
                        {
                            // Now that were here iterate through each of the candidates, update the sqm
                            // whose quantities contained the targeted quantity whose name was argualbly
                            // modified by the user.
                            string origQuantityName = qMapping.StartName;

                            // The downstream name is built from this row's stored type and start
                            // name, while the creation branch below builds it from the method's
                            // sourceType, originalSourceName and originalQuantityName arguments.
                            string dowstreamSourceStartName = downstreamNameGenerator.CreateDownstreamExtractSourceName(sourceQ.Source.ResourceType, sourceQ.Source.StartName, origQuantityName);
                            string dowstreamSourceStartNamespace = downstreamNameGenerator.CreateDownstreamExtractSourceNamespace(sourceQ.Source.StartNameSpace, qMapping.StartNameSpace);

                            // Make sure that there is a downstream extract source
                            List<SourceQuantityMapping> downstreamSourceCandidates = mapper.SourceQuantityMappings.FindAll(
                                delegate(SourceQuantityMapping target)
                                {
                                    // Downstream rows are found by source namespace and StartName
                                    // only.
                                    return (target.Source.StartNameSpace == dowstreamSourceStartNamespace &&
                                        target.Source.StartName == dowstreamSourceStartName);
                                });

                            if (downstreamSourceCandidates.Count > 0)
                            {
                                // This is the simpler case of updating the end name for the downstream mapping entries
                                foreach (SourceQuantityMapping associatedMapping in downstreamSourceCandidates)
                                {
                                    if (associatedMapping == null) { continue; }

                                    // Existing downstream rows get only the new source end name;
                                    // their quantity end names are left as they are.
                                    associatedMapping.Source.EndName = newSourceEndName;
                                }
                            }
                            else
                            {
                                // This is the harder case of the downstream mapping not existing and therefore needing to be created 

                                // New mapping case.  Identifies a new downstream mapping by calculating the start name, start namespace, end name and end namespace.  Takes final 3 args from sqm.{Quantities,Source} entity.
                                if (isCreateMappingsEnabled)
                                {
                                    // Start name, namespace, and endname are used from the source
                                    string dsSourceStartName = downstreamNameGenerator.CreateDownstreamExtractSourceName(sourceType, originalSourceName, originalQuantityName);
                                    // A missing downstream row is created only when creation is
                                    // enabled, from names the generator derives from the original
                                    // source and quantity.
                                    string dsSourceNamespace = downstreamNameGenerator.CreateDownstreamExtractSourceNamespace(originalSourceNamespace, originalQuantityNamespace);

                                    // End name and start name from quantity
                                    string dsExtractQuantityName = downstreamNameGenerator.CreateDownstreamExtractQuantityName(sourceType, originalSourceName, originalQuantityName);
                                    string dsExtractQuantityNamespace = downstreamNameGenerator.CreateDownstreamExtractQuantityNamespace(originalSourceNamespace, originalQuantityNamespace);

                                    // Clear the SourceId 
                                    string dsSourceId = string.Empty;
                                    // The downstream row gets an empty source id, the caller's
                                    // quantity id and type, and IsDownstream set to true, and its
                                    // grouping prefix follows the same end-name rule as above.
                                    CreateNewSourceQuantityMapping(mapper, 
                                        dsSourceNamespace,
                                        dsSourceStartName, 
                                        dsExtractQuantityName, 
                                        quantityId,
                                        newQuantityEndName, 
                                        quantityType, 
                                        dsExtractQuantityNamespace, 
                                        dsSourceId,
                                        newSourceEndName, 
                                        timeZoneName, 
                                        sourceType,
                                        true,
                                        !string.IsNullOrEmpty(newSourceEndName));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method runs the deletion job
        /// of deleting the targeted mapping and any downstream mapping alignments that derived from the targeted
        /// mapping.
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="originalSourceNamespace"></param>
        /// <param name="originalSourceName"></param>
        /// <param name="originalQuantityName"></param>
        /// <param name="originalQuantityNamespace"></param>
        private static void RunDeleteMappingEntriesRoutine(StaticResourceMapper mapper,
            string originalSourceNamespace, string originalSourceName, string originalQuantityName,
            string originalQuantityNamespace,
                IDownstreamMappingNameGenerator downstreamNameGenerator)
        {
            // Find the target source and quantity combination
            int indexOfTargetSQM = mapper.SourceQuantityMappings.FindIndex(
                delegate(SourceQuantityMapping target)
                {
                    // Only the first row with this source namespace and name is considered for
                    // deletion, because FindIndex stops at the first hit.
                    return (target.Source.StartNameSpace == originalSourceNamespace &&
                        target.Source.StartName == originalSourceName);
                });

            // Returns without a change when the source row, its quantity list or the target
            // quantity is missing.
            if (indexOfTargetSQM == -1) { return; }

            SourceQuantityMapping sqmToDelete = mapper.SourceQuantityMappings[indexOfTargetSQM];
            if (sqmToDelete == null || sqmToDelete.Quantities == null) { return; }

            int indexOfQuantityMappingToDelete = sqmToDelete.Quantities.FindIndex(
                delegate(QuantityMapping quantityDeleteTarget)
                {
                    // Finds the first quantity in that row with the original namespace and name.
                    return (quantityDeleteTarget.StartNameSpace == originalQuantityNamespace &&
                            quantityDeleteTarget.StartName == originalQuantityName);
                });

            // A null source or source type stops the delete, because DeleteDownstreamMappingEntry
            // passes the type to the name generator.
            if (indexOfQuantityMappingToDelete == -1 || sqmToDelete.Source == null || sqmToDelete.Source.ResourceType == null) 
            {
                // No corresponding quantity was found that can be deleted
                return;
            }

            // Delete the downstream mapping entry
            DeleteDownstreamMappingEntry(mapper, downstreamNameGenerator, sqmToDelete, indexOfQuantityMappingToDelete);

            // Do this update as the last piece of the pie so that each row in the DataGridView is matched to a proper row in the SourceMappings collection
            // This part of the deletion for the target method must be saved for last because the downstream mapping execution algorithm compares against the Sqm as a whole for determining uniqueness
            indexOfTargetSQM = mapper.SourceQuantityMappings.FindIndex(
                delegate(SourceQuantityMapping target)
                {
                    // The index is looked up again because removing the downstream row can shift
                    // positions. Example: target at index 5 and downstream row at index 2; after
                    // that removal the target is at index 4.
                    return (target.Source.StartNameSpace == originalSourceNamespace &&
                        target.Source.StartName == originalSourceName);
                });

            if (indexOfTargetSQM != -1)
            {
                // The quantity index found earlier still holds, since only the outer list was
                // changed in between.
                mapper.SourceQuantityMappings[indexOfTargetSQM].Quantities.RemoveAt(indexOfQuantityMappingToDelete);
                // A row whose last quantity was just removed is dropped entirely, so no empty rows
                // remain in the mapper.
                if (mapper.SourceQuantityMappings[indexOfTargetSQM].Quantities.Count == 0)
                {
                    mapper.SourceQuantityMappings.RemoveAt(indexOfTargetSQM);
                }
            }
        }
        #endregion // Private methods for Modifying Source Quantity Mappings



        #region Helper Methods

        /// <summary>
        /// This method adds the new mapping type to the mapper.  This isn't for the downstream decisions,
        /// as that will be handled by the calling logic.
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="originalSourceNamespace"></param>
        /// <param name="originalSourceName"></param>
        /// <param name="originalQuantityName"></param>
        /// <param name="quantityId"></param>
        /// <param name="newQuantityEndName"></param>
        /// <param name="quantityType"></param>
        /// <param name="quantityNamespace"></param>
        /// <param name="sourceId"></param>
        /// <param name="newSourceEndName"></param>
        /// <param name="timezoneName"></param>
        /// <param name="sourceType"></param>
        private static void CreateNewSourceQuantityMapping(StaticResourceMapper mapper,
            string originalSourceNamespace, string originalSourceName, string originalQuantityName, 
            string quantityId, string newQuantityEndName, string quantityType, string quantityNamespace,
            string sourceId, string newSourceEndName, string timezoneName, string sourceType, bool isDownstream,
            bool useEndNameToSetGroupingPrefix)
        {
            // Builds one quantity, marks it and its source with the isDownstream flag, wraps them
            // in a one-quantity row and appends that row to the mapper without checking for
            // duplicates.
            QuantityMapping newQMapping = CreateQuantityMapping(originalQuantityName, quantityId, newQuantityEndName, quantityType, quantityNamespace);
            newQMapping.IsDownstream = isDownstream;

            SourceQuantityMapping newSQM = CreateSourceAndQuantityMapping(originalSourceName, sourceId, newSourceEndName, originalSourceNamespace, timezoneName, sourceType, isDownstream, useEndNameToSetGroupingPrefix, newQMapping);

            AddSqmToMapper(mapper, newSQM);
        }

        /// <summary>
        /// Every quantity built here gets a ScalingFactor of 1.0 alongside the given name, id, end
        /// name, type and namespace.
        /// </summary>
        private static QuantityMapping CreateQuantityMapping(string quantityStartName, string quantityId, string quantityEndName, string quantityType, string quantityNamespace)
        {
            QuantityMapping qMapping = new QuantityMapping();
            qMapping.StartName = quantityStartName;
            qMapping.StartID = quantityId;
            const double scalingFactor = 1.0;
            qMapping.EndName = quantityEndName;
            qMapping.ResourceType = quantityType;
            qMapping.ScalingFactor = scalingFactor;
            qMapping.StartNameSpace = quantityNamespace;
            return qMapping;
        }

        /// <summary>
        /// Splits on '.' and keeps only the first two parts; later parts are ignored. Example:
        /// Efficiency.PM8000.CP6 gives prefix Efficiency and name PM8000. Without a dot it returns
        /// false and leaves both ref values unchanged.
        /// </summary>
        private static bool SplitSourceName(string extractSource, ref string groupingPrefix, ref string sourceName)
        {
            bool isSplitOperationPerformed = false;
            string[] splitSrc = SplitResourceName(extractSource, '.');
            if (splitSrc != null && splitSrc.Length > 1)
            {
                isSplitOperationPerformed = true;
                groupingPrefix = splitSrc[0];
                sourceName = splitSrc[1];
            }
            return isSplitOperationPerformed;
        }

        /// <summary>
        /// string.Split throws on a null string, which is why CreateSourceAndQuantityMapping checks
        /// IsNullOrEmpty before calling SplitSourceName.
        /// </summary>
        private static string[] SplitResourceName(string extractSource, char delimiter)
        {
            string[] srcArray = extractSource.Split(delimiter);
            return srcArray;
        }

        /// <summary>
        /// A null mapper is ignored; otherwise the row is appended with no duplicate check.
        /// </summary>
        public static void AddSqmToMapper(StaticResourceMapper mapper, SourceQuantityMapping sqm)
        {
            if (mapper != null)
            {
                mapper.SourceQuantityMappings.Add(sqm);
            }
        }

        /// <summary>
        /// Builds a row with one quantity and sets GroupingPrefixForEndName from the text before
        /// the first '.' of either the end name or the start name.
        /// </summary>
        public static SourceQuantityMapping CreateSourceAndQuantityMapping(string sourceStartName, string sourceId, string sourceEndName, string sourceNamespace, string timeZoneName, string sourceType, bool isDownstream, bool useEndNameToSetGroupingPrefix, QuantityMapping qm)
        {
            SourceMapping sourceMapping = new SourceMapping();
            sourceMapping.StartName = sourceStartName;
            sourceMapping.StartID = sourceId;
            sourceMapping.EndName = sourceEndName;
            sourceMapping.StartNameSpace = sourceNamespace;
            sourceMapping.Timezone = timeZoneName;
            sourceMapping.ResourceType = sourceType;
            sourceMapping.IsDownstream = isDownstream;

            string groupingPrefix = string.Empty;
            string originalSourceName = string.Empty;
            // Example: with useEndNameToSetGroupingPrefix true and end name Efficiency.PM8000.CP6,
            // the prefix is Efficiency. A name without a dot, or an empty one, leaves
            // GroupingPrefixForEndName unset.
            string measurementSourceToCheckForGroupingPrefix = useEndNameToSetGroupingPrefix ? sourceEndName : sourceStartName; 

            if(!string.IsNullOrEmpty(measurementSourceToCheckForGroupingPrefix) && SplitSourceName(measurementSourceToCheckForGroupingPrefix, ref groupingPrefix, ref originalSourceName))
            {
                sourceMapping.GroupingPrefixForEndName = groupingPrefix;
            }

            // The quantity is wrapped in a new single-item list, which becomes the row's
            // Quantities.
            List<QuantityMapping> qmL = new List<QuantityMapping>();
            qmL.Add(qm);

            SourceQuantityMapping newSQM = new SourceQuantityMapping(sourceMapping, qmL);

            return newSQM;
        }

        private static void DeleteDownstreamMappingEntry(StaticResourceMapper mapper,
            IDownstreamMappingNameGenerator downstreamNameGenerator,
            SourceQuantityMapping sqmToDelete, int indexOfQuantityMappingToDelete)
        {
            // Without a name generator there is no way to find downstream rows, so nothing
            // downstream is deleted.
            if (indexOfQuantityMappingToDelete == -1 || downstreamNameGenerator == null) { return; }

            // Reads the quantity before the caller removes it, since the downstream names come
            // from its StartName and namespace.
            QuantityMapping qm = sqmToDelete.Quantities[indexOfQuantityMappingToDelete];
            if (qm == null || string.IsNullOrEmpty(qm.StartName)) { return; }

            // The downstream source row is found by its derived source name, mirroring how
            // update creates downstream rows with the source-derived name as the source start
            // name.
            string dsSourceExtractName = downstreamNameGenerator.CreateDownstreamExtractSourceName(sqmToDelete.Source.ResourceType, sqmToDelete.Source.StartName, qm.StartName);
            string dsSourceNamespace = downstreamNameGenerator.CreateDownstreamExtractSourceNamespace(sqmToDelete.Source.StartNameSpace, qm.StartNameSpace);

            // If the generator returns an empty name or namespace, nothing is deleted.
            if (!string.IsNullOrEmpty(dsSourceExtractName) && !string.IsNullOrEmpty(dsSourceNamespace))
            {
                // Only the first downstream row with that namespace and start name is removed.
                int indexOfDownstreamSqmToDelete = mapper.SourceQuantityMappings.FindIndex(delegate(SourceQuantityMapping downstreamMappingDeletionTarget)
                {
                    return downstreamMappingDeletionTarget.Source.StartNameSpace == dsSourceNamespace &&
                            downstreamMappingDeletionTarget.Source.StartName == dsSourceExtractName;
                });

                if (indexOfDownstreamSqmToDelete != -1)
                {
                    mapper.SourceQuantityMappings.RemoveAt(indexOfDownstreamSqmToDelete);
                }
            }
        }

        #endregion // Helper Methods

        #region Private methods for managing source quantity mappings

        /// <summary>
        /// This method allows consumers to update or delete a source quantity mapping.
        /// </summary>
        /// <param name="originalSourceNamespace">The "before" source namespace identifier to modify or delete (e.g. b1856d63-8dfb-4cb0-a8f5-89d0e932b8a1)</param>
        /// <param name="originalSourceName">The "before" source entity to modify or delete (e.g. CP6.PM8000.Load_Eff)</param>
        /// <param name="originalQuantityNamespace">The "before" quantity namespace identifier to modify or delete (e.g. 51d07408-9d58-4e8d-9b36-546e607c389c)</param>
        /// <param name="originalQuantityName">The "before" quantity entity to modify or delete (e.g. DES34_1.Temp)</param>
        /// <param name="newSourceEndName">The "after" source end name to update to (e.g. Efficiency.PM8000.CP6)</param>
        /// <param name="newQuantityEndName">The "after" quantity end name to update to (e.g. DES34_42.Temperature)</param>
        /// <param name="operation">The CRUD-like data operation to perform</param>
        public void ManageSourceQuantityMapping(string originalSourceNamespace, 
            string originalSourceName, 
            string originalQuantityNamespace, 
            string originalQuantityName,
            string newSourceEndName, 
            string newQuantityEndName, 
            ResourceMappingOperation operation)
        {
            // In this shorter overload, downstream handling is off and creation is on, so an
            // Update for a missing row creates it with empty ids, types, quantity namespace and
            // time zone.
            ManageSourceQuantityMapping(originalSourceNamespace,
                originalSourceName,
                originalQuantityNamespace,
                originalQuantityName,
                newSourceEndName,
                newQuantityEndName,
                operation,
                false,
                null,
                true, 
                string.Empty, string.Empty, 
                string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Runs an Update or Delete against the static mapper. There is no change when there is no
        /// job, when the mapper is not static, or for any other operation value.
        /// </summary>
        public void ManageSourceQuantityMapping(string originalSourceNamespace, 
            string originalSourceName, 
            string originalQuantityNamespace, 
            string originalQuantityName,
            string newSourceEndName, 
            string newQuantityEndName, 
            ResourceMappingOperation operation,
            bool isManageDownstreamMappingsEnabled,
            IDownstreamMappingNameGenerator downstreamNameGenerator,
            bool isCreateMappingsEnabled, 
            string sourceId, 
            string quantityId, 
            string quantityType,
            string quantityNamespace, 
            string timeZoneName,
            string sourceType)
        {
            if (m_LoadedJob == null) { return; }
            
            StaticResourceMapper staticResourceMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
            if (staticResourceMapper != null) // Note: cannot work with a source quantity mapper because we need a concept of a "mapping collection" rather than just a "mapping entry"
            {
                if (ResourceMappingOperation.Update == operation)
                {
                    RunUpdateMappingEntriesRoutine(staticResourceMapper, 
                        originalSourceNamespace, 
                        originalSourceName, 
                        isCreateMappingsEnabled, 
                        originalQuantityName, 
                        quantityId, 
                        newQuantityEndName, 
                        quantityType, 
                        quantityNamespace, 
                        sourceId, 
                        newSourceEndName, 
                        timeZoneName, 
                        sourceType,
                        originalQuantityNamespace,
                        isManageDownstreamMappingsEnabled,
                        downstreamNameGenerator);
                }
                else if (ResourceMappingOperation.Delete == operation)
                {
                    RunDeleteMappingEntriesRoutine(staticResourceMapper, 
                        originalSourceNamespace, 
                        originalSourceName, 
                        originalQuantityName,
                        originalQuantityNamespace,
                        downstreamNameGenerator);
                }
            }

            // m_Job.ResourceMapper is abstract, so not considering default clause where nothing happens
        }
        #endregion // Private methods for managing source quantity mappings


        /// <summary>
        /// This method returns the filesystem path of the ETL job files.
        /// </summary>
        /// <returns></returns>
        public static string GetJobFolder()
        {
            // The folder is resolved against the directory of the assembly holding this code, not
            // the process working directory.
            string exeCodeBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(exeCodeBase, JOB_FOLDER_NAME);
        }

        public static string GetJobFileSearchPattern()
        {
            // Gives JOB_*.xml, matching the names built by GetJobXmlFileFullPath.
            return JOB_PREFIX + "*" + JOB_EXTENSION;
        }

        /// <summary>
        /// A helper method that formats a job's name based on the saved file naming convention that ETL has for saving job structures.
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        public static string GetJobXmlFileFullPath(Job job)
        {
            // A null job fails here; a blank job name fails in the overload that takes a name.
            if (job == null) throw new ArgumentNullException("job");

            return GetJobXmlFileFullPath(job.Name);
        }

        /// <summary>
        /// A helper method that formats a job's name based on the saved file naming convention that ETL has for saving job structures.
        /// </summary>
        /// <param name="jobName"></param>
        /// <returns></returns>
        public static string GetJobXmlFileFullPath(string jobName)
        {
            // Whitespace-only names are rejected as well, so no path ends in just JOB_.xml from
            // this method.
            if (String.IsNullOrWhiteSpace(jobName)) throw new ArgumentException("The job name must be non-null and non-empty.", "jobName");

            string jobsFolderPath = GetJobFolder();

            return GetJobXmlFileFullPath(jobsFolderPath, jobName);
        }

        /// <summary>
        /// A helper method that formats a job's name based on the saved file naming convention that ETL has for saving job structures.
        /// </summary>
        /// <param name="jobsFolderPath"></param>
        /// <param name="jobName"></param>
        /// <returns></returns>
        public static string GetJobXmlFileFullPath(string jobsFolderPath, string jobName)
        {
            if (String.IsNullOrWhiteSpace(jobsFolderPath)) throw new ArgumentException("The job folder's path must be non-null and non-empty.", "jobsFolderPath");
            if (String.IsNullOrWhiteSpace(jobName)) throw new ArgumentException("The job name must be non-null and non-empty.", "jobName");

            // Example: folder Jobs and name Daily give Jobs joined by the platform separator to
            // JOB_Daily.xml.
            return Path.Combine(jobsFolderPath, JOB_PREFIX + jobName + JOB_EXTENSION);
        }

        /// <summary>
        /// This method returns the job name from a job file's file name.  If the filter doesn't match the convention that
        /// ETL uses, then this code will break.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetJobNameFromFileName(string fileName)
        {
            // Strips any directory part, checks the prefix and extension, and returns the text
            // between them.
            if (fileName == null) throw new ArgumentNullException();

            // Only Path.DirectorySeparatorChar is searched, so on Windows a path using '/' keeps
            // its directory part and then fails the prefix check.
            int indexOfLastForwardSlash = fileName.LastIndexOf(Path.DirectorySeparatorChar);
            if (indexOfLastForwardSlash >= 0 && indexOfLastForwardSlash != fileName.Length)
            {
                fileName = fileName.Substring(indexOfLastForwardSlash + 1); // don't include the last forward slash
            }

            // StartsWith and EndsWith with a string argument compare case-sensitively, so
            // job_Daily.xml or JOB_Daily.XML is rejected.
            if (!fileName.StartsWith(JOB_PREFIX))
            {
                string errorMessage = string.Format("The specified fileName is not a valid ETL job file name. It should start with \"{0}\"", JOB_PREFIX);
                throw new ArgumentException(errorMessage, "fileName");
            }

            if (!fileName.EndsWith(JOB_EXTENSION))
            {
                string errorMessage = string.Format("The specified fileName is not a valid ETL job file name. It should end with \"{0}\"", JOB_EXTENSION);
                throw new ArgumentException(errorMessage, "fileName");
            }

            // Example: JOB_Daily.xml loses the four-character prefix to give Daily.xml, then the
            // four-character extension to give Daily; JOB_.xml yields an empty name.
            string jobNameWithExtension = fileName.Substring(JOB_PREFIX.Length);
            string jobName = jobNameWithExtension.Substring(0, jobNameWithExtension.Length - JOB_EXTENSION.Length);

            return jobName;
        }

        /// <summary>
        /// Builds the path from the job name, so a null job or blank name throws before any file is
        /// checked. Exceptions from Job.SaveJob are not caught and reach the caller.
        /// </summary>
        public static SaveJobOperationResults SaveJob(Job job, bool isOverwriteAllowed)
        {
            string saveErrorMessage = string.Empty;
            bool isJobSaveOperationSuccess = false;
            string jobFileName = GetJobXmlFileFullPath(job);

            // Writes when overwrite is allowed or no file exists yet; otherwise it reports failure
            // with the formatted message and leaves the file alone.
            if (isOverwriteAllowed || !File.Exists(jobFileName))
            {
                Job.SaveJob(jobFileName, job);
                isJobSaveOperationSuccess = true;
            }
            else
            {
                saveErrorMessage = string.Format(ErrorMessageFormat_SaveJobOperationFailed_FileAlreadyExists, jobFileName);
            }

            return new SaveJobOperationResults(isJobSaveOperationSuccess, saveErrorMessage, jobFileName);
        }

        /// <summary>
        /// The ref parameter lets a validator both accept a name and rewrite it, and SetName stores
        /// and returns the rewritten value.
        /// </summary>
        public interface IJobNameValidator
        {
            bool IsJobNameValid(ref string jobName);
        }

        public class DefaultJobNameValidator : IJobNameValidator
        {
            /// <summary>
            /// Accepts every name and leaves it unchanged.
            /// </summary>
            public bool IsJobNameValid(ref string jobName)
            {
                return true;
            }
        }

        /// <summary>
        /// A null validator means any name is accepted. When job is null the validator is not
        /// called and the name is returned as given.
        /// </summary>
        public static string SetName(Job job, string jobName, IJobNameValidator jobNameValidator)
        {
            if (job != null && (jobNameValidator == null || jobNameValidator.IsJobNameValid(ref jobName)))
            {
                job.Name = jobName;
            }

            return jobName;
        }

        #region PositionCounter Management

        /// <summary>
        /// Holds the dictionary last read from the PositionManager; _refreshPositionCounterCache
        /// marks it as needing to be read again.
        /// </summary>
        private Dictionary<string, PositionCounter> _positionCounterCache;
        private bool _refreshPositionCounterCache = true;

        /// <summary>
        /// On refresh, the getter clears the dictionary it currently holds and then takes the
        /// manager's PositionCounterDictionary. The flag is reset only when a PositionManager
        /// exists, so without one it returns an empty dictionary and tries again on the next read.
        /// </summary>
        protected Dictionary<string, PositionCounter> PositionCounterCache
        {
            get
            {
                if (_refreshPositionCounterCache || _positionCounterCache == null)
                {
                    if (_positionCounterCache == null)
                    {
                        _positionCounterCache = new Dictionary<string, PositionCounter>();
                    }
                    else
                    {
                        // Clear runs on whatever object the field last held, which after a refresh
                        // is the dictionary PositionCounterDictionary returned.
                        _positionCounterCache.Clear();
                    }

                    if (m_LoadedJob != null && m_LoadedJob.PositionManager != null)
                    {
                        _positionCounterCache = m_LoadedJob.PositionManager.PositionCounterDictionary;
                        _refreshPositionCounterCache = false;
                    }
                }

                return _positionCounterCache;
            }
        }

        /// <summary>
        /// Returns null when the job's first task is not an IPositionCounterExtractTask or the
        /// cache has no counter under the computed key.
        /// </summary>
        public PositionCounter GetPositionCounter(DataResource source, DataResource quantity)
        {
            PositionCounter result = null;

            IPositionCounterExtractTask extTask = GetPositionCounterExtractTask();
            if (extTask != null)
            {
                string key = extTask.GetPositionCounterKey(source, quantity);
                // Each access through PositionCounterCache can trigger a refresh, so these two
                // reads use the same dictionary only if no refresh is pending between them.
                if (PositionCounterCache.ContainsKey(key))
                {
                    result = PositionCounterCache[key];
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false with an empty key when the job's first task cannot produce position
        /// counter keys.
        /// </summary>
        public bool GetPositionCounterKey(DataResource source, DataResource quantity, out string positionCounterKey)
        {
            bool isOperationSuccessful = false;

            positionCounterKey = string.Empty;
            IPositionCounterExtractTask extTask = GetPositionCounterExtractTask();
            if (extTask != null)
            {
                positionCounterKey = extTask.GetPositionCounterKey(source, quantity);
                isOperationSuccessful = true;
            }

            return isOperationSuccessful;
        }

        /// <summary>
        /// Same as the overload above, but computes the key with the caller's task instead of the
        /// job's first task.
        /// </summary>
        public bool GetPositionCounterKey(IPositionCounterExtractTask positionCounterExtractTask, DataResource source, DataResource quantity, out string positionCounterKey)
        {
            bool isOperationSuccessful = false;

            positionCounterKey = string.Empty;
            if (positionCounterExtractTask != null)
            {
                positionCounterKey = positionCounterExtractTask.GetPositionCounterKey(source, quantity);
                isOperationSuccessful = true;
            }

            return isOperationSuccessful;
        }

        /// <summary>
        /// Returns false with an empty value when no task is given; otherwise it returns the task's
        /// own initial counter.
        /// </summary>
        public bool GetInitialPositionCounterValue(IPositionCounterExtractTask newExtractTask, out string initialPositionCounterValue)
        {
            bool isOperationSuccessful = false;

            initialPositionCounterValue = string.Empty;
            if (newExtractTask != null)
            {
                initialPositionCounterValue = newExtractTask.GetInitialPositionCounter();
                isOperationSuccessful = true;
            }

            return isOperationSuccessful;
        }

        /// <summary>
        /// Only Tasks[0] is considered; later tasks are never used as the key source.
        /// </summary>
        private IPositionCounterExtractTask GetPositionCounterExtractTask()
        {
            IPositionCounterExtractTask extractTask = null;

            if (m_LoadedJob != null && m_LoadedJob.Tasks != null && m_LoadedJob.Tasks.Count > 0)
            {
                extractTask = m_LoadedJob.Tasks[0] as IPositionCounterExtractTask;
            }

            return extractTask;
        }

        /// <summary>
        /// After clearing the manager, the flag makes the next cache read fetch the counters again.
        /// </summary>
        public void ClearPositionCounters()
        {
            if (m_LoadedJob == null || m_LoadedJob.PositionManager == null) { return; }

            m_LoadedJob.PositionManager.Clear();
            _refreshPositionCounterCache = true;
            return;
        }

        /// <summary>
        /// Removes every counter with this key. The flag is set to the argument, not combined with
        /// it, so passing false also cancels a refresh that an earlier call requested.
        /// </summary>
        public void ClearPositionCounter(string key, bool forcePositionCounterCacheRefresh)
        {
            if (m_LoadedJob == null || m_LoadedJob.PositionManager == null || string.IsNullOrEmpty(key)) { return; }

            m_LoadedJob.PositionManager.PositionCounters.RemoveAll(delegate(PositionCounter target)
            {
                return target.Key == key;
            });
            _refreshPositionCounterCache = forcePositionCounterCacheRefresh;
        }

        /// <summary>
        /// Sets the value on every existing counter with this key, or adds a new counter when none
        /// has it; the refresh flag follows the argument in both cases.
        /// </summary>
        public void AddOrUpdatePositionCounter(string key, string value, bool forcePositionCounterCacheRefresh)
        {
            if (m_LoadedJob == null || m_LoadedJob.PositionManager == null || string.IsNullOrEmpty(key)) { return; }

            List<PositionCounter> pcTargets = m_LoadedJob.PositionManager.PositionCounters.FindAll(target =>
            {
                return target.Key == key;
            });

            if (pcTargets.Count > 0)
            {
                foreach (PositionCounter pc in pcTargets)
                {
                    pc.Val = value;
                }
                _refreshPositionCounterCache = forcePositionCounterCacheRefresh;
            }
            else
            {
                m_LoadedJob.PositionManager.AddPositionCounter(key, value);
                _refreshPositionCounterCache = forcePositionCounterCacheRefresh;
            }
        }
        #endregion // PositionCounter Management

        /// <summary>
        /// The job that every instance method reads and changes; it is set only in the constructor.
        /// </summary>
        private Job m_LoadedJob;

        /// <summary>
        /// The job is stored as given, including null; the methods that check m_LoadedJob return
        /// their defaults in that case.
        /// </summary>
        public JobApi(Job job)
        {
            m_LoadedJob = job;
        }

        #region SourceQuantityMapping Management
        /// <summary>
        /// Replaces the mapper with a new StaticResourceMapper that keeps only the old default time
        /// zone, so every source, quantity and pair list is dropped at once.
        /// </summary>
        public void ClearSourceAndQuantityMappings(bool suppressApplicationExceptions)
        {
            if (m_LoadedJob != null)
            {
                StaticResourceMapper staticMapper = m_LoadedJob.ResourceMapper as StaticResourceMapper;
                if (staticMapper != null)
                {
                    string tzName = staticMapper.DefaultTimezone;

                    StaticResourceMapper newMapper = new StaticResourceMapper();
                    newMapper.DefaultTimezone = tzName;
                    m_LoadedJob.ResourceMapper = newMapper;
                }
                else if(!suppressApplicationExceptions)
                {
                    // A non-static mapper throws unless suppression is requested; a null job does
                    // nothing whatever the flag.
                    throw new ApplicationException("Error clearing mappings");
                }
            }
        }
        #endregion // SourceQuantityMapping Management
    }
}
