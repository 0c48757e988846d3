/*
 * Declares a lookup that returns a topic, typed as object, for a name and id string.
 */
namespace JaldeMex.ETL.PseProviderClientLogic
{
    public interface ITopicObjectProvider
    {
        object GetTopicObject(string name, string id);
    }
}
