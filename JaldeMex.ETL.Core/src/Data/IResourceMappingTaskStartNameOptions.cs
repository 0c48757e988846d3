/*
 * Declares a setting that chooses whether the start name or the end name fills the start-name
 * field after an extract task's automatic mapping.
 */
namespace JaldeMex.ETL.Core.Data
{
	public enum ResourceMappingTaskStartNameOptionsType
	{
		ShowStartNameInStartNameFieldAfterExtractTaskAutomaticMapping,
		ShowEndNameInStartNameFieldAfterExtractTaskAutomaticMapping
	}

	public interface IResourceMappingTaskStartNameOptions
	{
		ResourceMappingTaskStartNameOptionsType StartNameFieldContentOption { get; set; }
	}
}
