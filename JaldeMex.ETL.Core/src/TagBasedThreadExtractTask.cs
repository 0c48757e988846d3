/*
 * Adapts the pair-based extract to tags: one tag list serves as both the source list and the
 * quantity list. Each pair's tuples are filled from ExtractTag, using only its source and position
 * counter.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JaldeMex.ETL.Core
{
    public abstract class TagBasedThreadExtractTask : SQThreadExtractTask, IMappingConfigurationCoreOptions
    {
        protected abstract List<TVTuple> ExtractTag(DataResource tag, PositionCounter pc);
        public abstract List<DataResource> GetTags();


        protected sealed override void ExtractSourceQuantity(SQData pair)
        {
            pair.Tuples = ExtractTag(pair.Source, pair.PositionCounter);
        }

        /// <summary>
        /// The quantity is ignored, so every pair with the same source name gets the same
        /// position-counter key.
        /// </summary>
        public sealed override string GetPositionCounterKey(DataResource source, DataResource quantity)
        {
            return source.ResourceName;
        }

        public sealed override List<DataResource> GetSources()
        {
            return GetTags();
        }

        public sealed override List<DataResource> GetQuantities()
        {
            return GetTags();
        }

        #region IMappingConfigurationCoreOptions Members
        [Browsable(false)]
        public virtual bool UseSingleGridMappingTab { get { return false; } }

        #endregion
    }
}
