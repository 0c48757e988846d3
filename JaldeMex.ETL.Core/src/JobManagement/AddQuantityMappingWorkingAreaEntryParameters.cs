/*
 * Carries the five strings describing a quantity mapping entry to add; nothing is validated, so
 * nulls are stored as given.
 */
namespace JaldeMex.ETL.Core.JobManagement
{
    public class AddQuantityMappingWorkingAreaEntryParameters
    {
        /// <summary>
        /// The parameter order is id, name, namespace, type, end name, which differs from the
        /// property order below; pass arguments by name when in doubt.
        /// </summary>
        public AddQuantityMappingWorkingAreaEntryParameters(
            string quantityStartId, 
            string quantityStartName, 
            string quantityStartNamespace, 
            string quantityType,
            string quantityEndName)
        {
            QuantityStartId = quantityStartId;
            QuantityEndName = quantityEndName;
            QuantityStartName = quantityStartName;
            QuantityStartNamespace = quantityStartNamespace;
            QuantityType = quantityType;
        }

        public string QuantityType { get; set; }
        public string QuantityStartNamespace { get; set; }
        public string QuantityStartName { get; set; }
        public string QuantityStartId { get; set; }
        public string QuantityEndName { get; set; }
    }
}
