/*
 * Maps a quantity's ResourceID to a measurement name taken from SMS_IONEQuantityMap.xml in the
 * application base directory. The file is read once, at construction, through
 * SMSIonEnterpriseQuantityMappingXmlFileReader using the topicid and measurement attributes. The
 * abstract base adds no members beyond the IQuantityNameMapper method.
 */
using System;
using ValreNex.Tactical.Common.DataUtilities;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.IONEnterprise.Common.NameMappers
{
    public abstract class SmsIonEnterpriseQuantityNameMapperBase : IQuantityNameMapper
    {
        public abstract bool MapQuantityName(DataResource quantity, out string endQuantityName, out double scalingFactor);
    }

    public class SmsIonEnterpriseQuantityNameMapper : SmsIonEnterpriseQuantityNameMapperBase
    {
        private const string c_Measurement = "measurement";
        private const string c_TopicID = "topicid";
        /// <summary>
        /// Filled during construction and replaced by the dictionary that
        /// PopulateMappingDictionaryFromXmlFile returns.
        /// </summary>
        private TS_Dictionary<string, string> m_TopicIDMeasurementMap = new TS_Dictionary<string, string>();

        public SmsIonEnterpriseQuantityNameMapper()
        {
            Init();
        }

        /// <summary>
        /// A false result from PopulateMappingDictionaryFromXmlFile makes the constructor throw an
        /// ApplicationException that includes the reported error message.
        /// </summary>
        private void Init()
        {
            string pathToCurrentDirInstallation = AppDomain.CurrentDomain.BaseDirectory;
            string fileNameFullPath = pathToCurrentDirInstallation + @"\SMS_IONEQuantityMap.xml";

            IXmlMappingFileReader enterpriseMappingFileReader = new SMSIonEnterpriseQuantityMappingXmlFileReader(fileNameFullPath, c_TopicID, c_Measurement);

            string errorMessage;
            bool retVal = DataTransformationUtilities.PopulateMappingDictionaryFromXmlFile(enterpriseMappingFileReader, out m_TopicIDMeasurementMap, out errorMessage);
            if (retVal == false)
            {
                string errMessage = string.Format("{0}{1}", "Error initializing an SmsIonEnterpriseQuantityNameMapper object. Could not retrieve mapping information from the XML file. Details: ", errorMessage);
                throw new ApplicationException(errMessage);
            }
        }

        /// <summary>
        /// A mapped ResourceID returns its measurement name and true; "101" mapped to "Voltage"
        /// gives "Voltage". An unmapped one returns false and hands back the quantity's own
        /// ResourceName. A null quantity throws NullReferenceException. scalingFactor is always
        /// 1.0.
        /// </summary>
        public override bool MapQuantityName(DataResource quantity, out string endQuantityName, out double scalingFactor)
        {
            bool quantityFound = true;
            scalingFactor = 1.0;

            if (m_TopicIDMeasurementMap.TryGetValue(quantity.ResourceID, out endQuantityName) == false)
            {
                endQuantityName = quantity.ResourceName;
                quantityFound = false;
            }

            return quantityFound;
        }
    }
}
