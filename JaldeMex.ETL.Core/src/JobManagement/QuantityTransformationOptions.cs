/*
 * Holds two flags, a JobApi for quantity mapping lookup and a list of QuantityMapping entries to
 * create, all set by the constructor and writable afterwards.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core.JobManagement
{
    public class QuantityTransformationOptions
    {
        public QuantityTransformationOptions(
            bool isCopyFromExistingJobEnabled,
            JobApi jobApiForQuantityMappingLookup,
            bool isCreateNewEnabled,
            List<QuantityMapping> newQuantityMappingEntriesToCreate
            )
        {
            IsCopyFromExistingJobEnabled = isCopyFromExistingJobEnabled;
            JobApiForQuantityMappingLookup = jobApiForQuantityMappingLookup;
            IsCreateNewEnabled = isCreateNewEnabled;
            // The parameter newQuantityMappingEntriesToCreate is stored as NewQuantitiesToCreate.
            // The list reference is kept, not copied, so later edits by the caller are visible
            // here.
            NewQuantitiesToCreate = newQuantityMappingEntriesToCreate;
        }
        public bool IsCopyFromExistingJobEnabled { get; set; }
        public JobApi JobApiForQuantityMappingLookup { get; set; }
        public bool IsCreateNewEnabled { get; set; }
        public List<QuantityMapping> NewQuantitiesToCreate { get; set; }
    }
}
