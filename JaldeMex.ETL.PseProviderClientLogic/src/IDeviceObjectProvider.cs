/*
 * Declares a lookup that returns a device, typed as object, for a name and id string.
 */
namespace JaldeMex.ETL.PseProviderClientLogic
{
    public interface IDeviceObjectProvider
    {
        object GetDeviceObject(string name, string id);
    }
}
