/*
 * Describes a measurement source, with its ID, name, display name, namespace, time zone ID, type,
 * description and signature. The three constructors all pass through the five-argument one. That
 * constructor sets the display name to the source name and sets Description and Signature to empty
 * strings. The other constructors then add a type or replace the display name.
 * IONEnterpriseSourceEx adds a time zone object, an ION network namespace, a metadata dictionary
 * and source-name suffix settings.
 */
using System;
using System.Collections.Generic;
using ValreNex.Tactical.Common.DateTimeUtilities;
using System.Data.SqlClient;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification
{
    public class IONEnterpriseSource
    {
        /// <summary>
        /// After this constructor, SourceType is null and SourceTypeID is 0 unless the
        /// seven-argument overload is used.
        /// </summary>
        public IONEnterpriseSource(int sourceId, string sourceName, short namespaceId, string sourceNamespace, short timezoneId)
        {
            this.SourceID = sourceId;
            this.SourceName = sourceName;
            this.SourceDisplayName = sourceName;
            this.NamespaceID = namespaceId;
            this.SourceNamespace = sourceNamespace;
            this.TimeZoneID = timezoneId;
            Description = string.Empty;
            Signature = string.Empty;
        }

        public IONEnterpriseSource(int sourceId, string sourceName, short namespaceId, string sourceNamespace, short timezoneId, short sourceTypeId, string sourceType)
            : this(sourceId, sourceName, namespaceId, sourceNamespace, timezoneId)
        {
            this.SourceTypeID = sourceTypeId;
            this.SourceType = sourceType;
        }

        /// <summary>
        /// The chained constructor runs first and sets the display name to sourceName; this body
        /// then replaces it with sourceDisplayName.
        /// </summary>
        public IONEnterpriseSource(int sourceId, string sourceName,string sourceDisplayName, short namespaceId, string sourceNamespace, short timezoneId)
            : this(sourceId, sourceName, namespaceId, sourceNamespace, timezoneId)
        {
            this.SourceDisplayName = sourceDisplayName;
        }

        public int SourceID { get; set; }
        public string SourceName { get; set; }
        public string SourceDisplayName { get; set; }
        public string SourceNamespace { get; set; }
        public short NamespaceID { get; set; }
        public short TimeZoneID { get; set; }
        public string SourceType { get; set; }
        public short SourceTypeID { get; set; }
        public string Description { get; set; }
        public string Signature { get; set; }
    }

    /// <summary>
    /// Built through the seven-argument base constructor, so the type ID and type name are always
    /// set.
    /// </summary>
    public class IONEnterpriseSourceEx : IONEnterpriseSource
    {
        public IONEnterpriseSourceEx(int sourceId, string sourceName, short namespaceId, string sourceNamespace, short timezoneId, short sourceTypeId, string sourceType, IONTimeZoneBase tz, short ionNetworkSourceNamespaceId, string ionNetworkSourceNamespace)
            : base(sourceId, sourceName, namespaceId, sourceNamespace,  timezoneId,  sourceTypeId,  sourceType)
        {
            this.TimeZone = tz;
            this.IonNetworkSourceNamespaceID = ionNetworkSourceNamespaceId;
            this.IonNetworkSourceNamespace = ionNetworkSourceNamespace;
			SourceDisplayName = sourceName;
            IsAddNumericSourceNameSuffixEnabled = false;
            SourceNameNumericSuffix = string.Empty;
		}

        public IONTimeZoneBase TimeZone { get; set; }
        /// <summary>
        /// No constructor assigns this, so it is null until a caller sets it.
        /// </summary>
        public Dictionary<string, object> DeviceMetaData { get; set; }
        public short IonNetworkSourceNamespaceID { get; set; }
        public string IonNetworkSourceNamespace { get; set; }
        /// <summary>
        /// This hides the base property but reads and writes the base value, so code holding an
        /// IONEnterpriseSource reference sees the same display name.
        /// </summary>
        public new string SourceDisplayName { get { return base.SourceDisplayName; } set { base.SourceDisplayName = value; } }
	    /// <summary>
	    /// Both the suffix flag and the suffix start off (false and an empty string) after
	    /// construction.
	    /// </summary>
	    public bool IsAddNumericSourceNameSuffixEnabled { get; set; }
        public string SourceNameNumericSuffix { get; set; }
    }
}
