/*
 * Adds to batch pair lookup a flag for whether pair recommendation is available, one for runtime
 * support, and two ways to fetch recommended pairs.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    public interface IPairRecommender : IPairRecommenderBatchLookup
    {
        bool IsRecommendPairsFeatureAvailable { get; }

        bool IsRuntimeRecommendPairsSupported { get; }
        List<SQData> GetRecommendedPairs();
        IGetRecommendedPairsResult GetRecommendedPairsResult();
    }
}
