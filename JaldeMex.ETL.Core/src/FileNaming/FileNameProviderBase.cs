namespace JaldeMex.ETL.Core.FileNaming
{
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;

    using JaldeMex.ETL.Core.FileNaming.Interfaces;

    /// <summary>
    /// The file name provider base.
    /// </summary>
    [TypeConverter(typeof(FileNameProviderTypeConverter))]
    public class FileNameProviderBase : Plugin, IFileNameProvider, IFileNameProviderDisplayName
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                // Placeholder shown when a subclass does not override DisplayName.
                return "DisplayNameDefaultValue";
            }
        }

        /// <summary>
        /// Gets a file name based on the parameters supplied.
        /// </summary>
        /// <param name="parameters">
        /// The parameters used when creating the file name.
        /// </param>
        /// <returns>
        /// The file name.
        /// </returns>
        public virtual IGetFileNameResult GetFileName(IGetFileNameParameters parameters)
        {
            // Always succeeds with a fixed relative name and no directory, so every call gives the
            // same file.
            return new GetFileNameResult(true, "default file name.txt", string.Empty);
        }
    }
}
