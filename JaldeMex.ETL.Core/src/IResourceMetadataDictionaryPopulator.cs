/*
 * Fills data resource metadata from the given task data, returning a bool result.
 */
namespace JaldeMex.ETL.Core
{
    public interface IResourceMetadataDictionaryPopulator
    {
        bool PopulateDataResourceMetaData(TaskData data);
    }
}
