/*
 * Two category-name constants, each with a string value that matches its identifier.
 */
namespace JaldeMex.ETL.Core.Data.Interfaces
{
    public class DataCategoryConsts
    {
        public const string TabularDataToLoad = "TabularDataToLoad";
        public const string QuantityUnitNamesByStartId = "QuantityUnitNamesByStartId";
    }
}
