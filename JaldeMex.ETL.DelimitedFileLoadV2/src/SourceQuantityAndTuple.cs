/*
 * Bundles one data record with the source and quantity it belongs to, so the detailed grouped
 * cache can hold records from different pairs under one timestamp without losing their origin.
 */
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.DelimitedFileLoadV2
{
    public class SourceQuantityAndTuple
    {
        public DataResource Source { get; set; }
        public DataResource Quantity { get; set; }
        public TVTuple DataRecord { get; set; }
        public SourceQuantityAndTuple(DataResource source, DataResource quantity, TVTuple dataRecord)
        {
            Source = source;
            Quantity = quantity;
            DataRecord = dataRecord;
        }
    }
}
