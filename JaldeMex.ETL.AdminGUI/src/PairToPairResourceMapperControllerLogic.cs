/*
 * Connects a mapping grid to a StaticResourceMapper. It upserts and removes source/quantity pairs
 * for rows edited in the grid, and pulls sources, quantities, recommended pairs and name
 * suggestions from the controller's extract and load tasks. QueryExtractTask runs first: it resets
 * the controller's lookup dictionaries and fills the pair-key lookup. DoLoadTaskSourceNameMapping
 * and DoLoadTaskQuantityNameMapping then turn that lookup into known end names keyed by pair key.
 * GetGridData overlays those names on the flattened pairs and writes the changed rows back through
 * SaveSourceQuantityMapping. Shared state lives on the controller features object (the
 * dictionaries and tasks) and on the Mapper, whose lists these methods edit in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using ValreNex.Tactical.Common.DataUtilities;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data;
using JaldeMex.ETL.Core.Data.Exceptions;
using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Holds no state of its own beyond the mapper, the controller features and the summary
    /// delegate, so every method reads and writes the objects passed in or reachable through them.
    /// </summary>
    public class PairToPairResourceMapperControllerLogic : IResourceMapperControllerLogic
    {
        /// <summary>
        /// ControllerFeatures may be null here. Only members that go through Controller fail, and
        /// they fail at the moment they are used.
        /// </summary>
        public PairToPairResourceMapperControllerLogic(StaticResourceMapper mapper, IMapperControllerFeatures controllerFeatures)
        {
            Mapper = mapper;
            ControllerFeatures = controllerFeatures;
        }

        private StaticResourceMapper _mapper;
        public StaticResourceMapper Mapper
        {
            get { return _mapper; }
            set { _mapper = value; }
        }
        /// <summary>
        /// Gives every controller access a clear GeneralApplicationException when the features
        /// object is missing, instead of a NullReferenceException somewhere deeper in the call.
        /// </summary>
        private IMapperControllerFeatures Controller
        {
            get
            {
                if (ControllerFeatures == null)
                    throw new GeneralApplicationException("Controller features are not available.");
                return ControllerFeatures;
            } 
        }
        public IMapperControllerFeatures ControllerFeatures { get; set; }

        /// <summary>
        /// Receives the message and the caption, in that order. When it is null, DataLoadSummary
        /// shows nothing.
        /// </summary>
        public System.Action<string, string> DataLoadSummaryDelegate { get; set; }

        /// <summary>
        /// Upserts one grid row into Mapper.SourceQuantityMappings. The row is keyed by its source
        /// tag plus its extract quantity name. A new pair gets its own SourceQuantityMapping with
        /// exactly one quantity, appended to the list. An existing pair is rewritten only when
        /// overwriteExistingValues is true; otherwise its stored values stay as they are. Each
        /// write replaces every listed field, so blank values on the row blank the stored ones.
        /// </summary>
        public virtual void SaveSourceQuantityMapping(TagToPairResourceMapping mapping, bool overwriteExistingValues)
        {
            // bail if these have not been initialized
            if (mapping == null || Mapper == null || Mapper.SourceQuantityMappings == null)
                return;

            // check whether this mapping already exists
            SourceQuantityMapping existingSqm;
            QuantityMapping existingQm;
            // A false result leaves both out values null, which the creation branch below relies
            // on to replace them.
            bool found = FindExistingSourceQuantityMapping(mapping, out existingSqm, out existingQm);
            
            // create a new object if we need to
            if (!found)
            {
                // create new objects and set initial fields
                existingSqm = new SourceQuantityMapping { Source = new SourceMapping(), Quantities = new List<QuantityMapping>() };
                existingSqm.Source.StartName = mapping.SourceTag;
                var qm = new QuantityMapping();
                qm.StartName = mapping.ExtractQuantity;
                existingQm = qm;
                existingSqm.Quantities.Add(existingQm);

                // add the new item to the list being saved to the configuration
                Mapper.SourceQuantityMappings.Add(existingSqm);
            }

            // set mapping values on objects we found or just created
            if (!found || overwriteExistingValues)
            {
                // SourceQuantityMapping fields
                existingSqm.Import = mapping.IsIncluded;

                // SourceMapping fields
                existingSqm.Source.GroupingPrefixForEndName = string.Empty;

                // These source-level fields come from the row, so two rows that share one
                // SourceQuantityMapping overwrite each other's source values in save order.
                existingSqm.Source.StartID = mapping.SourceStartId;
                existingSqm.Source.StartNameSpace = mapping.SourceStartNameSpace;
                existingSqm.Source.ResourceType = mapping.SourceType;
                existingSqm.Source.EndName = mapping.TargetDevice;
                existingSqm.Source.Timezone = mapping.TimeZone;
                // leave the start name alone since it is the key
                // leave the end namespace alone since it almost certainly should be the default value

                // QuantityMapping fields
                existingQm.EndName = mapping.TargetMeasurement;
                existingQm.StartID = mapping.FirstQuantityStartId;
                existingQm.StartNameSpace = mapping.FirstQuantityNamespace;
                existingQm.ResourceType = mapping.FirstQuantityType;
                existingQm.ScalingFactor = mapping.ScalingFactor;

                // leave the start name alone since it is the key
                // leave the end namespace alone since it almost certainly should be the default value
            }
        }
        /// <summary>
        /// Scans, in list order, the mappings with a non-null Source whose source key equals the
        /// row's SourceTag. Within each one it takes the first non-null quantity whose StartName
        /// equals ExtractQuantity. The first mapping that yields such a quantity wins, so later
        /// duplicates are never found.
        /// </summary>
        private bool FindExistingSourceQuantityMapping(TagToPairResourceMapping mapping, out SourceQuantityMapping existingSqm, out QuantityMapping existingQm)
        {
            // initialize output params
            existingSqm = null;
            existingQm = null;

            bool foundSqm = false;
            foreach (SourceQuantityMapping sqm in Mapper.SourceQuantityMappings.Where(sqm => sqm != null && sqm.Source != null && MappingItemKeyHelper.GetSourceKey(sqm.Source) == mapping.SourceTag))
            {
                QuantityMapping qm = sqm.Quantities.FirstOrDefault(qm2 => qm2 != null && qm2.StartName == mapping.ExtractQuantity);

                if (qm != null)
                {
                    existingSqm = sqm;
                    existingQm = qm;

                    foundSqm = true;
                    break;
                }
            }

            return foundSqm;
        }
        /// <summary>
        /// Removes at most one SourceQuantityMapping: the first whose SourceStartName equals
        /// SourceTag and whose first quantity's StartName equals ExtractQuantity. A mapping that
        /// holds the quantity in a later position is not matched. When nothing matches, the list is
        /// left unchanged.
        /// </summary>
        public virtual void RemovePair(TagToPairResourceMapping resourceMapping)
        {
            if (Mapper == null || Mapper.SourceMappings == null)
                return;

            SourceQuantityMapping srcQtyMapping =
                Mapper.SourceQuantityMappings.FirstOrDefault(sqm =>
                    sqm != null &&
                    sqm.Source != null &&
                    sqm.SourceStartName == resourceMapping.SourceTag &&
                    sqm.Quantities.FirstOrDefault() != null &&
                    sqm.Quantities.First().StartName == resourceMapping.ExtractQuantity);

            if (srcQtyMapping == null)
                return;
            Mapper.SourceQuantityMappings.Remove(srcQtyMapping);
        }

        /// <summary>
        /// Compares the two row sets by distinct PairKey, so duplicate keys within one set count
        /// once. Example: original keys {A, B, C} and new keys {B, C, D} give 2 unchanged, 1 added
        /// and 1 removed. The counts go to the summary delegate under the caption "Data Refresh".
        /// </summary>
        public virtual void DisplayMappingCountSummary(IEnumerable<TagToPairResourceMapping> originalMappings, IEnumerable<TagToPairResourceMapping> newMappings, bool dataIsFiltered)
        {
            int unchanged = 0, added = 0, removed = 0;
            HashSet<string> keySetOrig = new HashSet<string>(originalMappings.Select(item => item.PairKey));
            HashSet<string> keySetNew = new HashSet<string>(newMappings.Select(item => item.PairKey));
            foreach (string pairKey in keySetNew)
            {
                if (keySetOrig.Contains(pairKey))
                    unchanged++;
                else
                    added++;
            }
            foreach (string pairKey in keySetOrig)
            {
                if (!keySetNew.Contains(pairKey))
                    removed++;
            }
            string summary =
                string.Format("{0} row(s) unchanged\r\n{1} row(s) added\r\n{2} row(s) removed\r\r\n", unchanged, added, removed);
            DataLoadSummary(summary, "Data Refresh");

        }
        /// <summary>
        /// Lets callers run without a UI hook; with no delegate set, the summary is simply dropped.
        /// </summary>
        protected void DataLoadSummary(string message, string caption)
        {
            if (DataLoadSummaryDelegate != null)
                DataLoadSummaryDelegate(message, caption);
        }

        /// <summary>
        /// Rebuilds the discovery data in a fixed order. First sources, then quantities, then
        /// recommended pairs, then the pair-key lookup from GatherMappingInputsFromExtractTask. An
        /// exception at any step stops the later steps, keeps whatever was already set on the
        /// mapper, and reports the failure through the controller.
        /// </summary>
        public virtual void QueryExtractTask()
        {
            // The lookups are replaced before the extract-task check. Even when there is no task,
            // callers therefore see empty dictionaries rather than the data from a previous run.
            Controller.SourceAndQuantityItemsByTagId = new Dictionary<string, SourceAndQuantityDataResourcePair>();
            Controller.SourceAndQuantityItemsByPairKey = new Dictionary<string, SourceAndQuantityDataResourcePair>();

            #region SourceAndQuantities, Pairs, Knowns
            // if there is no extract task, we cannot query it
            if (Controller.ExtractTask == null)
            {
                Controller.DoReportProgress(0, "Unable to load sources without a configured Extract Task.");
                return;
            }

            try
            {
                // get sources
                Controller.DoReportProgress(0, "Attempting to load tag names from Extract Task...");
                List<DataResource> extractSources = Controller.ExtractTask.GetSources();
                // The mapper receives the full source list before quantities are fetched. A
                // failure in GetQuantities still leaves the new sources in place.
                Mapper.SetStartSources(extractSources);

                // get quantities
                Controller.DoReportProgress(25, "Attempting to load tag names from Extract Task...");
                List<DataResource> extractQuantities = Controller.ExtractTask.GetQuantities();
                Mapper.SetStartQuantities(extractQuantities);

                // get pairs (will be run only if the extract task implements this)
                IPairRecommender pairRecommender = Controller.ExtractTask as IPairRecommender;
                // Recommendations are used only when the extract task both implements
                // IPairRecommender and reports the feature as available; otherwise this step is
                // skipped silently.
                if (pairRecommender != null && pairRecommender.IsRecommendPairsFeatureAvailable)
                {
                    List<SQData> data = pairRecommender.GetRecommendedPairs();
                    if (data != null)
                    {
                        foreach (SQData d in data)
                        {
                            if (d == null)
                                continue;
                            // Each recommendation becomes a one-source, one-quantity mapping
                            // stamped with the mapper's default timezone, then goes through the
                            // normal row path.
                            var sqm = new SourceQuantityMapping
                            {
                                Source = SourceMapping.FromDataResource(d.Source),
                                Quantities = new List<QuantityMapping>
                                {
                                    QuantityMapping.FromDataResource(d.Quantity)
                                },
                                SourceTimezone = Mapper.DefaultTimezone,
                            };
                            TagToPairResourceMapping resmap = new TagToPairResourceMapping(sqm);
                            // With overwrite off, a recommended pair that already exists keeps its
                            // current values. Only pairs not yet in the mapper are added.
                            SaveSourceQuantityMapping(resmap, overwriteExistingValues: false);
                        }
                    }
                }

                // get knowns
                GatherMappingInputsFromExtractTask(extractSources, extractQuantities);
            }
            catch (DiscoveryException de)
            {
                // DiscoveryException and any other exception are reported with the same caption.
                // No error leaves this method.
                Controller.ExceptionDuringDiscoveryOperationSummary(de.Message, "Error loading tags from extract task.");
            }
            catch (Exception ex)
            {
                Controller.ExceptionDuringDiscoveryOperationSummary(ex.Message, "Error loading tags from extract task.");
            }
            #endregion
        }

        /// <summary>
        /// Replaces the controller's pair-key lookup only when the extract task provides mapping
        /// input, the feature is enabled, the lookup reports success and the result dictionary is
        /// non-null. In every other case, the lookup set earlier is kept as is.
        /// </summary>
        public virtual void GatherMappingInputsFromExtractTask(List<DataResource> tags, List<DataResource> quantities)
        {
            ISourceAndQuantityMappingInputProvider exInput = Controller.ExtractTask as ISourceAndQuantityMappingInputProvider;
            if (exInput != null && exInput.IsSourceAndQuantityNameMappingInputProviderFeatureEnabled)
            {
                MappingInputLookupResults sourceAndQuantRes = exInput.GetSourceAndQuantityMappingInput(tags, quantities);
                if (sourceAndQuantRes != null && sourceAndQuantRes.WasLookupSuccessful && sourceAndQuantRes.SourceAndQuantityItemsByTagId != null)
                {
                    // use the Extract Task results in the SourceAndQuantity item lookup
                    Controller.SourceAndQuantityItemsByPairKey = sourceAndQuantRes.SourceAndQuantityItemsByTagId;
                }
            }
        }

        /// <summary>
        /// Builds KnownSourceEndNamesByPairKey from the pair-key lookup using one source name
        /// mapper chosen from the extract and load tasks. It returns without touching the known
        /// names when the extract task is not an ETL.Core.Task, no name mapper is found, or the
        /// lookup is null. In those cases, names from an earlier run survive.
        /// </summary>
        public virtual void DoLoadTaskSourceNameMapping()
        {
            // check that configuration is valid for this feature
            ETL.Core.Task task = Controller.ExtractTask as ETL.Core.Task;
            if (task == null)
                return;

            // get source name mapper
            ISourceNameMapper sourceNameMapper = ResourceMappingHelper.PickOneSourceNameMapper(Controller.ExtractTask, Controller.LoadTask);
            if (sourceNameMapper == null || Controller.SourceAndQuantityItemsByPairKey == null)
                return;
            
            // initialize
            if (Controller.KnownSourceEndNamesByPairKey == null)
                Controller.KnownSourceEndNamesByPairKey = new Dictionary<string, string>();
            else
                Controller.KnownSourceEndNamesByPairKey.Clear();
            
            // loop over sources, overwriting existing values entirely
            foreach (var pair in Controller.SourceAndQuantityItemsByPairKey)
            {
                // Each pair key gets the end name the controller computes for its source. The name
                // is stored even when it is empty, and GetGridData then copies it onto the row.
                string key = pair.Key;
                SourceAndQuantityDataResourcePair sqItem = pair.Value;
                if (sqItem == null || sqItem.Source == null)
                    continue;
                string endName = Controller.RunGetSourceEndName(sqItem.Source, sourceNameMapper);
                if (!Controller.KnownSourceEndNamesByPairKey.ContainsKey(key))
                    Controller.KnownSourceEndNamesByPairKey.Add(key, endName);
                else
                    Controller.KnownSourceEndNamesByPairKey[key] = endName;
            }
        }

        /// <summary>
        /// Builds KnownQuantityEndNamesByPairKey from the pair-key lookup. The quantity name mapper
        /// comes from the load task and is looked up by the extract task's Name. Any failed
        /// precondition returns before the dictionary is cleared, so earlier names remain.
        /// </summary>
        public virtual void DoLoadTaskQuantityNameMapping()
        {
            IQuantityNameMapperProvider provider = Controller.LoadTask as IQuantityNameMapperProvider;
            if (provider == null)
                return;

            if (Controller.SourceAndQuantityItemsByPairKey == null)
                return;

            var extractTask = Controller.ExtractTask as ETL.Core.Task;
            if (extractTask == null)
                return;
            IQuantityNameMapper quantNameMapper = null;
            quantNameMapper = provider.GetQuantityNameMapper(extractTask.Name);
            if (quantNameMapper == null)
                return;

            try
            {
                if (Controller.KnownQuantityEndNamesByPairKey == null)
                    Controller.KnownQuantityEndNamesByPairKey = new Dictionary<string, string>();
                else
                    Controller.KnownQuantityEndNamesByPairKey.Clear();
                
                // Initialization runs once per refresh, before any name is mapped, for mappers
                // that need it.
                var initableQuantMapper = quantNameMapper as IQuantityNameMapperWithInitialization;
                if (initableQuantMapper != null)
                    initableQuantMapper.InitQuantityNameMapper();

                foreach (var pair in Controller.SourceAndQuantityItemsByPairKey)
                {
                    string key = pair.Key;
                    if (pair.Value == null || pair.Value.Quantity == null)
                        continue;
                    DataResource extractQuant = pair.Value.Quantity;
                    string newEndName = string.Empty;
                    double newScalingFactor = 1.0;
                    // Only quantities the mapper reports as mapped, and that have a non-blank end
                    // name, are recorded. Unmapped pairs get no entry, so GetGridData leaves their
                    // saved measurement untouched.
                    if (quantNameMapper.MapQuantityName(extractQuant, out newEndName, out newScalingFactor))
                    {
                        if (!string.IsNullOrWhiteSpace(newEndName))
                        {
                            if (!Controller.KnownQuantityEndNamesByPairKey.ContainsKey(key))
                                Controller.KnownQuantityEndNamesByPairKey.Add(key, newEndName);
                            else
                                Controller.KnownQuantityEndNamesByPairKey[key] = newEndName;
                        }
                    }
                }
            }
            catch (ArgumentException aex)
            {
                // Errors are shown in a message box instead of being rethrown. Names added before
                // the failure stay in the dictionary.
                MessageBox.Show(string.Format("Error loading sources and quantities from " +
                    "the Load task. Details: {0}", aex.Message),
                    "Error loading sources and quantities from the Load task.",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (System.Data.SqlClient.SqlException sqlException)
            {
                MessageBox.Show(string.Format("An error or warning was returned from SQL Server. Details: {0}",
                    sqlException.Message), "Error loading sources and quantities from the Load task.",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,
                    "Error loading sources and quantities from the Load task.",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Returns the grid rows and writes name suggestions back into the mapper as a side effect.
        /// Rows come from all flattened pairs, including discovered entries. Rows with a blank
        /// PairKey are dropped. Each row whose pair key has a known source or quantity end name
        /// gets that name, and a clone of it is saved with overwrite on. The returned rows already
        /// carry the overlaid names.
        /// </summary>
        public virtual IEnumerable<TagToPairResourceMapping> GetGridData()
        {
            if (Mapper == null)
                return Enumerable.Empty<TagToPairResourceMapping>();

            var pairsFlat = Mapper
                .GetFlattenedPairs(includeDiscoveredEntries: true)
                .Select(item => new TagToPairResourceMapping(item))
                .Where(item => !string.IsNullOrWhiteSpace(item.PairKey))
                .OrderBy(item => item.SortKey) // levels (like drives in the TACTICAL load task) don't sort correctly without orderby
                .ToList();

            var itemsToSave = new List<TagToPairResourceMapping>();
            if (pairsFlat != null)
            {
                foreach (TagToPairResourceMapping item in pairsFlat)
                {
                    if (item == null)
                        continue;
                    bool shouldBeSaved = false;
                    // fill in the source end names from the static load task data, it is more authoritative (it is from real data in the database)
                    // notice that we will not be clearing the saved values if tool manager has no suggestions
                    if (Controller.KnownSourceEndNamesByPairKey != null && Controller.KnownSourceEndNamesByPairKey.ContainsKey(item.PairKey))
                    {
                        // The known source name replaces TargetDevice even when the row already
                        // holds a different saved value.
                        item.TargetDevice = Controller.KnownSourceEndNamesByPairKey[item.PairKey];
                        shouldBeSaved = true;
                    }
                    if (Controller.KnownQuantityEndNamesByPairKey != null && Controller.KnownQuantityEndNamesByPairKey.ContainsKey(item.PairKey))
                    {
                        item.TargetMeasurement = Controller.KnownQuantityEndNamesByPairKey[item.PairKey];
                        shouldBeSaved = true;
                    }
                    if (shouldBeSaved)
                        itemsToSave.Add(item.Clone()); // this cannot happen in the loop, so save the item to save - it is a clone since the this item is in use by the data binding source.
                }
            }

            // this is where tool manager suggestions are put into the mapper
            foreach (var item in itemsToSave)
            {
                if (item == null)
                    continue;
                // Overwrite is on, so each field of the stored pair is replaced by the clone's
                // values, not only the two overlaid names.
                SaveSourceQuantityMapping(item, overwriteExistingValues: true);
            }

            return pairsFlat;
        }
        /// <summary>
        /// Indexes every flattened pair of the given rows by PairKey. Dictionary.Add throws
        /// ArgumentException if two pairs share a key.
        /// </summary>
        private static IDictionary<string, ISingleSourceQuantityMapping> GetExistingSourceQuantityPairsByPairKey(List<TagToPairResourceMapping> existingSqMappings)
        {
            var retValue = new Dictionary<string, ISingleSourceQuantityMapping>();
            foreach (TagToPairResourceMapping item in existingSqMappings)
            {
                if (item == null)
                    continue;
                IEnumerable<ISingleSourceQuantityMapping> pairs = item.FlattenedPairsView;
                foreach (var pair in pairs)
                {
                    if (pair == null)
                        continue;
                    retValue.Add(pair.PairKey, pair);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Keeps only the first mapping for each source key, so duplicate source keys do not throw.
        /// The null checks apply to the argument, but the entries are read from Controller.Mapper.
        /// </summary>
        private IDictionary<string, SourceMapping> GetExistingSourceMappingsBySourceKey(StaticResourceMapper mapper)
        {
            if (mapper == null || mapper.SourceMappings == null)
                return new Dictionary<string, SourceMapping>();

            return Controller.Mapper.SourceMappings
                .Where(s => s != null)
                .GroupBy(s => MappingItemKeyHelper.GetSourceKey(s))
                .ToDictionary(g => g.Key, g => g.First());
        }
        /// <summary>
        /// Keys rows by SourceTag. ToDictionary throws ArgumentException when two rows share a
        /// SourceTag, for example one source mapped to two quantities.
        /// </summary>
        private IDictionary<string, TagToPairResourceMapping> GetExistingPairMappingsBySourceKey()
        {
            List<TagToPairResourceMapping> flatPairs = GetFlattenedPairsList();
            var retValue = flatPairs.ToDictionary(item => item.SourceTag, item => item);

            return retValue;
        }
        private IDictionary<string, ISingleSourceQuantityMapping> GetExistingPairMappingsByPairKey()
        {
            List<TagToPairResourceMapping> flatPairs = GetFlattenedPairsList();
            var retValue = GetExistingSourceQuantityPairsByPairKey(flatPairs);
            return retValue;
        }
        /// <summary>
        /// Reads from Controller.Mapper rather than this class's Mapper, so the two must refer to
        /// the same mapper for these helpers to agree with GetGridData.
        /// </summary>
        private List<TagToPairResourceMapping> GetFlattenedPairsList()
        {
            var flatPairs =
                Controller.Mapper.GetFlattenedPairs(includeDiscoveredEntries: true).Select(item => new TagToPairResourceMapping(item)).ToList();
            return flatPairs;
        }
        /// <summary>
        /// Appends without checking for an existing mapping with the same source, so calling it
        /// twice adds two entries.
        /// </summary>
        public void SaveSourceMapping(SourceMapping sourceMapping)
        {
            if (Controller.Mapper == null || Controller.Mapper.SourceMappings == null || sourceMapping == null)
                return;
            Controller.Mapper.SourceMappings.Add(sourceMapping);
        }
    }
}
