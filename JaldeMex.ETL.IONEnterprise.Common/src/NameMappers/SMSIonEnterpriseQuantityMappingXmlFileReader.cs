/*
 * Reads an XML file into a string map, taking the key and the value from two attributes named in
 * the constructor. ReadFromXmlFile rebuilds the map from the file each time it is called, and
 * GetMappingDictionary returns the instance built by the most recent read.
 */
using ValreNex.Tactical.Common.DataUtilities;
using System;
using System.Xml;

namespace JaldeMex.ETL.IONEnterprise.Common.NameMappers
{
    public class SMSIonEnterpriseQuantityMappingXmlFileReader : IXmlMappingFileReader, IMappingDictionaryProvider
    {
        #region Member variables
        
        private string m_FileNameFullPath;
        private readonly string m_TopicIDAttributeName;
        private readonly string m_MeasurementAttributeName;
        /// <summary>
        /// Replaced, not cleared, by each read, so a dictionary obtained earlier from
        /// GetMappingDictionary keeps the old contents.
        /// </summary>
        private TS_Dictionary<string, string> m_TopicIDMeasurementMap;

        #endregion

        #region Constructors

        public SMSIonEnterpriseQuantityMappingXmlFileReader(string fileNameFullPath, string topicIDAttributeName, string measurementAttributeName)
        {
            m_FileNameFullPath = fileNameFullPath;
            m_TopicIDAttributeName = topicIDAttributeName;
            m_MeasurementAttributeName = measurementAttributeName;
            m_TopicIDMeasurementMap = new TS_Dictionary<string, string>();
        }

        #endregion
        


        #region IXmlMappingFileReader Members

        /// <summary>
        /// Every start element with at least one attribute, root included, adds one entry: &lt;map
        /// topicid="101" measurement="Voltage"/&gt; adds "101" to "Voltage". GetAttribute returns
        /// null for an absent attribute, so such elements add null keys or values. The method only
        /// returns true; failures surface as exceptions, and errorMessage stays empty.
        /// </summary>
        public bool ReadFromXmlFile(out string errorMessage)
        {
            bool retVal = true;
            errorMessage = string.Empty;

            m_TopicIDMeasurementMap = new TS_Dictionary<string, string>();
            string xmlFileName = m_FileNameFullPath;

            //configure the XML reader
            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
            // With DTD processing prohibited, a file containing a DOCTYPE makes Read throw
            // XmlException.
            xmlReaderSettings.DtdProcessing = DtdProcessing.Prohibit; //disable DTD

            //get the XML reader
            XmlReader xmlReader = null;
            try
            {
                xmlReader = XmlReader.Create(xmlFileName, xmlReaderSettings);
            }
            catch (Exception exc)
            {
                retVal = false;
                // A missing or unopenable file is reported as an ApplicationException that carries
                // the original message.
                throw new ApplicationException(string.Format("Could not create create XmlReader for SmsIonEnterpriseQuantityNameMapper. {0}", exc.Message));
            }

            using (xmlReader)
            {
                // Parse errors during reading propagate from here, leaving the map partly filled.
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement() && xmlReader.HasAttributes)
                    {
                        string key = xmlReader.GetAttribute(m_TopicIDAttributeName);
                        string value = xmlReader.GetAttribute(m_MeasurementAttributeName);
                        m_TopicIDMeasurementMap.Add(key, value);
                    }
                }
            }

            return retVal;
        }

        public TS_Dictionary<string, string> GetMappingDictionary()
        {
            return m_TopicIDMeasurementMap;
        }

        #endregion
    }
}
