using System.Collections.Generic;

namespace JaldeMex.ETL.Configuration.Common
{
    /// <summary>
    /// Resource names found by asking a task, e.g. the measurement names a load task knows.
    /// </summary>
    public class DiscoveredResourceNames
    {
        /// <summary>
        /// Gets or sets the names found; empty when the task found none.
        /// </summary>
        public IEnumerable<string> ResourceNames { get; set; }
    }
}
