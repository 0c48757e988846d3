/*
 * Implements the directory-deletion behavior: ProcessDirectory removes the directory tree at the
 * full path and reports any exception as a formatted message with a false result instead of
 * throwing.
 */
using System;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.PostProcessingBehaviors
{
    /// <summary>
    /// Deletes the directory with everything in it. A directory that is already gone counts as deleted.
    /// </summary>
    public class DirectoryDeleter : IDirectoryProcessingBehavior
    {
        private const string loc_ErrorMessageFormat_DirectoryNotDeleted = "The directory '{0}' could not be deleted: {1}";

        public bool ProcessDirectory(DirectoryInfo directory, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                // Directory.Delete throws DirectoryNotFoundException for a missing path, so this
                // check lets a vanished directory count as success; true makes the delete
                // recursive.
                if (Directory.Exists(directory.FullName))
                {
                    Directory.Delete(directory.FullName, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format(loc_ErrorMessageFormat_DirectoryNotDeleted, directory.FullName, ex.Message);
                return false;
            }
        }
    }
}
