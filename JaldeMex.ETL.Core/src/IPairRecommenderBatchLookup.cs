/*
 * Fetches recommended pairs in batches driven by a parameter object, behind a feature flag, and
 * reports the total item count.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    public interface IPairRecommenderBatchLookup
    {
        bool IsRecommendPairsBatchModeFeatureEnabled { get; }

        List<SQData> GetRecommendedPairsBatch(IGetRecommendedPairsBatchParameters parameters);

        int GetTotalNumberOfItems();
    }
}
