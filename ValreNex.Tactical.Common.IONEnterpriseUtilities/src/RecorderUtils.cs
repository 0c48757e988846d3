using System;
using System.Collections.Generic;
using System.Xml;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	/// <summary>
	/// The class supports determining a recorder label from events attributes.
	/// It is expected that this class will eventually be replaced by a more
	/// general class that supports user-defined recorders labels. For now,
	/// the recorder label must be defined (hard-coded) in an XML file and
	/// parsed into an in-memory cache.
	/// </summary>
	public static class RecorderUtils
	{
		private const string c_XmlFileName = "Recorders.xml";
		private const string c_QuantityID = "quantityid";
		private const string c_QuantityName = "quantityname";
		private const string c_RecorderLabel = "recorderlabel";
		private const string c_ElementName = "quantity";

		private static readonly Object s_Lock = new Object();
		/// <summary>
		/// These lists are filled once per AppDomain, and s_ListByQuantityID being non-null marks
		/// the cache as loaded.
		/// </summary>
		private static SortedList<int, string> s_ListByQuantityID;
		private static SortedList<string, string> s_ListByQuantityName;

		//==========================================================================
		#region [public static methods]
		//==========================================================================

		/// <summary>
		/// Gets a recorder label from a specified quantity ID. This function parses
		/// and caches the XML file until the application is restarted. If the
		/// specified quantity ID is not defined, then a null is returned.
		/// </summary>
		/// <param name="quantityID">The quantity ID to use as a search key.</param>
		/// <returns>The recorder label or null if no match is found.</returns>
		public static string GetRecorderLabel(int quantityID)
		{
			// The first call reads the XML file, and any parse error is thrown to the caller as an
			// exception.
			PopulateCache();
			return s_ListByQuantityID.ContainsKey(quantityID) ? s_ListByQuantityID[quantityID] : null;
		}

		/// <summary>
		/// Gets a recorder label from a specified quantity name. This function parses
		/// and caches the XML file until the application is restarted. If the
		/// specified quantity name is not defined, then a null is returned.
		/// </summary>
		/// <param name="quantityName">The quantity name to use as a search key.</param>
		/// <returns>The recorder label or null if no match is found.</returns>
		public static string GetRecorderLabel(string quantityName)
		{
			PopulateCache();
			// A null quantityName throws from ContainsKey. Name lookups are case-sensitive,
			// because the list uses the default string comparer.
			return s_ListByQuantityName.ContainsKey(quantityName) ? s_ListByQuantityName[quantityName] : null;
		}
		#endregion

		//==========================================================================
		#region [private static methods]
		//==========================================================================

		/// <summary>
		/// This method parses the define XML file into its internal cache. It
		/// will return without doing anything if the cache already contains data.
		/// </summary>
		private static void PopulateCache()
		{
			lock (s_Lock)
			{
				// If already set, then just return
				if (s_ListByQuantityID != null) { return; }

				// Allocate the data structures and then parse the XML file
				s_ListByQuantityID = new SortedList<int, string>();
				s_ListByQuantityName = new SortedList<string, string>();
				try
				{
					ParseXmlFile();
				}
				catch
				{
					s_ListByQuantityID = null;
					s_ListByQuantityName = null;
					throw;
				}
			}
		}

		/// <summary>
		/// This private method parses the XML file for recorders. The XML file must
		/// be located in the same folder as this DLL.
		/// </summary>
		private static void ParseXmlFile()
		{
			// The file is looked up in the AppDomain base directory, which is not always the
			// folder that holds this DLL.
			string fullpath = AppDomain.CurrentDomain.BaseDirectory + c_XmlFileName;
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are prohibited, so a file that contains a DOCTYPE fails while it is being read.
			settings.DtdProcessing = DtdProcessing.Prohibit;

			XmlReader reader;
			try
			{
				reader = XmlReader.Create(fullpath, settings);
			}
			catch (Exception e)
			{
				string msg = String.Format("Could not create the XmlReader for the file: {0}. The error is: {1}", fullpath, e.Message);
				throw new ApplicationException(msg, e);
			}
			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.Name == c_ElementName)
				{
					string id = reader.GetAttribute(c_QuantityID);
					string name = reader.GetAttribute(c_QuantityName);
					string label = reader.GetAttribute(c_RecorderLabel);

					// If the label is null or empty, then just skip to the next entry
					if (string.IsNullOrEmpty(label)) { continue; }

					// Add the key-value pair to the SortedList
					int nId;
					if (!Int32.TryParse(id, out nId))
					{
						string msg = String.Format("Failed to convert QuantityID={0} to an Int32.", id);
						throw new ApplicationException(msg);
					}

					// Retrieve the quantity name and make sure it is non-null
					if (string.IsNullOrEmpty(name))
					{
						string msg = String.Format("The name for QuantityID={0} is null or empty.", nId);
						throw new ApplicationException(msg);
					}

					// Add the key-value pair to the SortedLists and catch exceptions if a given key already exists
					try
					{
						// If the ID is new but the name is a duplicate, the ID entry is already
						// added before the exception is thrown.
						s_ListByQuantityID.Add(nId, label);
						s_ListByQuantityName.Add(name, label);
					}
					catch (ArgumentException e)
					{
						string msg = String.Format(
							"The file \"{0}\" has more than one entry for QuantityID={1} and/or QuantityName=\"{2}\".", fullpath, nId, name);
						throw new ApplicationException(msg, e);
					}
				}
			}
		}
		#endregion
	}
}
