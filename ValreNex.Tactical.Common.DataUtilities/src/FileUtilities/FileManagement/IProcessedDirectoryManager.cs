using System.Collections.Generic;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement
{
    /// <summary>
    /// Disposes of directories once a task has processed their content.
    /// </summary>
    public interface IProcessedDirectoryManager
    {
        /// <summary>
        /// Disposes of every directory in the list. A failure on one directory does not stop the others.
        /// </summary>
        /// <param name="directories">The processed directories.</param>
        /// <param name="aggregateMessage">The messages of all failures, one per line; empty if there were none.</param>
        /// <returns>true if every directory was handled without error</returns>
        bool ProcessDirectories(List<DirectoryInfo> directories, out string aggregateMessage);
    }
}
