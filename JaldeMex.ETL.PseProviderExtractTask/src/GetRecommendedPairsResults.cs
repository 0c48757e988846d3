using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.PseProviderClientLogic;

namespace JaldeMex.ETL.PseProviderExtractTask
{
    /// <summary>
    /// Creates a collection of discovered pairs to return as the output of device-layer logic for a given ETL operation
    /// </summary>
    public class GetRecommendedPairsResults : IGetRecommendedPairsResults, IDataResourcePairsDiscoveryResultsProvider
    {
        /// <summary>
        /// Initializes a new instance of the GetRecommendedPairsResults class
        /// </summary>
        public GetRecommendedPairsResults()
        {
            TopicIdsByDeviceId = new Dictionary<long, List<long>>();
            DiscoveredPairs = new List<SQData>();
        }
        
        /// <summary>
        /// Mapping of DataResource ID to Topic IDs
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here as the return type. Project time/scope/budget does not allow for this to happen at this time.")]
        public IDictionary<long, List<long>> TopicIdsByDeviceId { get; set; }

        /// <summary>
        /// Adds the given device-topic pair to the collection of recommended pairs
        /// </summary>
        /// <param name="device">
        /// The source device, which may provide information that comprises the device part of the resulting SQData object
        /// </param>
        /// <param name="topic">
        /// The source topic, which may provide information that comprises the source channal part of the resulting SQData object
        /// </param>
        public void AddPair(object device, object topic)
        {
            // Null arguments are ignored without error, so callers may pass through unfiltered
            // discovery output.
            if ((device == null) || (topic == null))
            {
                return;
            }

            DataResource deviceResource = device as DataResource;
            DataResource topicResource = topic as DataResource;

            // Pairs where either object is not a DataResource are silently dropped, and duplicate
            // pairs are not filtered, so the same pair added twice appears twice.
            if ((deviceResource != null) && (topicResource != null))
            {
                // Only DiscoveredPairs is filled here; TopicIdsByDeviceId is left unchanged by
                // AddPair.
                this.DiscoveredPairs.Add(new SQData(deviceResource, topicResource));
            }
        }

        /// <summary>
        /// Returns a collection of SqData objects representing device-topic pairs to include in an ETL operation
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This class is intended to encapsulate a collection that is later returned as the results of a GetRecommendedPairs operation. The signature of that operation's method comes from ETL core classes, and switching to Collection<SQData> would required making an additional conversion before the pairs discovery operation of PSE extract could complete. It is important for performance reasons to avoid any non-essential conversions during the discovery operation.")]
        public List<SQData> DiscoveredPairs { get; private set; }
    }
}
