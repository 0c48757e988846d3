using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// Represents a source (usually from a data acquisition system), and a list of end system 
    /// quantities to which the source is to be mapped
    /// </>
    public class SourceQuantityMapping
    {
        /// <>
        /// The source from the data acquisition system
        /// </>
        private SourceMapping source;

        /// <>
        /// A list of quantity mappings from the data acquisition system to the system being loaded
        /// </>
        private List<QuantityMapping> quantities;

        /// <>
        /// A toggle to un/check the import box in a visual mapping tool
        /// </>
        private bool import;

        /// <>
        /// The serializable import state
        /// </>
        [XmlElement("Import")]
        public bool Import
        {
            get { return import; }
            set { import = value; }
        }

        /// <>
        /// The serializable source
        /// </>
        [XmlElement("Source")]
        public SourceMapping Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <>
        /// Gets or sets the source timezone.
        /// </>
        [XmlIgnore]
        public string SourceTimezone
        {
            // These forwarders throw when Source is null.
            get { return source.Timezone; }
            set { source.Timezone = value; }
        }

        /// <>
        /// Gets or sets the start name of the source.
        /// </>
        [XmlIgnore]
        public string SourceStartName
        {
            get { return source.StartName; }
            // The setter writes StartName.
            set { source.StartName = value; }
        }

        /// <>
        /// Gets or sets the end name of the source.
        /// </>
        [XmlIgnore]
        public string SourceEndName
        {
            get { return source.EndName; }
            set { source.EndName = value; }
        }

        /// <>
        /// A list of quantity mappings from the data acquisition system to the system being loaded
        /// </>
        [XmlArray("Quantities")]
        public List<QuantityMapping> Quantities
        {
            get { return quantities; }
            // Each assignment resets every quantity's state to Unchanged; assigning null throws on
            // the foreach.
            set
            {
                quantities = value;
                qMappingStates.Clear();
                foreach (QuantityMapping qm in quantities) { qMappingStates.Add(qm, MappingState.Unchanged); }
            }
        }

        /// <>
        /// Gets a unique key representing this source quantity mapping.
        /// Used for scaling.
        /// </>
        public string SourceKey
        {
            get { return Source == null ? string.Empty : source.StartName; }
        }

        /// <>
        /// Gets a unique key representing this source quantity mapping.
        /// Constructed from the source name, namespace, quantity name, and quantity namespace.
        /// </>
        public string PairKey
        {
            get
            {
                // Empty when there is no source, no first quantity, or either start name is blank;
                // only the first quantity counts toward the key.
                return IsStateValidForPairKey() ? MappingItemKeyHelper.GetPairKey(Source, Quantities[0]) : string.Empty;
            }
        }

        /// <summary>
        /// Guards every access made by MappingItemKeyHelper.GetPairKey against nulls and blank
        /// names.
        /// </summary>
        private bool IsStateValidForPairKey()
        {
            return Source != null && Quantities != null && Quantities.Count > 0 && Quantities[0] != null &&
                   !string.IsNullOrWhiteSpace(Source.StartName) && !string.IsNullOrWhiteSpace(Quantities[0].StartName);
        }

        /// <>
        /// Allow quantity flagging
        /// </>
        private Dictionary<QuantityMapping,MappingState> qMappingStates = new Dictionary<QuantityMapping, MappingState>();

        /// <>
        /// Constructs an empty source/quantity mapping
        /// </>
        public SourceQuantityMapping()
        {
            // Quantities stays null here, so callers must set it before Quantities-based members
            // are used.
            source = null;
            quantities = null;
            import = false;
        }

        /// <>
        /// Constructs a source/quantity mapping based on a provided IONSource and one or more IONQuantity
        /// objects
        /// </>
        /// <param name="source"></param>
        /// <param name="quantities"></param>
        public SourceQuantityMapping(SourceMapping source, List<QuantityMapping> quantities)
        {
            this.source = source;
            // The list is copied, but the states are keyed by the caller's quantity objects, all
            // marked New.
            this.quantities = new List<QuantityMapping>(quantities);
            import = true;
            foreach (QuantityMapping qm in quantities) { qMappingStates.Add(qm, MappingState.New); }
        }

        /// <>
        /// Gets the mapping state of the source in the Source Quantity Mapping.
        /// </>
        [XmlIgnore]
        public MappingState SourceMappingState { get { return source != null ? source.MappingState : default(MappingState); } }

        /// <>
        /// If the mapping already exists in the collection, set the mapping state.
        /// Otherwise add the mapping.
        /// </>
        /// <param name="qm">The Quantity Mapping</param>
        /// <param name="state">The mapping state.</param>
        public void SetQuantityState(QuantityMapping qm, MappingState state)
        {
            // With a null quantity the call does nothing.
            if (qMappingStates != null && qm != null)
            {
                if (qMappingStates.ContainsKey(qm))
                {
                    qMappingStates[qm] = state;
                } else
                {
                    qMappingStates.Add(qm, state);
                }
            }
        }

        /// <>
        /// Gets the state of the quantity mapping.  If the mapping cannot be found, we'll assume its unchanged.
        /// </>
        /// <param name="qm">The quantity mapping object</param>
        public MappingState GetQuantityState(QuantityMapping qm)
        {
            // Unknown or null quantities report Unchanged rather than failing.
            MappingState returnState = MappingState.Unchanged;
            if (qm != null && qMappingStates != null && qMappingStates.ContainsKey(qm))
            {
                returnState = qMappingStates[qm];
            }
            return returnState;
        }

        /// <>
        /// Sets the mapping state for the source, and all settings contained in the list of quantities.
        /// </>
        /// <param name="state">The mapping state.</param>
        public void SetMappingStateForSourceAndAllQuantities(MappingState state)
        {
            // Nothing changes unless source and quantities are both set.
            if (source != null && qMappingStates != null && quantities != null)
            {
                source.MappingState = state;
                qMappingStates.Clear();
                foreach (QuantityMapping q in quantities)
                {
                    qMappingStates.Add(q, state);
                }
            }
        }

        /// <>
        /// Returns a deep clone of the current SourceQuantityMapping object.
        /// </>
        public SourceQuantityMapping Clone()
        {
            // Quantity states are carried over to the matching cloned quantities.
            var clone = new SourceQuantityMapping();
            clone.Quantities = new List<QuantityMapping>();
            if (Source != null)
                clone.Source = Source.Clone();
            clone.Import = Import;
            
            if (Quantities != null)
            {
                foreach (var qm in Quantities)
                {
                    // Null quantities are kept as null so the clone has the same count and order.
                    QuantityMapping clonedQm = null;
                    if(qm != null)
                        clonedQm = qm.Clone();
                    clone.Quantities.Add(clonedQm);
                    if (qm != null)
                        clone.SetQuantityState(clonedQm, GetQuantityState(qm));
                }
            }
            return clone;
        }

        /// <>
        /// Creates a flattened collection of SourceQuantityMapping objects, 
        /// such that each source quantity mapping object contains one source,
        /// and one quantity mapping object.
        /// </>
        public static List<SourceQuantityMapping> GetFlattenedSourceQuantityMappings(List<SourceQuantityMapping> sourceQuantityMappings)
        {
            // A null input is returned as null.
            if (sourceQuantityMappings == null)
                return sourceQuantityMappings;

            // See if we don't have to flatten.
            bool needsToBeFlattened = false;
            foreach (var sqm in sourceQuantityMappings)
            {
                if(sqm != null && sqm.Quantities != null && (sqm.Quantities.Count) > 1)
                {
                    needsToBeFlattened = true;
                    break;
                }
            }

            // When no mapping has more than one quantity, the original list and objects are
            // returned, not copies.
            if (needsToBeFlattened == false)
                return sourceQuantityMappings;

            // We need to flatten
            List<SourceQuantityMapping> flattenedSQMappings = new List<SourceQuantityMapping>();
            foreach (var sqm in sourceQuantityMappings)
            {
                // Entries with null source or quantities are dropped from the flattened result.
                if(sqm == null || sqm.Source == null || sqm.Quantities == null)
                    continue;

                if (sqm.Quantities.Count == 1)
                {
                    // Mappings with a single quantity are cloned so the result shares no objects
                    // with the input.
                    flattenedSQMappings.Add(sqm.Clone());
                    continue;
                }

                // This source mapping has more than one quantity mapping.
                foreach (var qm in sqm.Quantities)
                {
                    if (qm == null)
                        continue;

                    var clonedQM = qm.Clone();

                    var newSource = sqm.Source.Clone();
                    var newQM = new List<QuantityMapping>() { clonedQM };
                    // This constructor marks the new quantity New, unlike the Clone path where
                    // states are copied from the original.
                    var newSQM = new SourceQuantityMapping(newSource, newQM);
                    newSQM.Import = sqm.Import;

                    flattenedSQMappings.Add(newSQM);
                }
            }
            return flattenedSQMappings;
        }
    }
}
