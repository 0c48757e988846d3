/*
 * Gives a task a settable unsigned pipeline size, exposed as the property PipelizeSize.
 */
namespace JaldeMex.ETL.Core.Interfaces
{
	public interface IPipelineAwareTask
	{
		uint PipelizeSize { get; set; }
	}
}
