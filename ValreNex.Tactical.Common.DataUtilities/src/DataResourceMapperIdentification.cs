using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities
{
    public class DataResourceMapperIdentification
    {
        /// <summary>
        /// The different types of mapper
        /// </summary>
        public enum MapperType
        {
            /// <summary>
            /// Member names become part of the generated mapper IDs, so renaming a member changes
            /// every ID built with it.
            /// </summary>
            SourceMapper,
            QuantityMapper
        };
        /// <summary>
        /// List of mapper id's
        /// </summary>

        #region defined mapper ids
        public const string SMSHistoricalDataExtract = "SMS Historical Data Extract";
        public const string IONEnterpriseHistoricalDataExtract = "ION Enterprise Historical Data Extract";
        public const string IONEnterpriseHistoricalDataLoad = "ION Enterprise Historical Data Load";
        public const string EGX300FileExtract = "EGX300 File Extract";
        public const string IONEEMHistoricalDataLoad = "IONEEM Historical Data Load";
        public const string EM4800FileExtract = "EM4800 File Extract";
        public const string PdmTopicInfoAsQuantityMappingInput = "PDM Topic Info As Quantity Mapping Input Task";

        #endregion


        /// <summary>
        /// format string for returning mapper id 
        /// format string used for constructing the mapper id string.  
        /// The mapper id is the string that is used to uniquely identify a group of identifier/source/quantity 
        /// mappings.   Constructing the mapper id using this format string requires the following:
        ///   {0} is a string that represents the Extractor's mapper id.  (ex. SMS Historical Data Extract)
        ///   {1} is a string that represents the Loader's mapper id. ( ex.  ION Enterprise Historical Data Load)
        ///   {2} is a stirng that represents the DataResourceMapperIdentification.MapperType. ( ex. SourceMapper)
        /// 
        /// </summary>
        private const string c_FullDataResourceMapperIDFormatString = "{0}:{1}:{2}";


        /// <summary>
        /// Returns false and leaves mapperID empty when either ID is null or empty. mapperType is
        /// not checked.
        /// </summary>
        public static bool GetFullDataResourceMapperID(string extractMapperID, string loadMapperID, MapperType mapperType, out string mapperID)
        {
            bool result = false;

            mapperID = string.Empty;

            if (!string.IsNullOrEmpty(extractMapperID) && !string.IsNullOrEmpty(loadMapperID))
            {
                // For example, ("SMS Historical Data Extract", "ION Enterprise Historical Data
                // Load", SourceMapper) gives "SMS Historical Data Extract:ION Enterprise
                // Historical Data Load:SourceMapper", with the enum written by name.
                mapperID = string.Format(c_FullDataResourceMapperIDFormatString, extractMapperID, loadMapperID, mapperType);
                result = true;
            }

            return result;
        }


    }
}
