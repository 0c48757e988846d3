using System;
using System.Collections.Generic;
using System.IO;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.FileUtilities.FileManagement;
using ValreNex.Tactical.Common.FileUtilities.FileManagement.ProcessedFileCleanupRoutines;
using ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory;
using JaldeMex.ETL.Core.Data;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Helps processed file cleanup tasks, whether by the generic file cleanup task of by custom extract/mapping tasks to dispose of files after processing.
    /// </summary>
    public static class ProcessedFileCleanupTaskHelper
    {
        /// <summary>
        /// The maximum lifespan (in minutes) allowed for processed files.
        /// </summary>
        private const UInt32 MaximumFileLifespanMinutes = 2628000;

        #region Task Setting Categories
        /// <summary>
        /// The leading tab characters are part of the category name, so both categories sort ahead
        /// of untabbed categories in a property grid. Removing or changing them moves the
        /// categories.
        /// </summary>
        public const String loc_TaskSettingCategory_FileManagement_Valid = "\t\t\t\t\tFile Management - Valid Files";
        public const String loc_TaskSettingCategory_FileManagement_Invalid = "\t\t\t\t\tFile Management - Invalid Files";
        #endregion

        #region Plugin Config Parameter Attribute Descriptions and Names

        #region Valid Files

        public const String loc_Desc_EnableValidFilePostProcessing = "Enables or disables the valid file processing feature. If set to true, the task will perform the configured action on successfully processed (valid) files.";
        public const String loc_Name_EnableValidFilePostProcessing = "Enable Valid File Processing";
        public const String loc_Desc_ValidDirectory = "The full path of the directory to which successfully processed files will be moved.";
        public const String loc_Name_ValidDirectory = "Valid Directory";
        #endregion
        #region Invalid Files

        public const String loc_Desc_EnableInvalidFilePostProcessing = "Enables or disables the invalid file processing feature. If set to true, the task will perform the configured action on unsuccessfully processed (invalid) files.";
        public const String loc_Name_EnableInvalidFilePostProcessing = "Enable Invalid File Processing";

        public const String loc_Desc_ValidFileLifeSpanMinutes = "The minimum length of time (in minutes) to leave files in the valid directory before deleting them. Only applicable if the 'Valid File Strategy' is set to MoveNewFilesAndDeleteOldFiles.";
        public const String loc_Name_ValidFileLifeSpanMinutes = "Valid File Lifespan (minutes)";

        public const String loc_Desc_InvalidFileLifeSpanMinutes = "The minimum length of time (in minutes) to leave files in the invalid directory before deleting them. Only applicable if the 'Invalid File Strategy' is set to MoveNewFilesAndDeleteOldFiles.";
        public const String loc_Name_InvalidFileLifeSpanMinutes = "Invalid File Lifespan (minutes)";

        public const String loc_Desc_InvalidDirectory = "The full path of the directory to which unsuccessfully processed files will be moved.";
        public const String loc_Name_InvalidDirectory = "Invalid Directory";

        public const String loc_Desc_ValidFilePostProcessingAction = "If this option is set to Move, successfully processed files are moved to the 'valid directory'. If set to MoveNewFilesAndDeleteOldFiles, successfully processed files are moved to the 'valid directory', and then deleted after the configured lifespan. " +
                                                                     "If set to Delete, successfully processed files are deleted. If set to None, no action is taken on successfully processed files, and they remain in the input directory.";
        public const String loc_Name_ValidFilePostProcessingAction = "Valid File Strategy";

        public const String loc_Desc_InvalidFilePostProcessingAction = "If this option is set to Move, unsuccessfully processed files are moved to the 'invalid directory'. If set to MoveNewFilesAndDeleteOldFiles, unsuccessfully processed files are moved to the 'invalid directory', and then deleted after the configured lifespan. " +
                                                                       "If set to Delete, unsuccessfully processed files are deleted. If set to None, no action is taken on unsuccessfully processed files, and they remain in the input directory.";
        public const String loc_Name_InvalidFilePostProcessingAction = "Invalid File Strategy";
        #endregion
        #endregion

        #region Data Post Processing for Mapping Tasks

        /// <summary>
        /// Performs post processing on the given files, using processed file managers built from the supplied settings.
        /// </summary>
        /// <param name="successfullyProcessedFiles"></param>
        /// <param name="unsuccessfullyProcessedFiles"></param>
        /// <param name="partiallySuccessfulProcessedFiles"></param>
        /// <param name="duplicateFiles"></param>
        /// <param name="errorMessage"></param>
        /// <param name="enableValidFilePostProcessing"></param>
        /// <param name="enableInvalidFilePostProcessing"></param>
        /// <param name="validDirectory"></param>
        /// <param name="validFilesLifeSpanMinutes"></param>
        /// <param name="validFileProcessingAction"></param>
        /// <param name="invalidDirectory"></param>
        /// <param name="invalidFilesLifeSpanMinutes"></param>
        /// <param name="invalidFileProcessingAction"></param>
        /// <param name="oldFileExtensionsToCleanup"></param>
        /// <returns></returns>
        public static Boolean DoPostProcessing(Dictionary<FileInfo, Object> successfullyProcessedFiles, Dictionary<FileInfo, Object> unsuccessfullyProcessedFiles, List<FileInfo> partiallySuccessfulProcessedFiles, List<FileInfo> duplicateFiles, out String errorMessage,
                                               Boolean enableValidFilePostProcessing, Boolean enableInvalidFilePostProcessing, String validDirectory, UInt32 validFilesLifeSpanMinutes, FileProcessingOperations validFileProcessingAction,
                                               String invalidDirectory, UInt32 invalidFilesLifeSpanMinutes, FileProcessingOperations invalidFileProcessingAction, List<String> oldFileExtensionsToCleanup)
        {
            // Both managers are always built, even when the matching Enable flag is false. The
            // flags only gate their use inside the cleanup routine.
            IProcessedFileManager validFileManager, invalidFileManager;

            // Both managers receive the same extension list, so old-file cleanup covers the same
            // extensions in the valid and invalid directories.
            GetProcessedFileManagers(out validFileManager, out invalidFileManager, validDirectory, validFilesLifeSpanMinutes, validFileProcessingAction, invalidDirectory, invalidFilesLifeSpanMinutes, invalidFileProcessingAction, oldFileExtensionsToCleanup);

            // The routine keeps the enable flags apart from the managers, so a disabled side still
            // has a manager object but no action is taken on its files.
            DefaultProcessedFileCleanupRoutine processedFileCleanupRoutine = new DefaultProcessedFileCleanupRoutine(validFileManager, invalidFileManager, enableValidFilePostProcessing, enableInvalidFilePostProcessing);

            // The final argument is passed as false here for every mapping task. Callers cannot
            // change it through this helper.
            Boolean retVal = processedFileCleanupRoutine.DoPostProcessing(successfullyProcessedFiles, unsuccessfullyProcessedFiles, partiallySuccessfulProcessedFiles, duplicateFiles, out errorMessage, false);
            return retVal;
        }

        /// <summary>
        /// Gets the valid and invalid managers of processed files.
        /// </summary>
        /// <param name="validFileManager"></param>
        /// <param name="invalidFileManager"></param>
        /// <param name="validDirectory"></param>
        /// <param name="validFilesLifeSpanMinutes"></param>
        /// <param name="validFileProcessingAction"></param>
        /// <param name="invalidDirectory"></param>
        /// <param name="invalidFilesLifeSpanMinutes"></param>
        /// <param name="invalidFileProcessingAction"></param>
        /// <param name="oldFileExtensions"></param>
        public static void GetProcessedFileManagers(out IProcessedFileManager validFileManager, out IProcessedFileManager invalidFileManager, String validDirectory, UInt32 validFilesLifeSpanMinutes, FileProcessingOperations validFileProcessingAction,
                                                                String invalidDirectory, UInt32 invalidFilesLifeSpanMinutes, FileProcessingOperations invalidFileProcessingAction, List<String> oldFileExtensions)
        {
            validFileManager = GetValidFileManager(validDirectory, validFilesLifeSpanMinutes, oldFileExtensions, validFileProcessingAction);
            invalidFileManager = GetInvalidFileManager(invalidDirectory, invalidFilesLifeSpanMinutes, oldFileExtensions, invalidFileProcessingAction);
        }

        /// <summary>
        /// Gets the valid file manager.
        /// </summary>
        /// <param name="validDirectory"></param>
        /// <param name="validFilesLifeSpanMinutes"></param>
        /// <param name="oldFileExtensions"></param>
        /// <param name="validFileProcessingAction"></param>
        public static IProcessedFileManager GetValidFileManager(String validDirectory, UInt32 validFilesLifeSpanMinutes, List<String> oldFileExtensions, FileProcessingOperations validFileProcessingAction)
        {
            //create the valid directory parameter
            DestinationDirectoryParameter validDirectoryParameter = new DestinationDirectoryParameter(validDirectory);

            //check to make sure the valid file lifespan doesn't exceed the maximum allowed value
            UInt32 validProcessedFileLifespan = (validFilesLifeSpanMinutes > MaximumFileLifespanMinutes) ? MaximumFileLifespanMinutes : validFilesLifeSpanMinutes;
            // The cast to Int32 is only sound because of the clamp above. A UInt32 above
            // Int32.MaxValue would turn negative here. With the cap of 2628000 minutes, the
            // TimeSpan is at most about 1825 days.
            TimeSpan validLifeSpan = new TimeSpan(0, 0, (Int32) validProcessedFileLifespan, 0);

            //create the validfilelifespan parameter
            OldFileLifespanParameter validFileLifespanParameter = new OldFileLifespanParameter(validLifeSpan);

            //create the old file extension cleanup list of file extensions
            OldFileExtensionParameter oldFileExtensionParameter = new OldFileExtensionParameter(oldFileExtensions);

            //create the parameter array
            IConstructorParameter[] constructorParameters = new IConstructorParameter[] { validDirectoryParameter, validFileLifespanParameter, oldFileExtensionParameter };

            //create the factory object
            ProcessedFileManagerFactory processedFileManagerFactory = new ProcessedFileManagerFactory();

            //...and get the valid instance!

            return processedFileManagerFactory.GetInstance(validFileProcessingAction, constructorParameters);
        }

        /// <summary>
        /// Gets the invalid file manager.
        /// </summary>
        /// <param name="invalidDirectory"></param>
        /// <param name="invalidFilesLifeSpanMinutes"></param>
        /// <param name="oldFileExtensions"></param>
        /// <param name="invalidFileProcessingAction"></param>
        public static IProcessedFileManager GetInvalidFileManager(String invalidDirectory, UInt32 invalidFilesLifeSpanMinutes, List<String> oldFileExtensions, FileProcessingOperations invalidFileProcessingAction)
        {
            //create the invalid directory parameter
            DestinationDirectoryParameter invalidDirectoryParameter = new DestinationDirectoryParameter(invalidDirectory);


            //check to make sure the invalid file lifespan doesn't exceed the maximum allowed value
            UInt32 invalidProcessedFileLifespan = (invalidFilesLifeSpanMinutes > MaximumFileLifespanMinutes) ? MaximumFileLifespanMinutes : invalidFilesLifeSpanMinutes;
            // The same clamp keeps the Int32 cast non-negative here. For example, an input of
            // 4000000 becomes 2628000 minutes before the TimeSpan is built.
            TimeSpan invalidLifeSpan = new TimeSpan(0, 0, (Int32) invalidProcessedFileLifespan, 0);

            //create the invalidfilelifespan parameter
            OldFileLifespanParameter invalidFileLifespanParameter = new OldFileLifespanParameter(invalidLifeSpan);

            //create the old file extension cleanup list of file extensions
            OldFileExtensionParameter oldFileExtensionParameter = new OldFileExtensionParameter(oldFileExtensions);

            //create the parameter array
            IConstructorParameter[] constructorParameters = new IConstructorParameter[] { invalidDirectoryParameter, invalidFileLifespanParameter, oldFileExtensionParameter };

            //create the factory object
            ProcessedFileManagerFactory processedFileManagerFactory = new ProcessedFileManagerFactory();

            //...and get the invalid instance!

            return processedFileManagerFactory.GetInstance(invalidFileProcessingAction, constructorParameters);
        }

        /// <summary>
        /// Marks the data pair with appropriate values to indicate successful ETL processing.  Note that if the pair argument is null, this method performs no operations
        /// </summary>
        /// <param name="pair">The file data pair to mark</param>
        public static void MarkPairSuccessful(FileSQData pair)
        {
            // A null pair is ignored rather than throwing, so callers may pass the result of a
            // failed lookup directly.
            if (pair != null)
            {
                // Success and failure both make the pair a post-processing candidate. Only
                // DataExtractionStatus tells the valid and invalid handling apart.
                pair.IsCandidateForPostProcessing = true;
                pair.DataExtractionStatus = DataExtractionStatus.Successful;
            }
        }

        /// <summary>
        /// Marks the data pair with appropriate values to indicate unsuccessful ETL processing.  Note that if the pair argument is null, this method performs no operations
        /// </summary>
        /// <param name="pair">The file data pair to mark</param>
        public static void MarkPairUnsuccessful(FileSQData pair)
        {
            if (pair != null)
            {
                pair.IsCandidateForPostProcessing = true;
                pair.DataExtractionStatus = DataExtractionStatus.Unsuccessful;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the given pair was marked Unsuccessful using the MarkPairUnsuccessful method
        /// </summary>
        /// <param name="pair">The data pair to test</param>
        /// <returns>true or false</returns>
        public static Boolean IsPairMarkedUnsuccessful(FileSQData pair)
        {
            // A null pair reports false, so a null can never be routed to invalid-file handling
            // through this test.
            Boolean retVal = false;
            if (pair != null)
            {
                retVal = pair.DataExtractionStatus.Equals(DataExtractionStatus.Unsuccessful);
            }
            return retVal;
        }

        #endregion
    }
}
