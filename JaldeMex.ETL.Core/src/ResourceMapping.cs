using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Globalization;

namespace JaldeMex.ETL.Core
{
    /// <>
    /// Represents a mapping from a single source resources (e.g. 'Source', or 'Quantity) to a single 
    /// end resource (e.g. 'Source', or 'Quantity on a the load system). Represents part of a many to one
    /// mapping of sources and quantities , i.e.
    /// Sources <-> Quantities to the end system.
    /// Whats needed to map KW at Source A to KW at end system.
    /// </>
    public abstract class ResourceMapping : IEquatable<ResourceMapping>
    {
        // Name from the data aquisition source.
        private string startName = null;
        // this is the renamed source name on the system to which you are mapping data. 
        private string endName = null;
        // ID (as defined by the data acquisition source) of the resource at the start
        private string startID = null;
        // Namespace (string as defined by the data acquisition source) of the resource at the start
        private string startNameSpace = null;
        // the name (as defined by the data acquisition source) of the resource at the start
        // this is a user provided string to more granularly select or determine/cluster the type of resource
        private string resourceType = null;

        /// <summary>
        /// Placed after every field, including the last, in full content id strings.
        /// </summary>
        private const string c_DelimiterForFullyQualifiedName = ":::";

        // Name from the data aquisition source.
        [XmlElement("StartName")]
        [Description("Name from extract system.")]
        [DisplayName("Start Name")]
        public string StartName
        {
            get { return startName; }
            set { startName = value; }
        }

        [Description("Name to map to the load system.")]
        [DisplayName("End Name")]
        public virtual string EndName
        {
            get { return endName; }
            set { endName = value; }
        }

        // Namespace from the data aquisition source.
        [XmlElement("StartNamespace")]
        [Description("Namespace from extract system.")]
        [DisplayName("Start Namespace")]
        public string StartNameSpace
        {
            get { return startNameSpace; }
            set { startNameSpace = value; }
        }
        
        // ID (as defined by the data acquisition source) of the resource at the start
        [XmlElement("StartID")]
        [Description("ID from extract system.")]
        [DisplayName("Start ID")]
        public string StartID
        {
            get { return startID; }
            set { startID = value; }
        }

        // the name (as defined by the data acquisition source) of the resource at the start
        // this is a user provided string to more granularly select or determine/cluster the type of resource
        [XmlElement("ResourceType")]
        [Description("Type of resource from extract system.")]
        [DisplayName("Resource Type")]
        public string ResourceType
        {
            get { return resourceType; }
            set { resourceType = value; }
        }

        /// <summary>
        /// Takes part in the content id string but not in Equals.
        /// </summary>
        [XmlElement("IsDownstream")]
        public bool IsDownstream 
        {
            get { return isDownstream; } 
            set { isDownstream = value; }
        }
        private bool isDownstream = false;

        /// <>
        /// Constructs a default end mapping
        /// </>
        protected ResourceMapping()
        {
            // Empty rather than null so string formatting and comparisons need no null checks.
            startName = string.Empty;
            endName = string.Empty;
            startID = string.Empty;
            startNameSpace = string.Empty;
            resourceType = string.Empty;
            isDownstream = false;
        }

        public override string ToString()
        {
            return String.Format("({0}) -> ({1})", startName, endName);
        }

        /// <summary>
        /// Only start and end names are compared; id, namespace, type and direction are ignored. A
        /// null argument throws. GetHashCode is not overridden to match.
        /// </summary>
        public bool Equals(ResourceMapping other)
        {
            bool equals = false;

            // Just compare the start/end names for equivalence
            equals = (startName == other.startName) && (endName == other.endName);

            // return evaluation
            return equals;
        }

        public string GetFullContentIdString()
        {
            return GetFullContentIdString(c_DelimiterForFullyQualifiedName, true);
        }

        public string GetFullContentIdString(bool includeEndName)
        {
            return GetFullContentIdString(c_DelimiterForFullyQualifiedName, includeEndName);
        }

        /// <summary>
        /// Field order: StartID, StartName, StartNameSpace, [EndName], IsDownstream, ResourceType,
        /// each followed by the delimiter. Example with ":::" and no end name:
        /// "7:::kW:::ns:::False:::Energy:::". Invariant culture keeps the bool text the same on
        /// every machine.
        /// </summary>
        public string GetFullContentIdString(string delimiter, bool includeEndName)
        {
            return includeEndName ?
                string.Format(CultureInfo.InvariantCulture, "{0}{6}{1}{6}{2}{6}{3}{6}{4}{6}{5}{6}", new object[] { StartID, StartName, StartNameSpace, EndName, IsDownstream, ResourceType, delimiter }) :
                string.Format(CultureInfo.InvariantCulture, "{0}{5}{1}{5}{2}{5}{3}{5}{4}{5}", new object[] { StartID, StartName, StartNameSpace, IsDownstream, ResourceType, delimiter });
        }

    }
}
