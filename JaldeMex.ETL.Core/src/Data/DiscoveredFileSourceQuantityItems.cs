/*
 * Wraps a three-level, string-keyed dictionary of FileSQData. The constructor stores the caller's
 * reference as given, and only this class can replace it.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core.Data
{
    public class DiscoveredFileSourceQuantityItems
    {
        public DiscoveredFileSourceQuantityItems(IDictionary<string, Dictionary<string, Dictionary<string, FileSQData>>> discoveredItems)
        {
            DiscoveredItems = discoveredItems;
        }

        public IDictionary<string, Dictionary<string, Dictionary<string, FileSQData>>> DiscoveredItems { get; private set; }
    }
}
