/*
 * Maps a quantity, given its source resource too, to an end quantity name and a scaling factor.
 */
namespace JaldeMex.ETL.Core
{
    public interface IQuantityNameMapperExtended
    {
        bool MapQuantityName(DataResource quantity, DataResource source, out string endQuantityName, out double scalingFactor);
    }
}
