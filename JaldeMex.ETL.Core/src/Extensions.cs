using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// A class that containers extension methods used to analyze pairs and their details.
	/// </summary>
	public static class PairLoggingHelper
	{
		private const string DefaultSourceSummaryFormat = "S{0}_";
		private const string DefaultQuantityCountFormat = "Qx{0}";
		private const string Delimiter = " || ";

		/// <summary>
		/// Adds the specified <see cref="SQData">pair's</see> details to a dictionary.
		/// </summary>
		/// <param name="pair">The pair whose details should be extracted.</param>
		/// <param name="quantityInfoBySourceInfo">A collection of source/quantity dictionaries to add or update.</param>
		/// <param name="useIds">If this value is true, then the resource IDs will be used for the key and values in the dictionary. Otherwise, the <see cref="DataResource.ResourceName"/> value will be used.</param>
		public static void AddPairSummaryDetails(this SQData pair, IDictionary<string, List<string>> quantityInfoBySourceInfo, bool useIds)
		{
			//-------------------------------------------------------
			// Determine what to use for the source/node name. 
			// If IDs are to be used and the ID is not blank, then use the ID. 
			// Otherwise, fall back on the ResourceName property.
			// Then determine what to use for the quantity/leaf name.
			// If IDs are to be used and the ID is not blank, then use the ID. 
			// Otherwise, fall back on the ResourceName.
			//-------------------------------------------------------
			string pairSourceName = string.Empty;

			// A null Source leaves the name empty, and the pair is then skipped below because an
			// empty or whitespace key is never added.
			if (pair.Source != null)
			{
				// No fallback to ResourceName happens here; with useIds true an empty ResourceID
				// gives an empty name and the pair is skipped.
				pairSourceName = useIds
									 ? pair.Source.ResourceID
									 : pair.Source.ResourceName;
			}

			string pairQuantityName = string.Empty;

			// A null Quantity still records the pair, adding an empty string under its source so
			// the count includes it.
			if (pair.Quantity != null)
			{
				pairQuantityName = useIds
									   ? pair.Quantity.ResourceID
									   : pair.Quantity.ResourceName;
			}

			//-------------------------------------------------------
			// If a dictionary was passed in and a source name was determined, add it to the dictionary.
			// If a quantity name exists, then add it to the list for the key of the source. 
			// If there is not already an entry for the source key, then add it now.
			// If the source already has a list of quantity names and an names exists, then add it.
			//-------------------------------------------------------
			if (quantityInfoBySourceInfo != null && !string.IsNullOrWhiteSpace(pairSourceName))
			{
				// Duplicate quantity names are not removed; two pairs with the same source and
				// quantity give a list of two equal entries.
				if (!quantityInfoBySourceInfo.ContainsKey(pairSourceName))
				{
					quantityInfoBySourceInfo.Add(pairSourceName, new List<string>() { pairQuantityName });
				}
				else
				{
					// A key present with a null list is given a fresh list so the Add below cannot
					// throw.
					if (quantityInfoBySourceInfo[pairSourceName] == null)
					{
						quantityInfoBySourceInfo[pairSourceName] = new List<string>();
					}

					quantityInfoBySourceInfo[pairSourceName].Add(pairQuantityName);
				}
			}
		}

		/// <summary>
		/// Generates a summary log message based on the specified arguments.
		/// </summary>
		/// <param name="quantityInfoBySourceInfo">The dictionary containing source and quantity info.</param>
		/// <param name="prefix">The prefix to use for each entry that is added.</param>
		/// <param name="suffix">The suffix to use for each entry that is added. Like the prefix, this suffix will get added for each source summary.</param>
		/// <param name="delimiter">The delimiter to separate sources and quantities.</param>
		/// <param name="sourceSummaryFormat">The summary format. If this value is null, <see cref="DefaultSourceSummaryFormat"/> will be used.</param>
		/// <param name="useQuantityCounts">If this value is true, then the number of quantities for each source will be used instead of individually listing the quantities.</param>
		/// <param name="quantityCountFormat">The format to use if <paramref name="useQuantityCounts"/> is set to true. If this value is null, <see cref="DefaultQuantityCountFormat"/> will be used.</param>
		/// <returns>Returns the summary as a string.</returns>
		/// <example>
		/// If the following values are passed in: 
		/// 	<paramref name="sourceSummaryFormat"/> = 'S{0}', 
		/// 	<paramref name="quantityCountFormat"/> = 'Qx{0}', 
		/// 	<paramref name="delimiter"/> = ',', 
		/// 	<paramref name="useQuantityCounts"/> = true
		/// 	<paramref name="prefix"/> = string.Empty
		/// 	<paramref name="suffix"/> = '{Finished}'
		/// Then a result that looks like: 
		/// "Detected 3 sources and 4 quantities. S2ND_Qx1{Finished}S3ND_Qx1{Finished}S4ND_Qx2{Finished}"
		/// </example>
		public static string GetPairSummaryLogMessage(IDictionary<string, List<string>> quantityInfoBySourceInfo, string prefix, string suffix, string delimiter, string sourceSummaryFormat, bool useQuantityCounts, string quantityCountFormat)
		{
			//-------------------------------------------------------
			// Return empty result if there is no data.
			//-------------------------------------------------------
			if (quantityInfoBySourceInfo == null || quantityInfoBySourceInfo.Count == 0)
			{
				// An empty result rather than "Detected 0 sources" lets callers skip logging when
				// nothing was collected.
				return string.Empty;
			}

			//-------------------------------------------------------
			// Set defaults for formats if they were not specified.
			//-------------------------------------------------------
			if (string.IsNullOrWhiteSpace(sourceSummaryFormat))
			{
				// Whitespace counts as unset, so a blank format falls back to the default as well
				// as null.
				sourceSummaryFormat = DefaultSourceSummaryFormat;
			}

			if (string.IsNullOrWhiteSpace(quantityCountFormat))
			{
				quantityCountFormat = DefaultQuantityCountFormat;
			}

			// The source count is the number of keys, including keys whose list is null.
			int qtySourceCount = quantityInfoBySourceInfo.Count;
			int qtyQuantityCount = 0;
			StringBuilder qtyPairSummaryMessage = new StringBuilder();

			//-------------------------------------------------------
			// For each source key and the corresponding quantities:
			//	Add the prefix.
			//	Add the source.
			//	If the quantities weren't null, then add the quantities (or quantity count based on the settings).
			//		If they are null, then add 'No Quantities'.
			//	Add the suffix.
			//-------------------------------------------------------
			foreach (KeyValuePair<string, List<string>> quantitiesBySourceKVP in quantityInfoBySourceInfo)
			{
				qtyPairSummaryMessage.Append(prefix);
				// The key is passed as format argument {0}; a format with {1} or higher throws
				// FormatException here.
				qtyPairSummaryMessage.AppendFormat(CultureInfo.InvariantCulture, sourceSummaryFormat, quantitiesBySourceKVP.Key);

				// A null list adds nothing to the quantity total and gets no delimiter, so the
				// next source follows "No Quantities" directly.
				if (quantitiesBySourceKVP.Value != null)
				{
					// Empty-string entries from pairs with no Quantity are counted too.
					qtyQuantityCount += quantitiesBySourceKVP.Value.Count;

					// Include the quantity labels if the static setting isn't true
					qtyPairSummaryMessage.Append(
					useQuantityCounts
						? string.Format(CultureInfo.InvariantCulture, quantityCountFormat, quantitiesBySourceKVP.Value.Count)
						: string.Join(",", quantitiesBySourceKVP.Value));
					// The delimiter also follows the last source, which is why the summary ends
					// with " || ".
					qtyPairSummaryMessage.Append(delimiter);
				}
				else
				{
					qtyPairSummaryMessage.Append("No Quantities");
				}

				qtyPairSummaryMessage.Append(suffix);
			}

			//-------------------------------------------------------
			// Create a final message string that reports the detected sources and quantities.
			//-------------------------------------------------------
			StringBuilder qtyLogMessageToUse = new StringBuilder();
			// Built with the current culture, unlike the invariant formatting above; plain
			// integers format the same either way.
			qtyLogMessageToUse.Append(string.Format("Detected {0} sources and {1} quantities. ", qtySourceCount, qtyQuantityCount));
			qtyLogMessageToUse.Append(qtyPairSummaryMessage.ToString());

			return qtyLogMessageToUse.ToString();
		}

		/// <summary>
		/// Gets a summary of a pair group as a single string.
		/// </summary>
		/// <param name="pairGroup">The pair group for which to retrieve a summary.</param>
		/// <returns>A summary of the specified pair group as a string.</returns>
		/// <example>
		/// Pairs Loaded: 5, Sources: 2, Quantities: 5 : 
		/// (S2ND_Qx1 || S3ND_Qx1 || S4ND_Qx2 || ) 
		/// ... Merged Source/Quantity Groups: 2, Source/Quantity Pairs: 5
		/// </example>
		public static string GetPairGroupSummaryAsString(this SQPairsGroup pairGroup)
		{
			if (pairGroup == null)
			{
				return string.Empty;
			}

			// A fresh dictionary per call means this overload counts only this group, unlike the
			// overload taking a caller's dictionary.
			Dictionary<string, List<string>> pairSummaryDictionary = new Dictionary<string, List<string>>();

			// Null pairs are filtered here; AddPairSummaryDetails itself would throw on a null
			// pair. useIds is true, so pairs lacking a ResourceID are left out.
			pairGroup.Pairs.Where(p => p != null).ToList().ForEach(p => AddPairSummaryDetails(p, pairSummaryDictionary, true));
			return GetPairSummaryLogMessage(pairSummaryDictionary, string.Empty, string.Empty, Delimiter, DefaultSourceSummaryFormat, true, DefaultQuantityCountFormat);
		}

		/// <summary>
		/// Gets a summary of a pair group as a single string.
		/// </summary>
		/// <param name="pairGroup">The pair group for which to retrieve a summary.</param>
		/// <param name="quantitySummariesBySourceSummary">A reference to where the summaries for each quantity should be stored as a key-value pair.</param>
		/// <param name="prefix">The prefix to prepend.</param>
		/// <param name="suffix">The suffix to append.</param>
		/// <param name="useIds">If true, then the <see cref="DataResource.ResourceID"/> will be used over <see cref="DataResource.ResourceName"/>.</param>
		/// <returns>Returns a summary of the specified pair group as a string.</returns>
		public static string GetPairGroupSummaryAsString(this SQPairsGroup pairGroup, IDictionary<string, List<string>> quantitySummariesBySourceSummary, string prefix, string suffix, bool useIds)
		{
			// With a null group the caller's dictionary is still summarised, so entries gathered
			// from earlier groups are reported.
			if (pairGroup != null)
			{
				// Entries are added to the caller's dictionary and build up over repeated calls,
				// so the counts include earlier calls.
				pairGroup.Pairs.Where(p => p != null).ToList().ForEach(p => AddPairSummaryDetails(p, quantitySummariesBySourceSummary, useIds));
			}

			return GetPairSummaryLogMessage(quantitySummariesBySourceSummary, prefix, suffix, Delimiter, DefaultSourceSummaryFormat, true, DefaultQuantityCountFormat);
		}

		/// <summary>
		/// Converts the entirety of the specified <see cref="PairGroupTaskData"/> to a string.
		/// </summary>
		/// <param name="taskData">The task data to convert.</param>
		/// <returns>The specified <see cref="PairGroupTaskData"/> as a string.</returns>
		public static string ConvertToString(this PairGroupTaskData taskData)
		{
			// A null taskData throws here; only a null PairGroups is guarded. Each group gets its
			// own summary, joined with "-- ".
			string convertedPairGroupTaskData =
				taskData.PairGroups == null ? string.Empty : string.Join("-- ", taskData.PairGroups.Where(kvp => kvp.Value != null).Select(kvp => GetPairGroupSummaryAsString(kvp.Value)));

			return convertedPairGroupTaskData;
		}
	}

	/// <summary>
	/// An extension class to help with sorting <see cref="TVTuple"/> lists by the timestamp.
	/// </summary>
	public static class TVTupleExtensions
	{
		/// <summary>
		/// Sorts a list of <see cref="TVTuple"/> tuples by the timestamp.
		/// </summary>
		/// <param name="tuples">The tuples to sort.</param>
		public static void SortByTimestamp(this List<TVTuple> tuples)
		{
			// OrderBy is a stable sort, so tuples with equal UTC timestamps keep their relative
			// order.
			List<TVTuple> sortedTuples = tuples.OrderBy(t => t.Timestamp.TimestampUTC).ToList();

			// The sorted copy is made before clearing; Clear followed by AddRange reorders the
			// caller's list in place.
			tuples.Clear();
			tuples.AddRange(sortedTuples);
		}

		/// <summary>
		/// Retrieves an enumerable of <see cref="TVTuple"/> tuples which are ordered by the timestamp.
		/// </summary>
		/// <param name="tuples">The tuples to serialize into an enumerable.</param>
		/// <returns>An enumerable of ordered <see cref="TVTuple"/>.</returns>
		public static IOrderedEnumerable<TVTuple> AsTimestampOrderedEnumerable(this List<TVTuple> tuples)
		{
			// Evaluation is deferred; changes to the list before enumeration show in the result.
			return tuples.OrderBy(t => t.Timestamp.TimestampUTC);
		}
	}
}
