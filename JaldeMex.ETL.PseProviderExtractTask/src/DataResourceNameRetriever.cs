using System.Diagnostics.CodeAnalysis;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.PseProviderClientLogic;

namespace JaldeMex.ETL.PseProviderExtractTask
{
    //
    // retrieves device names from DataResource objects
    //
    public class DataResourceNameRetriever : IDeviceNameRetriever
    {
        //
        // fetches the name of a DataResource object
        //
        public string GetDeviceName(object device)
        {
            // Anything that is not a DataResource, including null, yields an empty string rather
            // than null, so callers never need a null check.
            string name = string.Empty;
            DataResource resource = device as DataResource;
            if (null != resource)
            {
                name = resource.ResourceName;
            }
            return name;
        }
    }
}
