/*
 * Read/write flags permitting source or quantity end names during populate.
 */
namespace JaldeMex.ETL.Core
{
    public interface IEndNameGenerationOptionProvider
    {
        bool IsSetSourceEndNameOnPopulateAllowed { get; set; }
        bool IsSetQuantityEndNameOnPopulateAllowed { get; set; }
    }
}
