/*
 * Pairs a long topic ID with a string form of its data source; both are plain auto-properties.
 */
namespace ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification
{
    public class PmeTopic
    {
        public long TopicId
        {
            get;
            set;
        }

        public string DataSourceRepresentation
        {
            get;
            set;
        }

    }
}
