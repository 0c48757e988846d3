/*
 * Carries the outcome of a mapping input lookup: a success flag and source/quantity pairs keyed by
 * tag id.
 */
using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    public class MappingInputLookupResults
    {

        /// <summary>
        /// Properties
        /// </summary>
        public bool WasLookupSuccessful { get; set; }
        public IDictionary<string, SourceAndQuantityDataResourcePair> SourceAndQuantityItemsByTagId { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public MappingInputLookupResults()
        {
            // Created empty here; the private setter means callers fill this dictionary rather
            // than replace it.
            SourceAndQuantityItemsByTagId = new Dictionary<string, SourceAndQuantityDataResourcePair>();
        }
    }
}
