namespace JaldeMex.ETL.Core.FileNaming
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    using JaldeMex.ETL.Core.FileNaming.Interfaces;

    /// <summary>
    /// A class that provides a way to generate file names that contain one single timestamp.
    /// </summary>
    public class SingleTimestampFileNamingConvention : FileNameProviderBase
    {
        /// <summary>
        /// The fle naming option used when generating a file name.
        /// </summary>
        [TypeConverter(typeof(EnumToStringUsingDescriptionConverter))]
        public enum FileNamingOptions
        {
            /// <summary>
            /// The single timestamp representing data in file enum value.
            /// </summary>
            [DescriptionAttribute("This option uses a single timestamp in the file name. The timestamp represents the data in the file.")]
            SingleTimestampRepresentingDataInFile, 
            
            /// <summary>
            /// The single timestamp representing file creation time enum value.
            /// </summary>
            [DescriptionAttribute("This option uses a single timestamp in the file name. The timestamp represents the file creation time.")]
            SingleTimestampRepresentingFileCreationTime
        }

        /// <summary>
        /// The display name for this convention. 
        /// </summary>
        private const string loc_SingleTimestampFileNamingConvention = "Single Timestamp File Name Generator";
    
        /// <summary>
        /// Gets or sets the option used when creating the timestamp.
        /// </summary>
        public FileNamingOptions Options { get; set; }

        /// <summary>
        /// Gets or sets the timestamp used when creating the file name.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the format string used when creating the file name.
        /// </summary>
        public string FormatString { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTimestampFileNamingConvention"/> class with a
        /// default option of <see cref="FileNamingOptions.SingleTimestampRepresentingFileCreationTime"/>.
        /// </summary>
        public SingleTimestampFileNamingConvention()
        {
            // Without a timestamp parameter for the chosen option, GetFileName reports failure.
            this.Options = FileNamingOptions.SingleTimestampRepresentingFileCreationTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTimestampFileNamingConvention"/> class.
        /// </summary>
        /// <param name="options">
        /// The option used when creating the file name.
        /// </param>
        public SingleTimestampFileNamingConvention(FileNamingOptions options)
        {
            this.Options = options;
        }

        /// <summary>
        /// Gets the display name for this provider.
        /// </summary>
        public override string DisplayName
        {
            get 
            {
                return loc_SingleTimestampFileNamingConvention;
            }
        }

        /// <summary>
        /// Gets a file name based on the specified parameters.
        /// </summary>
        /// <param name="parameters">
        /// The parameters to use in generating the file name.
        /// </param>
        /// <returns>
        /// The result of attempting to generate a file name.
        /// </returns>
        public override IGetFileNameResult GetFileName(IGetFileNameParameters parameters)
        {
            // Create an object to store the results
            IGetFileNameResult result = new GetFileNameResult(false, string.Empty, string.Empty);

            // Initialize the timestamp to the date.min.value
            DateTime singleTimestampToUseInFileName = DateTime.MinValue;

            // Parameters that might not have to be used
            var directoryPath = string.Empty;
            var fileExtension = string.Empty;
            // Filled by ValidateParameters from the DateTimeFormatString parameter; GetFileName
            // hands it on through the FormatString property.
            var dateTimeFormatString = string.Empty;

            bool parametersWereValid = this.ValidateParameters(parameters, ref singleTimestampToUseInFileName, ref directoryPath, ref dateTimeFormatString, ref fileExtension);

            // DateTime.MinValue is the "not set" marker, so a timestamp parameter equal to
            // MinValue is treated as missing.
            if (parametersWereValid && singleTimestampToUseInFileName != DateTime.MinValue)
            {
                // Attempt to create a base name from the timestamp.
                string dateTimeFormattedString;
                string formatStringErrorMessage;
                this.FormatString = dateTimeFormatString;
                // A failed format still builds a name from an empty base, but the result is then
                // flagged unsuccessful with the exception text.
                bool formattedCorrectly = this.GetFormattedDateTimeString(singleTimestampToUseInFileName, out dateTimeFormattedString, out formatStringErrorMessage);
                
                // Attach the file extension to the base name
                StringBuilder fileNameBuilder = new StringBuilder();
                // Base name, dot and extension are joined before sanitizing, so illegal characters
                // in the extension are also replaced.
                fileNameBuilder.Append(dateTimeFormattedString);
                fileNameBuilder.Append(".");
                fileNameBuilder.Append(fileExtension);

                // Remove characters from the file name that are not considered legal file name characters.
                string sanitizedFileName = ReplaceIllegalFileNameCharacters(fileNameBuilder.ToString(), "_");

                // Attach the directory path to the file name that was just created.
                StringBuilder fullFileNameBuilder = new StringBuilder();
                // The directory is appended as given, with no sanitizing; a separator is added
                // when it does not already end with one.
                fullFileNameBuilder.Append(directoryPath);
                if (!string.IsNullOrEmpty(directoryPath) && !directoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !directoryPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    fullFileNameBuilder.Append(Path.DirectorySeparatorChar);
                }
                fullFileNameBuilder.Append(sanitizedFileName);
                result.FileName = fullFileNameBuilder.ToString();
                result.WasOperationSuccessful = formattedCorrectly;
                result.ErrorMessage = formatStringErrorMessage;
            }

            return result;
        }

        /// <summary>
        /// The method to check the string against illegal file name characters and remove them.
        /// </summary>
        /// <param name="fileNameCandidate">
        /// The proposed file name.
        /// </param>
        /// <param name="replacementText">
        /// The string to replace the illegal character with.
        /// </param>
        /// <returns>
        /// The string with illegal characters replaced.
        /// </returns>
        private static string ReplaceIllegalFileNameCharacters(string fileNameCandidate, string replacementText)
        {
            // Regex.Escape keeps characters such as "\" from being read as regex syntax inside the
            // character class.
            string pattern = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));
            // The pattern is rebuilt and compiled on every call.
            Regex r = new Regex(pattern, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            string sanitized = r.Replace(fileNameCandidate, replacementText);
            return sanitized;
        }

        /// <summary>
        /// A virtual method that allows subclasses to specify a custom method for turning a timestamp into a file name string.
        /// </summary>
        /// <param name="singleTimestampToUseInFileName">
        /// The timestamp to use when creating a string.
        /// </param>
        /// <param name="fileName">
        /// The file name that was formatted.
        /// </param>
        /// <param name="errorMessage">
        /// Error information if the string could not be formatted.
        /// </param>
        /// <returns>
        /// A value indicating whether the timestamp was formatted properly.
        /// </returns>
        protected virtual bool GetFormattedDateTimeString(DateTime singleTimestampToUseInFileName, out string fileName, out string errorMessage)
        { 
            bool formattedCorrectly = false;

            errorMessage = string.Empty;
            fileName = string.Empty;
            
            try
            {
                // A null or empty FormatString formats with the general "G" pattern of the current
                // culture, whose "/" and ":" are then replaced.
                fileName = singleTimestampToUseInFileName.ToString(this.FormatString);
                formattedCorrectly = true;
            }
            catch (FormatException exception)
            {
                // Only FormatException is caught; other exceptions reach the caller.
                errorMessage = exception.Message;
            }

            return formattedCorrectly;
        }

        /// <summary>
        /// A virtual method that allows subclasses to specify a custom method for validating parameters.
        /// </summary>
        /// <param name="parameters">
        /// The parameters to validate.
        /// </param>
        /// <param name="singleTimestampToUseInFileName">
        /// The single timestamp to use when creating the file name.
        /// </param>
        /// <param name="directoryPath">
        /// The directory path to use when creating the file name.
        /// </param>
        /// <param name="dateTimeFormatString">
        /// The format string to use when creating the file name.
        /// </param>
        /// <param name="fileExtension">
        /// The file name extension to use when creating the file name.
        /// </param>
        /// <returns>
        /// A value indicating whether the parameters were valid.
        /// </returns>
        protected virtual bool ValidateParameters(IGetFileNameParameters parameters, ref DateTime singleTimestampToUseInFileName, ref string directoryPath, ref string dateTimeFormatString, ref string fileExtension)
        {
            bool parametersValid = false;

            // Cleared on entry so a failed check never leaves stale values from the caller.
            fileExtension = string.Empty;
            dateTimeFormatString = string.Empty;

            try
            {
                if (parameters != null && parameters.ParametersByName != null)
                {
                    // Check to see if the single timestamp parameter was specified, and act accordingly
                    var parameterName = string.Empty;
                    var parameterChecked = false;

                    if (this.Options.Equals(FileNamingOptions.SingleTimestampRepresentingFileCreationTime))
                    {
                        // The option decides which single key is read; the other timestamp key is
                        // ignored even if present.
                        parameterName = GetFileNameParameterNames.FileCreationTimestamp;
                    }
                    else if (this.Options.Equals(FileNamingOptions.SingleTimestampRepresentingDataInFile))
                    {
                        parameterName = GetFileNameParameterNames.RepresentativeDataTimestamp;
                    }

                    if (!string.IsNullOrEmpty(parameterName))
                    {
                        if (parameters.ParametersByName.ContainsKey(parameterName))
                        {
                            // A value that is not a DateTime throws InvalidCastException, which
                            // the empty catch below turns into an invalid result.
                            singleTimestampToUseInFileName = (DateTime)parameters.ParametersByName[parameterName];
                            parameterChecked = true;
                        }
                    }

                    // Continue checking if the first check was alright
                    var generalParameterChecked = false;
                    // Each later key is read only if the one before it was found, so every one of
                    // the four keys is required.
                    if (parameterChecked)
                    {
                        parameterName = GetFileNameParameterNames.DateTimeFormatString;
                        if (parameters.ParametersByName.ContainsKey(parameterName))
                        {
                            dateTimeFormatString = (string)parameters.ParametersByName[parameterName];
                            generalParameterChecked = true;
                        }
                    }

                    // Continue checking if the second (more general) check was alright
                    var secondGeneralParameterChecked = false;
                    if (generalParameterChecked)
                    {
                        parameterName = GetFileNameParameterNames.FileExtension;
                        if (parameters.ParametersByName.ContainsKey(parameterName))
                        {
                            fileExtension = (string)parameters.ParametersByName[parameterName];
                            secondGeneralParameterChecked = true;
                        }
                    }

                    // Continue checking if the third (even more general) check was alright
                    if (secondGeneralParameterChecked)
                    {
                        parameterName = GetFileNameParameterNames.DirectoryPath;
                        if (parameters.ParametersByName.ContainsKey(parameterName))
                        {
                            // The directory is the last key read, and its presence alone makes the
                            // set valid; a null value passes this check.
                            directoryPath = (string)parameters.ParametersByName[parameterName];
                            parametersValid = true;
                        }
                    }
                }
            }
            catch 
            {
            }

            return parametersValid;
        }
    }
}
