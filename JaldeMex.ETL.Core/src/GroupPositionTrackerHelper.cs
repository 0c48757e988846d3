namespace JaldeMex.ETL.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Utility class that exposes various helper methods for shredding pair data into specified sized sub-groups and 
    /// tracking processing progress across runs.
    /// </summary>
    public class GroupPositionTrackerHelper
    {
        #region Methods

        /// <summary>
        /// Gets the group position tracker information.
        /// </summary>
        /// <param name="job">The job.</param>
        public static GroupPositionTracker GetGroupPositionCounterInfo(Job job)
        {
            // Null means the multi-run grouping does not apply: the feature is off, data is
            // missing, or the stored tracker has a negative start position or fewer than one pair
            // per group.
            GroupPositionTracker groupPositionCounterInfo = null;

            if (job != null
                && job.IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled
                && (job.PositionManager != null
                    && (job.PositionManager.GroupPositionCounterInfo != null
                        && !(job.PositionManager.GroupPositionCounterInfo.GroupIndexStartingPosition < 0)
                        && !(job.PositionManager.GroupPositionCounterInfo.MaxNumberOfPairsPerGroup < 1))))
            {
                groupPositionCounterInfo = job.PositionManager.GroupPositionCounterInfo;
            }

            return groupPositionCounterInfo;
        }

        /// <summary>
        /// Gets the total number of groups required across all runs for processing provided <paramref name="totalPairsCount" /> 
        /// given <paramref name="groupPositionCounterTracker" /> metric.
        /// </summary>
        /// <param name="totalPairsCount">The total pairs count.</param>
        /// <param name="groupPositionCounterTracker">The group position counter tracker.</param>
        /// <returns>Total number of groups required across all runs.</returns>
        public static int GetTotalNumberOfGroupsRequiredAcrossAllRuns(int totalPairsCount, GroupPositionTracker groupPositionCounterTracker)
        {
            // The division rounds up, so a partial group counts as a whole one: 45 pairs at 20 per
            // group gives 3 groups. MaxNumberOfPairsPerGroup must be at least 1.
            int totalNumberOfGroupsRequiredAcrossAllRuns = (int)System.Math.Ceiling(totalPairsCount / (double)groupPositionCounterTracker.MaxNumberOfPairsPerGroup);
            return totalNumberOfGroupsRequiredAcrossAllRuns;
        }

        /// <summary>
        /// Distribute pairs into sub-groups given <paramref name="groupPositionCounterInfo" /> metric.
        /// </summary>
        /// <param name="pairsToImport">The pairs to import.</param>
        /// <param name="groupPositionCounterInfo">The group position counter information.</param>
        /// <returns>Pair groups residing in sub-groups</returns>
        public static Dictionary<int, List<SQData>> DistributePairsIntoGroups(List<SQData> pairsToImport, GroupPositionTracker groupPositionCounterInfo)
        {
            // Group numbers come from the position in the list, with null entries skipped. Nulls
            // therefore leave some groups short rather than shifting the pairs after them.
            Dictionary<int, List<SQData>> pairGroups = new Dictionary<int, List<SQData>>();

            for (int index = 0; index < pairsToImport.Count; index++)
            {
                if (pairsToImport[index] == null)
                {
                    continue;
                }

                // ReSharper disable once PossibleLossOfFraction
                int key = index / groupPositionCounterInfo.MaxNumberOfPairsPerGroup;

                // Keys are created in rising order, so with 20 per group, indexes 0-19 go to group
                // 0 and 20-39 to group 1.
                if (!pairGroups.ContainsKey(key))
                {
                    pairGroups.Add(key, new List<SQData>());
                }

                pairGroups[key].Add(pairsToImport[index]);
            }

            return pairGroups;
        }

        /// <summary>
        /// Distribute/re-arrange Pair Group Items from the <paramref name="inboundPairGroups" /> given 
        /// <paramref name="groupPositionCounterInfo" /> metric.
        /// </summary>
        /// <param name="inboundPairGroups">The inbound pair groups.</param>
        /// <param name="groupPositionCounterInfo">The group position counter information.</param>
        /// <returns> Pairs redistributed this run into:</returns>
        public static Dictionary<int, Dictionary<string, SQPairsGroup>> DistributePairGroupItemsIntoBins(IDictionary<string, SQPairsGroup> inboundPairGroups, GroupPositionTracker groupPositionCounterInfo)
        {
            // These bins are filled from the index below, which counts only added items, so null
            // values take no slot.
            Dictionary<int, Dictionary<string, SQPairsGroup>> pairGroupsThisRun = new Dictionary<int, Dictionary<string, SQPairsGroup>>();

            // The index counts only items actually added, so every bin except the last is full.
            int index = 0;

            if (inboundPairGroups != null)
            {
                foreach (KeyValuePair<string, SQPairsGroup> pairGroup in inboundPairGroups)
                {
                    if (pairGroup.Value == null)
                    {
                        continue;
                    }

                    int maxNumberOfPairsPerGroup = groupPositionCounterInfo.MaxNumberOfPairsPerGroup;

                    // ReSharper disable once PossibleLossOfFraction
                    int key = index / maxNumberOfPairsPerGroup;

                    if (!pairGroupsThisRun.ContainsKey(key))
                    {
                        pairGroupsThisRun.Add(key, new Dictionary<string, SQPairsGroup>());
                    }

                    // In practice this check never fails, because the source keys are already
                    // unique.
                    if (!pairGroupsThisRun[key].ContainsKey(pairGroup.Key))
                    {
                        pairGroupsThisRun[key].Add(pairGroup.Key, pairGroup.Value);
                        index++;
                    }
                }
            }

            return pairGroupsThisRun;
        }

        /// <summary>
        /// Gets the maximum number of groups to run this run.
        /// </summary>
        /// <param name="maxGroupsPerRun">The maximum groups per run.</param>
        /// <param name="groupIndexStartingPosition">The group index starting position.</param>
        /// <param name="totalNumberOfGroupsRequiredAcrossAllRuns">Total number of groups required across all runs.</param>
        public static int GetNumberOfGroupsToProcessThisRun(int maxGroupsPerRun, int groupIndexStartingPosition, int totalNumberOfGroupsRequiredAcrossAllRuns)
        {
            // When the start position is beyond the total this goes negative, and the result is
            // negative too. Callers must treat a value of zero or less as nothing to process.
            int numberOfGroupsThatNeedToProcessedAssumingNoGroupLimit = totalNumberOfGroupsRequiredAcrossAllRuns - groupIndexStartingPosition;

            int numberOfGroupsToProcessThisRun =
                System.Math.Min(numberOfGroupsThatNeedToProcessedAssumingNoGroupLimit, maxGroupsPerRun);
            return numberOfGroupsToProcessThisRun;
        }
        #endregion
    }
}
