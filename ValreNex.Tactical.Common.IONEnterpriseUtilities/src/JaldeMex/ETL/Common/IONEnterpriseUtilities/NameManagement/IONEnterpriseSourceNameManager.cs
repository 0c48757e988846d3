using System;
    
namespace JaldeMex.ETL.Common.IONEnterpriseUtilities.NameManagement
{
    using ValreNex.Tactical.Common.IONEnterpriseUtilities.NameManagement;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Encapsulate the logic responsible for validating source and group names.
    /// </summary>
    public class IONEnterpriseSourceNameManager
    {
        /// <summary>
        /// Both patterns stay empty until the constructor builds them from the two maximum lengths.
        /// </summary>
        string m_IONEGroupNameRegexExpression = string.Empty;
        string m_IONESourceNameRegexExpression = string.Empty;
        private int m_MaxGroupNameLength;
        private int m_MaxIONSourceNameLength;

        /// <summary>
        /// Construct using the maximum length for the group name and the maximum length for the source name.
        /// </summary>
        /// <param name="maxGroupNameLength"></param>
        /// <param name="maxSourceNameLength"></param>
        public IONEnterpriseSourceNameManager(int maxGroupNameLength, int maxSourceNameLength)
        {
            m_MaxIONSourceNameLength = maxSourceNameLength;
            m_MaxGroupNameLength = maxGroupNameLength;

            // The pattern is anchored, so Regex.Match succeeds only when the whole name is 1 to max
            // allowed characters; "bad-name" fails.
            m_IONEGroupNameRegexExpression  = string.Format("^[a-zA-Z0-9_]{{1,{0}}}$", m_MaxGroupNameLength);
            m_IONESourceNameRegexExpression = string.Format("^[a-zA-Z0-9_]{{1,{0}}}$", m_MaxIONSourceNameLength);
        }

        /// <summary>
        /// Exposes the constructed regular expression associated with the allowed patterns for group names.
        /// </summary>
        public string IONEGroupNameRegexExpression
        {
            get
            {
                return m_IONEGroupNameRegexExpression;
            }
        }

        /// <summary>
        /// Exposes the constructed Regex expression associated with the allowed patterns for source names.
        /// </summary>
        public string IONESourceNameRegexExpression
        {
            get
            {
                return m_IONESourceNameRegexExpression;
            }
        }

        /// <summary>
        /// Exposes the Maximum Group Length.
        /// </summary>
        public int MaxIONGroupNameLength
        {
            get
            {
                return m_MaxGroupNameLength;
            }
        }

        /// <summary>
        /// Exposes the Maximum Source Name Length.
        /// </summary>
        public int MaxIONSourceNameLength
        {
            get
            {
                return m_MaxIONSourceNameLength;
            }
        }

        /// <summary>
        /// Validates the length and allowed characters of a source name.
        /// </summary>
        /// <param name="sourceName"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ValidateSourceName(string sourceName, ref string errorMessage)
        {
            // The message is assigned before validation and is left set even when the name passes,
            // so callers should read it only when the result is false.
            errorMessage = NameManagementResources.InvalidIONESource;

            bool resultValidatedOk = false;

            // Strict less-than, so a name exactly the maximum length fails: with a maximum of 10,
            // only names of up to 9 characters reach the regex. A null name throws here rather
            // than returning false.
            if (sourceName.Length < this.MaxIONSourceNameLength)
            {
                Match matchIONRegex = Regex.Match(sourceName, this.IONESourceNameRegexExpression);
                resultValidatedOk = (matchIONRegex != null && matchIONRegex.Success);
            }

            return resultValidatedOk;
        }

        /// <summary>
        /// Validates the length and allowed characters of a group name.
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ValidateGroupName(string groupName, ref string errorMessage)
        {
            errorMessage = NameManagementResources.InvalidIONEGroup;

            bool resultValidatedOk = false;

            // Same rule as for source names: the length must be below the maximum, and a null name
            // throws.
            if (groupName.Length < this.MaxIONGroupNameLength)
            {
                Match matchIONRegex = Regex.Match(groupName, this.IONEGroupNameRegexExpression);

                resultValidatedOk = matchIONRegex.Success;
            }

            return resultValidatedOk;
        }

        /// <summary>
        /// Referring to the 'Group.SourceName' pattern where 
        /// the Group is the ION Enterprise Group Name used in the DAQ.
        /// </summary>
        /// <param name="ionEnterpriseSourceName">is the source name</param>
        /// <param name="group">is the group of the source</param>
        /// <param name="sourceName">is the name of the source, ie without the group.</param>
        /// <returns></returns>
        public static bool SplitSourceName(string ionEnterpriseSourceName, out string group, out string sourceName)
        {
            bool result = false;

            group = string.Empty;
            sourceName = string.Empty;

            // A name with two or more dots yields three or more parts and is rejected; "A.B.C"
            // returns false with both outputs empty.
            string[] sourceNameParts = ionEnterpriseSourceName.Split('.');
            if (sourceNameParts.Length == 2)
            {
                group = sourceNameParts[0];
                sourceName = sourceNameParts[1];
                result = true;
            }
            else if (sourceNameParts.Length == 1)
            {
                sourceName = sourceNameParts[0];
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Builds a joined ION Enterprise Load Source name in the 'Group.SourceName' pattern where 
        /// the Group is the ION Enterprise Group Name used in the DAQ.
        /// </summary>
        /// <param name="group">expected to be the ION Enterprise Client Group Name used in the DAQ</param>
        /// <param name="loadSource">is the ION Enterprise Client Source Name used in the DAQ</param>
        /// <returns></returns>
        public static string JoinIONELoadSource(string group, string loadSource)
        {
            // No validation happens here, so an empty group gives ".Load" and a group holding a
            // dot gives a name that SplitSourceName later rejects.
            return group + '.' + loadSource;
        }
    }
}
