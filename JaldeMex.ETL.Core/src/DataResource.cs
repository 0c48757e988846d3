using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// The DataResource Class - A class for containing information about Resources.
	/// </summary>
	public class DataResource : IEquatable<DataResource>
	{
		/// <summary>
		/// Used to mark the fully qualified name of the source as mapped or original (using <see cref="UseName"/> or <see cref="UseOldName"/>).
		/// </summary>
		public enum FullyQualifiedNameOptionType
		{
			/// <summary>
			/// Marks the name as the <see cref="ResourceName"/> in the fully qualified name.
			/// </summary>
			UseName,
			/// <summary>
			/// Marks the name as the <see cref="OldResourceName"/> in the fully qualified name.
			/// </summary>
			UseOldName
		}

		#region Attributes

		#region Data Members

		/// <summary>
		/// The name of the resource.
		/// </summary>
		private string m_ResourceName;

		/// <summary>
		/// The namespace for the resource.
		/// </summary>
		private string m_ResourceNamespace;

		/// <summary>
		/// The resource id.
		/// </summary>
		private string m_ResourceID;

		/// <summary>
		/// The resource type.s
		/// </summary>
		private string m_ResourceType;

		/// <summary>
		/// Flag Determining if the Resource has been mapped.
		/// </summary>
		private bool m_HasBeenMapped;

		/// <summary>
		/// Flag Determining if the an end name candidate has been mapped.
		/// </summary>
		private bool m_HasEndNameCandidateBeenSet;

		/// <summary>
		/// The name that has NOT been mapped yet.
		/// </summary>
		private string m_EndNameCandidate;

		/// <summary>
		/// The old name before the resource was mapped.
		/// </summary>
		private string m_OldResourceName;

		/// <summary>
		/// The old namespace before the resource was mapped.
		/// </summary>
		private string m_OldResourceNamespace;

		/// <summary>
		/// The string representation of this data resource. This is the cached fully qualified name.
		/// </summary>
		private string m_FullyQualifiedName;

		/// <summary>
		/// A checksum used to determine if values that were used to calculate the <see cref="m_FullyQualifiedName"/> have changed.
		/// This is compared against the new combined value of the options that were selected to determine the fully qualified name. 
		/// So, the value is probably based on both the values of the fields <b>and</b> the option choices.
		/// If the two values are not equal, then the fully qualified name must be recalculated and this <see cref="m_FullyQualifiedNameCheckSum"/> variable updated.
		/// </summary>
		private int m_FullyQualifiedNameCheckSum = 0;

		/// <summary>
		/// The meta data that is to be associated with a source.
		/// </summary>
		protected Dictionary<string, object> m_ResourceMetaDataDictionary = new Dictionary<string, object>();

		#endregion

		#region Constants

		/// <summary>
		/// The string used to delimit the key/value pairs when calculating the fully qualified name for the DataResource.
		/// </summary>
		/// <seealso cref="DataResource.m_FullyQualifiedName"/>
		private const string c_KeyValuePairDelimiterInFullyQualifiedName = "::";

		/// <summary>
		/// The equals sign to use when calculating the fully qualified name for the DataResource.
		/// </summary>
		/// <seealso cref="DataResource.m_FullyQualifiedName"/>
		private const string c_Equals = "=";

		#endregion

		#region Properties

		#region Mapping

		/// <summary>
		/// Property that gets and sets the value indicating if the resource has been mapped.
		/// </summary>
		[XmlElement("HasBeenMapped")]
		public bool HasBeenMapped
		{
			get
			{
				return m_HasBeenMapped;
			}
			private set
			{
				m_HasBeenMapped = value;
			}
		}

		/// <summary>
		/// Set when the SetEndNameCandidate method is called.
		/// When this value is false, trying to get the EndNameCandidate may result in a null
		/// </summary>
		public bool HasEndNameCandidateBeenSet
		{
			get
			{
				return m_HasEndNameCandidateBeenSet;
			}
			private set
			{
				m_HasEndNameCandidateBeenSet = value;
			}
		}

		/// <summary>
		/// The value used to determine the candidate end name. May be null if <see cref="HasEndNameCandidateBeenSet"/> is false 
		/// </summary>
		public string EndNameCandidate
		{
			get
			{
				return m_EndNameCandidate;
			}
			private set
			{
				m_EndNameCandidate = value;
			}
		}

		/// <summary>
		/// Maps the resource to the candidate end name.
		/// </summary>
		/// <seealso cref="SetEndNameCandidate"/>
		public void MapToCandidateEndName()
		{
			MapToNewResourceName(EndNameCandidate);
		}

		/// <summary>
		/// Property that gets and sets the old name if the resource was mapped to a new name.
		/// </summary>
		[XmlElement("OldResourceName")]
		public string OldResourceName
		{
			get
			{
				return m_OldResourceName;
			}
			private set
			{
				m_OldResourceName = value;
			}
		}

		/// <summary>
		/// Property that gets and sets the name of the resource.
		/// </summary>
		[XmlElement("ResourceName")]
		public string ResourceName
		{
			get
			{
				return m_ResourceName;
			}
			set
			{
				m_ResourceName = value;
				// Zero never equals a computed checksum (10 to 21), so the next
				// GetFullyQualifiedName call rebuilds the name.
				m_FullyQualifiedNameCheckSum = 0; // Force fully qualified name to be recalculated if needed later on
			}
		}

		/// <summary>
		/// Retrieves the name resulting from a call to <see cref="MapToNewResourceName(string)"/>.
		/// </summary>
		/// <remarks>
		/// This value should not be used directly when a call to the function <see cref="MapToNewResourceName(string)"/> has taken place. You should call <see cref="GetEndName"/> instead. The <see cref="StartName"/> and function <see cref="GetEndName"/> are written to retrieve the correct value.</remarks>
		/// <remarks>
		/// When the method <see cref="MapToNewResourceName(string)"/>, the mapping will be maintained in the <see cref="OldResourceName"/>. Not accessing that variable directory allows for more flexibility and ensures that the correct value is retrieved.</remarks>
		[XmlIgnore]
		public string StartName
		{
			get
			{
				// The name before the first mapping; a second mapping overwrites OldResourceName,
				// so earlier names are lost.
				return HasBeenMapped ? OldResourceName : ResourceName;
			}
		}

		/// <summary>
		/// Retrieves the name resulting from a call to <see cref="MapToNewResourceName(string)"/>.
		/// </summary>
		/// <param name="hasBeenMapped">An output boolean value which indicates if the resource has been mapped or not.</param>
		/// <returns>Returns the mapped name for the resource.</returns>
		/// <remarks>
		/// The ResourceName property for this class can have names mapped. When this occurs we want to maintain the original name for the resouces. We cannot simply access the property OldResourceName because that varible may or may not have been assigned. Once the method MapToNewResourceName is called then the OldResourceName variable will be assigned.</remarks>
		public string GetEndName(out bool hasBeenMapped)
		{
			// The returned name is the current ResourceName whether or not a mapping took place.
			hasBeenMapped = HasBeenMapped;
			return ResourceName;
		}

		/// <summary>
		/// Property that gets and sets the old namespace if the resource was mapped to a new name.
		/// </summary>
		[XmlElement("OldResourceNamespace")]
		public string OldResourceNamespace
		{
			get
			{
				return m_OldResourceNamespace;
			}
			private set
			{
				m_OldResourceNamespace = value;
			}
		}

		#endregion

		/// <summary>
		///		Property that gets and sets the resource namespace.
		/// </summary>
		[XmlElement("ResourceNamespace")]
		public string ResourceNamespace
		{
			get
			{
				return m_ResourceNamespace;
			}
			set
			{
				m_ResourceNamespace = value;
				m_FullyQualifiedNameCheckSum = 0; // Force fully qualified name to be recalculated if needed later on
			}
		}

		/// <summary>
		///		Property that gets and sets the resource ID.
		/// </summary>
		[XmlElement("ResourceID")]
		public string ResourceID
		{
			get
			{
				return m_ResourceID;
			}
			set
			{
				m_ResourceID = value;
				m_FullyQualifiedNameCheckSum = 0; // Force fully qualified name to be recalculated if needed later on
			}
		}

		/// <summary>
		///		Property that gets and sets the resource type.
		/// </summary>
		[XmlElement("ResourceType")]
		public string ResourceType
		{
			get
			{
				return m_ResourceType;
			}
			set
			{
				m_ResourceType = value;
				m_FullyQualifiedNameCheckSum = 0; // Force fully qualified name to be recalculated if needed later on
			}
		}

		/// <summary>
		///		Property that gets and sets the resource metadata dictionary.
		/// </summary>
		[XmlElement("ResourceMetaDataDictionary")]
		public Dictionary<string, object> ResourceMetaDataDictionary
		{
			get
			{
				return m_ResourceMetaDataDictionary;
			}
			set
			{
				m_ResourceMetaDataDictionary = value;
				// Changing keys inside the dictionary does not reset the cache; only replacing the
				// dictionary does.
				m_FullyQualifiedNameCheckSum = 0; // Force fully qualified name to be recalculated if needed later on
			}
		}

		/// <summary>
		/// A Null Resource object.  This is supposed to allow for non-standard handling of a resource. ResourceID and ResourceType will always be string.Empty. 
		/// </summary>
		static public string NullResource
		{
			get
			{
				return "NullResource(SpecialValue)";
			}
		}
		#endregion

		#endregion
		#region Constructor
		/// <summary>
		///		Default constructor.
		///		- Sets all members to the value string.Empty
		/// </summary>
		public DataResource()
			: this(string.Empty)
		{
		}

		/// <summary>
		///		Resource constructor.
		/// </summary>
		/// <param name="resourceName">
		///		The name of the resource to construct.
		///	</param>
		/// <remarks>
		///		The namesapce, id, and type properties are initialized to Empty Strings.
		/// </remarks>
		public DataResource(string resourceName)
			: this(resourceName, string.Empty, string.Empty, string.Empty)
		{
		}

		/// <summary>
		///		The resource constructor.
		/// </summary>
		/// <param name="resourceName">
		///		The name of the resource.
		/// </param>
		/// <param name="resourceNamespace">
		///		The namespace of the resource.
		/// </param>
		/// <param name="resourceID">
		///		The ID of the resource.  This should be a GUID.
		/// </param>
		/// <param name="resourceType">
		///		The type of the resource.
		/// </param>
		public DataResource(
			string resourceName,
			string resourceNamespace,
			string resourceID,
			string resourceType)
		{
			ResourceName = resourceName;
			ResourceNamespace = resourceNamespace;
			ResourceID = resourceID;
			ResourceType = resourceType;
			// Empty strings, not null, so an unmapped resource's old names compare equal across
			// instances.
			OldResourceName = string.Empty;
			OldResourceNamespace = string.Empty;
			HasBeenMapped = false;
		}

		/// <summary>
		///		The resource constructor.
		/// </summary>
		/// <param name="resourceName">
		///		The name of the resource.
		/// </param>
		/// <param name="resourceNamespace">
		///		The namespace of the resource.
		/// </param>
		/// <param name="resourceID">
		///		The ID of the resource.  This should be a GUID.
		/// </param>
		/// <param name="resourceType">
		///		The type of the resource.
		/// </param>
		/// <param name="groupNamePrefix">The source group name prefix for the resource's source name.</param>
		public DataResource(
			string resourceName,
			string resourceNamespace,
			string resourceID,
			string resourceType,
			string groupNamePrefix)
			: this(
			resourceName,
			resourceNamespace,
			resourceID,
			resourceType)
		{
			// set the metadata for the group name
			if (ResourceMetaDataDictionary.ContainsKey("GroupingPrefixForSourceName"))
			{
				// The constructor chain always creates a fresh dictionary, so in practice only the
				// Add branch runs.
				ResourceMetaDataDictionary["GroupingPrefixForSourceName"] = groupNamePrefix;
			}
			else
			{
				ResourceMetaDataDictionary.Add("GroupingPrefixForSourceName", groupNamePrefix);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Function to allow for mapping the resource name to a new name. The <see cref="ResourceName" /> will become the <see cref="OldResourceName" />  and the name you send in is the new <see cref="ResourceName" />.
		/// </summary>
		/// <param name="newResourceName">
		/// 	The new name for the resource.
		/// </param>
		/// <remarks>Clears the fully qualified name checksum (<see cref="DataResource.m_FullyQualifiedNameCheckSum"/>), so the fully qualified name will be recalculated next time it is requested.</remarks>
		public void MapToNewResourceName(string newResourceName)
		{
			MapToNewResourceName(newResourceName, ResourceNamespace);
		}

		/// <summary>
		/// Function to allow for mapping the resource name to a new name. The <see cref="ResourceName" /> will become the <see cref="OldResourceName" />  and the name you send in is the new <see cref="ResourceName" />.
		/// </summary>
		/// <param name="newResourceName">
		/// 	The new name for the resource.
		/// </param>
		/// <param name="newResourceNamespace">
		///		The new namespace for the resource.
		/// </param>
		/// <remarks>Clears the fully qualified name checksum (<see cref="DataResource.m_FullyQualifiedNameCheckSum"/>), so the fully qualified name will be recalculated next time it is requested.</remarks>
		public void MapToNewResourceName(string newResourceName, string newResourceNamespace)
		{
			// The old name is saved before the overwrite. A second call replaces the saved name
			// with the first mapped name.
			OldResourceName = ResourceName;
			ResourceName = newResourceName;
			OldResourceNamespace = ResourceNamespace;
			ResourceNamespace = newResourceNamespace;
			
			HasBeenMapped = true;
			m_FullyQualifiedNameCheckSum = 0; // Force fully qualified name to be recalculated if needed later on
		}

		/// <summary>
		/// Method to allow setting the candidate end name value. When set it is possible to call the <see cref="MapToCandidateEndName"/> to provide an easier way to map the target end name.
		/// </summary>
		/// <seealso cref="MapToCandidateEndName"/>
		public void SetEndNameCandidate(string endNameCandidate)
		{
			EndNameCandidate = endNameCandidate;
			// Calling with null still sets the flag, and MapToCandidateEndName will then map to
			// null.
			HasEndNameCandidateBeenSet = true;
		}

		/// <summary>
		/// Compares the two <see cref="DataResource">data resources</see> for equality using only the <see cref="ResourceName"/> and <see cref="ResourceNamespace"/> fields.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(DataResource other)
		{
			// Passing null throws. GetHashCode is not overridden to match, so hashed collections
			// do not use this equality.
			return other.ResourceName == ResourceName && other.ResourceNamespace == ResourceNamespace;
		}

		/// <summary>
		/// Compares the two <see cref="DataResource">data resources</see> for equality.
		/// </summary>
		/// <param name="other"></param>
		/// <param name="isCompareAllCorePropertiesEnabled">Should all additional properties be compared?</param>
		/// <param name="isCompareMetadataDictionaryEnabled">Should the <see cref="ResourceMetaDataDictionary"/> be compared as well?</param>
		/// <returns></returns>
		public bool IsEqualTo(
			DataResource other,
			bool isCompareAllCorePropertiesEnabled,
			bool isCompareMetadataDictionaryEnabled)
		{
			// Metadata is compared only when isCompareMetadataDictionaryEnabled is true.
			return other.ResourceName == ResourceName &&
				other.ResourceNamespace == ResourceNamespace &&
				(!isCompareAllCorePropertiesEnabled ||
				 (other.ResourceType == ResourceType &&
				  other.ResourceID == ResourceID &&
				  other.HasBeenMapped == HasBeenMapped &&
				  other.OldResourceName == OldResourceName &&
				  other.OldResourceNamespace == OldResourceNamespace)) &&
				(!isCompareMetadataDictionaryEnabled ||
				 AreMetadataDictionariesEqual(ResourceMetaDataDictionary, other.ResourceMetaDataDictionary));
		}

		/// <summary>
		/// Compares two metadata dictionaries by keys and values.
		/// </summary>
		private static bool AreMetadataDictionariesEqual(Dictionary<string, object> first, Dictionary<string, object> second)
		{
			if (ReferenceEquals(first, second))
			{
				return true;
			}
			if (first == null || second == null || first.Count != second.Count)
			{
				return false;
			}
			foreach (KeyValuePair<string, object> entry in first)
			{
				object otherValue;
				if (!second.TryGetValue(entry.Key, out otherValue) || !object.Equals(entry.Value, otherValue))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Converts the specified <see cref="SourceMapping"/> to a data resource.
		/// </summary>
		/// <param name="sourceMapping">The source mapping to convert.</param>
		/// <returns>
		/// A data resource whose <see cref="ResourceName"/> and <see cref="ResourceNamespace"/> have been set to the specified source mapping's <see cref="SourceMapping.StartName"/> and <see cref="SourceMapping.StartNameSpace"/>, respectively.
		/// </returns>
		public static DataResource FromSourceMapping(SourceMapping sourceMapping)
		{
			if (sourceMapping == null)
			{
				return null;
			}

			DataResource resource = new DataResource(sourceMapping.StartName, sourceMapping.StartNameSpace, sourceMapping.StartID, sourceMapping.ResourceType);
			return resource;
		}

		/// <summary>
		/// Converts the specified <see cref="QuantityMapping"/> to a data resource.
		/// </summary>
		/// <param name="quantityMapping">The quantity mapping to convert.</param>
		/// <returns>
		/// A data resource whose <see cref="ResourceName"/> and <see cref="ResourceNamespace"/> have been set to the specified quantities mapping's <see cref="QuantityMapping.StartName"/> and <see cref="QuantityMapping.StartNameSpace"/>, respectively.
		/// </returns>
		public static DataResource FromQuantityMapping(QuantityMapping quantityMapping)
		{
			if (quantityMapping == null)
			{
				return null;
			}

			DataResource resource = new DataResource(quantityMapping.StartName, quantityMapping.StartNameSpace, quantityMapping.StartID, quantityMapping.ResourceType);
			return resource;
		}

		/// <summary>
		/// Returns a string that represents the name of the source that includes the <see cref="DataResource.ResourceName"/>, <see cref="DataResource.ResourceID"/>,
		/// <see cref="DataResource.ResourceNamespace"/>, and <see cref="DataResource.ResourceType"/> fields.
		/// </summary>
		/// <remarks>
		/// This method can be overridden to add or remove fields to the returned source name.
		/// </remarks>
		public virtual string GetFullyQualifiedName()
		{
			// Once mapped, the name shows the original name, so it stays stable across remappings.
			DataResource.FullyQualifiedNameOptionType option = HasBeenMapped ? DataResource.FullyQualifiedNameOptionType.UseOldName : DataResource.FullyQualifiedNameOptionType.UseName;
			return GetFullyQualifiedName(option, false);
		}

		/// <summary>
		/// Returns a string that represents the name of the source that includes the <see cref="DataResource.ResourceName"/>, <see cref="DataResource.ResourceID"/>,
		/// <see cref="DataResource.ResourceNamespace"/>, and <see cref="DataResource.ResourceType"/> fields.
		/// </summary>
		/// <param name="excludeEntriesWithNullOrEmptyValues">
		/// A value that indicates whether entries with null or empty values should be excluded from the fully qualified name.
		/// </param>
		/// <remarks>
		/// This method can be overridden to add or remove fields to the returned source name.
		/// </remarks>
		public virtual string GetFullyQualifiedName(bool excludeEntriesWithNullOrEmptyValues)
		{
			DataResource.FullyQualifiedNameOptionType option = HasBeenMapped ? DataResource.FullyQualifiedNameOptionType.UseOldName : DataResource.FullyQualifiedNameOptionType.UseName;
			return GetFullyQualifiedName(option, excludeEntriesWithNullOrEmptyValues);
		}

		/// <summary>
		/// Returns a string that represents the name of the source that includes the <see cref="DataResource.ResourceName"/>, <see cref="DataResource.ResourceID"/>,
		/// <see cref="DataResource.ResourceNamespace"/>, and <see cref="DataResource.ResourceType"/> fields.
		/// </summary>
		/// <param name="option">
		/// An option value that specifies if the fully qualified named should include the source name or the original source name (before any <see cref="MapToNewResourceName(string, string)">mapping operations</see>).
		/// </param>
		/// <param name="excludeEntriesWithNullOrEmptyValues">
		/// A value that indicates whether entries with null or empty values should be excluded from the fully qualified name.
		/// </param>
		/// <remarks>
		/// <para>
		/// This method can be overridden to add or remove fields to the returned fully qualified name.
		/// </para>
		/// <para>
		/// The fully qualifed name will only be recalculated whenever a value that is used in the calculation has changed or the <paramref name="option" /> has changed between calls.
		/// If the previous result is still current, then that result will be returned and recalculation avoided.
		/// The check that determines if the recalculation needs to occur consists of creating a combined unique value by adding the <paramref name="option" /> plus a unique magic number 
		/// for the <paramref name="excludeEntriesWithNullOrEmptyValues" /> flag.
		/// This combined unique option/flag is compared to the value in the <see cref="m_FullyQualifiedNameCheckSum"/> field to determine if there is a need to recalculate the fully qualified name.
		/// </para>
		/// </remarks>
		public virtual string GetFullyQualifiedName(DataResource.FullyQualifiedNameOptionType option, bool excludeEntriesWithNullOrEmptyValues)
		{
			// Combine the values of the options into one field 
			int checkSum = (int)option + (excludeEntriesWithNullOrEmptyValues ? 10 : 20);

			// Check to see if the stuff that was used to create the fully qualified name has actually changed.
			// Only rebuild the name if the an option has changed or e.g. the HasBeenMapped status has changed since that results the fully qualified name to derive from the resource name or the old resource name
			// or if some of the meta-data, like the type, id, or namespace has changed. In that case we need to return an updated fully qualified name
			// as well.
			if (m_FullyQualifiedNameCheckSum == checkSum)
			{
				return m_FullyQualifiedName;
			}
			else
			{
				m_FullyQualifiedNameCheckSum = checkSum;
			}

			// Start constructing the fully qualified name
			// ResourceName - Use the specified resource name based on the original or the current value
			string resourceName = option.Equals(DataResource.FullyQualifiedNameOptionType.UseOldName) ? OldResourceName : ResourceName;
			System.Text.StringBuilder qualifiedNameSb = new System.Text.StringBuilder();
			qualifiedNameSb.Append("Name");
			qualifiedNameSb.Append(c_Equals);
			qualifiedNameSb.Append(resourceName);

			// Determine if NULL stuff should be included
			bool isIdNullOrEmpty = string.IsNullOrEmpty(ResourceID);
			bool isNamespaceNullOrEmpty = string.IsNullOrEmpty(ResourceNamespace);
			bool isTypleNullOrEmpty = string.IsNullOrEmpty(ResourceType);

			// This extra delimiter makes the ID entry start with "::::". With exclusion on, it
			// appears only if ID, namespace and type are all non-empty.
			if (!excludeEntriesWithNullOrEmptyValues || (!isIdNullOrEmpty && !isNamespaceNullOrEmpty && !isTypleNullOrEmpty))
			{
				qualifiedNameSb.Append(c_KeyValuePairDelimiterInFullyQualifiedName);
			}

			// ResourceID
			if (!excludeEntriesWithNullOrEmptyValues || !isIdNullOrEmpty)
			{
				qualifiedNameSb.Append(c_KeyValuePairDelimiterInFullyQualifiedName);
				qualifiedNameSb.Append("ID");
				qualifiedNameSb.Append(c_Equals);
				qualifiedNameSb.Append(ResourceID);
			}

			// ResourceNamespace
			if (!excludeEntriesWithNullOrEmptyValues || !isNamespaceNullOrEmpty)
			{
				qualifiedNameSb.Append(c_KeyValuePairDelimiterInFullyQualifiedName);
				qualifiedNameSb.Append(DataResourceMetadataLabels.Namespace);
				qualifiedNameSb.Append(c_Equals);
				qualifiedNameSb.Append(ResourceNamespace);
			}

			// ResourceType
			if (!excludeEntriesWithNullOrEmptyValues || !isTypleNullOrEmpty)
			{
				qualifiedNameSb.Append(c_KeyValuePairDelimiterInFullyQualifiedName);
				qualifiedNameSb.Append(DataResourceMetadataLabels.Type);
				qualifiedNameSb.Append(c_Equals);
				qualifiedNameSb.Append(ResourceType);
			}

			// Update the cached result
			m_FullyQualifiedName = qualifiedNameSb.ToString();

			return m_FullyQualifiedName;
		}

		/// <summary>
		/// Creates a copy of this resource.
		/// </summary>
		/// <returns>The clone.</returns>
		public virtual DataResource Clone()
		{
			// The constructor runs the setters, which reset the checksum, so the clone builds its
			// own name on first use.
			DataResource clone = new DataResource(ResourceName, ResourceNamespace, ResourceID, ResourceType);
			clone.OldResourceName = OldResourceName;
			clone.OldResourceNamespace = OldResourceNamespace;
			clone.HasBeenMapped = HasBeenMapped;

			if (ResourceMetaDataDictionary != null)
			{
				foreach (KeyValuePair<string, object> entry in ResourceMetaDataDictionary)
				{
					// Metadata values are copied by reference; mutable objects are shared between
					// clone and original.
					if (!clone.ResourceMetaDataDictionary.ContainsKey(entry.Key))
					{
						clone.ResourceMetaDataDictionary.Add(entry.Key, entry.Value);
					}
				}
			}

			return clone;
		}

		/// <summary>
		/// Sets the isLinked metadata value
		/// </summary>
		/// <param name="isLinked"></param>
		public virtual void SetIsLinkedFlag(bool isLinked)
		{
			// A null dictionary, which the public setter allows, silently skips setting the flag.
			if (ResourceMetaDataDictionary != null)
			{
				// source that are used as a join will be marked
				string metaDataLabel = "IsLinked";
				if (ResourceMetaDataDictionary.ContainsKey(metaDataLabel))
				{
					ResourceMetaDataDictionary[metaDataLabel] = isLinked;
				}
				else
				{
					ResourceMetaDataDictionary.Add(metaDataLabel, isLinked);
				}
			}
		}
		#endregion
	}
}
