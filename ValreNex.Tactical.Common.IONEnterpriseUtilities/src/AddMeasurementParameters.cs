using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    /// <summary>
    /// Class containing the parameters used to create a measurement map entry in the topology monitoring service.
    /// </summary>
    public class AddMeasurementMapEntryParameters
    {
        /// <summary>
        /// Names longer than these limits fail AreMeasurementNamesValid only when it is called with
        /// checkLengths set to true.
        /// </summary>
        private const int MaxLengthMeasurementStandardName = 500;
        private const int MaxLengthMeasurementFullName = 800;

        // This is defined in the ION Enterprise 8.1 topology monitoring service specification
        public const string MeasurementFullNamePrefix = "http://rddl.xmlinside.net/ValreNex/configuration/measurement/1/#";

        //==========================================================================
        #region [properties]
        //==========================================================================

        /// <summary>
        /// Measurement Full Name
        /// </summary>
        public string MeasurementFullName
        {
            get;
            set;
        }

        /// <summary>
        /// Measurement Standard Name
        /// </summary>
        public string MeasurementStandardName
        {
            get;
            set;
        }

        /// <summary>
        /// measurementStandardRelationship
        /// </summary>
        public List<AddMeasurementStandardRelationshipParameters> MeasurementStandardRelationships
        {
            get;
            set;
        }

        #endregion [properties]

        //==========================================================================
        #region [constructor]
        //==========================================================================
        /// <summary>
        /// Create an instance of the AddMeasurementMapEntryParameters class.  Use this constructor 
        /// if you're using the measurement standard recommended names created by the IONEnterpriseChannelFacade class.
        /// </summary>
        /// <param name="standardName">Standard measurement name</param>
        /// <param name="isSetFullNameEnabled">If true, the FullName is created by adding the rddl namespace and standard measurement name</param>
        public AddMeasurementMapEntryParameters(string standardName, bool isSetFullNameEnabled)
        {
            MeasurementStandardName = standardName;

            // When this is true the full name becomes the prefix plus the path-encoded standard
            // name, so a standard name containing a space gets "%20" there. The standard name
            // itself is stored unencoded.
            if (isSetFullNameEnabled)
            {
                // Build the fullname from the namespace ("http://rddl.xmlinside.net/ValreNex/configuration/measurement/1/#") 
                // combined with the standard names that we recommend using
                StringBuilder builder = new StringBuilder();
                builder.Append(MeasurementFullNamePrefix);
                // UrlPathEncode is used here, while the other constructor uses UrlEncode. The two
                // give different output for spaces and for some reserved characters.
                builder.Append(HttpUtility.UrlPathEncode(standardName));

                MeasurementFullName = builder.ToString();
            }
            else
            {
                MeasurementFullName = standardName;
            }

            // The relationships list is always created here, so a caller that adds entries after
            // this constructor never sees a null list.
            MeasurementStandardRelationships = new List<AddMeasurementStandardRelationshipParameters>();
        }

        /// <summary>
        /// This chains to the first constructor with full-name building turned off, then overwrites
        /// both the full name and the relationships list. The relationships list may therefore end
        /// up null if null is passed in.
        /// </summary>
        public AddMeasurementMapEntryParameters(bool isEncodeFullNameEnabled, String fullName, String standardName, List<AddMeasurementStandardRelationshipParameters> standardRelationships)
                    : this(standardName, false)
        {
            if (isEncodeFullNameEnabled)
            {
                // UrlEncode escapes the whole string, including "/" and ":". A full URI passed in
                // here comes out as one encoded token, not as a usable URI.
                fullName = System.Web.HttpUtility.UrlEncode(fullName);
            }

            MeasurementFullName = fullName;
            MeasurementStandardRelationships = standardRelationships;
        }

        #endregion [constructor]

        //==========================================================================
        #region [methods]
        //==========================================================================

        /// <summary>
        /// Verifies that the measurement names in these arguments are valid.
        /// </summary>
        /// <param name="checkLengths">Indicates whether or not the method should check for over-length names</param>
        /// <returns>True if the measurement names in these arguments are valid; false otherwise</returns>
        public bool AreMeasurementNamesValid(bool checkLengths)
        {
            // Null or empty names are always invalid. The length limits apply only when
            // checkLengths is true.
            return !string.IsNullOrEmpty(MeasurementStandardName)
                && !string.IsNullOrEmpty(MeasurementFullName)
                && (!checkLengths || (MeasurementStandardName.Length <= MaxLengthMeasurementStandardName
                                        && MeasurementFullName.Length <= MaxLengthMeasurementFullName));
        }

        #endregion [methods]
    }

    /// <summary>
    /// Class containing the parameters used to create a measurement standard relationship in the 
    /// topology monitoring service.
    /// </summary>
    public class AddMeasurementStandardRelationshipParameters
    {
        //==========================================================================
        #region [public member variables]
        //==========================================================================
        public string MeasurementName;

        public string QualifierName;

        public string QualifierValue;

        /// <summary>
        /// The qualifier type is a single character code that is stored exactly as it is given.
        /// </summary>
        public char QualifierType;

        #endregion [public member variables]

        //==========================================================================
        #region [constructor]
        //==========================================================================
        public AddMeasurementStandardRelationshipParameters(String measurementName,
            String qualifierName,
            String qualifierValue,
            Char qualifierType)
        {
            MeasurementName = measurementName;
            QualifierName = qualifierName;
            QualifierValue = qualifierValue;
            QualifierType = qualifierType;
        }

        #endregion [constructor]
    }
}
