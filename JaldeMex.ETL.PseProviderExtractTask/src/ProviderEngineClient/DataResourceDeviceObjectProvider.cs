/*
 * Supplies topic-independent device objects as new DataResource instances, one per call, built
 * from the caller's name and id.
 */
namespace JaldeMex.ETL.PseProviderExtractTask.ProviderEngineClient
{
    #region Using Directives

    using JaldeMex.ETL.Core;
    using JaldeMex.ETL.PseProviderClientLogic;

    #endregion

    /// <summary>
    /// Bulk extract objects for the ProviderEngineQueryTask
    /// </summary>
    public class DataResourceDeviceObjectProvider : IDeviceObjectProvider
    {
        #region IDeviceObjectProvider Members

        public object GetDeviceObject(string name, string id)
        {
            // The second and fourth constructor arguments are always empty strings, so only name
            // and id vary.
            return new DataResource(name, string.Empty, id, string.Empty);
        }

        #endregion
    }
}
