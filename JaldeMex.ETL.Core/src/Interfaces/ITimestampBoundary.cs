using System;

namespace JaldeMex.ETL.Core.Interfaces
{
    /// <summary>
    /// A boundary on the timestamps of task data.
    /// </summary>
    public interface ITimestampBoundary : ITaskDataBoundary<DateTime>
    {
    }
}
