using System;
using System.Collections.Generic;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement
{
    /// <summary>
    /// Applies one file processing behavior to each processed file and, if built with an old-file
    /// directory, first deletes the files of that directory that have outlived their lifespan.
    /// </summary>
    public class ProcessedFileManager : IProcessedFileManager
    {
        private const string loc_ErrorMessageFormat_OldFileNotDeleted = "The old file '{0}' could not be deleted: {1}";

        private readonly IFileProcessingBehavior m_FileProcessingBehavior;
        private readonly string m_OldFileDirectory;
        private readonly TimeSpan m_OldFileLifespan;
        private readonly List<string> m_OldFileExtensions;

        /// <summary>
        /// Builds a manager that only applies the behavior to the processed files.
        /// </summary>
        /// <param name="fileProcessingBehavior">The action taken on each processed file.</param>
        public ProcessedFileManager(IFileProcessingBehavior fileProcessingBehavior)
        {
            m_FileProcessingBehavior = fileProcessingBehavior;
        }

        /// <summary>
        /// Builds a manager that also deletes old files from a directory (normally the one the
        /// behavior moves files into).
        /// </summary>
        /// <param name="fileProcessingBehavior">The action taken on each processed file.</param>
        /// <param name="oldFileDirectory">The directory cleaned of old files.</param>
        /// <param name="oldFileLifespan">A file whose last write is longer ago than this is old.</param>
        /// <param name="oldFileExtensions">Only files with one of these extensions (".txt" or "txt") are deleted.</param>
        public ProcessedFileManager(IFileProcessingBehavior fileProcessingBehavior, string oldFileDirectory, TimeSpan oldFileLifespan, List<string> oldFileExtensions)
            : this(fileProcessingBehavior)
        {
            m_OldFileDirectory = oldFileDirectory;
            m_OldFileLifespan = oldFileLifespan;
            m_OldFileExtensions = oldFileExtensions;
        }

        /// <summary>
        /// Deletes the old files first, so that files moved in by this call are never deleted by
        /// it, then applies the behavior to each file.
        /// </summary>
        public bool ProcessFiles(List<FileInfo> files, out string aggregateMessage)
        {
            List<string> errors = new List<string>();
            DeleteOldFiles(errors);

            if (files != null && m_FileProcessingBehavior != null)
            {
                foreach (FileInfo file in files)
                {
                    string errorMessage;
                    if (file != null && !m_FileProcessingBehavior.ProcessFile(file, out errorMessage))
                    {
                        errors.Add(errorMessage);
                    }
                }
            }

            aggregateMessage = string.Join(Environment.NewLine, errors);
            return errors.Count == 0;
        }

        private void DeleteOldFiles(List<string> errors)
        {
            if (string.IsNullOrEmpty(m_OldFileDirectory) || m_OldFileExtensions == null || !Directory.Exists(m_OldFileDirectory))
            {
                return;
            }

            DateTime oldestAllowedUtc = DateTime.UtcNow - m_OldFileLifespan;
            foreach (FileInfo file in new DirectoryInfo(m_OldFileDirectory).GetFiles())
            {
                if (file.LastWriteTimeUtc < oldestAllowedUtc && HasOldFileExtension(file))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        errors.Add(string.Format(loc_ErrorMessageFormat_OldFileNotDeleted, file.FullName, ex.Message));
                    }
                }
            }
        }

        private bool HasOldFileExtension(FileInfo file)
        {
            string extension = file.Extension.TrimStart('.');
            return m_OldFileExtensions.Exists(e => !string.IsNullOrEmpty(e) && string.Equals(e.TrimStart('*', '.'), extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
