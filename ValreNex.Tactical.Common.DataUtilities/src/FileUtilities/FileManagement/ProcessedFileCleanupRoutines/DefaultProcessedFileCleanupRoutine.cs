using System;
using System.Collections.Generic;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.ProcessedFileCleanupRoutines
{
    /// <summary>
    /// Hands the files of one run to the valid and the invalid file manager. Successful and
    /// duplicate files (whose data is already in the target) are valid; unsuccessful files are
    /// invalid; partially successful files are invalid unless the caller says otherwise. A file
    /// found in both groups is invalid, and each file is handled once.
    /// </summary>
    public class DefaultProcessedFileCleanupRoutine
    {
        private readonly IProcessedFileManager m_ValidFileManager;
        private readonly IProcessedFileManager m_InvalidFileManager;
        private readonly bool m_EnableValidFilePostProcessing;
        private readonly bool m_EnableInvalidFilePostProcessing;

        /// <param name="validFileManager">Handles the valid files; null does nothing with them.</param>
        /// <param name="invalidFileManager">Handles the invalid files; null does nothing with them.</param>
        /// <param name="enableValidFilePostProcessing">false leaves the valid files where they are.</param>
        /// <param name="enableInvalidFilePostProcessing">false leaves the invalid files where they are.</param>
        public DefaultProcessedFileCleanupRoutine(IProcessedFileManager validFileManager, IProcessedFileManager invalidFileManager, bool enableValidFilePostProcessing, bool enableInvalidFilePostProcessing)
        {
            m_ValidFileManager = validFileManager;
            m_InvalidFileManager = invalidFileManager;
            m_EnableValidFilePostProcessing = enableValidFilePostProcessing;
            m_EnableInvalidFilePostProcessing = enableInvalidFilePostProcessing;
        }

        /// <summary>
        /// Disposes of the files of one run.
        /// </summary>
        /// <param name="successfullyProcessedFiles">Files whose data was extracted (keys).</param>
        /// <param name="unsuccessfullyProcessedFiles">Files whose extraction failed (keys).</param>
        /// <param name="partiallySuccessfulProcessedFiles">Files of which only a part was extracted.</param>
        /// <param name="duplicateFiles">Files whose data was already extracted.</param>
        /// <param name="errorMessage">The messages of both managers; empty if there were none.</param>
        /// <param name="treatPartiallySuccessfulFilesAsValid">true hands partially successful files to the valid file manager.</param>
        /// <returns>true if every file handed to a manager was handled without error</returns>
        public bool DoPostProcessing(Dictionary<FileInfo, object> successfullyProcessedFiles, Dictionary<FileInfo, object> unsuccessfullyProcessedFiles, List<FileInfo> partiallySuccessfulProcessedFiles, List<FileInfo> duplicateFiles, out string errorMessage, bool treatPartiallySuccessfulFilesAsValid)
        {
            HashSet<string> invalidNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<FileInfo> invalidFiles = new List<FileInfo>();
            AddFiles(unsuccessfullyProcessedFiles != null ? unsuccessfullyProcessedFiles.Keys : null, invalidFiles, invalidNames);
            if (!treatPartiallySuccessfulFilesAsValid)
            {
                AddFiles(partiallySuccessfulProcessedFiles, invalidFiles, invalidNames);
            }

            // The invalid names go in first, so a file that is also invalid is never taken as valid.
            HashSet<string> validNames = new HashSet<string>(invalidNames, StringComparer.OrdinalIgnoreCase);
            List<FileInfo> validFiles = new List<FileInfo>();
            AddFiles(successfullyProcessedFiles != null ? successfullyProcessedFiles.Keys : null, validFiles, validNames);
            AddFiles(duplicateFiles, validFiles, validNames);
            if (treatPartiallySuccessfulFilesAsValid)
            {
                AddFiles(partiallySuccessfulProcessedFiles, validFiles, validNames);
            }

            List<string> messages = new List<string>();
            bool retVal = ProcessFiles(m_EnableValidFilePostProcessing, m_ValidFileManager, validFiles, messages);
            retVal &= ProcessFiles(m_EnableInvalidFilePostProcessing, m_InvalidFileManager, invalidFiles, messages);
            errorMessage = string.Join(Environment.NewLine, messages);
            return retVal;
        }

        private static void AddFiles(IEnumerable<FileInfo> files, List<FileInfo> target, HashSet<string> namesTaken)
        {
            if (files == null)
            {
                return;
            }

            foreach (FileInfo file in files)
            {
                if (file != null && namesTaken.Add(file.FullName))
                {
                    target.Add(file);
                }
            }
        }

        private static bool ProcessFiles(bool enabled, IProcessedFileManager manager, List<FileInfo> files, List<string> messages)
        {
            if (!enabled || manager == null)
            {
                return true;
            }

            string message;
            bool success = manager.ProcessFiles(files, out message);
            if (!string.IsNullOrEmpty(message))
            {
                messages.Add(message);
            }
            return success;
        }
    }
}
