/*
 * Implements the file-deletion behavior: ProcessFile calls File.Delete on the full path and turns
 * any exception into a formatted message and a false result, so a batch caller can carry on.
 */
using System;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors
{
    /// <summary>
    /// Deletes the processed file. A file that is already gone counts as deleted.
    /// </summary>
    public class FileDeleter : IFileProcessingBehavior
    {
        private const string loc_ErrorMessageFormat_FileNotDeleted = "The processed file '{0}' could not be deleted: {1}";

        public bool ProcessFile(FileInfo file, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                File.Delete(file.FullName);
                return true;
            }
            catch (Exception ex)
            {
                // {0} takes the full path and {1} the exception text.
                errorMessage = string.Format(loc_ErrorMessageFormat_FileNotDeleted, file.FullName, ex.Message);
                return false;
            }
        }
    }
}
