using System;
using System.IO;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors
{
    /// <summary>
    /// Moves the processed file into a destination directory, creating the directory if needed.
    /// A file of the same name already there is kept: the moved file is renamed "name_1.ext",
    /// "name_2.ext", ... whichever is free first.
    /// </summary>
    public class FileMover : IFileProcessingBehavior
    {
        private const string loc_ErrorMessageFormat_NoDestination = "The processed file '{0}' could not be moved: no destination directory is set.";
        private const string loc_ErrorMessageFormat_FileNotMoved = "The processed file '{0}' could not be moved to '{1}': {2}";

        private readonly string m_DestinationDirectory;

        /// <param name="destinationDirectory">The full path of the directory the files are moved into.</param>
        public FileMover(string destinationDirectory)
        {
            m_DestinationDirectory = destinationDirectory;
        }

        public bool ProcessFile(FileInfo file, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrWhiteSpace(m_DestinationDirectory))
            {
                errorMessage = string.Format(loc_ErrorMessageFormat_NoDestination, file.FullName);
                return false;
            }

            try
            {
                Directory.CreateDirectory(m_DestinationDirectory);
                string destination = Path.Combine(m_DestinationDirectory, file.Name);
                for (int i = 1; File.Exists(destination); i++)
                {
                    destination = Path.Combine(m_DestinationDirectory, Path.GetFileNameWithoutExtension(file.Name) + "_" + i + file.Extension);
                }

                // File.Move rather than FileInfo.MoveTo, so the caller's FileInfo keeps naming the original path.
                File.Move(file.FullName, destination);
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format(loc_ErrorMessageFormat_FileNotMoved, file.FullName, m_DestinationDirectory, ex.Message);
                return false;
            }
        }
    }
}
