/*
 * Gives an extract task a settable flag that turns pipeline override on or off.
 */
namespace JaldeMex.ETL.Core
{
	public interface IPipelineOverrideExtractTask
	{
		bool IsPipelineOverrideEnabled { get; set; }
	}
}
