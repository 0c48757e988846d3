/*
 * Builds and commits downstream source-quantity mappings, whose source start name joins a parent
 * source's start name and a quantity's start name with a dot. DownstreamMappingApi forms that name
 * and asks the StaticResourceMapper for an existing downstream device under it. It wraps either
 * the found mapping or a freshly named one in a DownstreamMapping. DownstreamMappingInfoExtended
 * pairs that DownstreamMapping with the parent source start name and quantity mapping it came
 * from, exposing the inner mapping's fields through pass-through properties.
 * CommitDownstreamMappingUpsert later adds a new mapping's source and quantities to the mapper, or
 * commits an existing one.
 */
using System;
using System.Collections.Generic;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI.Dialogs
{
    /// <summary>
    /// The pass-through properties read and write DowntreamMappingItem, so edits made through this
    /// wrapper land directly on the wrapped DownstreamMapping; the parent fields record which
    /// source and quantity the row was derived from.
    /// </summary>
    public class DownstreamMappingInfoExtended
    {
        public SourceQuantityMapping SourceQuantityMapping
        {
            get
            {
                return DowntreamMappingItem.SourceQuantityMapping;
            }
        }

        // NOTE: delegates to member of DownstreamMapping.
        //
        public bool IsNew
        {
            get
            {
                return DowntreamMappingItem.IsNew;
            }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string SourceStartID
        {
            get { return DowntreamMappingItem.SourceStartID; }
            set { DowntreamMappingItem.SourceStartID = value;  }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string SourceType
        {
            get { return DowntreamMappingItem.SourceType; }
            set { DowntreamMappingItem.SourceType = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string SourceStartNameSpace
        {
            get { return DowntreamMappingItem.SourceStartNameSpace; }
            set { DowntreamMappingItem.SourceStartNameSpace = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string SourceStartName
        {
            get { return DowntreamMappingItem.SourceStartName; }
            set { DowntreamMappingItem.SourceStartName = value; }
        }

        /// <summary>
        /// Virtual, so a derived class can change how the source end name is read or written; the
        /// base version passes straight through to DowntreamMappingItem.
        /// </summary>
        public virtual string SourceEndName
        {
            get { return DowntreamMappingItem.SourceEndName; }
            set { DowntreamMappingItem.SourceEndName = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string SourceTimezone
        {
            get { return DowntreamMappingItem.SourceTimezone; }
            set { DowntreamMappingItem.SourceTimezone = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string QuantityStartID
        {
            get { return DowntreamMappingItem.QuantityStartID; }
            set { DowntreamMappingItem.QuantityStartID = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string QuantityType
        {
            get { return DowntreamMappingItem.QuantityType; }
            set { DowntreamMappingItem.QuantityType = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string QuantityStartNameSpace
        {
            get { return DowntreamMappingItem.QuantityStartNameSpace; }
            set { DowntreamMappingItem.QuantityStartNameSpace = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public string QuantityStartName
        {
            get { return DowntreamMappingItem.QuantityStartName; }
            set { DowntreamMappingItem.QuantityStartName = value; }
        }

        // Delegating to public property of DownstreamMapping member.
        //
        public virtual string QuantityEndName
        {
            get { return DowntreamMappingItem.QuantityEndName; }
            set { DowntreamMappingItem.QuantityEndName = value; }
        }

        // NOTE: delegates to member of DownstreamMapping.
        //
        public double ScalingFactor
        {
            get
            {
                return DowntreamMappingItem.ScalingFactor;
            }
            set
            {
                DowntreamMappingItem.ScalingFactor = value;
            }
        }

        // NOTE: delegates
        //
        public List<string> SourceTypeList
        {
            get
            {
                return DowntreamMappingItem.SourceTypeList;
            }
        }

        // NOTE: delegates
        //
        public List<string> SourceNamespaceList
        {
            get
            {
                return DowntreamMappingItem.SourceNamespaceList;
            }
        }

        // NOTE: delegates
        //
        public List<string> QuantityTypeList
        {
            get
            {
                return DowntreamMappingItem.QuantityTypeList;
            }
        }

        // NOTE: delegates
        //
        public List<string> QuantityNamespaceList
        {
            get
            {
                return DowntreamMappingItem.QuantityNamespaceList;
            }
        }

        // NOTE: delegates
        //
        public List<string> QuantityEndNameList
        {
            get
            {
                return DowntreamMappingItem.QuantityEndNameList;
            }
        }

        /// <summary>
        /// The public setter lets the wrapped mapping be swapped; every pass-through property then
        /// reads and writes the new instance, and setting it to null makes them throw
        /// NullReferenceException.
        /// </summary>
        public DownstreamMapping DowntreamMappingItem { get; set; }

        /// <summary>
        /// Rejects a null mapping or quantity mapping, but accepts a null or empty
        /// parentSourceStartName, which is stored as given.
        /// </summary>
        public DownstreamMappingInfoExtended(
            DownstreamMapping downstreamMapping,
            string parentSourceStartName,
            QuantityMapping quantityMapping)
        {
            if (downstreamMapping == null)
            {
                throw new ArgumentNullException("downstreamMapping");
            }

            if (quantityMapping == null)
            {
                throw new ArgumentNullException("quantityMapping");
            }

            DowntreamMappingItem = downstreamMapping;
            ParentSourceStartName = parentSourceStartName;
            ParentQuantityMapping = quantityMapping;
        }

        public string ParentSourceStartName { get; set; }

        public string ParentQuantityStartName
        {
            get
            {
                // Falls back to an empty string when ParentQuantityMapping has been set to null
                // after construction, since the constructor itself never stores null.
                return (this.ParentQuantityMapping != null) ? this.ParentQuantityMapping.StartName : string.Empty;
            }
        }

        public QuantityMapping ParentQuantityMapping { get; set; }
    }

    public class DownstreamMappingApi
    {
        /// <summary>
        /// Shared by both name builders, so they produce the same name for the same inputs.
        /// </summary>
        public const string DownstreamSourceStartNameFormatString = "{0}.{1}";

        /// <summary>
        /// Returns an empty string unless both parts are non-empty; for example Pump1 and Flow give
        /// Pump1.Flow, while Pump1 and null give an empty string.
        /// </summary>
        public static string GetDownstreamMappingSourceStartName(string parentSourceStartName, string parentQuantityStartName)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(parentSourceStartName) &&
                !string.IsNullOrEmpty(parentQuantityStartName))
            {
                result = string.Format(DownstreamSourceStartNameFormatString, parentSourceStartName, parentQuantityStartName);
            }

            return result;
        }

        /// <summary>
        /// Passes parentSourceStartName both into the lookup name and into the wrapper's
        /// ParentSourceStartName, and the same quantityMapping as ParentQuantityMapping. A null
        /// quantityMapping fails inside the inner builder with a NullReferenceException before the
        /// wrapper's argument check is reached.
        /// </summary>
        public static DownstreamMappingInfoExtended BuildNewDownstreamSourceQuantityMappingItemEx(
            StaticResourceMapper staticMapper, string parentSourceStartName, QuantityMapping quantityMapping)
        {
            return new DownstreamMappingInfoExtended(
                BuildNewDownstreamSourceQuantityMappingItem(staticMapper, parentSourceStartName, quantityMapping),
                parentSourceStartName,
                quantityMapping);
        }

        public static DownstreamMapping BuildNewDownstreamSourceQuantityMappingItem(
            StaticResourceMapper staticMapper, string parentSourceStartName, QuantityMapping quantityMapping)
        {
            // Unlike GetDownstreamMappingSourceStartName, this does not check for empty parts:
            // string.Format renders a null parent name as empty, so a null parent with quantity
            // Flow gives .Flow.
            string nameOfSourceForNewSourceQuantityMapping = string.Format(
                DownstreamSourceStartNameFormatString,
                parentSourceStartName,
                quantityMapping.StartName);

            DownstreamMapping downstreamMapping = null;

            // NOTE: This attempts to lookup /find an existing downstream
            // source quantity mapping item, under the name we set above.
            //
            SourceQuantityMapping existingSourceQuantityMappingItem = staticMapper.LookupDownstreamDevice(nameOfSourceForNewSourceQuantityMapping);

            if (existingSourceQuantityMappingItem != null)
            {
                // An existing downstream device is wrapped as found; the quantityMapping argument
                // is not passed on in this branch.
                downstreamMapping = new DownstreamMapping(staticMapper, existingSourceQuantityMappingItem);
            }

            else
            {
                // NOTE: Since no downstream device/source quantity mapping item was found 
                // by lookup matching our inferred start name, we assign the start name
                // we inferred to it.
                //
                downstreamMapping = new DownstreamMapping(staticMapper, nameOfSourceForNewSourceQuantityMapping, quantityMapping);
            }

            return downstreamMapping;
        }

        /// <summary>
        /// A null mapping is ignored. For a mapping whose IsNew is true, its Source and Quantities
        /// are added to the mapper only when addNewContentToMapper is true, so with false the call
        /// changes nothing. Any other mapping is saved through its own Commit.
        /// </summary>
        public static void CommitDownstreamMappingUpsert(
            StaticResourceMapper staticMapper, bool addNewContentToMapper, DownstreamMapping downstreamMapping)
        {
            if (downstreamMapping == null)
            {
                return;
            }

            if (downstreamMapping.IsNew)
            {
                // Re-create the downstream source quantity mapping content.
                //
                List<SourceMapping> sources =
                    new List<SourceMapping> { downstreamMapping.SourceQuantityMapping.Source };

                if (addNewContentToMapper)
                {
                    staticMapper.AddSourceQuantityMappings(sources, downstreamMapping.SourceQuantityMapping.Quantities);
                }
            }
            else
            {
                downstreamMapping.Commit();
            }
        }
    }
}
