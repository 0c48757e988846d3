using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Contains data resulting from thread task.
	/// </summary>
	public class PairGroupTaskData : TaskData
	{
		#region Properties

		/// <summary>
		/// Gets or sets the pair groups.
		/// </summary>
		/// <value>
		/// The pairs.
		/// </value>
		public Dictionary<string, SQPairsGroup> PairGroups 
		{
			get { return m_PairGroups; }
			set { m_PairGroups = value; }
		}

		#endregion

		#region Members

		/// <summary>
		/// The PairGroups collection containing the source and quantity pair groups.
		/// </summary>
		private Dictionary<string, SQPairsGroup> m_PairGroups;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the PairGroupTaskData class.
		/// </summary>
		public PairGroupTaskData()
		{
			m_PairGroups = new Dictionary<string, SQPairsGroup>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Merges the provided pair group data into this instance.
		/// </summary>
		/// <param name="pairGroupTaskData">The pair group task data to merge.</param>
		/// <param name="includeTuples">If true, then the tuples will be cloned as well. Otherwise, they will not be included.</param>
		/// <param name="updateMaxThreadsAndIsLast">If true, then the <see cref="TaskData.IsLast"/> and <see cref="TaskData.MaxThreads"/> fields will also be updated to reflect the incoming data.</param>
		public void Merge(PairGroupTaskData pairGroupTaskData, bool includeTuples, bool updateMaxThreadsAndIsLast)
		{
			// The incoming data is cloned first, so this instance never shares pairs or groups
			// with the source.
			PairGroupTaskData clonedPairGroupTaskData = pairGroupTaskData?.ClonePairGroupTaskData(includeTuples);
			if (clonedPairGroupTaskData != null)
			{
				if (clonedPairGroupTaskData.Pairs != null)
				{
					// A null Pairs on this instance drops the incoming pairs silently.
					Pairs?.AddRange(clonedPairGroupTaskData.Pairs);
				}


				if (clonedPairGroupTaskData.PairGroups != null)
				{
					// The clone already copied these groups, so they are added without a second
					// copy.
					MergePairGroupCollections(PairGroups, clonedPairGroupTaskData.PairGroups, false);
				}

				if (updateMaxThreadsAndIsLast)
				{
					// Takes the highest thread count and marks this as last if either side is
					// last.
					MaxThreads = Math.Max(MaxThreads, clonedPairGroupTaskData.MaxThreads);
					IsLast = IsLast || clonedPairGroupTaskData.IsLast;
				}
			}
		}

		/// <summary>
		/// Creates a copy of the data.
		/// </summary>
		/// <param name="includeTuples">If true, then the tuples will be cloned as well. Otherwise, they will not be included.</param>
		/// <returns>The cloned instance.</returns>
		public virtual PairGroupTaskData ClonePairGroupTaskData(bool includeTuples)
		{
			PairGroupTaskData tsd =
				new PairGroupTaskData
				{
					IsLast = this.IsLast,
					MaxThreads = this.MaxThreads,
					Pairs = this.Pairs?
						.Where(p => p != null && (p.Source != null || p.Quantity != null))
						.Select(p => !includeTuples
								? new SQData(p.Source?.Clone(), p.Quantity?.Clone(), new List<TVTuple>())
								: new SQData(
									p.Source?.Clone(),
									p.Quantity?.Clone(),
									p.Tuples?.Select(t => new TVTuple(t)).ToList()
								  )
						).ToList()
				};

			Dictionary<string, SQPairsGroup> destinationPairGroups = new Dictionary<string, SQPairsGroup>();
			// Null group values are filtered out here, so Clone below is never called on null.
			MergePairGroupCollections(destinationPairGroups, this.PairGroups?.Where(pg => pg.Value != null), true);
			tsd.PairGroups = destinationPairGroups;

			return tsd;
		}

		/// <summary>
		/// Adds the contents of the specified 'pair groups' collection to this collection.
		/// </summary>
		/// <param name="destination">The destination into which to add the contents of the incoming collection.</param>
		/// <param name="pairGroupsItemsToClone">An IEnumerable collection of KeyValuePairs whose values are the pair groups to add to this pair groups collection.</param>
		/// <param name="clonePairGroups">If this value is true, then the pair group whose contents will be cloned. Otherwise, they will simply be added to the collection.</param>
		public static void MergePairGroupCollections(IDictionary<string, SQPairsGroup> destination, IEnumerable<KeyValuePair<string, SQPairsGroup>> pairGroupsItemsToClone, bool clonePairGroups)
		{
			if (pairGroupsItemsToClone != null && destination != null)
			{
				foreach (KeyValuePair<string, SQPairsGroup> pair in pairGroupsItemsToClone)
				{
					// Clone(false) is used whatever includeTuples says. Without cloning, the
					// source and the destination share the group object.
					SQPairsGroup pairGroupCopy = clonePairGroups ? pair.Value.Clone(false) : pair.Value;
					string pairGroupKeyName =
						destination.ContainsKey(pair.Key)
							? $"{pair.Key} {Guid.NewGuid().ToString("D")}"
							: pair.Key;

					destination.Add(pairGroupKeyName, pairGroupCopy);
				}
			}
		}

		#endregion
	}
}
