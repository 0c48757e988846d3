/*
 * Connects the mapper grid's base controller to its logic object. Each override passes its
 * arguments unchanged to ControllerLogic, which comes from the base class, so grid loading, pair
 * removal, saving, count summaries and extract-task queries are all carried out there. The order
 * in which these hooks run is set by the base class, not by this class.
 */
using System.Collections.Generic;
using System.ComponentModel;

using ValreNex.Tactical.Common.DateTimeUtilities;

using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
    public class MapperController : MapperControllerBase
    {
        /// <summary>
        /// The synchronizing object goes only to the base constructor; ISynchronizeInvoke lets
        /// calls be marshalled onto the thread that owns the UI.
        /// </summary>
        public MapperController(ISynchronizeInvoke syncObject)
            : base(syncObject)
        { }

        public override void SaveSourceQuantityMapping(TagToPairResourceMapping mapping)
        {
            // The constant true is the only argument this class adds rather than forwards; its
            // meaning lies in ControllerLogic.SaveSourceQuantityMapping.
            this.ControllerLogic.SaveSourceQuantityMapping(mapping, true);
        }

        public override void RemovePair(TagToPairResourceMapping resourceMapping)
        {
            this.ControllerLogic.RemovePair(resourceMapping);
        }

        protected override IEnumerable<TagToPairResourceMapping> GetGridData()
        {
            return this.ControllerLogic.GetGridData();
        }

        protected override void DisplayMappingCountSummary(IEnumerable<TagToPairResourceMapping> originalMappings, IEnumerable<TagToPairResourceMapping> newMappings, bool dataIsFiltered)
        {
            this.ControllerLogic.DisplayMappingCountSummary(originalMappings, newMappings, dataIsFiltered);
        }

        protected override void QueryExtractTask()
        {
            this.ControllerLogic.QueryExtractTask();
        }

        protected override void GatherMappingInputsFromExtractTask(List<DataResource> tags, List<DataResource> quantities)
        {
            this.ControllerLogic.GatherMappingInputsFromExtractTask(tags, quantities);
        }

        protected override void DoLoadTaskSourceNameMapping()
        {
            this.ControllerLogic.DoLoadTaskSourceNameMapping();
        }

        protected override void DoLoadTaskQuantityNameMapping()
        {
            this.ControllerLogic.DoLoadTaskQuantityNameMapping();
        }
    }
}
