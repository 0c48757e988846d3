/*
 * Kinds of change applied to a resource mapping: delete, add or update.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
	public enum ResourceMappingOperation
	{
		Delete,
		Add,
		Update
	}
}
