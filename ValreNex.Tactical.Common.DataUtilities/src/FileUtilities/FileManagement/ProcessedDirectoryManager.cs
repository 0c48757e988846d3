/*
 * Runs the one configured directory behavior over a list, collecting each failure's message
 * instead of stopping, and returns true only when no call failed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement
{
    /// <summary>
    /// Applies one directory processing behavior to each processed directory.
    /// </summary>
    public class ProcessedDirectoryManager : IProcessedDirectoryManager
    {
        private readonly IDirectoryProcessingBehavior m_DirectoryProcessingBehavior;

        /// <param name="directoryProcessingBehavior">The action taken on each processed directory.</param>
        public ProcessedDirectoryManager(IDirectoryProcessingBehavior directoryProcessingBehavior)
        {
            m_DirectoryProcessingBehavior = directoryProcessingBehavior;
        }

        public bool ProcessDirectories(List<DirectoryInfo> directories, out string aggregateMessage)
        {
            List<string> errors = new List<string>();

            // A null list or null behavior does nothing and yields true with an empty message.
            if (directories != null && m_DirectoryProcessingBehavior != null)
            {
                foreach (DirectoryInfo directory in directories)
                {
                    string errorMessage;
                    // Null entries are skipped and count as success; the && keeps the behavior
                    // from ever seeing null.
                    if (directory != null && !m_DirectoryProcessingBehavior.ProcessDirectory(directory, out errorMessage))
                    {
                        errors.Add(errorMessage);
                    }
                }
            }

            // No errors join to an empty string; two failures give two lines.
            aggregateMessage = string.Join(Environment.NewLine, errors);
            return errors.Count == 0;
        }
    }
}
