/*
 * Outcome of a position counter update. The constructor sets only the success flag, leaving
 * ErrorMessage null until it is assigned.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public class UpdatePositionCounterEntriesResults
    {
        public bool WasUpdateOperationSuccessful { get; set; }
        public string ErrorMessage { get; set; }

        public UpdatePositionCounterEntriesResults(bool wasUpdateOperationSuccessful)
        {
            WasUpdateOperationSuccessful = wasUpdateOperationSuccessful;
        }
    }
}
