using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    /// <summary>
    /// Collects recommended device and topic pairs grouped by device ID.
    /// </summary>
    public interface IGetRecommendedPairsResults
    {
        /// <summary>
        /// Gets the dictionary whose key is a device ID and whose value is a list of topic IDs of topics paired with the device.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "In the future we could look at creating a class that encapsulates the dictionary used here. Project time/scope/budget does not allow for this to happen at this time.")]
        IDictionary<long, List<long>> TopicIdsByDeviceId { get; }

        /// <summary>
        /// Takes untyped device and topic objects, the same object types the device and topic
        /// providers return.
        /// </summary>
        void AddPair(object device, object topic);
    }
}
