namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// This interface is to be implemented by an object that has to resolve Loadpairs to Measurements in a
    /// generic manner, and, uses a LoadPairLookupMappingKey that is defined in the XML mapping file which is
    /// loaded into memory via the <see cref="IXmlMappingFileReader"/>.
    /// </summary>
    public interface ILoadPairLookupByMappingKey
    {
        /// <summary>
        /// This runs the lookup routine specified by the mapping key that is assigned inside a concrete instantiation,
        /// and returns an <see cref="ILoadPairLookupSuccess"/> object with the results that show if the lookup succeeded, and if the lookup succeeded,
        /// validated the mapping key provided does exist in the <see cref="IXmlMappingFileReader.MappingDictionary"/> collection loaded into memory.
        /// </summary>
        /// <returns>An <see cref="ILoadPairLookupSuccess"/> filled in with the results.</returns>
        ILoadPairLookupSuccess LookupLoadPairByMappingKey();
    }
}
