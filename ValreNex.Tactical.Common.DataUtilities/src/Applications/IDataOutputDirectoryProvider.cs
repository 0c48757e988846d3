using System.IO;

namespace ValreNex.Tactical.Common.DataUtilities.Applications
{
    /// <summary>
    /// This interface supports a type that exposes an output directory
    /// </summary>
    public interface IDataOutputDirectoryProvider
    {
        /// <summary>
        /// The <see cref="DirectoryInfo"/> for the output data directory.
        /// </summary>
        DirectoryInfo DataOutputDirectory { get; }
    }
}
