/*
 * Maps a file plus its source and quantity resources to a string key.
 */
namespace JaldeMex.ETL.Core
{
    using System.IO;

    using JaldeMex.ETL.Core.Data;

    public interface IFileSQPositionCounterKeyRetriever
    {
        string GetPositionCounterKey(FileInfo file, DataResource source, DataResource quantity);
    }
}
