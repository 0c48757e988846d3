/*
 * Holds the inputs and derived rows for a bulk edit of downstream source-quantity mappings. The
 * full constructor checks its arguments and stores the mapper, the parent source-quantity mapping
 * and the quantity mappings. It then builds one downstream item per quantity mapping through
 * DownstreamMappingApi, named from the parent source's start name and each quantity's start name.
 * The resulting wrappers collect in NewDownstreamSourceQuantityItems, whose setter can replace the
 * list wholesale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI.Dialogs
{
    public class BulkEditSourceAndQuantityMappingOperationData
    {
        /// <summary>
        /// Leaves Mapper, SourceQuantityMappingItem and QuantityMappingItems null and
        /// NewDownstreamSourceQuantityItems as an empty list; nothing is populated.
        /// </summary>
        public BulkEditSourceAndQuantityMappingOperationData()
        {
        }

        public BulkEditSourceAndQuantityMappingOperationData(
            StaticResourceMapper staticResourceMapper, 
            SourceQuantityMapping sourceQuantityMappingItem,
            List<QuantityMapping> quantityMappingItems)
        {
            if (staticResourceMapper == null)
            {
                throw new ArgumentNullException("staticResourceMapper");
            }

            if (sourceQuantityMappingItem == null)
            {
                throw new ArgumentNullException("sourceQuantityMappingItem");
            }

            // Source is checked here because PopulateNewDownstreamSourceQuantityItems calls Clone
            // on it and would otherwise fail with a NullReferenceException.
            if (sourceQuantityMappingItem.Source == null)
            {
                throw new ArgumentNullException("sourceQuantityMappingItem.Source");
            }

            if (quantityMappingItems == null)
            {
                throw new ArgumentNullException("quantityMappingItems");
            }

            Mapper = staticResourceMapper;
            SourceQuantityMappingItem = sourceQuantityMappingItem;
            QuantityMappingItems = quantityMappingItems;

            // Must run after the three assignments above, since it reads Mapper,
            // SourceQuantityMappingItem and QuantityMappingItems; items are appended to the
            // existing list rather than replacing it.
            PopulateNewDownstreamSourceQuantityItems();
        }

        public StaticResourceMapper Mapper { get; private set; }
        public SourceQuantityMapping SourceQuantityMappingItem { get; private set; }
        public List<QuantityMapping> QuantityMappingItems { get; private set; }

        private List<DownstreamMappingInfoExtended> _newDownstreamSourceQuantityItems = new List<DownstreamMappingInfoExtended>();
        public List<DownstreamMappingInfoExtended> NewDownstreamSourceQuantityItems
        {
            get
            {
                return _newDownstreamSourceQuantityItems;
            }
            set
            {
                _newDownstreamSourceQuantityItems = value;
            }
        }

        public const string DefaultNewQuantityNameValue = "Enter New Quantity End Name";

        /// <summary>
        /// If the cloned source's StartName is Pump1 and a cloned quantity's StartName is Flow, the
        /// downstream item is looked up under Pump1.Flow; an empty QuantityMappingItems leaves the
        /// list empty.
        /// </summary>
        private void PopulateNewDownstreamSourceQuantityItems()
        {
            // Only the StartName of this clone is used below, taken once and shared by every
            // quantity mapping in the loop.
            SourceMapping sourceForNewSourceQuantityMapping = SourceQuantityMappingItem.Source.Clone();

            foreach (QuantityMapping quantityMappingItem in QuantityMappingItems)
            {
                QuantityMapping quantityMappingForSpecificNewSourceQuantityMapping = quantityMappingItem.Clone();

                // Prepopulate only the downstream new container value for both source and quantity containers used,
                // because the on screen button handlers, and underlying business-logic synchronizes those values as the user
                // makes edits. So the application is smart enough to handle differences between values in those container DTO objects as
                // they diverge from one populated from static resource mapper data.
                //
                DownstreamMappingInfoExtended newDownstreamMappingItem = DownstreamMappingApi.BuildNewDownstreamSourceQuantityMappingItemEx(
                    Mapper,
                    sourceForNewSourceQuantityMapping.StartName,
                    quantityMappingForSpecificNewSourceQuantityMapping);

                if (newDownstreamMappingItem != null)
                {
                    NewDownstreamSourceQuantityItems.Add(newDownstreamMappingItem);
                }
            }
        }
    }
}
