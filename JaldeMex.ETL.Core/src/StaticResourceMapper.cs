#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using log4net;
using ValreNex.Tactical.Common.DateTimeUtilities;

#endregion

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// This is the child class that will inherit from the ResourceMapper class.
    /// The rule for inheritance...always take this path (->) with these rules <--
    /// 1. If you want virtual functions - then use abstract
    /// 2. If you want to override an inherited member, with shadow functionality mark it as new
    /// 3. Avoid shadowing where possible
    /// 4. If you want to hide a member in an associated class, mark it as new (default - third item above)
    /// 5. If you want to hide or override, make sure you mark that item with the correct keyword as
    /// described above. That way the compiler should be satisfied......The comiler does not like
    /// when you supress.. the permissions to the data have changed when you mask with new/shadows
    /// </summary>
    public partial class StaticResourceMapper : ResourceMapper
    {
        private const string c_DefaultPairsDiscoveryKey = "DiscoverPairsFeatureResults";
        private List<SourceMapping> m_SourceMappings;
        private List<QuantityMapping> m_QuantityMappings;
        private List<SourceQuantityMapping> m_SourceQuantityMappings;
        private IDictionary<string, IList<SourceQuantityMapping>> m_DiscoveredPairsCache;
        private Dictionary<string, SourceQuantityMapping> m_DownstreamSqmByStartName;
        private Dictionary<string, List<SourceQuantityMapping>> m_LinkedSqmByStartName;

        private KeyBasedSourceQuantityMappings m_SourceQuantityMappingDictionary;
        private List<string> m_EndSourceSelections;
        private List<string> m_EndQuantitySelections;
        private string m_DefaultTimeZone;

        [XmlElement("DefaultTimezone")]
        public string DefaultTimezone
        {
            get => m_DefaultTimeZone;
            set => m_DefaultTimeZone = value;
        }

        [XmlArray("EndSourceSelections")]
        public List<string> EndSourceSelections
        {
            get => m_EndSourceSelections;
            set => m_EndSourceSelections = value;
        }

        [XmlArray("EndQuantitySelections")]
        public List<string> EndQuantitySelections
        {
            get => m_EndQuantitySelections;
            set => m_EndQuantitySelections = value;
        }

        [XmlArray("SourceMappings")]
        public List<SourceMapping> SourceMappings
        {
            get => m_SourceMappings;
        }

        [XmlArray("QuantityMappings")]
        public List<QuantityMapping> QuantityMappings
        {
            get => m_QuantityMappings;
        }

        [XmlArray("SourceQuantityMappings")]
        public List<SourceQuantityMapping> SourceQuantityMappings
        {
            get => m_SourceQuantityMappings;
            set
            {
                m_SourceQuantityMappings = value;
                // Dropping both lookup caches forces them to be rebuilt from the new list on the
                // next downstream or linked lookup; without this they would keep answering from
                // the old list.
                m_DownstreamSqmByStartName = null;
                m_LinkedSqmByStartName = null;
            }
        }

        [XmlIgnore]
        public IList<SourceQuantityMapping> DiscoveredPairs
        {
            get
            {
                PrepareDiscoveredPairsEntry();
                return DiscoveredPairsCache[c_DefaultPairsDiscoveryKey];
            }
        }

        [XmlArray("DefaultDiscoveredPairMappings")]
        public SourceQuantityMapping[] DefaultDiscoveredPairMappings
        {
            get => DiscoveredPairs.ToArray();
            set
            {
                if (value != null && value.Length > 0)
                {
                    AddOrUpdatePairsDiscoveryResultSet(new List<SourceQuantityMapping>(value));
                }
            }
        }

        [XmlIgnore]
        public IDictionary<string, IList<SourceQuantityMapping>> DiscoveredPairsCache
        {
            get
            {
                if (m_DiscoveredPairsCache == null)
                {
                    m_DiscoveredPairsCache = new Dictionary<string, IList<SourceQuantityMapping>>();
                }
                return m_DiscoveredPairsCache;
            }
            set => m_DiscoveredPairsCache = value;
        }

        private bool m_IsSupportForOneToManyConditionEnabled = false;
        public bool IsSupportForOneToManyConditionEnabled {
            get { return m_IsSupportForOneToManyConditionEnabled; }
            set
            {
                m_IsSupportForOneToManyConditionEnabled = value;
            }
        }

        private bool m_IsSingleQuantityPerMappingItemEnabled = false;

        public bool IsSingleQuantityPerMappingItemEnabled
        {
            get => m_IsSingleQuantityPerMappingItemEnabled;
            set => m_IsSingleQuantityPerMappingItemEnabled = value;
        }

        /// <summary>
        /// This is the default constructor for the integration specific static resource mapper
        /// </summary>
        public StaticResourceMapper()
        {
            m_SourceMappings = new List<SourceMapping>();
            m_QuantityMappings = new List<QuantityMapping>();
            m_SourceQuantityMappings = new List<SourceQuantityMapping>();
            m_EndSourceSelections = new List<string>();
            m_EndQuantitySelections = new List<string>();
            m_DefaultTimeZone = string.Empty;
        }

        /// <summary>
        /// This is a helper method that I have created for the integration.  It creates all the combinations
        /// of S->Q for a customer to select for mapping.  They are what we call static resources as per the old architecture.
        /// This used to be part of the resource mapping form, but I did not feel that adding more variables which needed
        /// resource namespace etc to this class wouldn't work.
        /// </summary>
        /// <returns></returns>
        public override List<SQData> GetSourceQuantityPairsForImport()
        {
            List<SQData> pairsToMap = new List<SQData>();

            for (int sourceQuantityMappingsIndex = 0; sourceQuantityMappingsIndex < SourceQuantityMappings.Count; sourceQuantityMappingsIndex++)
            {
                SourceQuantityMapping tempSQM = SourceQuantityMappings[sourceQuantityMappingsIndex];
                if (tempSQM.Import)
                {
                    for (int quantityIndex = 0;
                         quantityIndex < SourceQuantityMappings[sourceQuantityMappingsIndex].Quantities.Count;
                         quantityIndex++)
                    {
                        DataResource sourceForPair = new DataResource(tempSQM.Source.StartName,
                            tempSQM.Source.StartNameSpace,
                            tempSQM.Source.StartID, tempSQM.Source.ResourceType);
                        DataResource quantityForPair = new DataResource(tempSQM.Quantities[quantityIndex].StartName,
                            tempSQM.Quantities[quantityIndex].StartNameSpace,
                            tempSQM.Quantities[quantityIndex].StartID, tempSQM.Quantities[quantityIndex].ResourceType);

                        if (tempSQM.Source.IsLinked)
                        {
                            sourceForPair.SetIsLinkedFlag(true);
                        }

                        SQData temp = new SQData(sourceForPair, quantityForPair);

                        pairsToMap.Add(temp);
                    }
                }
            }

            return pairsToMap;
        }

        /// <summary>
        /// This is a helper method that allows the job to create the pairs for importing based off of a list of sources to import
        /// </summary>
        /// <param name="sourcesToImport">The list of sources to use when creating the S->Q data pairs</param>
        /// <returns>pairsToMap</returns>
        public override List<SQData> GetSourceQuantityPairsForImport(List<DataResource> sourcesToImport)
        {
            // create a list quantity DataResources from my QuantityMappings
            List<DataResource> quantities = new List<DataResource>(QuantityMappings.Count);
            foreach (QuantityMapping quantityMapping in QuantityMappings)
            {
                quantities.Add(new DataResource(quantityMapping.StartName, quantityMapping.StartNameSpace,
                    quantityMapping.StartID, quantityMapping.ResourceType));
            }

            // initialize list of S->Q pairs as the number of quantities times the number of sources - since we need all 
            // possible pairs (i.e. Cartesian product)
            List<SQData> pairsToMap = new List<SQData>(sourcesToImport.Count * quantities.Count);

            foreach (DataResource sourceResource in sourcesToImport)
            {
                foreach (DataResource quantityResource in quantities)
                {
                    pairsToMap.Add(new SQData(sourceResource, quantityResource));
                }
            }

            return pairsToMap;
        }

        /// <summary>
        /// This method will do all mapping, Source,Quantity, MetaData mapping and timezone/scaling if needed.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="setTimezone"></param>
        /// <param name="observeDST"></param>
        /// <param name="doScaling"></param>
        public override void DoMapping(TaskData data, bool setTimezone, bool observeDST, bool doScaling)
        {
            // do mapping for split pairs collection
            DoMappingWork(data.Pairs, setTimezone, observeDST, doScaling);

            // if data is PairGroupTaskData it has additional pairs
            // which needs to be mapped
            PairGroupTaskData pairGrpData = data as PairGroupTaskData;
            if (pairGrpData != null)
            {
                if (pairGrpData.PairGroups != null)
                {
                    foreach (SQPairsGroup pairsGroup in pairGrpData.PairGroups.Values)
                    {
                        DoMappingWork(pairsGroup.Pairs, setTimezone, observeDST, doScaling);
                    }
                }
            }
        }

        [Obsolete("Use the new overload instead of this one, as it handles source quantity mappings for PairGroup data containers.")]
        public override void DoMapping(List<SQData> data, bool setTimezone, bool observeDST, bool doScaling)
        {
            DoMappingWork(data, setTimezone, observeDST, doScaling);
        }

        /// <summary>
        /// This is a protected method that will do the mapping of source, Quantity and MetaData.
        /// Effective refactoring (i.e. delegating most of the work to a supporting method) 
        /// now allows us to easily reuse this code for split pairs or other additional data 
        /// that needs to be source-quantity mapped.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="setTimezone"></param>
        /// <param name="observeDST"></param>
        /// <param name="doScaling"></param>
        protected void DoMappingWork(List<SQData> data, bool setTimezone, bool observeDST, bool doScaling)
        {
            KeyBasedSourceQuantityMappings sourceQuantityMappingDictionary =
                	new KeyBasedSourceQuantityMappings(this.SourceQuantityMappings, this.IsSingleQuantityPerMappingItemEnabled);

            KeyBasedSourceQuantityMappings.KeyBasedQuantityMappings quantityMappingDictionary = new KeyBasedSourceQuantityMappings.KeyBasedQuantityMappings(QuantityMappings);

            bool autoSrcDisc = m_ResourceMappingMode.Equals(ResourceMappingMode.AutoSourceDiscovery);

            // for each source quantit pair we will try to map new names for
            // source and quantitie
            foreach (SQData pair in data)
            {
                // flag for knowing whether timezone should be set or not
                bool timezonemappingdone = false;
                double scale = 1.0;
                IONTimeZoneBase tz = null;
                // The original (pre-rename) names are preferred, so a pair that was already
                // renamed still produces the same key. For example, source "M1" renamed to
                // "Site/M1" with quantity "kWh" gives "M1.kWh".
                string fullname = string.Format("{0}.{1}", string.IsNullOrEmpty(pair.Source.OldResourceName)
                        ? pair.Source.ResourceName
                        : pair.Source.OldResourceName,
                    string.IsNullOrEmpty(pair.Quantity.OldResourceName)
                        ? pair.Quantity.ResourceName
                        : pair.Quantity.OldResourceName);
                SourceQuantityMapping sqmFromDownstreamMapping = null;

                // A source whose metadata flags it as linked is never looked up as a downstream
                // parent. This keeps linked copies from being remapped a second time through the
                // downstream table.
                if (IsCandidateForDownstreamParent(pair))
                {
                    sqmFromDownstreamMapping = LookupDownstreamDevice(fullname);
                }

                if (sqmFromDownstreamMapping != null)
                {
                    // A downstream entry is used only when it is marked for import and carries a
                    // source and at least one quantity. Only the first quantity is used, so any
                    // further quantities on a downstream entry are ignored.
                    if (sqmFromDownstreamMapping.Import && sqmFromDownstreamMapping.Source != null &&
                        sqmFromDownstreamMapping.Quantities != null && sqmFromDownstreamMapping.Quantities.Count > 0 &&
                        sqmFromDownstreamMapping.Quantities[0] != null)
                    {
                        // apply downstream mapping to source
                        pair.Source = new DataResource();
                        pair.Source.MapToNewResourceName(sqmFromDownstreamMapping.Source.EndName);
                        pair.Source.ResourceID = sqmFromDownstreamMapping.Source.StartID;
                        pair.Source.ResourceNamespace = sqmFromDownstreamMapping.Source.StartNameSpace;
                        pair.Source.ResourceType = sqmFromDownstreamMapping.Source.ResourceType;
                        // apply downstream mapping to quantity
                        pair.Quantity = new DataResource();
                        pair.Quantity.MapToNewResourceName(sqmFromDownstreamMapping.Quantities[0].EndName);
                        pair.Quantity.ResourceID = sqmFromDownstreamMapping.Quantities[0].StartID;
                        pair.Quantity.ResourceNamespace = sqmFromDownstreamMapping.Quantities[0].StartNameSpace;
                        pair.Quantity.ResourceType = sqmFromDownstreamMapping.Quantities[0].ResourceType;
                        scale = sqmFromDownstreamMapping.Quantities[0].ScalingFactor;
                        tz = IONTimeZoneBase.GetTimeZone(sqmFromDownstreamMapping.SourceTimezone);
                    }
                    else
                    {
                        // set this back to null so that we perform the normal case of looking up the source quantity mapping
                        sqmFromDownstreamMapping = null;
                    }
                }

                // A quantity that is already mapped, for example by the downstream branch above,
                // is never renamed a second time.
                if (!pair.Quantity.HasBeenMapped)
                {
                    switch (m_ResourceMappingMode)
                    {
                        case ResourceMappingMode.Manual:
                            // In single-quantity mode the key is built from both source and
                            // quantity. Otherwise it is the source's pre-rename name, falling back
                            // to the current name when the source has not been renamed yet, so the
                            // key matches the StartName the dictionary was built with.
                            string pairKey = IsSingleQuantityPerMappingItemEnabled ? MappingItemKeyHelper.GetPairKey(pair.Source, pair.Quantity, pair.Source.HasBeenMapped) : 
                                             pair.Source.HasBeenMapped ? pair.Source.OldResourceName : pair.Source.ResourceName;

                            // When nothing matches, the lookup returns the quantity's own name, so
                            // an unmapped quantity keeps its name instead of being blanked.
                            pair.Quantity.MapToNewResourceName(sourceQuantityMappingDictionary.GetQuantityEndName(pairKey,
                                                                                                                  pair.Quantity.ResourceName));
                            break;

                        case ResourceMappingMode.AutoSourceDiscovery:
                            pair.Quantity.MapToNewResourceName(quantityMappingDictionary.GetQuantityEndName(pair.Quantity.ResourceName));
                            break;

                        case ResourceMappingMode.AutoPairDiscovery:
                            // In pair discovery the quantity is renamed only when a candidate end
                            // name was set earlier. Otherwise it keeps its name.
                            if (pair.Quantity.HasEndNameCandidateBeenSet &&
                                !pair.Quantity.HasBeenMapped)
                            {
                                pair.Quantity.MapToCandidateEndName();
                            }
                            break;

                        default:
                            throw new ApplicationException("Unknown ResourceMappingMode: " + m_ResourceMappingMode);
                    }
                }

                // This must run after the quantity is renamed, because the lookups inside use the
                // quantity's OldResourceName.
                DoQuantityPropertyMapping(pair, sourceQuantityMappingDictionary, quantityMappingDictionary);

                // Sources that the downstream branch already mapped skip this renaming and also
                // skip the source property mapping.
                if (!pair.Source.HasBeenMapped)
                {
                    if (autoSrcDisc && pair.Source.HasEndNameCandidateBeenSet)
                    {
                        pair.Source.MapToCandidateEndName();
                    }
                    else
                    {
                        // In single-quantity mode a pair key that is not found keeps the source's
                        // current name, since the pair key itself is not a source name.
                        string sourceEndNameLookupKey = IsSingleQuantityPerMappingItemEnabled ?
                                                        (sourceQuantityMappingDictionary.GetSource(MappingItemKeyHelper.GetPairKey(pair, true)) != null ?
                                                         sourceQuantityMappingDictionary.GetSourceEndName(MappingItemKeyHelper.GetPairKey(pair, true)) :
                                                         pair.Source.ResourceName) :
                                                        sourceQuantityMappingDictionary.GetSourceEndName(pair.Source.ResourceName);

                        // only execute this bit if we don't have a candidate name for rename
                        pair.Source.MapToNewResourceName(sourceEndNameLookupKey);
                    }

                    DoSourcePropertyMapping(pair, sourceQuantityMappingDictionary);
                }

                if (setTimezone)
                {
                    if (sqmFromDownstreamMapping == null)
                    {
                        switch (m_ResourceMappingMode)
                        {
                            case ResourceMappingMode.Manual:
                                // create three scalars to hold information found in quantity mappings
                                string timezoneLookupKey = IsSingleQuantityPerMappingItemEnabled ? 
                                                           MappingItemKeyHelper.GetPairKey(pair.Source, pair.Quantity, true) : pair.Source.OldResourceName;


                                string timeZone = sourceQuantityMappingDictionary.GetSourceTimezone(timezoneLookupKey);
                                // In Manual mode a source with no time zone is a hard failure, and
                                // the whole batch stops here instead of getting a default zone.
                                if (string.IsNullOrWhiteSpace(timeZone))
                                {
                                    throw new ApplicationException("Could not find the time zone for " +
                                                                   pair.Source.OldResourceName);
                                }
                                
                                tz = IONTimeZoneBase.GetTimeZone(timeZone);
                                break;

                            case ResourceMappingMode.AutoSourceDiscovery:
                            case ResourceMappingMode.AutoPairDiscovery:
                                // Discovery modes always use the mapper-wide default zone and
                                // ignore any per-source zone.
                                tz = IONTimeZoneBase.GetTimeZone(this.m_DefaultTimeZone);
                                break;

                            default:
                                throw new ApplicationException("Unknown ResourceMappingMode: " + m_ResourceMappingMode);
                        }
                    }

                    // This changes the zone object that GetTimeZone returned. Whether that object
                    // is shared with other callers depends on GetTimeZone.
                    if (observeDST == false)
                    {
                        tz.ObservesDaylightTime = false;
                    }

                    // The flag means "tuples need a pass". Scaling sets it too, although the name
                    // mentions only time zones.
                    timezonemappingdone = true;
                }

                if (doScaling)
                {
                    if (sqmFromDownstreamMapping == null)
                    {
                        // A lookup that fails gives 1.0, so scaling leaves the values unchanged.
                        scale = IsSingleQuantityPerMappingItemEnabled ?
                                sourceQuantityMappingDictionary.GetQuantityScalingFactorViaPairKey(MappingItemKeyHelper.GetPairKey(pair.Source, pair.Quantity, true), pair.Quantity.OldResourceName) : 
                                sourceQuantityMappingDictionary.GetQuantityScalingFactor(pair.Source.OldResourceName, pair.Quantity.OldResourceName);
                    }

                    // A downstream entry keeps the scale it already took from its first quantity,
                    // so the lookup above is skipped.
                    timezonemappingdone = true;
                }

                // do timezone mapping and unit scaling if required
                if (timezonemappingdone)
                {
                    foreach (TVTuple tuple in pair.Tuples)
                    {
                        if (setTimezone)
                        {
                            tuple.Timestamp.Timezone = tz;
                        }

                        // Non-numeric, null and DBNull values pass through unscaled. NaN and
                        // infinity are also left as they are, so they are never multiplied.
                        if (doScaling &&
                            tuple.IsValueNumeric &&
                            tuple.Val != null &&
                            (tuple.Val is DBNull) == false)
                        {
                            double val = Convert.ToDouble(tuple.Val);
                            if (double.IsNaN(val) == false && double.IsInfinity(val) == false)
                            {
                                tuple.Val = val * scale;
                            }
                        }
                    }
                }
            }
        }

        private void DoSourcePropertyMapping(SQData pair, KeyBasedSourceQuantityMappings sourceQuantityMappingDictionary)
        {
            IDataResourcePropertyDependendantTask tDataResourcePropertyDependendantTask = this.DataResourcePropertyDependendantTask;
            if (tDataResourcePropertyDependendantTask != null && tDataResourcePropertyDependendantTask.IsSourcePropertyMappingEnabled)
            {
                // The lookup uses the pre-rename name, so this runs only after the source has been
                // renamed.
                SourceMapping mapping = sourceQuantityMappingDictionary.GetSource(pair.Source.OldResourceName);
                if (mapping != null)
                {
                    if (tDataResourcePropertyDependendantTask.IsSourceIdMappingEnabled)
                    {
                        pair.Source.ResourceID = mapping.StartID;
                    }
                    if (tDataResourcePropertyDependendantTask.IsSourceTypeMappingEnabled)
                    {
                        pair.Source.ResourceType = mapping.ResourceType;
                    }
                    if (tDataResourcePropertyDependendantTask.IsSourceNamespaceMappingEnabled)
                    {
                        pair.Source.ResourceNamespace = mapping.StartNameSpace;
                    }
                }
            }
        }

        private void DoQuantityPropertyMapping(SQData pair, KeyBasedSourceQuantityMappings sourceQuantityMappingDictionary, KeyBasedSourceQuantityMappings.KeyBasedQuantityMappings quantityMappingDictionary)
        {
            IDataResourcePropertyDependendantTask tDataResourcePropertyDependendantTask = this.DataResourcePropertyDependendantTask;
            if (tDataResourcePropertyDependendantTask != null && tDataResourcePropertyDependendantTask.IsQuantityPropertyMappingEnabled)
            {
                QuantityMapping mapping = null;
                // In AutoPairDiscovery no mapping is looked up, so the quantity keeps its ID, type
                // and namespace.
                switch (m_ResourceMappingMode)
                {
                    case ResourceMappingMode.Manual:
                        mapping = sourceQuantityMappingDictionary.GetQuantity(pair.Source.HasBeenMapped ? pair.Source.OldResourceName : pair.Source.ResourceName, pair.Quantity.OldResourceName);
                        break;
                    case ResourceMappingMode.AutoSourceDiscovery:
                        mapping = quantityMappingDictionary.GetQuantity(pair.Quantity.OldResourceName);
                        break;
                }

                if (mapping != null)
                {
                    if (tDataResourcePropertyDependendantTask.IsQuantityIdMappingEnabled)
                    {
                        pair.Quantity.ResourceID = mapping.StartID;
                    }
                    if (tDataResourcePropertyDependendantTask.IsQuantityTypeMappingEnabled)
                    {
                        pair.Quantity.ResourceType = mapping.ResourceType;
                    }
                    if (tDataResourcePropertyDependendantTask.IsQuantityNamespaceMappingEnabled)
                    {
                        pair.Quantity.ResourceNamespace = mapping.StartNameSpace;
                    }
                }
            }
        }

        /// <summary>
        /// Only a true IsLinked entry excludes the pair. A missing key, or missing metadata, counts
        /// as a candidate. The cast throws if the stored value is not a bool.
        /// </summary>
        private static bool IsCandidateForDownstreamParent(SQData pair)
        {
            bool isCandidate = true;

            if (pair != null &&
                pair.Source != null &&
                pair.Source.ResourceMetaDataDictionary != null &&
                pair.Source.ResourceMetaDataDictionary.ContainsKey("IsLinked"))
            {
                if ((bool)pair.Source.ResourceMetaDataDictionary["IsLinked"])
                {
                    isCandidate = false;
                }
            }

            return isCandidate;
        }

        /// <summary>
        /// This is a helper method that will add the provided source to quantity pair in the event that a user would choose
        /// to keep the old mappings when launching the source/quantity mapping form.
        /// </summary>
        /// <param name="sources">The list of start names for the sources just from the current import.</param>
        /// <param name="quantities">The list of start names for the quantities from the current import.</param>
        public void AddSourceQuantityMappings(List<SourceMapping> sources, List<QuantityMapping> quantities)
        {
            KeyBasedSourceQuantityMappings sourceQuantityMappingDictionary = 
                new KeyBasedSourceQuantityMappings(this.SourceQuantityMappings, this.IsSingleQuantityPerMappingItemEnabled);

            // loop over the sources. I want to go through the entire list of sources and verify if they exist in the map
            // if so we add to them, else we create the mapping for the source and its quantities.
            for (int sourceIndex = 0; sourceIndex < sources.Count; sourceIndex++)
            {
                sourceQuantityMappingDictionary.AddQuantitiesForSource(sources[sourceIndex], quantities);
            }
            // An added downstream mapping must be found by the next LookupDownstreamDevice.
            m_DownstreamSqmByStartName = null;
        }

        [Obsolete(@"This method is deprecated and should not be used.
        It was originally designed to be used by job-specific UI's 
        (and supporting classes) that automate lengthy source/quantity mapping tasks. 
        This method makes several assumptions about the sqmList parameter and 
        it will not work as expected if these assumptions are not met.
        The sqmList parameter must include only 'downstream' SQ pairs, and 
        each SourceMapping in the list must have a unique StartName. 
        Legal example #1 - this is legal: [S1_Q1, S2_Q2, ..., Sn_Qn].
        Illegal example #1 - this is not legal: [S1_Q1, S1_Q2, ..., S1_Qn].
        This method is not efficient if called repeatedly.")]
        public void AddDownstreamSourceQuantityMappings(List<SourceQuantityMapping> sqmList)
        {
            AddDownstreamSourceQuantityMappings(sqmList, null);
        }

        [Obsolete]
        public void AddDownstreamSourceQuantityMappings(List<SourceQuantityMapping> sqmList, IDownstreamMappingManager downstreamMappingManager)
        {
            this.PrepareMappingDictionary();
            Dictionary<string, string> endNamesByStartName = new Dictionary<string, string>();
            bool rawOneToManyFlag = IsSupportForOneToManyConditionEnabled;
            foreach (SourceQuantityMapping sqm in sqmList)
            {
                SourceMapping sourceMapping = sqm.Source;
                SourceMapping newParentSourceMapping = null;
                // A parent is linked only when the one-to-many check found the same StartName with
                // a different EndName and the feature flag is on. The flag is read once, before
                // the loop.
                if (this.CheckOneToManyCondition(sqm, sqmList, downstreamMappingManager, endNamesByStartName, ref newParentSourceMapping) && newParentSourceMapping != null && rawOneToManyFlag)
                {
                    sqm.Source.IsLinked = true;
                    newParentSourceMapping.IsLinked = true;
                    sourceMapping = newParentSourceMapping;
                    if (downstreamMappingManager != null && downstreamMappingManager.LinkedParentSourceMappingsByDonorKey != null)
                    {
                        // Only the first quantity builds the donor key, and an empty Quantities
                        // list throws here.
                        QuantityMapping qm = sqm.Quantities[0];
                        string donorKey = downstreamMappingManager.GetDonorKey(sqm.Source, qm);
                        // The first donor for a key wins; later ones with the same key are not
                        // recorded.
                        if (!downstreamMappingManager.LinkedParentSourceMappingsByDonorKey.ContainsKey(donorKey))
                        {
                            IDonorSourceMappingPairInfo donorMapping = new DonorSourceMappingPairInfo(newParentSourceMapping, qm, sqm);
                            downstreamMappingManager.LinkedParentSourceMappingsByDonorKey.Add(donorKey, donorMapping);
                        }
                    }
                }

                // The list only ever holds one source, so the loop adds the quantities exactly
                // once.
                List<SourceMapping> sourceMappingsList = new List<SourceMapping>();
                sourceMappingsList.Add(sourceMapping);
                for (int i = 0; i < sourceMappingsList.Count; ++i)
                {
                    // This writes into the cached dictionary, built once by
                    // PrepareMappingDictionary, and not into a fresh one as DoMappingWork does.
                    m_SourceQuantityMappingDictionary.AddQuantitiesForSource(sourceMappingsList[i], sqm.Quantities);
                }
            }
        }        

        /// <summary>
        /// This method clears all discovered pairs entries.
        /// The collection still exists in the cache, but it now contains no entries.        
        /// </summary>
        public void ClearAllDiscoveredPairsEntries()
        {
            DiscoveredPairsCache.Clear();
        }

        /// <summary>
        /// This method clears the 'default' discovered pairs entry.
        /// The collection still exists in the cache, but it now contains no entries.        
        /// </summary>
        public void ClearDiscoveredPairsDefaultEntry()
        {
            ClearDiscoveredPairsEntry(c_DefaultPairsDiscoveryKey);
        }

        /// <summary>
        /// This method clears the discovered pairs entry if the collection exists.
        /// The collection still exists for the specified key in the cache,
        /// but it now contains no entries.        
        /// </summary>
        /// <param name="key"></param>
        public void ClearDiscoveredPairsEntry(string key)
        {
            if (DiscoveredPairsCache.ContainsKey(key))
            {
                DiscoveredPairsCache[key] = new List<SourceQuantityMapping>();
            }
        }

        /// <summary>
        /// This method adds a 'DiscoveredPairsResultsSet' to the cache only if one doesn't already exist
        /// for the specified key.  See method of same name with key param for details.
        /// </summary>
        /// <param name="pairs"></param>
        public void AddOrUpdatePairsDiscoveryResultSet(IList<SourceQuantityMapping> pairs)
        {
            AddOrUpdateDiscoveredPairsResultsSet(c_DefaultPairsDiscoveryKey, pairs);
        }

        public void AddItemToPairsDiscoveryResultSet(SourceQuantityMapping mappingItem)
        {
            if (mappingItem == null)
            {
                return;
            }
            AddItemToPairsDiscoveryResultSet(mappingItem, c_DefaultPairsDiscoveryKey);
        }

        public void AddItemToPairsDiscoveryResultSet(SourceQuantityMapping mappingItem, string key)
        {
            if ((mappingItem == null) || string.IsNullOrWhiteSpace(key))
            {
                return;
            }

            PrepareDiscoveredPairsEntry(key);
            if (!DiscoveredPairsCache[key].Contains(mappingItem))
            {
                DiscoveredPairsCache[key].Add(mappingItem);
            }
        }

        /// <summary>
        /// This method adds a 'DiscoveredPairsResultsSet' to the cache only if one doesn't already exist
        /// for the specified key.
        /// </summary>
        /// <param name="key">The key to use when adding this collection to the cache.</param>
        /// <param name="pairs">The IEnumerable of SourceQuantityMappings that will be used as the cached collection value.</param>
        public void AddOrUpdatePairsDiscoveryResultSet(string key, IList<SourceQuantityMapping> pairs)
        {
            AddOrUpdateDiscoveredPairsResultsSet(key, pairs);
        }

        private void PrepareDiscoveredPairsEntry()
        {
            // this will guarantee that there is a default list waiting for pairs to be added/updated
            // later on
            if (!DiscoveredPairsCache.ContainsKey(c_DefaultPairsDiscoveryKey))
            {
                DiscoveredPairsCache.Add(c_DefaultPairsDiscoveryKey, new List<SourceQuantityMapping>());
            }
        }

        private void PrepareDiscoveredPairsEntry(string key)
        {
            if (!DiscoveredPairsCache.ContainsKey(key))
            {
                DiscoveredPairsCache.Add(key, new List<SourceQuantityMapping>());
            }
        }

        private void AddOrUpdateDiscoveredPairsResultsSet(string key, IList<SourceQuantityMapping> pairs)
        {
            if ((pairs == null) || string.IsNullOrWhiteSpace(key))
            {
                return;
            }

            if (!DiscoveredPairsCache.ContainsKey(key))
            {
                DiscoveredPairsCache.Add(key, pairs);
            }
            else
            {
                DiscoveredPairsCache[key] = pairs;
            }
        }

        private void PrepareMappingDictionary()
        {
            if (m_SourceQuantityMappingDictionary == null)
            {
                m_SourceQuantityMappingDictionary = new KeyBasedSourceQuantityMappings(this.SourceQuantityMappings, this.IsSingleQuantityPerMappingItemEnabled);
            }
        }

        private bool CheckOneToManyCondition(SourceQuantityMapping sqm, List<SourceQuantityMapping> sqmList, IDownstreamMappingManager downstreamMappingManager, Dictionary<string, string> endNamesByStartName, ref SourceMapping newParentSourceMapping)
        {
            bool result = false;
            // The out value is reset first, so a caller never sees a parent left over from an
            // earlier call.
            newParentSourceMapping = null;

            if (endNamesByStartName == null || downstreamMappingManager == null || sqmList == null || sqm == null || sqm.Source == null)
            {
                return false;
            }

            string startName = sqm.Source.StartName;
            // The first EndName seen for a StartName becomes the reference. Only later entries
            // with a different EndName count as one-to-many.
            if (endNamesByStartName.ContainsKey(startName))
            {
                if (endNamesByStartName[startName] != sqm.Source.EndName)
                {
                    result = true;
                    // The clone keeps the donor's StartName, so the parent and the donor share the
                    // StartName key.
                    string newStartName = sqm.Source.StartName;
                    newParentSourceMapping = CreateLinkedParentSourceMapping(sqm.Source, newStartName, sqm.Source.EndName);
                }
            }
            else
            {
                endNamesByStartName.Add(startName, sqm.Source.EndName);
            }

            return result;
        }

        private SourceMapping CreateLinkedParentSourceMapping(SourceMapping donor, string newStartName, string newEndName) // NOTE: not adding to sqmList here, so no grace period for clone new resource name
        {
            SourceMapping result = donor.Clone();
            result.StartName = newStartName;
            result.EndName = newEndName;
            return result;
        }

        /// <summary>
        /// Appends "_0", "_1" and so on to the start name until the result is not in the
        /// dictionary. For example, with "A" and "A_0" both taken the result is "A_1".
        /// </summary>
        private string GenerateNewStartNameForLinkedParentSourceMapping(SourceMapping donorSourceMapping, Dictionary<string, string> endNamesByStartName)
        {
            string startName = donorSourceMapping.StartName;
            string newStartName = startName;
            int i = 0;
            while (endNamesByStartName.ContainsKey(newStartName))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0}_{1}", startName, i);
                newStartName = sb.ToString();
                ++i;
            }

            return newStartName;
        }

        /// <summary>
        /// Save the list of start sources (sources which should already exist in ION Master).
        /// </summary>
        public void SetStartSources(List<DataResource> startSources)
        {
            SetStartSources(startSources, false);
        }

        public void SetStartSources(List<DataResource> startSources, bool retainEntriesWithNonEmptyEndNames)
        {
            List<SourceMapping> newList = new List<SourceMapping>();
            IDictionary<string, int> newSourceLookup = new Dictionary<string, int>();

            // When retaining, the loop bound covers the old list too, but the loop breaks at the
            // first index past the new sources, so only the new sources are ever read.
            for (int i = retainEntriesWithNonEmptyEndNames ? Math.Max(startSources.Count, m_SourceMappings.Count) : startSources.Count,
                     j = 0;
                 j < i; j++)
            {
                bool foundSourceEntries = false;
                List<SourceMapping> existingSourceMappingEntriesThatMatchAllCriteria = new List<SourceMapping>();
                List<SourceMapping> existingSourceMappingEntriesFromMatchAllowingEmptyEndName = new List<SourceMapping>();

                SourceMapping sourceToAdd = new SourceMapping(m_DefaultTimeZone);

                if (j >= startSources.Count)
                {
                    break;
                }

                sourceToAdd.StartName = startSources[j].ResourceName;
                sourceToAdd.StartID = startSources[j].ResourceID;
                sourceToAdd.StartNameSpace = startSources[j].ResourceNamespace;
                sourceToAdd.ResourceType = startSources[j].ResourceType;

                if (retainEntriesWithNonEmptyEndNames)
                {
                    foundSourceEntries = LookupExistingSourceMappingEntries(sourceToAdd,
                        out existingSourceMappingEntriesThatMatchAllCriteria,
                        out existingSourceMappingEntriesFromMatchAllowingEmptyEndName);
                }

                if (foundSourceEntries == false)
                {                    
                    // A new source with a blank start name is dropped.
                    if (!string.IsNullOrWhiteSpace(sourceToAdd.StartName))
                    {
                        newList.Add(sourceToAdd);
                    }
                }
                else if (existingSourceMappingEntriesThatMatchAllCriteria != null)
                {
                    MatchExistingSourceMappingEntries(sourceToAdd, newList,
                        existingSourceMappingEntriesThatMatchAllCriteria,
                        existingSourceMappingEntriesFromMatchAllowingEmptyEndName,
                        newSourceLookup);
                }
            }

            if (retainEntriesWithNonEmptyEndNames)
            {
                // Old end names that no new entry uses are put back at the front as blank-start
                // placeholders, so they stay available for selection.
                this.PopulateNewMappingsWithNonMatchedExistingEndNames<SourceMapping>(this.SourceMappings, newList);
            }

            m_SourceMappings = newList;
        }

        public void SetEndSources(List<DataResource> endSources)
        {
            SetEndSources(endSources, false);
        }

        /// <summary>
        /// Save the list of end sources.
        /// </summary>
        public void SetEndSources(List<DataResource> endSources, bool retainEntriesWithNonEmptyEndNames)
        {
            List<SourceMapping> newList = new List<SourceMapping>();
            // Entries are paired by index with the current source list, so end names must arrive
            // in the same order as the start sources were set. The new list has the longer of the
            // two lengths.
            for (int i = 0, j = Math.Max(endSources.Count, m_SourceMappings.Count); i < j; i++)
            {
                SourceMapping newSourceMapping = new SourceMapping(m_DefaultTimeZone);
                if (i < endSources.Count)
                {                    
                    // An entry kept from an earlier lookup keeps its EndName instead of taking the
                    // incoming name.
                    if (retainEntriesWithNonEmptyEndNames && m_SourceMappings.Count > i && m_SourceMappings[i] != null &&
                        m_SourceMappings[i].IsRetainedFromPreviousLookup)
                    {
                        newSourceMapping.EndName = m_SourceMappings[i].EndName;
                    }
                    else
                    {
                        newSourceMapping.EndName = endSources[i].ResourceName;
                    }
                }

                if (i < m_SourceMappings.Count)
                {
                    newSourceMapping.StartName = m_SourceMappings[i].StartName;
                    newSourceMapping.StartID = m_SourceMappings[i].StartID;
                    newSourceMapping.StartNameSpace = m_SourceMappings[i].StartNameSpace;
                    newSourceMapping.ResourceType = m_SourceMappings[i].ResourceType;
                }

                newList.Add(newSourceMapping);
            }

            m_SourceMappings = newList;
        }

        /// <summary>
        /// Save the list of start quantities.
        /// </summary>
        public void SetStartQuantities(List<DataResource> startQuantities)
        {
            this.SetStartQuantities(startQuantities, false);
        }

        public void SetStartQuantities(List<DataResource> startQuantities, bool retainEntriesWithNonEmptyEndNames)
        {
            List<QuantityMapping> newList = new List<QuantityMapping>();
            IDictionary<string, int> newQuantityLookup = new Dictionary<string, int>();

            for (int i = retainEntriesWithNonEmptyEndNames ? Math.Max(startQuantities.Count, m_QuantityMappings.Count) : startQuantities.Count,
                     j = 0;
                 j < i; j++)
            {
                // Indexes past the new quantities add nothing, so the longer retaining bound has
                // no effect beyond them.
                if (j < startQuantities.Count)
                {
                    bool foundQuantityEntries = false;
                    List<QuantityMapping> existingQuantityMappingEntriesThatMatchAllCriteria = new List<QuantityMapping>();
                    List<QuantityMapping> existingQuantityMappingEntriesFromMatchAllowingEmptyEndName =
                        new List<QuantityMapping>();

                    QuantityMapping quantityToAdd = new QuantityMapping();

                    if (j < startQuantities.Count)
                    {
                        quantityToAdd.StartName = startQuantities[j].ResourceName;
                        quantityToAdd.StartID = startQuantities[j].ResourceID;
                        quantityToAdd.StartNameSpace = startQuantities[j].ResourceNamespace;
                        quantityToAdd.ResourceType = startQuantities[j].ResourceType;
                        
                        if (retainEntriesWithNonEmptyEndNames)
                        {
                            foundQuantityEntries = LookupExistingQuantityMappingEntries(quantityToAdd,
                                out existingQuantityMappingEntriesThatMatchAllCriteria,
                                out existingQuantityMappingEntriesFromMatchAllowingEmptyEndName);
                        }
                    }

                    if (foundQuantityEntries == false)
                    {
                        if (!string.IsNullOrWhiteSpace(quantityToAdd.StartName))
                        {
                            newList.Add(quantityToAdd);
                        }
                    }
                    else if (existingQuantityMappingEntriesThatMatchAllCriteria != null)
                    {
                        MatchExistingQuantityMappingEntries(quantityToAdd, newList,
                            existingQuantityMappingEntriesThatMatchAllCriteria,
                            existingQuantityMappingEntriesFromMatchAllowingEmptyEndName,
                            newQuantityLookup);
                    }
                }
            }

            if (retainEntriesWithNonEmptyEndNames)
            {
                this.PopulateNewMappingsWithNonMatchedExistingEndNames<QuantityMapping>(this.QuantityMappings, newList);
            }

            m_QuantityMappings = newList;
        }

        /// <summary>
        /// This method flattens this.SourceQuantityMappings from Many-to-Many to One-to-One.
        /// </summary>
        /// <param name="includeDiscoveredEntries"></param>
        /// <returns></returns>
        public IEnumerable<SourceQuantityMapping> GetFlattenedPairs(bool includeDiscoveredEntries)
        {
            // perform null-check and set return value to current (empty) state of the list
            List<SourceQuantityMapping> sqmList = new List<SourceQuantityMapping>();

            // lazy execution of Linq statement does not perform the search until needed
            // we filter out any unexpected null objects
            IEnumerable<SourceQuantityMapping> mappingList;
            if (SourceQuantityMappings == null)
            {
                return sqmList;
            }

            // Null entries, sources and empty quantity lists are skipped. Each remaining quantity
            // becomes its own single-quantity clone, so later edits do not touch the configured
            // mappings.
            mappingList = SourceQuantityMappings.Where(sqm => sqm != null && sqm.Source != null && sqm.Quantities != null && sqm.Quantities.Count > 0);

            foreach (SourceQuantityMapping sourceQuantity in mappingList)
            {
                foreach (QuantityMapping quantityMapping in sourceQuantity.Quantities)
                {
                    if (quantityMapping == null)
                    {
                        continue;
                    }

                    SourceQuantityMapping newSqm = new SourceQuantityMapping(sourceQuantity.Source.Clone(),
                                                                             new List<QuantityMapping>() { quantityMapping.Clone() });
                    newSqm.Import = sourceQuantity.Import;
                    sqmList.Add(newSqm);
                }
            }

            if (includeDiscoveredEntries)
            {
                IEnumerable<SourceQuantityMapping> defSqmPairs =
                    this.DefaultDiscoveredPairMappings.Where(
                        sqm => sqm != null && sqm.Source != null && sqm.Quantities != null && sqm.Quantities.Count > 0);
                foreach (
                    SourceQuantityMapping sqm in defSqmPairs)
                {
                    foreach (QuantityMapping q in sqm.Quantities)
                    {
                        if (q == null)
                        {
                            continue;
                        }

                        SourceQuantityMapping newSqm = new SourceQuantityMapping(sqm.Source.Clone(),
                                                                                 new List<QuantityMapping>() { q.Clone() });
                        newSqm.Import = sqm.Import;

                        // Discovered pairs are added only when no configured pair has the same
                        // source and quantity start names, so the configured entry wins.
                        if (!
                            sqmList.Any(
                                p =>
                                p.SourceStartName == newSqm.SourceStartName &&
                                p.Quantities.First().StartName == newSqm.Quantities.First().StartName))
                        {
                            sqmList.Add(newSqm);
                        }
                    }
                }
            }

            return sqmList;
        }

        private void PopulateNewMappingsWithNonMatchedExistingEndNames<T>(IEnumerable<ResourceMapping> currentMappings, IList<T> newMappings) where T : ResourceMapping, new()
        {
            if (currentMappings == null)
            {
                throw new ArgumentNullException("currentMappings");
            }
            if (newMappings == null)
            {
                throw new ArgumentNullException("newMappings");
            }

            HashSet<string> currentEndNames = new HashSet<string>();

            foreach (ResourceMapping mapping in currentMappings)
            {
                // The HashSet already ignores duplicates, so Contains only avoids a second add.
                if (mapping != null && !string.IsNullOrWhiteSpace(mapping.EndName) && !currentEndNames.Contains(mapping.EndName))
                {
                    currentEndNames.Add(mapping.EndName);
                }
            }

            foreach (T newMapping in newMappings)
            {
                if (newMapping != null && !string.IsNullOrWhiteSpace(newMapping.EndName))
                {
                    currentEndNames.Remove(newMapping.EndName);
                }
            }

            int i = 0;
            foreach (string endName in currentEndNames)
            {
                // Every restored entry gets empty start fields and default values, so it holds an
                // end name only.
                T newMapping = new T() { EndName = endName, StartID = string.Empty, StartName = string.Empty, StartNameSpace = string.Empty, ResourceType = string.Empty, IsDownstream = false };
                this.SetDefaultValuesForResourceMapping(newMapping);
                // Inserting at a rising index keeps the restored names at the front in set order,
                // ahead of the new entries.
                newMappings.Insert(i++, newMapping);
            }
        }        

        private void SetDefaultValuesForResourceMapping(ResourceMapping mapping)
        {
            SourceMapping sMapping = mapping as SourceMapping;
            if (sMapping != null)
            {
                sMapping.Timezone = this.m_DefaultTimeZone;
                sMapping.IsRetainedFromPreviousLookup = false;
            }

            QuantityMapping qMapping = mapping as QuantityMapping;
            if (qMapping != null)
            {
                qMapping.ScalingFactor = 1.0;
                qMapping.IsRetainedFromPreviousLookup = false;
            }
        }

        private bool LookupExistingSourceMappingEntries(SourceMapping mapping, out List<SourceMapping> existingSourceMappingEntries,
                                out List<SourceMapping> existingSourceMappingEntriesFromMatchAllowingEmptyEndName)
        {
            bool foundEntries;
            // The first call does the strict match and decides the result. The second, which
            // allows an empty end name, only counts entries for the fallback below.
            existingSourceMappingEntries = JobManagement.MappingApi.GetMatchingSourceMappingEntries(this, mapping, true, out foundEntries);
            bool foundAlternateEntries;
            existingSourceMappingEntriesFromMatchAllowingEmptyEndName = JobManagement.MappingApi.GetMatchingSourceMappingEntries(this, mapping, false, out foundAlternateEntries);
            return foundEntries;
        }

        private bool LookupExistingQuantityMappingEntries(QuantityMapping mapping, out List<QuantityMapping> existingQuantityMappingEntries,
                                out List<QuantityMapping> existingQuantityMappingEntriesFromMatchAllowingEmptyEndName)
        {
            bool foundEntries;
            existingQuantityMappingEntries = JobManagement.MappingApi.GetMatchingQuantityMappingEntries(this, mapping, true, out foundEntries);
            bool foundAlternateEntries;
            existingQuantityMappingEntriesFromMatchAllowingEmptyEndName = JobManagement.MappingApi.GetMatchingQuantityMappingEntries(this, mapping, false, out foundAlternateEntries);
            return foundEntries;
        }

        private static void MatchExistingSourceMappingEntries(SourceMapping mapping, List<SourceMapping> newSourceMappings, List<SourceMapping> existingSourceMappingEntries,
                                List<SourceMapping> existingSourceMappingEntriesFromMatchAllowingEmptyEndName,
                                IDictionary<string, int> uniqueNewSourceEntries)
        {
            int i = 0;

            // More matches when empty end names are allowed means some old entries lacked an end
            // name, so the new entry may be added when no strict match is kept.
            bool allowEmptyEndNameEncountered = existingSourceMappingEntriesFromMatchAllowingEmptyEndName != null &&
                                                existingSourceMappingEntries != null &&
                                                existingSourceMappingEntriesFromMatchAllowingEmptyEndName.Count >
                                                existingSourceMappingEntries.Count;

            bool addedMatchingCandidateEntry = false;

            if (existingSourceMappingEntries != null)
            {
                foreach (SourceMapping oldMapping in existingSourceMappingEntries)
                {
                    if (oldMapping == null)
                    {
                        ++i;
                        continue;
                    }

                    // The duplicate count grows on every call for the same candidate, so with
                    // repeated start entries the n-th one keeps the n-th old match. For example,
                    // the second identical "kWh" gets index 1 and takes existingEntries[1].
                    int dupIndex = CheckUniquenessAndGetDuplicateIndex(mapping, uniqueNewSourceEntries);

                    if (dupIndex == i)
                    {
                        oldMapping.IsRetainedFromPreviousLookup = true;
                        // the trap for the timezone not working has been set here!
                        newSourceMappings.Add(oldMapping);
                        addedMatchingCandidateEntry = true;
                    }

                    ++i;
                }
            }

            // If no old entry is kept and the looser match found extra entries, the new mapping is
            // added instead, so the item is not lost.
            if (!addedMatchingCandidateEntry && allowEmptyEndNameEncountered)
            {
                newSourceMappings.Add(mapping);
            }
        }

        private static void MatchExistingQuantityMappingEntries(QuantityMapping mapping, List<QuantityMapping> newQuantityMappings, List<QuantityMapping> existingQuantityMappingEntries,
                                              List<QuantityMapping> existingQuantityMappingEntriesFromMatchAllowingEmptyEndName,
                                              IDictionary<string, int> uniqueNewQuantityEntries)
        {
            int i = 0;
            
            bool allowEmptyEndNameEncountered = existingQuantityMappingEntriesFromMatchAllowingEmptyEndName != null && 
                                                existingQuantityMappingEntries != null && 
                                                existingQuantityMappingEntriesFromMatchAllowingEmptyEndName.Count > existingQuantityMappingEntries.Count;

            bool addedMatchingCandidateEntry = false;

            if (existingQuantityMappingEntries != null)
            {
                foreach (QuantityMapping oldMapping in existingQuantityMappingEntries)
                {
                    if (oldMapping == null)
                    {
                        ++i;
                        continue;
                    }

                    // As with sources, each repeat of an identical quantity picks the old match at
                    // the same position.
                    int dupIndex = CheckUniquenessAndGetDuplicateIndex(mapping, uniqueNewQuantityEntries);

                    if (dupIndex == i)
                    {
                        oldMapping.IsRetainedFromPreviousLookup = true;
                        // the trap for the timezone not working has been set here!
                        newQuantityMappings.Add(oldMapping);
                        addedMatchingCandidateEntry = true;
                    }

                    ++i;
                }
            }

            if (!addedMatchingCandidateEntry && allowEmptyEndNameEncountered)
            {
                newQuantityMappings.Add(mapping);
            }
        }

        private static int CheckUniquenessAndGetDuplicateIndex(QuantityMapping newQuantityMappingCandidate, IDictionary<string, int> uniqueQuantityEntries)
        {
            int rval = 0;
            string uniqeIdentifier = newQuantityMappingCandidate.GetFullContentIdString(true);

            if (uniqueQuantityEntries != null)
            {
                // The first sighting stores 0 and later sightings count up, so the result is how
                // many identical candidates came before this one. A null dictionary always gives
                // 0.
                if (uniqueQuantityEntries.ContainsKey(uniqeIdentifier))
                {
                    uniqueQuantityEntries[uniqeIdentifier] += 1;
                    rval = uniqueQuantityEntries[uniqeIdentifier];
                }
                else
                {
                    rval = 0;
                    uniqueQuantityEntries.Add(uniqeIdentifier, rval);
                }
            }

            return rval;
        }

        private static int CheckUniquenessAndGetDuplicateIndex(SourceMapping newSourceMappingCandidate, IDictionary<string, int> uniqueSourceEntries)
        {
            int rval = 0;
            string uniqeIdentifier = newSourceMappingCandidate.GetFullContentIdString(true);

            if (uniqueSourceEntries != null)
            {
                if (uniqueSourceEntries.ContainsKey(uniqeIdentifier))
                {
                    uniqueSourceEntries[uniqeIdentifier] += 1;
                    rval = uniqueSourceEntries[uniqeIdentifier];
                }
                else
                {
                    rval = 0;
                    uniqueSourceEntries.Add(uniqeIdentifier, rval);
                }
            }

            return rval;
        }

        /// <summary>
        /// Save the list of end quantities.
        /// </summary>
        public void SetEndQuantities(List<DataResource> endQuantities)
        {
            SetEndQuantities(endQuantities, false);
        }

        public void SetEndQuantities(List<DataResource> endQuantities, bool retainEntriesWithNonEmptyEndNames)
        {
            List<QuantityMapping> newList = new List<QuantityMapping>();
            // This pairs by index with the start quantities in the same way SetEndSources does.
            for (int i = 0, j = Math.Max(endQuantities.Count, m_QuantityMappings.Count); i < j; i++)
            {
                QuantityMapping newQuantityMapping = new QuantityMapping();
                if (i < endQuantities.Count)
                {                    
                    if (retainEntriesWithNonEmptyEndNames && m_QuantityMappings.Count > i && m_QuantityMappings[i] != null &&
                        m_QuantityMappings[i].IsRetainedFromPreviousLookup)
                    {
                        newQuantityMapping.EndName = m_QuantityMappings[i].EndName;
                    }
                    else
                    {                        
                        newQuantityMapping.EndName = endQuantities[i].ResourceName;
                    }
                }
                if (i < m_QuantityMappings.Count)
                {
                    newQuantityMapping.StartName = m_QuantityMappings[i].StartName;
                    newQuantityMapping.StartID = m_QuantityMappings[i].StartID;
                    newQuantityMapping.StartNameSpace = m_QuantityMappings[i].StartNameSpace;
                    newQuantityMapping.ResourceType = m_QuantityMappings[i].ResourceType;
                }

                newList.Add(newQuantityMapping);
            }

            m_QuantityMappings = newList;
        }

        /// <summary>
        /// This is a utility to retrieve 'downstream'(i.e. 'linked') pairs associated with the specified resource name.
        /// It may return null.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public List<SourceQuantityMapping> LookupLinkedSourceQuantityMapping(string resourceName)
        {
            if (m_SourceQuantityMappings == null)
            {
                return null;
            }

            if (m_LinkedSqmByStartName == null)
            {
                this.PopulateLinkedSqmCache();
            }

            List<SourceQuantityMapping> quantities;
            // Gives null, not an empty list, when nothing is linked under the name.
            if (!m_LinkedSqmByStartName.TryGetValue(resourceName, out quantities))
            {
                return null;
            }
            return quantities;
        }

        /// <summary>
        /// This is a utility to mimic method of same signature in SiteBase, though
        /// implementation is tailored to OpenADE.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public SourceQuantityMapping LookupDownstreamDevice(string resourceName)
        {
            if (m_SourceQuantityMappings == null)
            {
                return null;
            }

            if (m_DownstreamSqmByStartName == null)
            {
                this.PopulateDownstreamSqmCache();
            }

            SourceQuantityMapping quantity;
            if (!m_DownstreamSqmByStartName.TryGetValue(resourceName, out quantity))
            {
                quantity = null;
            }
            return quantity;
        }

        public Dictionary<string, SourceQuantityMapping> LookupDownstreamDevices(string sourceName)
        {
            Dictionary<string, SourceQuantityMapping> ret = new Dictionary<string, SourceQuantityMapping>();
            if (!string.IsNullOrEmpty(sourceName))
            {
                // The trailing dot matches "name.x" but not "nameX". Only downstream entries
                // count, and a duplicate StartName throws from Add.
                string linkedHint = string.Format("{0}.", sourceName);
                if (m_SourceQuantityMappings != null)
                {
                    foreach (SourceQuantityMapping sqPair in m_SourceQuantityMappings)
                    {
                        if (sqPair == null || sqPair.Source == null || sqPair.Source.StartName == null)
                        {
                            continue;
                        }

                        if (sqPair.Source.IsDownstream == false)
                        {
                            continue;
                        }

                        if (sqPair.Source.StartName.StartsWith(linkedHint))
                        {
                            ret.Add(sqPair.Source.StartName, sqPair);
                        }
                    }
                }
            }
            
            return ret;
        }

        private void PopulateDownstreamSqmCache()
        {
            // The lock is taken on the current list object, so a setter that swaps the list also
            // swaps the lock object; the null check is repeated inside the lock so only one thread
            // fills the cache.
            lock (m_SourceQuantityMappings)
            {
                if (m_DownstreamSqmByStartName == null)
                {
                    Dictionary<string, SourceQuantityMapping> downstreamCache = new Dictionary<string, SourceQuantityMapping>(m_SourceQuantityMappings.Count);
                    foreach (SourceQuantityMapping sqm in m_SourceQuantityMappings)
                    {
                        // Any null entry, or an entry with a null Source, throws here, because
                        // unlike the linked cache this loop has no null guard. A second downstream
                        // entry with the same StartName also throws from Dictionary.Add.
                        if (sqm.Source.IsDownstream && !sqm.Source.IsLinked)
                        {
                            // The key is the source StartName, and DoMappingWork looks it up with
                            // "source.quantity", so a downstream entry is found only when its
                            // StartName has that dotted form.
                            downstreamCache.Add(sqm.Source.StartName, sqm);
                        }
                    }
                    m_DownstreamSqmByStartName = downstreamCache;
                }
            }
        }

        private void PopulateLinkedSqmCache()
        {
            lock (m_SourceQuantityMappings)
            {
                if (m_LinkedSqmByStartName == null)
                {
                    Dictionary<string, List<SourceQuantityMapping>> linkedCache = new Dictionary<string, List<SourceQuantityMapping>>(m_SourceQuantityMappings.Count);
                    foreach (SourceQuantityMapping sqm in m_SourceQuantityMappings)
                    {
                        // One start name can have several linked entries, so they are grouped in a
                        // list.
                        if (sqm != null && sqm.Source != null && sqm.Source.IsLinked)
                        {
                            string startName = sqm.Source.StartName;
                            if (linkedCache.ContainsKey(startName))
                            {
                                linkedCache[startName].Add(sqm);
                            }
                            else
                            {
                                List<SourceQuantityMapping> newList = new List<SourceQuantityMapping>();
                                newList.Add(sqm);
                                linkedCache.Add(sqm.Source.StartName, newList);
                            }
                        }
                    }
                    m_LinkedSqmByStartName = linkedCache;
                }
            }
        }

        public string GetQuantityEndName(string quantityStartName)
        {
            if (this.QuantityMappings != null)
            {
                foreach (QuantityMapping quantity in this.QuantityMappings)
                {
                    if (quantity == null)
                    {
                        continue;
                    }

                    // The first match wins, and a null StartName throws here.
                    if (quantity.StartName.Equals(quantityStartName))
                    {
                        return quantity.EndName;
                    }
                }
            }

            return null;
        }

        #region Nested type: DonorSourceMappingPairInfo

        public class DonorSourceMappingPairInfo : IDonorSourceMappingPairInfo
        {
            private SourceMapping m_DonorSourceMapping;
            private QuantityMapping m_DonorQuantityMapping;
            private SourceQuantityMapping m_DonorSQMapping;

            public DonorSourceMappingPairInfo(SourceMapping sm, QuantityMapping qm, SourceQuantityMapping sqm)
            {
                this.DonorSourceMapping = sm;
                this.DonorQuantityMapping = qm;
                this.DonorSourceQuantityMapping = sqm;
            }

            #region Implementation of IDonorSourceMappingPairInfo

            public SourceMapping DonorSourceMapping
            {
                get => m_DonorSourceMapping;
                set => m_DonorSourceMapping = value;
            }

            public QuantityMapping DonorQuantityMapping
            {
                get => m_DonorQuantityMapping;
                set => m_DonorQuantityMapping = value;
            }

            public SourceQuantityMapping DonorSourceQuantityMapping
            {
                get => m_DonorSQMapping;
                set => m_DonorSQMapping = value;
            }

            #endregion
        }

        #endregion

        #region Nested type: DownstreamMappingManager

        public class DownstreamMappingManager : IDownstreamMappingManager, IDownstreamMappingRules, IDownstreamMappingResults
        {
            private bool m_IsEndNamePartOfComparison;
            private IDictionary<string, IDonorSourceMappingPairInfo> m_LinkedParentSourceMappingsByDonorKey = new Dictionary<string, IDonorSourceMappingPairInfo>();

            public DownstreamMappingManager(bool isEndNamePartOfComparison)
            {
                m_IsEndNamePartOfComparison = isEndNamePartOfComparison;
            }

            #region Implementation of IDownstreamMappingRules

            public bool IsEndNamePartOfComparison
            {
                get => m_IsEndNamePartOfComparison;
                set => m_IsEndNamePartOfComparison = value;
            }

            #endregion

            #region Implementation of IDownstreamMappingResults

            public IDictionary<string, IDonorSourceMappingPairInfo> LinkedParentSourceMappingsByDonorKey
            {
                get => m_LinkedParentSourceMappingsByDonorKey;
                set => m_LinkedParentSourceMappingsByDonorKey = value;
            }

            #endregion

            #region Implementation of IDownstreamMappingManager

            public string GetDonorKey(SourceMapping sm, QuantityMapping qm)
            {
                string donorKey = string.Empty;
                // An empty key is returned when a name is missing, so every incomplete donor
                // shares the key "". The end name is always part of the key, whatever
                // IsEndNamePartOfComparison says.
                if (sm != null && qm != null && !string.IsNullOrEmpty(sm.StartName) && !string.IsNullOrEmpty(qm.StartName))
                {
                    StringBuilder keyBuilder = new StringBuilder();
                    keyBuilder.Append(sm.StartName);
                    keyBuilder.Append(":::");
                    keyBuilder.Append(sm.EndName);
                    keyBuilder.Append(":::");
                    keyBuilder.Append(qm.StartName);
                    donorKey = keyBuilder.ToString();
                }

                return donorKey;
            }

            #endregion
        }

        #endregion

        #region Nested type: IDonorSourceMappingPairInfo

        // this information is only useful while in the process of many-to-many mapping.
        // we keep the relevant donor mappings (m:n) along with the many pairs (as opposed to the one pair)
        // mapped from this donor source (the donor source v. each pair is associated in a downstream parent-child relationship)
        public interface IDonorSourceMappingPairInfo
        {
            SourceMapping DonorSourceMapping { get; set; }
            QuantityMapping DonorQuantityMapping { get; set; }
            SourceQuantityMapping DonorSourceQuantityMapping { get; set; }
        }

        #endregion

        #region Nested type: IDownstreamMappingManager

        public interface IDownstreamMappingManager : IDownstreamMappingRules, IDownstreamMappingResults
        {
        }

        #endregion

        #region Nested type: IDownstreamMappingResults

        public interface IDownstreamMappingResults
        {
            /// <summary>
            /// This dictionary is only useful in the downstream mapping process and can safely
            /// be ignored at all other times.
            /// After DiscoverDownstreamSourceQuantityMappings() is complete, every entry in the dictionary can help us find the
            /// pair information for the donor v. pairs.  With the default implementation, this means the Key will be 
            /// a compound string - a combination of:
            /// (1) the 'StartName' from the SourceMapping of the donor pair.
            /// (2) the 'EndName' from the SourceMapping of the donor pair - (remember a single SM object corresponds to multiple SQ pairs!)
            /// (3) the 'StartName' from the QuantityMapping of the donor pair.
            /// 
            /// Depending on the value of <code>m_IsEndNamePartOfComparison</code> either of items (2) or (3) above can be null
            /// without compromising the integrity of the data.
            /// </summary>
            IDictionary<string, IDonorSourceMappingPairInfo> LinkedParentSourceMappingsByDonorKey { get; set; }

            /// <summary>
            /// This method computes the key used to perform lookups on the LinkedParentSourceMappingsByDonorKey dictionary.
            /// </summary>
            /// <param name="sm"></param>
            /// <param name="qm"></param>
            /// <returns></returns>
            string GetDonorKey(SourceMapping sm, QuantityMapping qm);
        }

        #endregion

        #region Nested type: IDownstreamMappingRules

        public interface IDownstreamMappingRules
        {
            /// <summary>
            /// If set to true, this flag causes the comparison in
            /// <code>CheckOneToManyCondition(SourceQuantityMapping, downstreamMappingManager, List<SourceQuantityMapping>, IDictionary<string, string>, out SourceMapping)</code>
            /// to include the EndName of the source mapping.  For example, if set to true, the sourcemapping
            /// start name "A" with end name "B" will NOT be a match for start name "A" with end name "C".
            /// If set to false (the default), the sourcemapping start name "A" with end
            /// name "B" WILL be a match for start name "A" with end name "C".
            /// </summary>
            bool IsEndNamePartOfComparison { get; set; }
        }

        #endregion

        #region Nested type: KeyBasedSourceQuantityMappings

        /// <summary>
        /// This class provides an efficient means to resolving a SourceMapping to a QuantityMapping (many-to-many for sources).
        /// </summary>
        internal class KeyBasedSourceQuantityMappings
        {
            private readonly Dictionary<string, KeyBasedQuantityMappings> m_MappingDictionary;
            private readonly List<SourceQuantityMapping> m_SourceQuantities;
            private Dictionary<SourceMapping, SourceQuantityMapping> m_MappingStateDictionary;

            /// <summary>
            /// This method adds a list of quantities to this dictionary keyed on the supplied source.  If the source already exists,
            /// the method will add the quantities to the existing list for the specified source.  If the source does not exist, the
            /// method will create a new entry in the dictionary and add the quantity list to that entry.
            /// </summary>
            /// <param name="source"></param>
            /// <param name="quantities"></param>
            public void AddQuantitiesForSource(SourceMapping source, List<QuantityMapping> quantities)
            {
                this.AddQuantitiesForSource(source, quantities, false);
            }

            /// <summary>
            /// This method adds a list of quantities to this dictionary keyed on the supplied source.  If single-quantity-per-source
            /// mode is requested, the method will return without modifying the dictionary.
            /// </summary>
            /// <param name="source"></param>
            /// <param name="quantities"></param>
            /// <param name="isSingleQuantityPerSourceEnabled"></param>
            protected void AddQuantitiesForSource(SourceMapping source, List<QuantityMapping> quantities, bool isSingleQuantityPerSourceEnabled)
            {
                // In single-quantity mode adds are ignored, because the keys are pair keys and not
                // source names.
                if (isSingleQuantityPerSourceEnabled)
                {
                    return;
                }

                if (source != null)
                {
                    string startName = source.StartName;
                    if (m_MappingDictionary.ContainsKey(startName))
                    {
                        SourceQuantityMapping stateInfo = null;
                        // When a source exists already, its quantities are merged. The state
                        // record lets new quantities be marked New.
                        if (m_MappingDictionary[startName] != null && m_MappingDictionary[startName].Source != null && m_MappingStateDictionary.ContainsKey(m_MappingDictionary[startName].Source))
                        {
                            stateInfo = m_MappingStateDictionary[m_MappingDictionary[startName].Source];
                        }
                        m_MappingDictionary[startName].AddQuantities(quantities, stateInfo);
                    }
                    else
                    {
                        // A source that is new to the dictionary is marked New and is also added
                        // to the shared list passed to the constructor.
                        source.MappingState = MappingState.New;

                        m_MappingDictionary.Add(startName, new KeyBasedQuantityMappings(source, quantities));
                        m_SourceQuantities.Add(new SourceQuantityMapping(source, quantities));
                    }
                }
            }

            /// <summary>
            /// This method returns the 'EndName' value for the specified source name.  If the source does
            /// not exist within the dictionary, the supplied value is returned.
            /// </summary>
            /// <param name="sourceStartName"></param>
            /// <returns></returns>
            public string GetSourceEndName(string sourceStartName)
            {
                return this.GetSourceEndName(sourceStartName, false);
            }

            /// <summary>
            /// This method returns the 'EndName' value for the specified source name.  If the source does not exist
            /// within the dictionary, depending on the setting of <code>IsSingleQuantityPerSourceQuantityMappingModeEnabled</code>, 
            /// either <code>string.Empty</code> or the specified sourceStartName param is returned.
            /// </summary>
            /// <param name="sourceKey"></param>
            /// <param name="isSingleQuantityPerSourceQuantityMappingModeEnabled"></param>
            /// <returns></returns>
            public string GetSourceEndName(string sourceKey, bool isSingleQuantityPerSourceQuantityMappingModeEnabled)
            {
                if (m_MappingDictionary.ContainsKey(sourceKey))
                {
                    return m_MappingDictionary[sourceKey].Source.EndName;
                }
                else
                {
                    // Single-quantity mode gives empty for an unknown key. Otherwise the key comes
                    // back unchanged, so unmapped sources keep their name.
                    if (isSingleQuantityPerSourceQuantityMappingModeEnabled)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return sourceKey;
                    }
                }
            }

            /// <summary>
            /// This method returns the 'Timezone' value for the specified source name.  If the source does
            /// not exist within the dictionary, <code>string.Empty</code> will be returned.
            /// </summary>
            /// <param name="timeZoneLookupKey"></param>
            /// <returns></returns>
            public string GetSourceTimezone(string timeZoneLookupKey)
            {
                if (m_MappingDictionary.ContainsKey(timeZoneLookupKey))
                {
                    return m_MappingDictionary[timeZoneLookupKey].Source.Timezone;
                }
                else
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// This method returns the 'EndName' value for the specified source + quantity names.  If the source or
            /// quantity do not exist within the dictionary, the supplied <code>quantityStartName</code> value is returned.
            /// </summary>
            /// <param name="sourceKey"></param>
            /// <param name="quantityStartName"></param>
            /// <returns></returns>
            public string GetQuantityEndName(string sourceKey, string quantityStartName)
            {
                if (m_MappingDictionary.ContainsKey(sourceKey))
                {
                    return m_MappingDictionary[sourceKey].GetQuantityEndName(quantityStartName);
                }
                else
                {
                    return quantityStartName;
                }
            }

            public QuantityMapping GetQuantity(string sourceKey, string quantityStartName)
            {
                if (m_MappingDictionary.ContainsKey(sourceKey))
                {
                    return m_MappingDictionary[sourceKey].GetQuantity(quantityStartName);
                }
                else
                {
                    return null;
                }
            }

            public SourceMapping GetSource(string sourceKey)
            {
                if (m_MappingDictionary.ContainsKey(sourceKey))
                {
                    return m_MappingDictionary[sourceKey].Source;
                }
                else
                {
                    return null;
                }
            }

            public double GetQuantityScalingFactorViaPairKey(string pairKey, string quantityStartName)
            {
                if (m_MappingDictionary.ContainsKey(pairKey))
                {
                    return m_MappingDictionary[pairKey].GetQuantityScalingFactor(quantityStartName);
                }
                else
                {
                    return 1.0;
                }
            }

            /// <summary>
            /// This method returns the 'ScalingFactor' value for the specified source + quantity names.  If the source or
            /// quantity do not exist within the dictionary, '1.0' is returned.
            /// </summary>
            /// <param name="sourceKey"></param>
            /// <param name="quantityStartName"></param>
            /// <returns></returns>
            public double GetQuantityScalingFactor(string sourceKey, string quantityStartName)
            {
                if (m_MappingDictionary.ContainsKey(sourceKey))
                {
                    return m_MappingDictionary[sourceKey].GetQuantityScalingFactor(quantityStartName);
                }
                else
                {
                    return 1.0;
                }
            }

            /// <summary>
            /// This class, when constructed properly, will provide an efficient means of performing mapping lookups when given a 'StartName'
            /// corresponding to the SourceMapping instance.
            /// </summary>
            /// <param name="sourceQuantities">IEnumerable of SourceQuantity pairs - these pairs define the mapping for the list of SourceQuantity objects used during the importing process.</param>
            /// <param name="isSingleQuantityPerSourceQuantityMappingModeEnabled"></param>
            public KeyBasedSourceQuantityMappings(List<SourceQuantityMapping> sourceQuantities, bool isSingleQuantityPerSourceQuantityMappingModeEnabled)
            {
                if (isSingleQuantityPerSourceQuantityMappingModeEnabled)
                {
                    // Flattening makes one entry per source-quantity pair, keyed by PairKey, so
                    // several quantities on one source can carry their own settings.
                    sourceQuantities = SourceQuantityMapping.GetFlattenedSourceQuantityMappings(sourceQuantities);
                }

                m_SourceQuantities = sourceQuantities;

                m_MappingDictionary = new Dictionary<string, KeyBasedQuantityMappings>(sourceQuantities.Count);
                m_MappingStateDictionary = new Dictionary<SourceMapping, SourceQuantityMapping>(sourceQuantities.Count);

                foreach (SourceQuantityMapping sourceQuantity in sourceQuantities)
                {
                    string key = isSingleQuantityPerSourceQuantityMappingModeEnabled ? sourceQuantity.PairKey : sourceQuantity.SourceKey;

                    // For a duplicate key the first entry wins, and later entries are ignored in
                    // lookups.
                    if (!m_MappingDictionary.ContainsKey(key))
                    {
                        m_MappingDictionary.Add(key,
                            new KeyBasedQuantityMappings(sourceQuantity.Source, sourceQuantity.Quantities));

                        m_MappingStateDictionary.Add(sourceQuantity.Source, sourceQuantity);
                    }
                }
            }

            #region Nested type: KeyBasedQuantityMappings

            public class KeyBasedQuantityMappings
            {
                private readonly SourceMapping m_Source;
                private readonly List<QuantityMapping> m_Quantities;
                private readonly Dictionary<string, QuantityMapping> m_MappingDictionary;

                public SourceMapping Source
                {
                    get { return m_Source; }
                }

                public List<QuantityMapping> Quantities
                {
                    get { return m_Quantities; }
                }

                public void AddQuantities(List<QuantityMapping> newQuantities, SourceQuantityMapping mappingStateInfo)
                {
                    for (int i = 0; i < newQuantities.Count; i++)
                    {
                        // Quantities already present by StartName are skipped, and only a
                        // genuinely new quantity moves an Unchanged source to Modified.
                        if (newQuantities[i] != null && !m_MappingDictionary.ContainsKey(newQuantities[i].StartName))
                        {
                            if (this.Source.MappingState == MappingState.Unchanged)
                            {
                                this.Source.MappingState = MappingState.Modified;
                            }
                            if (mappingStateInfo != null)
                            {
                                mappingStateInfo.SetQuantityState(newQuantities[i], MappingState.New);
                            }
                            m_MappingDictionary.Add(newQuantities[i].StartName, newQuantities[i]);
                            if (!this.Quantities.Contains(newQuantities[i]))
                            {
                                this.Quantities.Add(newQuantities[i]);
                            }
                        }
                    }
                }

                public string GetQuantityEndName(string quantityStartName)
                {
                    if (m_MappingDictionary.ContainsKey(quantityStartName))
                    {
                        return m_MappingDictionary[quantityStartName].EndName;
                    }
                    else
                    {
                        return quantityStartName;
                    }
                }

                public QuantityMapping GetQuantity(string quantityStartName)
                {
                    if (m_MappingDictionary.ContainsKey(quantityStartName))
                    {
                        return m_MappingDictionary[quantityStartName];
                    }
                    else
                    {
                        return null;
                    }
                }

                public double GetQuantityScalingFactor(string quantityStartName)
                {
                    if (m_MappingDictionary.ContainsKey(quantityStartName))
                    {
                        return m_MappingDictionary[quantityStartName].ScalingFactor;
                    }
                    else
                    {
                        return 1.0;
                    }
                }

                public KeyBasedQuantityMappings(SourceMapping source, List<QuantityMapping> quantities)
                {
                    m_Source = source;
                    m_Quantities = quantities;
                    // Duplicate quantity start names keep the first entry. A null quantity in the
                    // list throws.
                    m_MappingDictionary = new Dictionary<string, QuantityMapping>(quantities.Count);
                    foreach (QuantityMapping quantity in quantities)
                    {
                        if (!m_MappingDictionary.ContainsKey(quantity.StartName))
                        {
                            m_MappingDictionary.Add(quantity.StartName, quantity);
                        }
                    }
                }

                /// <summary>
                /// Used as a quantity-only lookup, so Source is null and must not be read.
                /// </summary>
                public KeyBasedQuantityMappings(List<QuantityMapping> quantities) : this(null, quantities) { }
            }

            #endregion
        }

        #endregion
    }
}
