using System.Collections.Generic;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Container class used to store the items when the result set is retrieved.
    /// </summary>
    public class GetRecommendedPairsResult : IGetRecommendedPairsResult
    {
        private string m_StatusMessage;
        private IDictionary<string, string> m_LogMessages;

        /// <summary>
        /// Constructor - default
        /// </summary>
        public GetRecommendedPairsResult()
        {
            // Starts with an empty message and an empty log dictionary so readers never see null
            // from a fresh result.
            this.StatusMessage = string.Empty;
            this.LogMessages = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructor - takes status message as parameter
        /// </summary>
        /// <param name="statusMessage"></param>
        public GetRecommendedPairsResult(string statusMessage)
            : this()
        {
            this.StatusMessage = statusMessage;
        }

        public string StatusMessage
        {
            get
            {
                return m_StatusMessage;
            }
            set
            {
                m_StatusMessage = value;
            }
        }

        public IDictionary<string, string> LogMessages
        {
            get
            {
                return m_LogMessages;
            }
            set
            {
                m_LogMessages = value;
            }
        }


        public virtual string GetStatusMessage()
        {
            return this.StatusMessage;
        }
    }
}
