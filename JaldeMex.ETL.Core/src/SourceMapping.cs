using System;
using System.Linq;
using System.Text;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// A class that represents a mapping between parts of resource namings and the associated resources,
	/// where resource types may include measuring tags, quantities, and data sources, for exampl
	/// </summary>
	[Serializable]
	public class SourceMapping : ResourceMapping
	{
		private const string c_GroupDelimiter = ".";

		private string timezone;
		private string groupName;

		private MappingState mappingState = MappingState.Unchanged;

		//Property to set whether it's IsRetainedFromPreviousLookup or not
		[System.Xml.Serialization.XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public bool IsRetainedFromPreviousLookup
		{
			get;
			set;
		}

		//Bool member to set whether it's IsLinked or not
		private bool isLinked = false;

		#region Constructors

		/// <summary>
		/// Constructor with no parameters
		/// </summary>
		public SourceMapping()
		{
			// Both strings start empty rather than null, so the prefix logic can call StartsWith
			// on them safely.
			timezone = string.Empty;
			groupName = string.Empty;
		}

		/// <overloads>
		/// Constructor with timezone
		/// </overloads>
		/// <summary>
		/// Constructor with a timezone string
		/// </summary>
		/// <param name="timezone">timezone of the SourceMapping</param>
		public SourceMapping(string timezone)
		{
			this.timezone = timezone;
			groupName = string.Empty;
		}

		#endregion

		#region XMLable Properties

		/// <summary>
		/// The Kiwi-system timezone
		/// </summary>
		[System.Xml.Serialization.XmlElement("Timezone")]
		public string Timezone { get { return timezone; } set { timezone = value; } }

		/// <summary>
		/// The grouping prefix portion of the EndName (i.e. 'Site')
		/// </summary>
		[System.Xml.Serialization.XmlElement("GroupName")]
		[System.ComponentModel.Browsable(false)]
		public string GroupingPrefixForEndName
		{
			get { return groupName; }
			set
			{
				// The old prefix, new prefix and full end name are captured before groupName
				// changes, because the EndName setter below reads the new prefix back through this
				// property.
				string oldGroupName = groupName;
				string newGroupName = value;
				string theFullEndName = EndName;
				groupName = value;

				if(newGroupName == oldGroupName && theFullEndName.StartsWith(oldGroupName)) {
					// Do nothing
				}

				//Call back into setting EndName, because we need to adjust it for the new Prefix...
				//We get the later part of the EndName (after the grouping prefix, as in <groupname><period><lastportion>)
				//and place it on the end of the new grouping prefix (which can also be empty)...
				bool needToSetEndName = false;
				string restOfEndName = string.Empty;
				// The old prefix is stripped only when the first period sits right after it and
				// something follows. For example, with old group "SiteA" and end name
				// "SiteA.Meter1", the rest is "Meter1". With "SiteAB.Meter1", the end name is left
				// untouched.
				if (!string.IsNullOrEmpty(oldGroupName) && theFullEndName.StartsWith(oldGroupName))
				{
					//remove old group prefix from end name and set it back...
					int lengthOfOldGroup = oldGroupName.Length;
					if (theFullEndName.IndexOf('.') == lengthOfOldGroup && theFullEndName.Length > lengthOfOldGroup + 1)
					{
						restOfEndName = theFullEndName.Substring(lengthOfOldGroup + 1);
						needToSetEndName = true;
					}
				}
				else
				{
					//there wasn't an old group prefix, so we set upper/downstream mapping name to EndName..
					restOfEndName = theFullEndName;
					needToSetEndName = true;
				}

				// An end name that is only "<group>." or empty yields nothing to carry over, so
				// EndName is not rewritten.
				if(needToSetEndName && !string.IsNullOrEmpty(restOfEndName))
				{
					StringBuilder mappingName = new StringBuilder();
					if (!string.IsNullOrEmpty(newGroupName))
					{
						mappingName.Append(newGroupName);
						mappingName.Append('.');
					}
					mappingName.Append(restOfEndName);
					// Setting EndName here re-enters the EndName setter. There the new name
					// already starts with "<newGroup>.", so the prefix is not reassigned and the
					// recursion stops. For example, moving "SiteA.Meter1" to group "SiteB" gives
					// "SiteB.Meter1".
					EndName = mappingName.ToString();
				}
			}
		}

		private const char c_GroupingPrefixDelimiter = '.';

		/// <summary>
		/// Gets and sets the name of the end resource of the SourceMapping. This maps to the <a defined name in E-MeterData>.
		/// </summary>
		public override string EndName
		{
			get { return base.EndName; }
			set
			{
				// A null value is treated as empty for the prefix checks, but the original value,
				// null included, is what reaches the base class.
				string sNewEndName = value != null ? value : string.Empty;

				string sGroupingPrefixForEndName = this.GroupingPrefixForEndName;
				bool bEndPrefixed = false;
				if(!string.IsNullOrEmpty(sGroupingPrefixForEndName))
				{
					StringBuilder prefix = new StringBuilder();
					prefix.Append(this.GroupingPrefixForEndName);
					prefix.Append(c_GroupingPrefixDelimiter);
					bEndPrefixed = sNewEndName.StartsWith(prefix.ToString());
				}

				// The text before the first period is treated as the group prefix. An index of 0,
				// meaning a leading period, or -1, meaning no period, leaves the prefix unchanged.
				int iProbableGroupingIndex = sNewEndName.IndexOf(c_GroupingPrefixDelimiter);

				// When the name carries a different prefix, assigning GroupingPrefixForEndName
				// strips the old prefix and re-enters this setter. The final base.EndName
				// assignment below then still stores the value exactly as given.
				if (!bEndPrefixed && iProbableGroupingIndex > 0)
					this.GroupingPrefixForEndName = sNewEndName.Substring(0, iProbableGroupingIndex);
				
				base.EndName = value;
			}
		}

		/// <summary>
		/// Set and Gets the bool member IsLinked
		/// </summary>
		[System.Xml.Serialization.XmlElement("IsLinked")]
		public bool IsLinked
		{
			get { return isLinked; }
			set{isLinked = value;}
		}

		#endregion

		#region Non XMLable Properties

		/// <summary>
		/// Gets the MappingState of the SourceMapping
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public virtual MappingState MappingState
		{
			get {return mappingState; }
			set { mappingState = value;	}
		}

		#endregion

		/// <summary>
		/// Factory method to create a SourceMapping from a DataResource.
		/// </summary>
		/// <param name="source">Data resource to be converted.</param>
		/// <returns></returns>
		public static SourceMapping FromDataResource(DataResource source)
		{
			// A null resource gives a null mapping rather than an exception.
			if (source == null) return null;

			SourceMapping map = new SourceMapping();

			map.StartID = source.ResourceID;
			map.StartName = source.ResourceName;
			map.StartNameSpace = source.ResourceNamespace;
			map.ResourceType = source.ResourceType;

			return map;
		}

		/// <summary>
		/// Make a deep copy of this instance.
		/// </summary>
		/// <returns></returns>
		public SourceMapping Clone()
		{
			SourceMapping map = new SourceMapping();

			// EndName is copied before the prefix. Setting EndName first derives the prefix from
			// its text, so setting GroupingPrefixForEndName afterwards with the same prefix leaves
			// the name as it is.
			map.EndName = this.EndName;
			map.GroupingPrefixForEndName = this.GroupingPrefixForEndName;
			map.IsDownstream = this.IsDownstream;
			map.MappingState = this.MappingState;
			map.ResourceType = this.ResourceType;
			map.StartID = this.StartID;
			map.StartName = this.StartName;
			map.StartNameSpace = this.StartNameSpace;
			map.Timezone = this.Timezone;
			map.IsLinked = this.IsLinked;
			map.IsRetainedFromPreviousLookup = this.IsRetainedFromPreviousLookup;

			return map;
		}
	}
}
