using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// A plugin capable of determining how start resources should be mapped to end resources on a
    /// task
    /// </>
    public abstract class ResourceMapper : JobAssistant
    {
        /// <summary>
        /// Mapping is manual unless a mode is set.
        /// </summary>
        protected ResourceMappingMode m_ResourceMappingMode = ResourceMappingMode.Manual;
        private IDataResourcePropertyDependendantTask m_DataResourcePropertyDependendantTask = null;

        /// <>
        /// Gets a list of source quantity pairs that have corresponding resource mappings representing
        /// data to be imported and loaded into the end system
        /// </>
        /// <returns></returns>
		//this getter takes the start SQData from the collection of tasks (provided by the sourcemanager)
		//and  generates the pairs with the resourcemappings (DataMappings.resourcemappings) provided by the endtask
		
        public abstract List<SQData> GetSourceQuantityPairsForImport();

        /// <summary>
        /// Same as the parameterless overload, but limited to the given sources.
        /// </summary>
        public abstract List<SQData> GetSourceQuantityPairsForImport(List<DataResource> sourcesToImport);

        /// <summary>
        /// The flags choose whether to apply the timezone, observe daylight saving and scale values
        /// during mapping.
        /// </summary>
        public abstract void DoMapping(TaskData data, bool setTimezone, bool observeDST, bool doScaling);

        [Obsolete("Use the new overload instead of this one, as it handles source quantity mappings for PairGroup data containers.")]
        public abstract void DoMapping(List<SQData> data, bool setTimezone, bool observeDST, bool doScaling);

        /// <>
        /// A property controlling whether the mapper will check every source against the configured 
        /// load system or just mapped sources and replace generically mapped senders with those found
        /// in the source extract system.
        /// </>
        //Autosource discoveryis disabled if selected mode is AutoMapBatchAdd or AutoMapBatchEdit
        public bool AutoSourceDiscovery
        {
            // True only in AutoSourceDiscovery mode; any other mode, including the batch modes,
            // reads as false.
            get { return ResourceMappingMode == ResourceMappingMode.AutoSourceDiscovery; }
            // Setting false always falls back to Manual, discarding any other mode that was set.
            set { if (value) ResourceMappingMode = ResourceMappingMode.AutoSourceDiscovery; else ResourceMappingMode = ResourceMappingMode.Manual; }
        }

        public ResourceMappingMode ResourceMappingMode
        {
            get { return m_ResourceMappingMode; }
            set { m_ResourceMappingMode = value; }
        }

        /// <>
        /// Gets or sets the IDataResourcePropertyDependendantTask instance that maintains mappings.
        /// </>
        [XmlIgnore]
        public IDataResourcePropertyDependendantTask DataResourcePropertyDependendantTask 
        {
            get { return m_DataResourcePropertyDependendantTask; }
            set { m_DataResourcePropertyDependendantTask = value; }
        }
    }
}
