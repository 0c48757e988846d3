using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities.Metadata
{
    /// <summary>
    /// This interface is used to expose an instance of an object that has a single
    /// function that allows the client to get the metadata dictionary defined in
    /// a concrete instance inside the assemblies that implements this interface.
    /// </summary>
    public interface IMetadataCollectionProvider
    {
        /// <summary>
        /// This member returns a dictionary of key/value pairs of a string
        /// where the string schema is (Key, Value) where the Key is the index
        /// of a collection class that holds the metadata defined in the classes
        /// for the device definitions, and the Value is a string that has ':'
        /// as the item delimiter that returns the name of the file associated
        /// with that concrete device definition.
        /// </summary>
        /// <returns></returns>
        IDictionary<string, object> GetMetadataCollection();
    }
}
