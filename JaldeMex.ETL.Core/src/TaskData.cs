/*
 * Carries one batch of source-quantity pairs between tasks, with a last-batch flag and a positive
 * thread limit. CloneTaskData builds a filtered copy, and MergeTaskData appends such a copy to
 * this batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.ETL.Core
{
    /// <summary>
	/// TaskData encapsulates messages being transmitted between worker thread tasks
	/// </summary>
	public class TaskData
	{
		private bool isLast = false;
		private List<SQData> pairs;
		private int maxThreads;

		public TaskData()
		{
			this.pairs = new List<SQData>();
			this.MaxThreads = 1;
		}

		public bool IsLast
		{
			get { return isLast; }
			set { isLast = value; }
		}

		public List<SQData> Pairs
		{
			get { return pairs; }
			set { pairs = value; }
		}

		public int MaxThreads
		{
			get { return maxThreads; }
			set
			{
				if (value <= 0)
				{
					const string messageText = "MaxThreads must be a positive integer.";
					throw new ArgumentOutOfRangeException("MaxThreads", value, messageText);
				}
				else
				{
					maxThreads = value;
				}
			}
		}

        public virtual TaskData CloneTaskData(bool includeTuples)
        {
            TaskData taskData = new TaskData();
            // The copy keeps only pairs that have a Source or a Quantity, and clones both of them.
            // Each copied pair gets either an empty tuple list or per-tuple copies made through
            // TVTuple's constructor.
            taskData.IsLast = IsLast;
            taskData.MaxThreads = MaxThreads;

            //LINQ
            taskData.Pairs = this.Pairs?.Where(p => p != null && (p.Source != null || p.Quantity != null)).
                Select(p => !includeTuples ? new SQData(p.Source?.Clone(), p.Quantity?.Clone(), new List<TVTuple>()) :
                new SQData(p.Source?.Clone(), p.Quantity?.Clone(), p.Tuples?.Select(t => new TVTuple(t)).ToList())).ToList();
               
            // A null Pairs list stays null in the copy, and a pair with null Tuples keeps null
            // when tuples are included.
            return taskData;
        }

        public void MergeTaskData(TaskData taskData, bool includeTuples, bool updateMaxThreadsAndIsLast)
        {
            // The appended pairs are new SQData objects; a null argument changes nothing.
            TaskData clone = taskData?.CloneTaskData(includeTuples);
            if (clone != null)
            {
                //Merge Pairs
                if (clone.Pairs != null)
                {
                    this.Pairs.AddRange(clone.Pairs);
                }

                //Update the MaxThreads property;
                if (updateMaxThreadsAndIsLast)
                {
                    // Merging a batch with MaxThreads 4 into one with 2 gives 4, and IsLast
                    // becomes true if either batch was last.
                    this.MaxThreads = Math.Max(this.MaxThreads, clone.MaxThreads);

                    this.IsLast = this.IsLast || clone.IsLast;
                }
            }
        }
    }
}
