/*
 * Works out how many minutes apart the readings of each source/quantity pair fall, and stores the
 * result on each pair's IntervalMinutes. Known lengths live in the XML-serialised IntervalLengths
 * list, and a dictionary keyed on the two names, built lazily from that list, mirrors it.
 * ProcessIntervalLengths estimates a length from the tuples when none is stored, then adds it to
 * both the list and the dictionary. RetrieveProcessedIntervalLengths only reads stored lengths.
 * Both use each resource's pre-mapping name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
	public class IntervalLengthManager : JobAssistant
	{
		#region Constants

		/// <summary>
		/// A key is the source name followed directly by the quantity name, with nothing between
		/// them.
		/// </summary>
		private const string FORMAT_PAIR_KEY = "{0}{1}";

		#endregion Constants


		#region Members

		/// <summary>
		/// BuildLookup sets this, and nothing here clears it, so the list is read into the
		/// dictionary only on the first query.
		/// </summary>
		private bool lookupBuilt = false;

		private List<IntervalLength> intervalLengths;

		private Dictionary<string, IntervalLength> intervalLengthsLookup;

		/// <summary>
		/// Returned only when a pair has tuples but no length can be estimated from them. It is
		/// never stored.
		/// </summary>
		private int defaultIntervalMinutes = 15;

		#endregion Members


		#region Properties


		[XmlArray("IntervalLengthList")]
		public List<IntervalLength> IntervalLengths
		{
			get { return intervalLengths; }
			set { intervalLengths = value; }
		}

		[XmlElement("DefaultIntervalMinutes")]
		public int DefaultIntervalMinutes
		{
			get { return defaultIntervalMinutes; }
			set { defaultIntervalMinutes = value; }
		}

		#endregion Properties


		#region Constructors

		public IntervalLengthManager()
		{
			intervalLengths = new List<IntervalLength>();
			intervalLengthsLookup = new Dictionary<string, IntervalLength>();
		}

		#endregion Constructors


		#region Methods

		public void ProcessIntervalLengths(List<SQData> pairs)
		{
			foreach (SQData p in pairs)
			{
				// The old name is used once a resource is mapped, so keys stay the same before and
				// after mapping.
				string source = p.Source.HasBeenMapped ? p.Source.OldResourceName : p.Source.ResourceName;
				string quantity = p.Quantity.HasBeenMapped ? p.Quantity.OldResourceName : p.Quantity.ResourceName;

				p.IntervalMinutes = GetIntervalLengthFor(source, quantity, p.Tuples);
			}
		}

		public void RetrieveProcessedIntervalLengths(List<SQData> pairs)
		{
			foreach (SQData p in pairs)
			{
				string source = p.Source.HasBeenMapped ? p.Source.OldResourceName : p.Source.ResourceName;
				string quantity = p.Quantity.HasBeenMapped ? p.Quantity.OldResourceName : p.Quantity.ResourceName;

				// Gives -1 to any pair with no stored entry. Tuples are never examined here.
				p.IntervalMinutes = GetIntervalLengthFor(source, quantity);
			}
		}

		private int GetIntervalLengthFor(string source, string quantity)
		{
			int length = -1;

			string pairKey = string.Format(FORMAT_PAIR_KEY, source, quantity);

			if (!lookupBuilt)
			{
				BuildLookup();
			}

			if (intervalLengthsLookup.ContainsKey(pairKey))
			{
				length = intervalLengthsLookup[pairKey].IntervalMinutes;
			}

			return length;
		}

		private int GetIntervalLengthFor(string source, string quantity, List<TVTuple> tuples)
		{
			string pairKey = string.Format(FORMAT_PAIR_KEY, source, quantity);

			if (!lookupBuilt)
			{
				BuildLookup();
			}

			if (intervalLengthsLookup.ContainsKey(pairKey))
			{
				return intervalLengthsLookup[pairKey].IntervalMinutes;
			}

			// A stored entry always wins over an estimate from the tuples.
			int length = GetIntervalLengthFromTuples(tuples);

			if (length > 0)
			{
				IntervalLength il = new IntervalLength(source, quantity, length);

				intervalLengthsLookup.Add(pairKey, il);
				intervalLengths.Add(il);

				SystemLog.Log(jobName, SystemLog.LoggingLevel.Info, string.Format("Determined interval length for {0},{1}. Length = {2}", source, quantity, length));
			}
			else
			{
				// With no tuples the result stays -1. The fallback default is not cached, so the
				// estimate runs again on the next call.
				if (tuples.Count > 0)
				{
					SystemLog.Log(jobName, SystemLog.LoggingLevel.Warn, string.Format("Could not determine interval length for {0},{1} resorting to the global default of {2}", source, quantity, defaultIntervalMinutes));
					length = defaultIntervalMinutes;
				}
			}

			return length;
		}

		private static int GetIntervalLengthFromTuples(List<TVTuple> tuples)
		{
			// At least three tuples are needed, which gives two gaps. Sort reorders the caller's
			// list in place.
			if (tuples.Count > 2)
			{
				List<TimeSpan> diffsInTimestamps = new List<TimeSpan>();
				Dictionary<int, int> diffsAsDictionary = new Dictionary<int, int>();

				tuples.Sort();

				TVTuple previousTuple = tuples[0];
				for (int i = 1; i < tuples.Count; ++i)
				{
					diffsInTimestamps.Add(tuples[i].Timestamp.TimestampUTC - previousTuple.Timestamp.TimestampUTC);
					previousTuple = tuples[i];
				}

				foreach (TimeSpan ts in diffsInTimestamps)
				{
					// Gaps are rounded to the nearest 5 minutes using banker's rounding. For
					// example, 7.4 minutes gives 1.48, which rounds to 1 and becomes 5. A gap of
					// 12.5 minutes gives 2.5, which rounds to 2 and becomes 10.
					int minuteDiff = Convert.ToInt32(Math.Round(ts.TotalMinutes / 5.0) * 5.0);

					minuteDiff = GetMostLikelyIntervalLength(minuteDiff);


					if (!diffsAsDictionary.ContainsKey(minuteDiff))
					{
						diffsAsDictionary.Add(minuteDiff, 0);
					}
					++diffsAsDictionary[minuteDiff];
				}

				int diffWithHighestFrequency = 0;
				int length = -1;
				// Keeps the most frequent non-zero bucket, and on a tie the bucket met first wins.
				// Duplicate timestamps produce 0 and are ignored. If every gap is 0, the result is
				// -1.
				foreach (int diff in diffsAsDictionary.Keys)
				{
					if (diff != 0 && diffsAsDictionary[diff] > diffWithHighestFrequency)
					{
						diffWithHighestFrequency = diffsAsDictionary[diff];
						length = diff;
					}
				}

				return length;
			}

			return -1;
		}

		/// <summary>
		/// Buckets rounded minutes: 1–7 becomes 5, 8–12 becomes 10, 13–17 becomes 15, 18–25 becomes
		/// 20, 26–49 becomes 30, 50–99 becomes 60, and 1381–1499 becomes 1440. Any other value,
		/// including 0, passes through unchanged.
		/// </summary>
		private static int GetMostLikelyIntervalLength(int intervalMinutes)
		{
			int length = 0;
			if (intervalMinutes > 0 && intervalMinutes < 8)
			{
				length = 5;
			}
			else if (intervalMinutes > 0 && intervalMinutes < 13)
			{
				length = 10;
			}
			else if (intervalMinutes > 0 && intervalMinutes < 18)
			{
				length = 15;
			}
			else if (intervalMinutes > 0 && intervalMinutes < 26)
			{
				length = 20;
			}
			else if (intervalMinutes > 0 && intervalMinutes < 50)
			{
				length = 30;
			}
			else if (intervalMinutes > 0 && intervalMinutes < 100)
			{
				length = 60;
			}
			else if (intervalMinutes > 60 * 23 && intervalMinutes < (60 * 24) + 60)
			{
				length = 60 * 24;
			}
			else
				length = intervalMinutes;

			return length;
		}

		private void BuildLookup()
		{
			intervalLengthsLookup.Clear();

			foreach (IntervalLength il in intervalLengths)
			{
				string pairKey = string.Format(FORMAT_PAIR_KEY, il.Source, il.Quantity);

				if (!intervalLengthsLookup.ContainsKey(pairKey))
				{
					intervalLengthsLookup.Add(pairKey, il);
				}
				// When the list holds duplicate pairs, the later entry overwrites the earlier one.
				intervalLengthsLookup[pairKey] = il;
			}

			lookupBuilt = true;
		}

		#endregion Methods
	}
}
