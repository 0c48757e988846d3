using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement
{
    /// <summary>
    /// One action taken on a directory after processing (e.g. delete it).
    /// </summary>
    public interface IDirectoryProcessingBehavior
    {
        /// <summary>
        /// Performs the action on the directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="errorMessage">Why the action failed; null on success.</param>
        /// <returns>true if the action was carried out</returns>
        bool ProcessDirectory(DirectoryInfo directory, out string errorMessage);
    }
}
