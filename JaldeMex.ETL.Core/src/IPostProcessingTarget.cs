/*
 * Marks an object as a post-processing candidate and records its data extraction status.
 */
using JaldeMex.ETL.Core.Data;

namespace JaldeMex.ETL.Core
{
    public interface IPostProcessingTarget
    {
        bool IsCandidateForPostProcessing { get; set; }
        DataExtractionStatus DataExtractionStatus { get; set; }
    }
}
