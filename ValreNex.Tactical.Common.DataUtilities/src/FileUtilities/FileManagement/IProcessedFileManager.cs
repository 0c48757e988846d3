using System.Collections.Generic;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement
{
    /// <summary>
    /// Disposes of files once a task has processed them.
    /// </summary>
    public interface IProcessedFileManager
    {
        /// <summary>
        /// Disposes of every file in the list. A failure on one file does not stop the others.
        /// </summary>
        /// <param name="files">The processed files.</param>
        /// <param name="aggregateMessage">The messages of all failures, one per line; empty if there were none.</param>
        /// <returns>true if every file was handled without error</returns>
        bool ProcessFiles(List<FileInfo> files, out string aggregateMessage);
    }
}
