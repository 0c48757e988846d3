using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// This interface is to be implemented by an object that has to resolve Load Pairs to Measurements in a
    /// generic manner. The lookup to be identified by a LoadPairLookupMappingKey that is
    /// defined in the XML mapping file which is loaded into memory via the <see cref="IXmlMappingFileReader"/>.
    /// </summary>
    /// <remarks>This does NOT return the full LoadPair catalog container. Instead, this returns a filtered <see cref="ILoadPairCollection"/>.</remarks>
    public interface ILoadPairLookup : ILoadPairLookupByMappingKey, IResourceMappingLookupParameters, IResourceMappingLookupResults
    {
        /// <summary>
        /// This runs the lookup routine. If it succeeds, the
        /// results are written to the <see cref="IResourceMappingLookupResults.ResourceMappingLookupResults"/>. 
        /// <see cref="ILoadPairLookupSuccess.IsLoadPairLookupSuccessful"/> gets set to true inside the
        /// <see cref="ILoadPairLookupSuccess"/> provided as one of the outputs if all the available resource
        /// mapping parameters passed the logic used to verify the configuration.
        /// </summary>
        /// <param name="resourceMappingLookupParameters"></param>
        /// <returns></returns>
        ILoadPairLookupSuccess RunLookupRoutineAndStoreResults(IDictionary<string, object> resourceMappingLookupParameters);
    }
}
