using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using PmeTopic = ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification.PmeTopic;
using Utilities = ValreNex.Tactical.Common.DateTimeUtilities.Utilities;
using IONTimeZoneBase = ValreNex.Tactical.Common.DateTimeUtilities.IONTimeZoneBase;
using KeyValuePairsString = ValreNex.Tactical.Common.DataUtilities.KeyValuePairsString;
using IDataStoreConnectionInfo=ValreNex.Tactical.Common.DataUtilities.IDataStoreConnectionInfo;
using DataStoreConnectionUtils = ValreNex.Tactical.Common.DataUtilities.DataStoreConnectionUtils;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
	public class IONEnterpriseUtilities
	{
		//==============================================================
		#region [private const or private static readonly]
		//==============================================================
		/// <summary>
		/// This must match the anti-pattern defined in the method for validating ION Enterprise names in SMS.
		/// </summary>
		private const string c_SourceNameAntiPattern = @"[^\w-\(\)]";

		private const string c_ReplacementChars = "_";

		/// <summary>
		/// This requires a leading word character, then word characters, parentheses, whitespace or
		/// hyphens. For example, "Voltage A-B (avg)" matches but " Voltage" does not.
		/// </summary>
		private const string c_QuantityNamePattern = @"^[\w][\w\(\)\s-]*[\w]*$";

		private const int MaxLengthTopicDescriptionPme8x = 255;

		private const int MaxLengthMeasurementStandardNamePme8x = 500;

		private const int MaxLengthQuantityNamePme8x = 400;

		private static readonly string DataSourceTopicQuery = @"SELECT 
                        [DataSourceId],
                        [TopicId],
                        [DataSourceRepresentation],
                        [UnitId],
                        [Description],
                        [Active]
                    FROM 
                        [DataSourceBus].[DataSourceTopic] ";

		private const string DataSourceTopicResultsColumn_TopicId = "TopicId";
		private const string DataSourceTopicResultsColumn_DataSourceRepresentation = "DataSourceRepresentation";
		#endregion

		#region [public/protected  static methods]

		/// <summary>
		/// Given a string that was produced by the GetDelimitedQualifiedSource() method, parse and return 
		/// the split namespace name and source name.
		/// </summary>
		/// <param name="delimitedNamespaceAndSource">The string to parse.</param>
		/// <param name="namespaceName">The namespace component to return.</param>
		/// <param name="source">The source component to return.</param>
		/// <returns>True if the namespace and source were successfully obtained; false otherwise.</returns>
		public static bool GetNamespaceAndSourceFromDelimitedString(string delimitedNamespaceAndSource, out string namespaceName, out string source)
		{
			namespaceName = string.Empty;
			source = string.Empty;

			if (String.IsNullOrEmpty(delimitedNamespaceAndSource))
			{
				return false;
			}

			// The split is on the two-character sequence "//", and the result must have exactly
			// two parts. For example, "ns//src" gives "ns" and "src", while "a//b//c" or a string
			// with no "//" returns false with both outputs left empty.
			string[] splitString = System.Text.RegularExpressions.Regex.Split(delimitedNamespaceAndSource, "//");

			if (splitString == null || splitString.Length != 2)
			{
				return false;
			}

			namespaceName = splitString[0];
			source = splitString[1];

			return true;
		}

		/// <summary>
		/// Given a string that was produced by the GetKVPsStringFromQualifiedSource() method, parse and return 
		/// the split namespace name and source name.
		/// </summary>
		/// <param name="kvpStringWithNamespaceAndSource">The string to parse.</param>
		/// <param name="ns">The namespace component to return.</param>
		/// <param name="sourceName">The source component to return.</param>
		/// <returns>True if the namespace and source were successfully obtained; false otherwise.</returns>
		public static bool GetNamespaceAndSourceFromKVPString(string kvpStringWithNamespaceAndSource, out string ns, out string sourceName)
		{
			bool wasKVPObjectCreated = false;
			ns = string.Empty;
			sourceName = String.Empty;
			bool isKVPObjectValid;

			if (!String.IsNullOrEmpty(kvpStringWithNamespaceAndSource))
			{
				KeyValuePairsString kvp = new KeyValuePairsString(kvpStringWithNamespaceAndSource, out isKVPObjectValid);
				if (isKVPObjectValid)
				{
					// Both keys must be present. If the namespace is found but the source name is
					// missing, the method still returns false, but ns may already hold the
					// namespace value.
					if (kvp.GetValue(SourceMetadata.SourceNamespace.ToString(), out ns) && kvp.GetValue(SourceMetadata.SourceName.ToString(), out sourceName))
					{
						wasKVPObjectCreated = true;
					}
				}
			}

			return wasKVPObjectCreated;
		}

		/// <summary>
		/// startSourceName must not be null, because IndexOf throws on null. A leading period at
		/// index 0 is not treated as a group separator, so the whole string is cleaned as one
		/// source name.
		/// </summary>
		public static void ValidateIonEnterpriseName(string startSourceName, out string endSourceName, out string detectedGroupName, out bool doesSourceContainGroupName)
		{
			doesSourceContainGroupName = false;
			detectedGroupName = string.Empty;

			// look for period (.) separator between group and source names.
			// it's valid for either the source or group name to contain a period.
			// use the *FIRST* period to delimit the group name from the source,
			// because either side could contain multiple periods.

			// for example:  "Group.Name.With.Multiple.Parts.Source.Name.With.Multiple.Parts"
			// will be split into a group name of: "Group"
			// and a source name of: "Name.With.Multiple.Parts.Source.Name.With.Multiple.Parts"

			int groupNameSeparatorIndex = startSourceName.IndexOf('.');

			if (groupNameSeparatorIndex > 0)
			{
				string rawGroupName = startSourceName.Substring(0, groupNameSeparatorIndex);
				string rawSourceName = startSourceName.Substring(groupNameSeparatorIndex + 1);

				// The group and source parts are cleaned separately so that the period separator
				// itself is not replaced by "_". Any other periods inside the source part are
				// replaced.
				string cleanGroupName = Regex.Replace(rawGroupName, c_SourceNameAntiPattern, c_ReplacementChars);
				string cleanSourceName = Regex.Replace(rawSourceName, c_SourceNameAntiPattern, c_ReplacementChars);

				StringBuilder builder = new StringBuilder();
				builder.Append(cleanGroupName);
				builder.Append(".");
				builder.Append(cleanSourceName);

				endSourceName = builder.ToString();
				doesSourceContainGroupName = true;
				detectedGroupName = cleanGroupName;
			}
			else
			{
				endSourceName = Regex.Replace(startSourceName, c_SourceNameAntiPattern, c_ReplacementChars);
			}
		}

		/// <summary>
		/// Determines whether the specified quantity name candidate matches the rules ValreNex Engineering uses
		/// to create valid quantity names, as used in the user interface of Runtime SmartLink 8.x and later.
		/// </summary>
		/// <param name="quantityNameCandidate">The quantity name candidate.</param>
		/// <returns>True if the name is a valid ValreNex Engineering quantity name; false otherwise.</returns>
		public static bool IsValidPmeQuantityNameCandidate(string quantityNameCandidate)
		{
			// The start and end checks repeat what the pattern already requires, so names with
			// leading or trailing whitespace fail. The length limit is
			// MaxLengthTopicDescriptionPme8x, which is 255.
			return !string.IsNullOrWhiteSpace(quantityNameCandidate)
					&& (quantityNameCandidate.Length <= MaxLengthTopicDescriptionPme8x)
					&& (DoesStringStartWithWordCharacter(quantityNameCandidate))
					&& (DoesStringEndWithWordCharacter(quantityNameCandidate))
					&& (Regex.IsMatch(quantityNameCandidate, c_QuantityNamePattern));
		}

		private static bool DoesStringStartWithWordCharacter(string quantityNameCandidate)
		{
			return Regex.IsMatch(quantityNameCandidate, @"^[\w]");
		}

		private static bool DoesStringEndWithWordCharacter(string quantityNameCandidate)
		{
			return Regex.IsMatch(quantityNameCandidate, @"[\w]$");
		}

		public static string GetFullSourceName(string sourceName, bool groupNameEnabled, string groupName)
		{
			if (groupNameEnabled)
			{
				// There is no check for a null or empty group name. With groupNameEnabled set, an
				// empty groupName gives ".source".
				return String.Format("{0}.{1}", groupName, sourceName);
			}
			else
			{
				return sourceName;
			}
		}

		/// <summary>
		/// Gets the PME topics found in the data source topic table.
		/// </summary>
		/// <param name="topicLookupConnectionInfo">Connection info object for accessing the ION db.</param>
		/// <param name="quantityLookupConnectionString">String which can be used to connect and issue the quantity query.</param>
		/// <returns>Dictionary of PME topics.</returns>
		public static IDictionary<long, PmeTopic> GetAllPmeTopics(IDataStoreConnectionInfo topicLookupConnectionInfo, string quantityLookupConnectionString, 
			bool isLookupDataSourceBusTopicInfoEnabled, bool isLookupQuantityInfoEnabled)
		{
			Dictionary<long, PmeTopic> pmeTopics = new Dictionary<long, PmeTopic>();

			if (isLookupDataSourceBusTopicInfoEnabled)
			{
				LookupDataSourceTopicInfo(topicLookupConnectionInfo, pmeTopics);
			}

			return pmeTopics;
		}

		#region [private methods]

		private static void LookupDataSourceTopicInfo(IDataStoreConnectionInfo topicLookupConnectionInfo, Dictionary<long, PmeTopic> pmeTopics)
		{
			using (DataTable queryResultsTable = new DataTable())
			{
				if (GetAllDataSourceTopicRecords(topicLookupConnectionInfo, queryResultsTable))
				{
					if (queryResultsTable != null && queryResultsTable.Rows != null)
					{
						foreach (DataRow currentRow in queryResultsTable.Rows)
						{
							// Rows without a DataSourceRepresentation are skipped. The direct
							// casts below assume that TopicId comes back as bigint and
							// DataSourceRepresentation as a string type.
							if (currentRow == null || currentRow.IsNull(DataSourceTopicResultsColumn_DataSourceRepresentation))
							{
								continue;
							}

							long topicID = (long)currentRow[DataSourceTopicResultsColumn_TopicId];
							string dataSourceRepresentation = (string)currentRow[DataSourceTopicResultsColumn_DataSourceRepresentation];

							// If TopicId values are duplicated, the first row read is kept and
							// later rows are ignored.
							if (!pmeTopics.ContainsKey(topicID))
							{
								pmeTopics.Add(topicID, 
									new PmeTopic
										{
											TopicId = topicID,
											DataSourceRepresentation = dataSourceRepresentation,
										});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Get the complete set of qualified topics from the PME database.
		/// If there are any problems with the database operation, an exception is thrown.
		/// </summary>
		/// <param name="topicLookupConnectionInfo">Connection info object for accessing the ION db.</param>
		/// <param name="dataTable">The DataTable to fill.</param>
		/// <returns>True if the fill operation was successful; false otherwise.</returns>
		public static bool GetAllDataSourceTopicRecords(IDataStoreConnectionInfo topicLookupConnectionInfo, DataTable dataTable)
		{
            bool wasLookupSuccessful= false;

			// The builder comes from DataStoreConnectionUtils. If the connection info is rejected
			// there, the code below has nothing valid to connect with.
			SqlConnectionStringBuilder builder = DataStoreConnectionUtils.GetConnectionStringBuilderIfValid(topicLookupConnectionInfo);

            // The SqlCredential overload is used only when Credentials is set; otherwise the
            // connection string alone carries authentication.
            using (SqlConnection connection = topicLookupConnectionInfo.Credentials == null ? new SqlConnection(builder.ConnectionString) : new SqlConnection(builder.ConnectionString, topicLookupConnectionInfo.Credentials))
			{
				using (SqlCommand command = new SqlCommand(DataSourceTopicQuery, connection))
				{
					command.CommandType = System.Data.CommandType.Text;
					using (SqlDataAdapter adapter = new SqlDataAdapter(command))
					{
						// Setting the invariant locale keeps column comparisons and sorting
						// independent of the host culture.
						dataTable.Locale = CultureInfo.InvariantCulture;
						adapter.Fill(dataTable);

                        // This is set only after Fill returns, so a database error propagates as
                        // an exception and never produces a false return.
                        wasLookupSuccessful = true;
					}
				}
			}

            return wasLookupSuccessful;
		}
		#endregion

		#region [public static timezone based methods]

		public static bool GetTimeZoneBiasWithDSTBias(IONTimeZoneBase timezone, out short timezoneBias, out short dstBias)
		{
			bool wereBiasCalculationsSucessful = true;

			// Passing false means the DST bias is not computed from the current date.
			bool useCurrentDateForDstCalculation = false;

			string bias = Utilities.GetBias(timezone);
			// Both parses are always attempted, so a failure in the first does not skip the
			// second. The result is false if either one fails.
			if (!Int16.TryParse(bias, out timezoneBias))
			{
				wereBiasCalculationsSucessful = false;
			}

			string dstBiasAsString = Utilities.GetDSTBias(timezone, useCurrentDateForDstCalculation);
			if (!Int16.TryParse(dstBiasAsString, out dstBias))
			{
				wereBiasCalculationsSucessful = false;
			}

			return wereBiasCalculationsSucessful;
		}

		#endregion [public static timezone based methods]
		#endregion #region [public method]

		#region [constructor and destructor]
		public IONEnterpriseUtilities()
		{
		}
		#endregion
	}
}
