/*
 * Contract for a task that handles files after extraction: DoPostProcessing receives the files
 * grouped by outcome as successful, unsuccessful, partially successful or duplicate. Further flags
 * and collections let the task process override lists instead of the default list, or add extra
 * files and directories, each keyed by string with its own file operation. A separate check
 * decides from the exception whether post-processing still runs after a fatal error.
 */
using ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory;
using JaldeMex.ETL.Core.Data;
using System;
using System.Collections.Generic;
using System.IO;

namespace JaldeMex.ETL.Core
{
    public interface IProcessedFileCleanupTask
    {
        bool DoPostProcessing(Dictionary<FileInfo, object> successfullyProcessedFiles,
            Dictionary<FileInfo, object> unsuccessfullyProcessedFiles,
            List<FileInfo> partiallySuccessfulProcessedFiles, List<FileInfo> duplicateFiles, out string errorMessage);
        bool DoAdditionalPostProcessing();

        List<List<FileSQData>> OverrideListsForPostProcessing { get; }

        bool ProcessTheOverridenFileLists { get; }
        bool ProcessTheAdditionalFileLists { get; }

        Dictionary<string, FileInfo> AdditionalFilesToPostProcess { get; }

        Dictionary<string, FileProcessingOperations> AdditionalFilePostProcessingActions { get; }

        Dictionary<string, DirectoryInfo> AdditionalDirectoriesToPostProcess { get; }

        Dictionary<string, FileProcessingOperations> AdditionalDirectoryPostProcessingActions { get; }

        bool ProcessTheDefaultFileList { get; }
        bool EnablePreCheckForPartiallySuccessfulFiles { get; }
        /// <summary>
        /// Picks which PostProcessingFileTreatment outcome partially successful files are handled
        /// as, from successful, unsuccessful, partially successful or duplicate.
        /// </summary>
        PostProcessingFileTreatment TreatmentOfPartiallySuccessfulFiles { get; }

        bool IsPostProcessingEnabledOnFatalError(Exception exception);
    }

    public enum PostProcessingFileTreatment
    {
        TreatAsSuccessful, TreatAsUnsuccessful, TreatAsPartiallySuccessful, TreatAsDuplicate
    }
}
