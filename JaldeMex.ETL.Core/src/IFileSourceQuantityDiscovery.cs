namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Returns a Dictionary<string, Dictionary<string Dictionary<string, FileSQData>>> containing the files for Source-Quantity pairs that a 
    /// process would routinely want to set during a file discovery phase. This interface is not tightly coupled with a 
    /// particular data input task handler.
    /// </summary>
    public interface IFileSourceQuantityDiscovery
    {
        JaldeMex.ETL.Core.Data.DiscoveredFileSourceQuantityItems GetFileSourceQuantityItems();
    }
}
