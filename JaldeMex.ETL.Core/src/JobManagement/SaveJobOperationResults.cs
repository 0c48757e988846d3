/*
 * Result of a job save: a success flag, an error message and the full path of the job XML, all set
 * by the constructor and writable afterwards.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public class SaveJobOperationResults
    {
        public bool WasOperationSuccessful { get; set; }
        public string ErrorMessage { get; set; }
        public string JobXmlFullPath { get; set; }

        public SaveJobOperationResults(bool wasOperationSuccessful, string errorMessage, string jobXmlFullPath)
        {
            WasOperationSuccessful = wasOperationSuccessful;
            ErrorMessage = errorMessage;
            JobXmlFullPath = jobXmlFullPath;
        }
    }
}
