/*
 * Gives a resource mapper editing task a settable JobApi for job management.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
	public interface IResourceMapperEditingTask
	{
		JobApi JobManagementApi { get; set; }
	}
}
