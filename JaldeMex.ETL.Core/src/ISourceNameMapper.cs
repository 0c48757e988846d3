/*
 * Maps a start source name, with its resource info, to an end name; also exposes a settable
 * IsExclusive flag.
 */
namespace JaldeMex.ETL.Core
{
    public interface ISourceNameMapper
    {
        void MapSourceName(string startSourceName, DataResource startSourceInfo, out string endSourceName);
		bool IsExclusive { get; set; }
	}
}
