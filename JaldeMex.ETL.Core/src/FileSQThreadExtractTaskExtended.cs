/*
 * Adds file-extension and post-processing settings to the file extract task, shown in a property
 * grid, and cleans up the files that have been handled. DoPostProcessing hands the valid/invalid
 * settings and the caller's file lists to ProcessedFileCleanupTaskHelper.
 * DoAdditionalPostProcessing runs only when ProcessTheAdditionalFileLists is set. It then builds
 * default deleter managers and deletes the extra files and directories whose key maps to Delete in
 * the matching actions dictionary. Entries in each items dictionary are paired with their actions
 * by a shared string key, so callers must fill both dictionaries with the same keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Xml.Serialization;

using System.IO;
using JaldeMex.ETL.Core.Data;
using ValreNex.Tactical.Common.DataUtilities;

using ValreNex.Tactical.Common.FileUtilities.FileManagement;
using ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory;

namespace JaldeMex.ETL.Core
{
	/// <summary>
	/// Base engine extension to work with files on the filesystem that have corresponding data files and SourceQuantity files.
	/// </summary>
	public abstract class FileSQThreadExtractTaskExtended : FileSQThreadExtractTask, IProcessedFileCleanupTask
	{

		//setting categories
		protected const string loc_TaskSettingCategory_Extract = "\t\t\t\t\tExtract";

		protected const string loc_Desc_FileExtension = "Extention used by target files.";
		protected const string loc_Name_FileExtension = "File Extension";

		/// <summary>
		/// The default ".txt" is the one extension that OldFileExtensions passes to the helper when
		/// nothing sets FileExtension.
		/// </summary>
		protected string m_FileExtension = ".txt";
		private const string c_FileExtension = ".txt";

		/// <summary>
		/// Both kinds of post-processing start disabled, so a new task leaves processed files
		/// untouched until these flags are turned on.
		/// </summary>
		protected bool m_EnableValidFilePostProcessing = false;
		protected bool m_EnableInvalidFilePostProcessing = false;

		/// <summary>
		/// Each lifespan is passed to the helper together with the matching action and directory;
		/// this class itself never compares file ages.
		/// </summary>
		protected uint m_ValidFilesLifeSpanMinutes = c_DefaultLifespan;
		protected uint m_InvalidFilesLifeSpanMinutes = c_DefaultLifespan;
		/// <summary>
		/// 60 * 24 * 2 = 2880 minutes.
		/// </summary>
		private const uint c_DefaultLifespan = (60 * 24 * 2); //2 Days: don't delete right away

		/// <summary>
		/// By default, valid files are moved and later aged out, while invalid files are only moved
		/// and kept.
		/// </summary>
		protected FileProcessingOperations m_ValidFileProcessingAction = FileProcessingOperations.MoveNewFilesAndDeleteOldFiles;
		protected FileProcessingOperations m_InvalidFileProcessingOption = FileProcessingOperations.Move;

		/// <summary>
		/// These defaults are used until the grid's path editor or a subclass override sets another
		/// directory.
		/// </summary>
		protected string m_ValidDirectory = @"C:\ETL\FileExtract\ProcessedDirectory\Valid";
		protected string m_InvalidDirectory = @"C:\ETL\FileExtract\ProcessedDirectory\Invalid";

		#region Extract

		/// <summary>
		/// The leading tab characters are part of the category text that the property grid groups
		/// and sorts by.
		/// </summary>
		[Category(loc_TaskSettingCategory_Extract)]
		[Description(loc_Desc_FileExtension)]
		[DisplayName(loc_Name_FileExtension)]
		public virtual string FileExtension {
			get { return m_FileExtension; }
			set { m_FileExtension = value; }
		}
		#endregion


		#region Post Processing Task Settings Overridable Properties

		protected const string loc_TaskSettingCategory_ValidFiles = "\t\t\t\t\tFile Management - Valid Files";
		protected const string loc_TaskSettingCategory_InValidFiles = "\t\t\t\t\tFile Management - Invalid Files";

		[Category(loc_TaskSettingCategory_ValidFiles)]
		[Description("Enables or disables the valid file processing feature. If set to true, the task will perform the configured action on successfully processed (valid) files.")]
		[DisplayName("Enable Valid File Processing")]
		public virtual bool EnableValidFilePostProcessing {
			get { return m_EnableValidFilePostProcessing; }
			set { m_EnableValidFilePostProcessing = value; }
		}

		[Category(loc_TaskSettingCategory_ValidFiles)]
		[Description("The full path of the directory to which successfully processed files will be moved.")]
		[DisplayName("Valid Directory")]
        [Editor(typeof(PathSelectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string ValidDirectory {
			get { return m_ValidDirectory; }
			set { m_ValidDirectory = value; }
		}

		[Category(loc_TaskSettingCategory_InValidFiles)]
		[Description("Enables or disables the invalid file processing feature. If set to true, the task will perform the configured action on unsuccessfully processed (invalid) files.")]
		[DisplayName("Enable Invalid File Processing")]
		public virtual bool EnableInvalidFilePostProcessing {
			get { return m_EnableInvalidFilePostProcessing; }
			set { m_EnableInvalidFilePostProcessing = value; }
		}

		[Category(loc_TaskSettingCategory_InValidFiles)]
		[Description("The full path of the directory to which unsuccessfully processed files will be moved.")]
		[DisplayName("Invalid Directory")]
        [Editor(typeof(PathSelectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string InvalidDirectory {
			get { return m_InvalidDirectory; }
			set { m_InvalidDirectory = value; }
		}

		[Category(loc_TaskSettingCategory_ValidFiles)]
		[Description("The minimum length of time (in minutes) to leave files in the valid directory before deleting them. Only applicable if the 'Valid File Strategy' is set to MoveNewFilesAndDeleteOldFiles.")]
		[DisplayName("Valid File Lifespan (minutes)")]
		public virtual uint ValidFilesLifeSpanMinutes {
			get { return m_ValidFilesLifeSpanMinutes; }
			set { m_ValidFilesLifeSpanMinutes = value; }
		}

		[Category(loc_TaskSettingCategory_InValidFiles)]
		[Description("The minimum length of time (in minutes) to leave files in the invalid directory before deleting them. Only applicable if the 'Invalid File Strategy' is set to MoveNewFilesAndDeleteOldFiles.")]
		[DisplayName("Invalid File Lifespan (minutes)")]
		public virtual uint InvalidFilesLifeSpanMinutes {
			get { return m_InvalidFilesLifeSpanMinutes; }
			set { m_InvalidFilesLifeSpanMinutes = value; }
		}

		[Category(loc_TaskSettingCategory_ValidFiles)]
		[Description("If this option is set to Move, successfully processed files are moved to the 'valid directory'. If set to MoveNewFilesAndDeleteOldFiles, successfully processed files are moved to the 'valid directory', and then deleted after the configured lifespan. If set to Delete, successfully processed files are deleted. If set to None, no action is taken on successfully processed files, and they remain in the input directory.")]
		[DisplayName("Valid File Strategy")]
		public virtual FileProcessingOperations ValidFileProcessingAction
		{
			get { return m_ValidFileProcessingAction; }
			set { m_ValidFileProcessingAction = value; }
		}

		[Category(loc_TaskSettingCategory_InValidFiles)]
		[Description("If this option is set to Move, unsuccessfully processed files are moved to the 'invalid directory'. If set to MoveNewFilesAndDeleteOldFiles, unsuccessfully processed files are moved to the 'invalid directory', and then deleted after the configured lifespan. If set to Delete, unsuccessfully processed files are deleted. If set to None, no action is taken on unsuccessfully processed files, and they remain in the input directory.")]
		[DisplayName("Invalid File Strategy")]
		public virtual FileProcessingOperations InvalidFileProcessingOption
		{
			get { return m_InvalidFileProcessingOption; }
			set { m_InvalidFileProcessingOption = value; }
		}


		#endregion
		#region IProcessedFileCleanupTask Members

		/// <summary>
		/// Builds a new one-element list from the virtual FileExtension on every read, so a
		/// subclass override of FileExtension decides which extension the helper treats as old.
		/// </summary>
		protected List<string> OldFileExtensions
		{
			get
			{
				var stringLst = new List<string>();
				stringLst.Add(this.FileExtension);
				return stringLst;
			}
		}

		/// <summary>
		/// All settings are read through the virtual properties rather than the fields, so subclass
		/// overrides reach the helper; its result and errorMessage are returned unchanged.
		/// </summary>
		public virtual bool DoPostProcessing(Dictionary<FileInfo, Object> successfullyProcessedFiles, Dictionary<FileInfo, Object> unsuccessfullyProcessedFiles, List<System.IO.FileInfo> partiallySuccessfulProcessedFiles, List<System.IO.FileInfo> duplicateFiles, out String errorMessage)
		{
			return ProcessedFileCleanupTaskHelper.DoPostProcessing(successfullyProcessedFiles, unsuccessfullyProcessedFiles, partiallySuccessfulProcessedFiles, duplicateFiles, out errorMessage,
				EnableValidFilePostProcessing, EnableInvalidFilePostProcessing, ValidDirectory, ValidFilesLifeSpanMinutes, ValidFileProcessingAction, 
				InvalidDirectory, InvalidFilesLifeSpanMinutes, InvalidFileProcessingOption, OldFileExtensions);
		}

		/// <summary>
		/// Returns true on every path; errors from the managers are not reported through the return
		/// value.
		/// </summary>
		public virtual bool DoAdditionalPostProcessing()
		{
			bool returnVal = true;

			// Unless this flag is set, the additional dictionaries are ignored, however many
			// entries they hold.
			if (!ProcessTheAdditionalFileLists) return returnVal;

			//determine post processing objects for additional entries (we don't currently support overriding that yet)
			if (this.AdditionalFilesToPostProcess != null && this.AdditionalFilePostProcessingActions != null)
			{
				IProcessedFileManager filesManager;
				IProcessedDirectoryManager directoryManager;
				// The managers are obtained through a virtual method, so a subclass can swap the
				// delete behaviour without changing the loops below.
				GetDefaultPostProcessingManagers(out filesManager, out directoryManager);
				// Files are handed to their manager before directories.
				DoAdditionalFilesPostProcessing(filesManager);
				DoAdditionalDirectoriesPostProcessing(directoryManager);
			}
			return returnVal;
		}

		/// <summary>
		/// Collects the directories whose key is non-empty and maps to Delete in
		/// AdditionalDirectoryPostProcessingActions, then hands them to the manager in a single
		/// call. Example: with keys "a"→Delete, "b"→Move and "c" missing from the actions, only a's
		/// directory is processed. The manager's aggregate message is discarded.
		/// </summary>
		private void DoAdditionalDirectoriesPostProcessing(IProcessedDirectoryManager additionalDirectoryManager)
		{
			List<string> errors = new List<string>();
			List<DirectoryInfo> directoriesToProcess = new List<DirectoryInfo>();
			string aggregateMessage;

			foreach (KeyValuePair<string, DirectoryInfo> kvp in this.AdditionalDirectoriesToPostProcess)
			{
				if (string.IsNullOrEmpty(kvp.Key)) continue;
				if (additionalDirectoryManager == null) continue;

				// A key missing from the actions dictionary means the directory is left alone
				// rather than given a default action.
				if (this.AdditionalDirectoryPostProcessingActions.ContainsKey(kvp.Key))
				{
					//do post processing
					if (!FileProcessingOperations.Delete.Equals(AdditionalDirectoryPostProcessingActions[kvp.Key])) continue; //we don't support other operations right now
					directoriesToProcess.Add(kvp.Value);
				}
			}

			if (directoriesToProcess != null)
			{
				additionalDirectoryManager.ProcessDirectories(directoriesToProcess, out aggregateMessage);
			}
		}

		/// <summary>
		/// Collects the additional files whose key is non-empty and maps to Delete, then passes
		/// them to the manager in one ProcessFiles call. The manager's aggregate message is
		/// discarded.
		/// </summary>
		private void DoAdditionalFilesPostProcessing(IProcessedFileManager additionalFilesManager)
		{
			List<FileInfo> filesToProcess = new List<FileInfo>();
			string aggregateMessage;

			foreach (KeyValuePair<string, FileInfo> kvp in this.AdditionalFilesToPostProcess)
			{
				// Entries with a null or empty key are never processed, even when an action is
				// recorded for them.
				if (string.IsNullOrEmpty(kvp.Key)) continue;

				if (this.AdditionalFilePostProcessingActions.ContainsKey(kvp.Key) || additionalFilesManager == null)
				{
					//do post processing
					if (!FileProcessingOperations.Delete.Equals(AdditionalFilePostProcessingActions[kvp.Key])) continue; //we don't support other operations right now
					filesToProcess.Add(kvp.Value);
				}
			}

			if (filesToProcess != null)
			{
				additionalFilesManager.ProcessFiles(filesToProcess, out aggregateMessage);
			}
		}

		/// <summary>
		/// The defaults pair a FileDeleter with ProcessedFileManager and a DirectoryDeleter with
		/// ProcessedDirectoryManager, so the additional lists can only be deleted unless this is
		/// overridden.
		/// </summary>
		protected virtual void GetDefaultPostProcessingManagers(out IProcessedFileManager additionalFilesManager, out IProcessedDirectoryManager additionalDirectoryManager)
		{
			IFileProcessingBehavior fileProcessingBehavior = new ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.FileDeleter();
			additionalFilesManager = new ValreNex.Tactical.Common.FileUtilities.FileManagement.ProcessedFileManager(fileProcessingBehavior);

			ValreNex.Tactical.Common.FileUtilities.FileManagement.IDirectoryProcessingBehavior directoryProcessingBehavior = new ValreNex.Tactical.Common.FileUtilities.FileManagement.PostProcessingBehaviors.DirectoryDeleter();
			additionalDirectoryManager = new ValreNex.Tactical.Common.FileUtilities.FileManagement.ProcessedDirectoryManager(directoryProcessingBehavior);
		}

		/// <summary>
		/// If the list is set to null, the getter replaces it with a new empty list, so readers
		/// never get null.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
        public virtual List<List<FileSQData>> OverrideListsForPostProcessing
		{
			get
			{
				if (this.m_OverrideListsForPostProcessing == null)
				{
					this.m_OverrideListsForPostProcessing = new List<List<FileSQData>>();
				}
				return this.m_OverrideListsForPostProcessing;
			}
			set
			{
				this.m_OverrideListsForPostProcessing = value;
			}
		}

		/// <summary>
		/// These runtime switches are hidden from the grid and skipped by XmlSerializer, so a
		/// reloaded task starts from the field defaults.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public virtual bool ProcessTheOverridenFileLists
		{
			get { return this.m_ProcessTheOverridenFileLists; }
			set { this.m_ProcessTheOverridenFileLists = value; }
		}
		/// <summary>
		/// Unlike its neighbours this property has no XmlIgnore, so XmlSerializer writes and reads
		/// it with the task.
		/// </summary>
		[Browsable(false)]
		public virtual bool ProcessTheAdditionalFileLists
		{
			get { return this.m_ProcessTheAdditionalFileLists; }
			set { this.m_ProcessTheAdditionalFileLists = value; }
		}
		/// <summary>
		/// Each key here must match a key in AdditionalFilePostProcessingActions for the file to be
		/// acted on.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public virtual Dictionary<string, FileInfo> AdditionalFilesToPostProcess
		{
			get
			{
				return _additionalFilesToPostProcess;
			}
			set
			{
				_additionalFilesToPostProcess = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public virtual Dictionary<string, FileProcessingOperations> AdditionalFilePostProcessingActions
		{
			get
			{
				return _additionalFilePostProcessingActions;
			}
			set
			{
				_additionalFilePostProcessingActions = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public virtual Dictionary<string, FileProcessingOperations> AdditionalDirectoryPostProcessingActions
		{
			get
			{
				return _additionalDirectoryPostProcessingActions;
			}
			set
			{
				_additionalDirectoryPostProcessingActions = value;
			}
		}

		/// <summary>
		/// Keys pair each directory with its entry in AdditionalDirectoryPostProcessingActions.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public virtual Dictionary<string, DirectoryInfo> AdditionalDirectoriesToPostProcess
		{
			get
			{
				return _additionalDirectoriesToPostProcess;
			}
			set
			{
				_additionalDirectoriesToPostProcess = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public virtual bool ProcessTheDefaultFileList
		{
			get { return this.m_ProcessTheDefaultFileList; }
			set { this.m_ProcessTheDefaultFileList = value; }
		}

		[XmlIgnore]
		[Browsable(false)]
		public virtual bool EnablePreCheckForPartiallySuccessfulFiles
		{
			get { return this.m_EnablePreCheckForPartiallySuccessfulFiles; }
			set { this.m_EnablePreCheckForPartiallySuccessfulFiles = value; }
		}

		/// <summary>
		/// Get-only and fixed to TreatAsPartiallySuccessful unless a subclass overrides it.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public virtual PostProcessingFileTreatment TreatmentOfPartiallySuccessfulFiles
		{
			get { return PostProcessingFileTreatment.TreatAsPartiallySuccessful; }
		}

		/// <summary>
		/// Returns true for any exception, so cleanup still runs after a fatal error unless a
		/// subclass overrides this.
		/// </summary>
		public virtual bool IsPostProcessingEnabledOnFatalError(Exception exception) { return true; }
		/// <summary>
		/// Pair marking and checking go through the helper, so how a pair records its state is
		/// decided there.
		/// </summary>
		public virtual void MarkPairSuccessful(FileSQData pair) { ProcessedFileCleanupTaskHelper.MarkPairSuccessful(pair); }
		public virtual void MarkPairUnsuccessful(FileSQData pair) { ProcessedFileCleanupTaskHelper.MarkPairUnsuccessful(pair); }
		public virtual bool IsPairMarkedUnsuccessful(FileSQData pair) { return ProcessedFileCleanupTaskHelper.IsPairMarkedUnsuccessful(pair); }

		/// <summary>
		/// The default list is processed and every other list is off until a caller sets these; the
		/// dictionaries start empty rather than null.
		/// </summary>
		protected List<System.Collections.Generic.List<FileSQData>> m_OverrideListsForPostProcessing = new List<System.Collections.Generic.List<FileSQData>>();
		private bool m_ProcessTheDefaultFileList = true;
		private bool m_EnablePreCheckForPartiallySuccessfulFiles = false;
		private bool m_ProcessTheOverridenFileLists = false;
		private bool m_ProcessTheAdditionalFileLists = false;
		private Dictionary<string, System.IO.FileInfo> _additionalFilesToPostProcess = new Dictionary<string, System.IO.FileInfo>();
		private Dictionary<string, FileProcessingOperations> _additionalFilePostProcessingActions = new Dictionary<string, FileProcessingOperations>();
		private Dictionary<string, DirectoryInfo> _additionalDirectoriesToPostProcess = new Dictionary<string, DirectoryInfo>();
		private Dictionary<string, FileProcessingOperations> _additionalDirectoryPostProcessingActions = new Dictionary<string, FileProcessingOperations>();

		#endregion
	}
}
