/*
 * Holds one source and one quantity data resource as a pair, either both set through the second
 * constructor or both left null by the first.
 */
namespace JaldeMex.ETL.Core
{
    public class SourceAndQuantityDataResourcePair
    {

        /// <summary>
        /// Properties
        /// </summary>
        public DataResource Source { get; set; }
        public DataResource Quantity { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SourceAndQuantityDataResourcePair()
        {
            Source = null;
            Quantity = null;
        }

        public SourceAndQuantityDataResourcePair(DataResource source, DataResource quantity)
        {
            Source = source;
            Quantity = quantity;
        }
    }
}
