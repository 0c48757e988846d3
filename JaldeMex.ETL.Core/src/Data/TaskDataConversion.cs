/*
 * Moves source-quantity pairs between a flat TaskData pair list and a PairGroupTaskData holding
 * named groups of pairs. Each method handles one direction and reports success through its bool
 * result.
 */
namespace JaldeMex.ETL.Core.Data
{
    using System.Collections.Generic;

    public class TaskDataConversion
    {
        public static bool ConvertTaskDataToPairGroupTaskData(TaskData data, string pairGroupKey, out PairGroupTaskData pairGroupTaskData)
        {
            bool result = false;

            // On failure the out value stays null, so callers must check the result before using
            // it.
            pairGroupTaskData = null;

            if(data != null && data.Pairs != null)
            {
                pairGroupTaskData = new PairGroupTaskData();
                // All pairs go into a single group under pairGroupKey, and IsLast and MaxThreads
                // are carried over.
                pairGroupTaskData.PairGroups.Add(pairGroupKey, new SQPairsGroup(data.Pairs));
                pairGroupTaskData.IsLast = data.IsLast;
                pairGroupTaskData.MaxThreads = data.MaxThreads;
                result = true;
            }

            return result;
        }

        public static bool GatherPairsFromPairGroupTaskData(TaskData data, out List<SQData> pairs)
        {
            bool result = false;

            // The output list is never null; input that is not a PairGroupTaskData yields an empty
            // list and false.
            pairs = new List<SQData>();

            PairGroupTaskData pairGroupTaskData = data as PairGroupTaskData;

            if (pairGroupTaskData != null && pairGroupTaskData.PairGroups != null)
            {
                foreach (KeyValuePair<string, SQPairsGroup> sqPairsGroup in pairGroupTaskData.PairGroups)
                {
                    if (sqPairsGroup.Value == null || sqPairsGroup.Value.Pairs == null)
                    {
                        continue;
                    }
                    foreach (SQData sqData in sqPairsGroup.Value.Pairs)
                    {
                        if (sqData == null)
                        {
                            continue;
                        }

                        pairs.Add(sqData);
                        // Becomes true once any pair is added: groups with 2 and 1 non-null pairs
                        // give 3 pairs and true, while groups holding only nulls give false.
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
