/*
 * Returns the resources associated with a context resource, behind a settable flag that enables
 * this lookup.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core.Interfaces
{
    public interface ILookupAssociatedResourceFeature
    {
        bool IsLookupAssociatedResourceFeatureEnabled { get; set; }

        List<DataResource> GetAssociatedResources(DataResource context);
    }
}
