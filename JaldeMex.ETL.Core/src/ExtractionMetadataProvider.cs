using System;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Encapsulates <seealso cref="DateTime"/> objects that represent start and end dates for an <see cref="Extractor"/> Task
    /// </summary>
    public class ExtractionMetadataProvider : IExtractionMetadataProvider
    {
        #region Constructor & Private/Internal Members

        /// <summary>
        /// The values are stored exactly as given; no UTC conversion or start-before-end check is
        /// made.
        /// </summary>
        private DateTime m_StartDateUtc;

        private DateTime m_EndDateUtc;

        /// <summary>
        /// Creates a provider for the given start and end dates.
        /// </summary>
        /// <param name="startDateUtc">The start date in UTC.</param>
        /// <param name="endDateUtc">The end date in UTC.</param>
        public ExtractionMetadataProvider(DateTime startDateUtc, DateTime endDateUtc)
        {
            // The constructor goes through the properties, so any logic later added to the setters
            // also runs on construction.
            this.StartDateUtc = startDateUtc;
            this.EndDateUtc = endDateUtc;
        }

        #endregion

        #region Properties
        /// <summary>
        /// <seealso cref="DateTime"/> used as the start date for extraction
        /// </summary>
        public DateTime StartDateUtc
        {
            get
            {
                return m_StartDateUtc;
            }
            set
            {
                m_StartDateUtc = value;
            }
        }

        /// <summary>
        /// <seealso cref="DateTime"/> used as the end date for extraction
        /// </summary>
        public DateTime EndDateUtc
        {
            get
            {
                return m_EndDateUtc;
            }
            set
            {
                m_EndDateUtc = value;
            }
        }
        #endregion

        #region IExtractionMetadataProvider Members
        /// <summary>
        /// Gets the StartDate in UTC
        /// </summary>
        /// <returns><see cref="DateTime"/></returns>
        public DateTime GetStartDateUtc()
        {
            // The interface getters return the same values as the properties and add nothing to
            // them.
            return this.StartDateUtc;
        }

        /// <summary>
        /// Gets the EndDate in UTC
        /// </summary>
        /// <returns><see cref="DateTime"/></returns>
        public DateTime GetEndDateUtc()
        {
            return this.EndDateUtc;
        }
        #endregion
    }
}
