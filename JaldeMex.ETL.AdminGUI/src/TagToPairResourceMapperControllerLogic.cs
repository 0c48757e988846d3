/*
 * Builds and maintains the rows of a tag-to-pair mapping grid over a StaticResourceMapper, using
 * the controller features for the tasks, progress reporting and shared lookup tables.
 * QueryExtractTask resets the tag-id table and refills it from the extract task.
 * DoLoadTaskSourceNameMapping and DoLoadTaskQuantityNameMapping then turn that table into known
 * device and measurement names per tag. GetGridData merges those names into extracted tags that
 * have no mapping yet, saves the ones that gained a measurement, and returns sorted rows. A save
 * replaces the first existing mapping with the same start name.
 */
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI
{
    public class TagToPairResourceMapperControllerLogic : IResourceMapperControllerLogic
	{
		public TagToPairResourceMapperControllerLogic(StaticResourceMapper mapper, IMapperControllerFeatures controllerFeatures)
		{
			Mapper = mapper;
			ControllerFeatures = controllerFeatures;
		}

		public StaticResourceMapper Mapper { get; set; }

		public IMapperControllerFeatures ControllerFeatures { get; set; }

		/// <summary>
		/// Every controller access below goes through this property. A missing features object
		/// therefore surfaces as a GeneralApplicationException at first use rather than as a null
		/// reference.
		/// </summary>
		IMapperControllerFeatures Controller
        {
            get
            {
                if (ControllerFeatures == null)
                {
                    throw new GeneralApplicationException("Controller features are not available.");
                }
                return ControllerFeatures;
            }
        }

        public Action<string, string> DataLoadSummaryDelegate { get; set; }

		/// <summary>
		/// Source mappings are not saved here; only SaveSourceQuantityMapping changes the mapper's
		/// list.
		/// </summary>
		public void SaveSourceMapping(SourceMapping sourceMapping)
		{
			// no op
		}

		/// <summary>
		/// Only replace semantics are supported, so false is rejected up front. The old pair with
		/// the same start name is removed before the new one is appended, so saving one tag twice
		/// leaves a single entry.
		/// </summary>
		public void SaveSourceQuantityMapping(TagToPairResourceMapping mapping, bool overwriteExistingValues)
        {
            if (!overwriteExistingValues)
            {
                throw new NotSupportedException("You cannot specify to NOT overwrite existing mappings for TagToPairResourceMapperControllerLogic.");
            }

            RemovePair(mapping);


            SourceQuantityMapping sourceQuantityMapping = mapping.SourceQuantityMapping;
            Mapper.SourceQuantityMappings.Add(sourceQuantityMapping);
        }

        public void RemovePair(TagToPairResourceMapping resourceMapping)
        {
			// A missing mapper or list means there is nothing to remove, so the call returns
			// silently.
			if ( Mapper == null || Mapper.SourceQuantityMappings == null  )
				return;
            lock (Mapper.SourceQuantityMappings)
			{
				// Matches the row's SourceTag against SourceStartName and removes only the first
				// match.
				SourceQuantityMapping existingPair =
				Mapper.SourceQuantityMappings.FirstOrDefault(item => item.SourceStartName == resourceMapping.SourceTag);
				if (existingPair != null)
				{
					Mapper.SourceQuantityMappings.Remove(existingPair);
				}
			}
        }

		/// <summary>
		/// Compares sets of source tags, not mapping contents, so a row whose other fields changed
		/// counts as unchanged and duplicate tags count once. Example: old {A,B,C} and new {B,C,D}
		/// give 2 unchanged, 1 added and 1 removed.
		/// </summary>
		public void DisplayMappingCountSummary(IEnumerable<TagToPairResourceMapping> originalMappings,
			IEnumerable<TagToPairResourceMapping> newMappings, bool dataIsFiltered)
		{
			int numUnchanged = 0;
			int numAdded = 0;
			int numRemoved = 0;

			var oldMappingsSourceTags = new HashSet<string>(originalMappings.Select(item => item.SourceTag));
			var newMappingsTags = new HashSet<string>(newMappings.Select(item => item.SourceTag));

			foreach (var tag in newMappingsTags)
			{
				if (oldMappingsSourceTags.Contains(tag))
				{
					numUnchanged++;
				}
				else
				{
					numAdded++;
				}
			}

			foreach ( var tag in oldMappingsSourceTags )
			{
				if ( !newMappingsTags.Contains(tag) )
				{
					numRemoved++;
				}
			}

			string summaryMessage = string.Format("{0} row(s) unchanged\r\n{1} row(s) added\r\n{2} row(s) removed\r\r\n",
										   numUnchanged, numAdded, numRemoved);

			Controller.DoDataLoadSummary(summaryMessage, "Data Refresh");
		}

		public void QueryExtractTask()
        {
	        // The tag table is reset first, so a missing extract task or a failed query leaves an
	        // empty dictionary rather than entries from a previous run.
	        Controller.SourceAndQuantityItemsByTagId = new Dictionary<string, SourceAndQuantityDataResourcePair>();

	        if (Controller.ExtractTask == null)
	        {
		        Controller.DoReportProgress(0, "Unable to load sources without a configured Extract Task.");
		        return;
	        }

	        try
	        {
		        Controller.DoReportProgress(0, "Attempting to load tag names from Extract Task...");
		        // Sources go to the mapper and are used to prune orphaned sources before
		        // quantities are fetched; the 25 percent step marks the switch to quantities.
		        var startSources = Controller.ExtractTask.GetSources();
		        Mapper.SetStartSources(startSources);

				Controller.RemoveOrphanedSources(startSources);

		        Controller.DoReportProgress(25, "Attempting to load tag names from Extract Task...");
		        var startQuantities = Controller.ExtractTask.GetQuantities();
		        Mapper.SetStartQuantities(startQuantities);

		        GatherMappingInputsFromExtractTask(startSources, startQuantities);
	        }
			catch (DiscoveryException exc)
	        {
				// Discovery failures and any other exception are reported the same way through the
				// controller, so a failed query does not propagate to the caller.
				Controller.ExceptionDuringDiscoveryOperationSummary(exc.Message, "Error loading tags from extract task.");
	        }
	        catch ( Exception exc )
	        {
		        Controller.ExceptionDuringDiscoveryOperationSummary(exc.Message, "Error loading tags from extract task.");
	        }
        }

        /// <summary>
        /// The table is replaced only when the extract task offers the mapping-input feature, has
        /// it enabled, and returns a successful lookup with a non-null table. Otherwise it stays as
        /// QueryExtractTask left it.
        /// </summary>
        public void GatherMappingInputsFromExtractTask(List<DataResource> tags, List<DataResource> quantities)
        {
			ISourceAndQuantityMappingInputProvider extractTaskAsNameMappingInputProvider = Controller.ExtractTask as ISourceAndQuantityMappingInputProvider;
			if (extractTaskAsNameMappingInputProvider != null && extractTaskAsNameMappingInputProvider.IsSourceAndQuantityNameMappingInputProviderFeatureEnabled)
	        {
				MappingInputLookupResults discoveredSourceAndQuantities = extractTaskAsNameMappingInputProvider.GetSourceAndQuantityMappingInput(tags, quantities);
				if (discoveredSourceAndQuantities != null && discoveredSourceAndQuantities.WasLookupSuccessful && discoveredSourceAndQuantities.SourceAndQuantityItemsByTagId != null)
		        {
			        Controller.SourceAndQuantityItemsByTagId = discoveredSourceAndQuantities.SourceAndQuantityItemsByTagId;
		        }
			}
        }

        /// <summary>
        /// Fills KnownSourceEndNamesByTagId with the device name the load task's mapper gives for
        /// each tag's source. It returns without touching the table when the extract task is not a
        /// Task, the load task gives no mapper for the extract task's name, or no tag table exists.
        /// Otherwise the table is emptied first so names from an earlier run do not linger.
        /// </summary>
        public void DoLoadTaskSourceNameMapping()
        {
	        var extractTask = Controller.ExtractTask as Task;
	        if (extractTask == null)
	        {
		        return;
	        }

	        ISourceNameMapper loadTaskMapper = null;
	        if (Controller.LoadTask is ISourceNameMapperProvider loadTaskAsNameMapperProvider)
		        loadTaskMapper = loadTaskAsNameMapperProvider.GetSourceNameMapper(extractTask.Name);

			if (loadTaskMapper == null || Controller.SourceAndQuantityItemsByTagId == null)
				return;

			if (Controller.KnownSourceEndNamesByTagId == null)
            {
				Controller.KnownSourceEndNamesByTagId = new Dictionary<string, string>();
	        }
	        else
	        {
				Controller.KnownSourceEndNamesByTagId.Clear();
			}

			foreach (var tagIdAndSourceAndQuantityPair in Controller.SourceAndQuantityItemsByTagId)
	        {
				var tagId = tagIdAndSourceAndQuantityPair.Key;
		        var sourceAndQuantityDataResourcePair = tagIdAndSourceAndQuantityPair.Value;

				if (sourceAndQuantityDataResourcePair == null || sourceAndQuantityDataResourcePair.Source == null)
					continue;

				// Tags with no pair or no source are skipped and get no entry; for the rest, the
				// name comes from the controller using the load task's mapper.
				var deviceSourceName = Controller.RunGetSourceEndName(sourceAndQuantityDataResourcePair.Source, loadTaskMapper);

				if (!Controller.KnownSourceEndNamesByTagId.ContainsKey(tagId))
			        Controller.KnownSourceEndNamesByTagId.Add(tagId, deviceSourceName);
		        else
			        Controller.KnownSourceEndNamesByTagId[tagId] = deviceSourceName;
	        }
        }

        /// <summary>
        /// Same pattern as the source-name pass, but for measurements. It exits without clearing
        /// when the load task is not a quantity-mapper provider, there is no tag table, the extract
        /// task is not a Task, or no mapper is returned for the extract task's name.
        /// </summary>
        public void DoLoadTaskQuantityNameMapping()
        {
	        var quantityNameMapperProvider = Controller.LoadTask as IQuantityNameMapperProvider;
	        if (quantityNameMapperProvider == null)
	        {
		        return;
	        }

			if (Controller.SourceAndQuantityItemsByTagId == null)
			{
				return;
			}

			var extractTask = Controller.ExtractTask as Task;
	        if (extractTask == null)
	        {
		        return;
	        }

	        IQuantityNameMapper quantityNameMapper = null;
			quantityNameMapper = quantityNameMapperProvider.GetQuantityNameMapper(extractTask.Name);

	        if (quantityNameMapper == null)
	        {
		        return;
	        }

	        try
	        {
		        if (Controller.KnownQuantityEndNamesByTagId == null)
		        {
					Controller.KnownQuantityEndNamesByTagId = new Dictionary<string, string>();
			        
		        }
		        else
		        {
					Controller.KnownQuantityEndNamesByTagId.Clear();
		        }

				// Mappers that need set-up are initialized once, after the table is cleared and
				// before any tag is mapped.
				if (quantityNameMapper is IQuantityNameMapperWithInitialization quantityNameMapperWithInitialization)
					quantityNameMapperWithInitialization.InitQuantityNameMapper();

				foreach (var tagIdAndSourceAndQuantityPair in Controller.SourceAndQuantityItemsByTagId)
				{
					var tagId = tagIdAndSourceAndQuantityPair.Key;

			        if (tagIdAndSourceAndQuantityPair.Value == null ||
						tagIdAndSourceAndQuantityPair.Value.Quantity == null)
			        {
				        continue;
			        }

					var sourceAndQuantityDataResourcePair = tagIdAndSourceAndQuantityPair.Value;
					// Only a successful mapping with a non-blank name is recorded, and only the
					// name is kept; tags that fail to map get no entry.
					if (quantityNameMapper.MapQuantityName(sourceAndQuantityDataResourcePair.Quantity, out string endMeasurementName, out double scalingFactor) &&
						!string.IsNullOrWhiteSpace(endMeasurementName))
					{
						if (Controller.KnownQuantityEndNamesByTagId.ContainsKey(tagId) == false)
							Controller.KnownQuantityEndNamesByTagId.Add(tagId, endMeasurementName);
						else
							Controller.KnownQuantityEndNamesByTagId[tagId] = endMeasurementName;
					}
				}
			}
			catch (ArgumentException argExc)
			{
				// Errors are shown in a message box instead of thrown. Entries written before the
				// failure stay in the table.
				MessageBox.Show(@"Error loading sources and quantities from the Load task. Details: " + argExc.Message, "Error loading sources and quantities from the Load task.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch ( SqlException sqlExc )
			{
				MessageBox.Show(@"An error or warning was returned from SQL Server. Details: " + sqlExc.Message, "Error loading sources and quantities from the Load task.", MessageBoxButtons.OK, MessageBoxIcon.Error);
		        
	        }
	        catch ( Exception exc )
	        {
		        MessageBox.Show(exc.Message, "Error loading sources and quantities from the Load task.", MessageBoxButtons.OK, MessageBoxIcon.Error);
	        }
        }

        /// <summary>
        /// Produces the grid rows: existing mappings first, then one row for each extracted source
        /// whose non-blank start name has no mapping yet. With no mapper, an empty sequence is
        /// returned.
        /// </summary>
        public IEnumerable<TagToPairResourceMapping> GetGridData()
        {
			if(Mapper == null)
				return Enumerable.Empty<TagToPairResourceMapping>();

            if (Controller == null)
            {
                throw new GeneralApplicationException("The Controller cannot be null.");
            }

            var resourceMappings = Mapper.SourceQuantityMappings.Select(item => new TagToPairResourceMapping(item)).ToList();

            // ToDictionary throws ArgumentException if two existing mappings share a source tag,
            // so existing tags must be unique for the grid to load.
            var existingMappingsLookup = resourceMappings.ToDictionary(item => item.SourceTag, item => item);

			var extractedTagResourceMappings = Mapper.SourceMappings?.Where(source => (!string.IsNullOrWhiteSpace(source.StartName) &&
																					  !existingMappingsLookup.ContainsKey(source.StartName)))
				.Select(item =>
					{
						// Requires at least one entry in QuantityMappings, because every new row
						// starts from a clone of the first one and is marked not to import.
						SourceQuantityMapping sqm = new SourceQuantityMapping(item,
							new List<QuantityMapping>() {Mapper.QuantityMappings.FirstOrDefault().Clone()});
						sqm.Import = false;
						return new TagToPairResourceMapping(sqm);
					}).ToList();

			// Try loading the Measurements and Devices from the Load Task.
			var newPairs = new List<TagToPairResourceMapping>();
			if (extractedTagResourceMappings != null)
			{

				bool knownSourceEndNamesExist = Controller.KnownSourceEndNamesByTagId != null &&
												Controller.KnownSourceEndNamesByTagId.Count > 0;

				bool knownQuantityEndNamesExist = Controller.KnownQuantityEndNamesByTagId != null &&
												  Controller.KnownQuantityEndNamesByTagId.Count > 0;

				if (knownQuantityEndNamesExist || knownSourceEndNamesExist)
				{
					foreach (var pair in extractedTagResourceMappings)
					{
						if (pair == null || pair.SourceQuantityMapping == null ||
						    pair.SourceQuantityMapping.Source == null ||
						    string.IsNullOrEmpty(pair.SourceQuantityMapping.Source.StartID))
						{
							continue;
						}

						// Name lookups are keyed by the source's StartID, while the exclusion
						// above used StartName; rows without a StartID get no names.
						var sourceId = pair.SourceQuantityMapping.Source.StartID;
						// Only a row that receives a known measurement name is queued for saving.
						// Example: tag T1 with measurement M and device D is queued and also gets
						// TargetDevice D on the same object. Tag T2 with only device D shows D but
						// is not queued.
						if (knownQuantityEndNamesExist && Controller.KnownQuantityEndNamesByTagId.ContainsKey(sourceId) &&
							!string.IsNullOrEmpty(Controller.KnownQuantityEndNamesByTagId[sourceId]))
						{
							pair.TargetMeasurement = Controller.KnownQuantityEndNamesByTagId[sourceId];
							newPairs.Add(pair);
						}

						if (knownSourceEndNamesExist && Controller.KnownSourceEndNamesByTagId.ContainsKey(sourceId) &&
							!string.IsNullOrEmpty(Controller.KnownSourceEndNamesByTagId[sourceId]))
						{
							pair.TargetDevice = Controller.KnownSourceEndNamesByTagId[sourceId];
						}
					}
				}
			}

            foreach (var mappingToAdd in newPairs)
            {
                if (mappingToAdd == null)
                {
                    continue;
                }
                // resourceMappings was built before these saves, so each saved row appears in the
                // result only once, through the extracted list appended below.
                SaveSourceQuantityMapping(mappingToAdd, true);
            }

            resourceMappings.AddRange(extractedTagResourceMappings ?? new List<TagToPairResourceMapping>());

			foreach ( var tagResourceMapping in resourceMappings.Where(item => string.IsNullOrEmpty(item.TimeZone)))
			{
				// Rows with an empty time zone take the mapper's default.
				tagResourceMapping.TimeZone = Mapper.DefaultTimezone;
			}

			foreach(var tagResourceMapping in resourceMappings)
			{
				// A measurement name not found by the controller's target measurement check is
				// blanked, including names just copied from the load task.
				if(!Controller.TargetMeasurementSourceContains(tagResourceMapping))
				{
					tagResourceMapping.TargetMeasurement = string.Empty;
				}
			}

            // Rows with a blank source tag are dropped, and the rest are sorted by tag using the
            // default string comparer.
            var results = resourceMappings.Where(item => !string.IsNullOrWhiteSpace(item.SourceTag)).OrderBy(item => item.SourceTag).ToList();

            return results;
        }
    }
}
