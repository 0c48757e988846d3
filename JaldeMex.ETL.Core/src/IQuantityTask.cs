/*
 * Lists quantity resources and exposes an event carrying status text updates.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    public interface IQuantityTask
    {
        List<DataResource> GetQuantities();
        event UpdateStatusEventHandler GetQuantitiesStatusUpdate;
    }
}
