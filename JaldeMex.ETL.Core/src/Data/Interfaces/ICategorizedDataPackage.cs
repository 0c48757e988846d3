/*
 * Pairs a generic categorized data collection with a settable flag that enables processing of its
 * data.
 */
namespace JaldeMex.ETL.Core.Data.Interfaces
{
    public interface ICategorizedDataPackage<TCategorizedDataCollectionType>
    {
        bool IsProcessDataEnabled { get; set; }
        TCategorizedDataCollectionType CategorizedData { get; set; }
    }
}
