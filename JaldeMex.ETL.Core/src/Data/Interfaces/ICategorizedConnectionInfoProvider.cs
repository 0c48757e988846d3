/*
 * Exposes a settable categorized connection information object held by the implementing type.
 */
namespace JaldeMex.ETL.Core.Data.Interfaces
{
    public interface ICategorizedConnectionInfoProvider
    {
        CategorizedConnectionInformation ConnectionInfo { get; set; }
    }
}
