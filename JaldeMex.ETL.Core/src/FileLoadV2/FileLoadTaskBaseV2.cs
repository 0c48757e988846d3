using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using JaldeMex.ETL.Core.FileNaming;
using JaldeMex.ETL.Core.FileNaming.Interfaces;

namespace JaldeMex.ETL.Core.FileLoadV2
{
    /// <summary>
    /// The file load base class.
    /// </summary>
    public abstract class FileLoadTaskBaseV2 : LoadTask, IFileNameProviderFeature, IFileNameProvider
    {
        #region Setting Categories

        /// <summary>
        /// The task setting category general settings.
        /// </summary>
        protected const string TaskSettingCategoryGeneralSettings = "General Settings";

        /// <summary>
        /// The task setting category file format.
        /// </summary>
        protected const string TaskSettingCategoryFileFormat = "File Format";
        
        /// <summary>
        /// The task setting category file naming convention.
        /// </summary>
        protected const string TaskSettingCategoryFileNamingConvention = "File Naming - General Settings";

        #endregion

        /// <summary>
        /// The default date stamp format.
        /// </summary>
        private const string CDateStampFormatDefault = "yyyy-MM-dd HH-mm-ss-ffff";

        /// <summary>
        /// The supported file naming strategies for creating file names.
        /// </summary>
        [TypeConverter(typeof(EnumToStringUsingDescriptionConverter))]
        public enum FileNamingStrategyType
        {
            /// <summary>
            /// Overwrite every time.
            /// </summary>
            [DescriptionAttribute("Overwrite - Always use the same file name and overwrite each time")]
            UseFileNameTaskSettingAndOverwrite,
            
            /// <summary>
            /// Create a unqiue name each time. In this case, a GUID is used.
            /// </summary>
            [DescriptionAttribute("UniqueName - Create a unique name each time")]
            UniqueName,

            /// <summary>
            /// Create a time stamp of time file is created.
            /// </summary>
            [DescriptionAttribute("DateCoded - Create a date coded file name each time")]
            DateCoded,

            /// <summary>
            /// Use a custom supplied file name.
            /// </summary>
            [DescriptionAttribute("Custom - Use a custom file naming option")]
            Custom
        }

        /// <summary>
        /// The M output type.
        /// </summary>
        private FileNamingStrategyType m_OutputType = FileNamingStrategyType.UniqueName;

        /// <summary>
        /// The _output folder.
        /// </summary>
        private string _outputFolder = @"C:\";

        /// <summary>
        /// The _is write header row enabled.
        /// </summary>
        private bool _isWriteHeaderRowEnabled = true;

        /// <summary>
        /// The _file name.
        /// </summary>
        private string _fileName = "output";

        /// <summary>
        /// The _date stamp format.
        /// </summary>
        private string _dateStampFormat = CDateStampFormatDefault;

        /// <summary>
        /// The file name extension to use, such as "CSV" for comma-separated-value files.
        /// </summary>
        [Category(FileLoadTaskBaseV2.TaskSettingCategoryFileNamingConvention)]
        [Description("The file name extension to use, such as \"CSV\" for comma-separated-value files.")]
        [DisplayName("File Name Extension")]
        public abstract string FileNameExtension { get; set; }
        
        /// <summary>
        /// Path to save the output to.
        /// </summary>
        [Category(FileLoadTaskBaseV2.TaskSettingCategoryGeneralSettings)]
        [Description("Path to save the output to.")]
        [DisplayName("Output Folder")]
        [Editor(typeof(PathSelectionEditor), typeof(UITypeEditor))]
        public virtual string OutputFolder 
        { 
            // The getter writes the separator back into the field, so a folder read once stays
            // normalized; a null or empty folder is returned unchanged and the file name then has
            // no directory part.
            get
            {
                // If the string is not empty and the last character is not a \ then add the \
                // before returning the string
                if (!string.IsNullOrEmpty(this._outputFolder))
                {
                    // Only the last character is checked, so "C:\out\" is kept as is and "C:\out"
                    // becomes "C:\out\".
                    char lastChar = this._outputFolder.Substring(this._outputFolder.Length - 1, 1)[0];
                    if (lastChar != Path.DirectorySeparatorChar)
                    {
                        this._outputFolder = this._outputFolder + Path.DirectorySeparatorChar;
                    }
                }

                return this._outputFolder;
            }
            set
            {
                this._outputFolder = value;
            }
        }

        /// <summary>
        /// Determines if a header row is included in each file.
        /// </summary>
        [Category(FileLoadTaskBaseV2.TaskSettingCategoryFileFormat)]
        [Description("Determines if a header row is included in each file.")]
        [DisplayName("Include Header Row")]
        public virtual bool IsWriteHeaderRowEnabled 
        { 
            get
            {
                return this._isWriteHeaderRowEnabled;
            }
            set
            {
                this._isWriteHeaderRowEnabled = value;
            }
        }

        /// <summary>
        /// Determines which option to use when writing output files to disk. There are three options: 'Overwrite' overwrites the
        ///  previously created file. 'UniqueName' creates a unique filename each time using a GUID. 'DateCoded' names the file
        ///  based on the current date and time.
        /// </summary>
        [Category(FileLoadTaskBaseV2.TaskSettingCategoryFileNamingConvention)]
        [Description("Determines which option to use when writing output files to disk. There are three options: \"Overwrite\" overwrites the previously created file. \"UniqueName\" creates a unique filename each time. The name is a GUID. \"DateCoded\" names the file based on the current date and time.")]
        [DisplayName("File Naming Strategy")]
        public virtual FileNamingStrategyType FileNamingStrategy 
        { 
            get
            {
                return this.m_OutputType;
            }
            set
            {
                this.m_OutputType = value;
            }
        }

        /// <summary>
        /// The format string for the output file.
        /// </summary>
        [Category("Settings for Specific File Naming Strategies")]
        [Description("For the \"DateCoded\" File Naming Strategy . The format string for the output file.")]
        [DisplayName("File name format if using the 'DateCoded' file naming strategy")]
        [Editor(typeof(string), typeof(string))]
        public virtual string TimeStampFormat 
        { 
            get
            {
                return this._dateStampFormat;
            }
            set
            {
                this._dateStampFormat = value;
            }
        }

        /// <summary>
        /// The name of the file (without an extension).
        /// </summary>
        [Category("Settings for Specific File Naming Strategies")]
        [Description("For the \"Overwrite\" File Naming Strategy. The name of the file (without an extension).")]
        [DisplayName("File name if using the 'Overwrite' file naming strategy")]
        public string FileName 
        { 
            get
            {
                return this._fileName;
            }
            set
            {
                this._fileName = value;
            }
        }

        /// <summary>
        /// Build the file name based on the supplied name or the time and date.
        /// </summary>
        /// <returns> Format of file name returned is [OUTPUT_PATH].[FILENAME].FileNameExtension </returns>
        protected virtual string BuildFileName()
        {
            // An empty suffix gives [folder][name].[extension] with nothing between the name and
            // the dot.
            return this.BuildFileName(string.Empty);
        }

        /// <summary>
        /// Build the file name based on the supplied name or the time and date.
        /// </summary>
        /// <param name="suffix"> The suffix to append after the file name. </param>
        /// <returns> Format of file name returned is [OUTPUT_PATH].[FILENAME].[SUFFIX].FileNameExtension </returns>
        protected virtual string BuildFileName(char suffix)
        { 
            // Wraps the single character as a one-character string, so a suffix of '1' adds
            // exactly "1" before the dot.
            string suffixString = new string (suffix, 1);

            return this.BuildFileName(suffixString);
        }

        /// <summary>
        /// Build the file name based on the supplied name or the time and date.
        /// </summary>
        /// <param name="suffix"> The suffix to append after the file name. </param>
        /// <returns> Format of file name returned is [OUTPUT_PATH].[FILENAME].[SUFFIX].FileNameExtension </returns>
        protected virtual string BuildFileName(string suffix)
        {
            string fileNameCandidate;
            // The strategy is read on every call, so with UniqueName or DateCoded each call can
            // give a different name, and a retry with a suffix does not reuse the first candidate.
            switch (this.FileNamingStrategy)
            {
                case FileNamingStrategyType.UniqueName:
                    fileNameCandidate = Guid.NewGuid().ToString();
                    break;
                case FileNamingStrategyType.DateCoded:
                    // DateTime.Now is local time; with the default format a file made at
                    // 14:05:09.1234 on 3 March 2020 is named "2020-03-03 14-05-09-1234". A format
                    // that throws FormatException is not caught here.
                    fileNameCandidate = DateTime.Now.ToString(this.TimeStampFormat);
                    break;
                case FileNamingStrategyType.UseFileNameTaskSettingAndOverwrite:
                    fileNameCandidate = this._fileName;
                    break;
                case FileNamingStrategyType.Custom:
                    // Throws if the provider feature is off or reports failure, so Custom never
                    // falls back to another strategy.
                    fileNameCandidate = this.BuildCustomFileName();
                    break;
                default:
                    // Only reached for an enum value outside the four declared members, such as
                    // one cast from an integer.
                    throw new ApplicationException("Unknown FileOutputType: " + this.FileNamingStrategy);
            }
            
            StringBuilder sb = new StringBuilder();
            sb.Append(this.OutputFolder);
            // Only the strategy-built part is sanitized; the folder, suffix and extension are
            // appended as given.
            sb.Append(this.SanitizeFileName(fileNameCandidate));
            sb.Append(suffix);
            sb.Append(".");
            // The extension is used without its leading dot; a value of "CSV" gives "name.CSV",
            // while ".CSV" would give "name..CSV".
            sb.Append(this.FileNameExtension);

            return sb.ToString();
        }

        private string BuildCustomFileName()
        {
            string generatedFileName = string.Empty;
            bool isGeneratedFileNameValid = false;
            string extraMessageDetails = string.Empty;

            // The feature is enabled only when the strategy is Custom, and this method is reached
            // only from that case.
            if (this.IsFileNameProviderFeatureEnabled)
            {
                // GetFileName is virtual; the base version returns success with an empty name,
                // which SanitizeFileName then turns into "blank".
                IGetFileNameResult doResult = this.GetFileName(this.GetParametersForGetFileNameCall());

                // Make sure the result is valid
                if (doResult != null)
                {
                    if (doResult.WasOperationSuccessful)
                    {
                        generatedFileName = doResult.FileName;
                        isGeneratedFileNameValid = true;
                    }
                    else
                    {
                        // Only the failure path fills the details; a null result leaves them empty
                        // and gives the generic message.
                        extraMessageDetails = string.Format("Details: [{0}]", doResult.ErrorMessage);
                    }
                }
            }

            if (!isGeneratedFileNameValid)
            {
                throw new ApplicationException(string.Format("Could not build a valid file name. This task may not support the custom file name option. {0}", extraMessageDetails));
            }

            return generatedFileName;
        }

        /// <summary>
        /// Get the parameters to use for the call to the GetFileName method.
        /// </summary>
        /// <returns> The parameters to use when calling GetFileName. </returns>
        protected virtual IGetFileNameParameters GetParametersForGetFileNameCall()
        {
            // Returns an empty parameter dictionary; subclasses override this to pass the values
            // their provider expects.
            return new GetFileNameParameters();
        }

        /// <summary>
        /// Builds a file name in the form: [OUTPUT_PATH][FILENAME][NUMBER].[FILENAMEEXTENSION] where
        /// [OUTPUT_PATH] is the path to write to, [FILENAME] is built according to the file naming strategy
        /// and [NUMBER], if necessary, is a value from 0-1000. [FILENAMEEXTENSION]
        /// is equal to the FileNameExtension property.
        /// </summary>
        /// <returns> File name built. </returns>
        protected virtual string BuildUniqueDateCodedFileName()
        {
            // Generate a file name (without the number)
            string fileName = this.BuildFileName();

            // Keep track of how many times the number has been incremented
            int numberOfTimesLoopHasBeenTraveresed = 0;

            // Check to see if the generated file name exists
            while (File.Exists(fileName))
            {
                // Create a string of the number traversed
                string numString = String.Format("{0:D3}", numberOfTimesLoopHasBeenTraveresed);

                // Generate a candidate file name with the number string
                string fileNameWithNumberCandidate = this.BuildFileName(numString);

                // Check if file exists
                if (!File.Exists(fileNameWithNumberCandidate))
                {
                    // if not, set fileName to be the current (with number) file name
                    fileName = fileNameWithNumberCandidate;
                    // The first free numbered name wins, so gaps left by deleted files are reused
                    // before higher numbers.
                    break;
                }

                // Otherwise increment numberOfTimesLoopHasBeenTraveresed and check to see
                // if it's more than 999. 
                if (numberOfTimesLoopHasBeenTraveresed < 1000)
                {
                    // The counter runs 0 to 1000, so up to 1001 numbered names, "000" through
                    // "1000", are tried before the exception.
                    numberOfTimesLoopHasBeenTraveresed++;
                }
                else
                {
                    // Reached only after every numbered candidate existed; the message names the
                    // unnumbered file.
                    throw new ApplicationException("Could not create unique file name based on " + fileName + ".");
                }
            }

            return fileName;
        }

        /// <summary>
        /// Sanitizes the provided file name to replace all the invalid characters.
        /// </summary>
        /// <param name="fileName"> The file name to clean up (should not include the path). </param>
        /// <returns> The cleaned up file name. The invalid characters are removed. </returns>
        protected virtual string SanitizeFileName(string fileName)
        {
            // Trim off extra whitespace
            fileName = fileName.Trim();

            // Characters are removed, not replaced, so "a:b" becomes "ab". Trim runs first, so a
            // null name throws NullReferenceException.
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                if (fileName.IndexOf(invalidChar) != -1)
                {
                    // remove the invalid character
                    fileName = fileName.Replace(new string(invalidChar, 1), string.Empty);
                }
            }

            // Also hit for an empty or all-whitespace candidate, so the file name is never empty.
            if (fileName.Length == 0)
            {   // ensure that the fileName is not empty (like if all of the characters were illegal)
                fileName = "blank";
            }

            return fileName;
        }

        /// <summary>
        /// The get file name.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <returns>
        /// The <see cref="IGetFileNameResult"/>.
        /// </returns>
        public virtual IGetFileNameResult GetFileName(IGetFileNameParameters parameters)
        {
            // Just return a dummy file name
            return new GetFileNameResult(true, string.Empty, string.Empty);
        }

        /// <summary>
        /// Gets a value indicating whether is provider feature enabled.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual bool IsFileNameProviderFeatureEnabled
        {
            get
            {
                // Ties the provider feature to the Custom strategy instead of a separate setting.
                return this.m_OutputType.Equals(FileNamingStrategyType.Custom);
            }
        }

        /// <summary>
        /// The file load task base constructor.
        /// </summary>
        protected FileLoadTaskBaseV2()
            : base()
        {
        }
    }
}
