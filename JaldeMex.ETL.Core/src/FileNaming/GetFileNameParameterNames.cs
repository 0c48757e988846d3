namespace JaldeMex.ETL.Core.FileNaming
{
    /// <summary>
    /// The get file name parameter names.
    /// </summary>
    public static class GetFileNameParameterNames 
    {
        /// <summary>
        /// The representative data time stamp.
        /// </summary>
        public static readonly string RepresentativeDataTimestamp = "RepresentativeDataTimestamp";

        /// <summary>
        /// The date time format string.
        /// </summary>
        public static readonly string DateTimeFormatString = "DateTimeFormatString";

        /// <summary>
        /// The file creation timestamp.
        /// </summary>
        public static readonly string FileCreationTimestamp = "FileCreationTimestamp";

        /// <summary>
        /// The file extension.
        /// </summary>
        public static readonly string FileExtension = "FileExtension";

        /// <summary>
        /// The directory path.
        /// </summary>
        public static readonly string DirectoryPath = "DirectoryPath";
    }
}
