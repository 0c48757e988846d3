/*
 * Declares a lookup that returns the name string for an untyped device object.
 */
namespace JaldeMex.ETL.PseProviderClientLogic
{
    public interface IDeviceNameRetriever
    {
        string GetDeviceName(object device);
    }
}
