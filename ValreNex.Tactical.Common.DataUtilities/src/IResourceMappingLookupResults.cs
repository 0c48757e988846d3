using System.Collections.Generic;

using ValreNex.Tactical.Common.DataUtilities;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// Holds the results written by a lookup, keyed by a descriptive string.
    /// </summary>
    public interface IResourceMappingLookupResults
    {
        /// <summary>
        /// This is the dictionary to store the result of the lookup, for example, if the lookup is for a Load Pair, there would
        /// be one entry in this dictionary with a key of type <see cref="string"/> that is a generic description of the
        /// result (for example, SINGLE_LOAD_PAIR_RESULT) which is paired with a <see cref="ILoadPair"/> that would
        /// represent the Load Pair found in the container that matched the user's lookup requirements.
        /// </summary>
        IDictionary<string, object> ResourceMappingLookupResults { get; set; }
    }
}
