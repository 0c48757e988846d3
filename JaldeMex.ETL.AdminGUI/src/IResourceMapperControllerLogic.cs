using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Base Interface for all mapper controllers, designed to abstract any use of information from 
    /// a UI, e.g. DataGridView rows etc.
    /// </summary>
    public interface IResourceMapperControllerLogic
    {
        /// <summary>
        /// The controller features this interface is intended to use
        /// </summary>
        IMapperControllerFeatures ControllerFeatures { get; set; }

        /// <summary>
        /// An instantiated static resource mapper
        /// </summary>
        StaticResourceMapper Mapper { get; set; }

        /// <summary>
        /// A delegate for messaging what new pairs have been added
        /// </summary>
        Action<string, string> DataLoadSummaryDelegate { get; set; }

        /// <summary>
        /// Save a source mapping in the mapper
        /// </summary>
        /// <param name="sourceMapping"></param>
        void SaveSourceMapping(SourceMapping sourceMapping);

        /// <summary>
        /// Save the source and quantity mapping, replace existing pairs is controlled with a bool
        /// </summary>
        /// <param name="mapping">Client mapping used to built pairs</param>
        /// <param name="overwriteExistingValues">Should existing values be changed</param>
        void SaveSourceQuantityMapping(TagToPairResourceMapping mapping, bool overwriteExistingValues);

        /// <summary>
        /// Remove the mapping
        /// </summary>
        /// <param name="resourceMapping">Any kind of resource mapping, if pair only labels are removed</param>
        void RemovePair(TagToPairResourceMapping resourceMapping);

        /// <summary>
        /// Run the known mapping summary counts patterns
        /// </summary>
        /// <param name="originalMappings">The previous state</param>
        /// <param name="newMappings">The new state</param>
        /// <param name="dataIsFiltered">Is the data filtered, will use the correct operation count command</param>
        void DisplayMappingCountSummary(IEnumerable<TagToPairResourceMapping> originalMappings, IEnumerable<TagToPairResourceMapping> newMappings, bool dataIsFiltered);

        /// <summary>
        /// To ready the mapper for discovery, performs an etl_task query on the DB
        /// </summary>
        void QueryExtractTask();

        /// <summary>
        /// Get the tag object from the extract task name parameters and the ETL database.  We need this to
        /// execute the protocol tag discovery mechanisms.
        /// We also need the authority to build a device string to use as a measurement quantity mapping.
        /// </summary>
        void GatherMappingInputsFromExtractTask(List<DataResource> tags, List<DataResource> quantities);

        /// <summary>
        /// Decide which mapping method to run for discovery for Sources, based on protocol defined settings for key name and join code
        /// </summary>
        void DoLoadTaskSourceNameMapping();

        /// <summary>
        /// Decide which mapping method to run for discovery for Quantities, based on protocol defined settings for key name and join code
        /// </summary>
        void DoLoadTaskQuantityNameMapping();

        /// <summary>
        /// Get the mappings to display in the grid
        /// </summary>
        IEnumerable<TagToPairResourceMapping> GetGridData();
    }

    /// <summary>
    /// A resource mapper controller usually has a Mapper object and supports any kind of discovery, display, test execution and data saving
    /// </summary>
    public interface IResourceMapperControllerLogicProvider
    {
        /// <summary>
        /// The ResourceMapper controller business logic
        /// </summary>
        IResourceMapperControllerLogic ControllerLogic { get; set; }
    }
}
