using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// A single mapping of a source and a quantity
    /// </summary>
    public interface ISingleSourceQuantityMapping
    {
        /// <summary>
        /// Key shared with the pair-key dictionaries in the controller features.
        /// </summary>
        string PairKey { get; }

        /// <summary>
        /// Only mappings with this set are meant to be imported.
        /// </summary>
        bool Import { get; set; }

        QuantityMapping Quantity { get; set; }

        SourceMapping Source { get; set; }

        string SourceEndName { get; set; }

        string SourceStartName { get; set; }
    }
}
