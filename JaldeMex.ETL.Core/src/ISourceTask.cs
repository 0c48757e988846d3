/*
 * Lists source resources and exposes an event carrying status text updates.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    public interface ISourceTask
    {
        List<DataResource> GetSources();
        event UpdateStatusEventHandler GetSourcesStatusUpdate;
    }
}
