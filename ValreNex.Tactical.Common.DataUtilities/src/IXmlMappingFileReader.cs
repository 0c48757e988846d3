namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// This interface defines an object that reads in an XML mapping file
    /// for use in an ad-hoc lookup process used in the application.
    /// </summary>
    public interface IXmlMappingFileReader
    {
        /// <summary>
        /// This function reads from the XML mapping file that is loaded in memory using the <see cref="FilePath"/>, where there is a top level element
        /// XmlNode called "LocalDataPackager"; If reading succeeds, errorMessage is set to null and this returns true. Otherwise, returns false
        /// and sets the errorMessage to a value that can be logged to explain what the issue is.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        bool ReadFromXmlFile( out string errorMessage );
    }
}
