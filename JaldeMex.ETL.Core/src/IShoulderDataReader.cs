/*
 * Reads shoulder data as a TVTuple for a module, an SQData pair, a source and a quantity.
 */
namespace JaldeMex.ETL.Core
{
    public enum ShoulderDataKeyOptionType
    {
        SQStartNames,
        Key
    }

    public interface IShoulderDataReader
    {
        TVTuple GetShoulderDataFor(string module, SQData pair, string source, string quantity);
    }
}
