/*
 * Creates a Job from a job template id.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public interface IETLJobFactory
    {
        Job CreateJob(string jobTemplateId);
    }
}
