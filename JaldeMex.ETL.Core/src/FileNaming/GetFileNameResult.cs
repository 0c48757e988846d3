namespace JaldeMex.ETL.Core.FileNaming
{
    /// <summary>
    /// The get file name result.
    /// </summary>
    public class GetFileNameResult : Interfaces.IGetFileNameResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetFileNameResult"/> class.
        /// </summary>
        /// <param name="wasOperationSuccessful">
        /// The was operation successful.
        /// </param>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="errorMessage">
        /// The error message.
        /// </param>
        public GetFileNameResult(bool wasOperationSuccessful, string fileName, string errorMessage)
        {
            // Values are stored as given; no check ties a failed result to a non-empty error
            // message.
            this.WasOperationSuccessful = wasOperationSuccessful;
            this.FileName = fileName;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFileNameResult"/> class.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        public GetFileNameResult(string fileName) : this(true, fileName, string.Empty)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the GetFileName operation was successful or not.
        /// </summary>
        public bool WasOperationSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the file name if the operation was successful.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the error message if the operation was not successful.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
