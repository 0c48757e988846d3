using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement
{
    /// <summary>
    /// One action taken on a processed file (move it, delete it, ...).
    /// </summary>
    public interface IFileProcessingBehavior
    {
        /// <summary>
        /// Performs the action on the file.
        /// </summary>
        /// <param name="file">The processed file.</param>
        /// <param name="errorMessage">Why the action failed; null on success.</param>
        /// <returns>true if the action was carried out</returns>
        bool ProcessFile(FileInfo file, out string errorMessage);
    }
}
