using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using JaldeMex.ETL.Core.Interfaces;
using JaldeMex.ETL.Core.JobManagement;

namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The ET l toolkit Pair Data Reader abstract class.
    ///
    /// It is the base for Task Builders that read paired data.
    /// </summary>
    public abstract class ETLToolkitPairDataReader : SQThreadExtractTask, IJobSaveEventSubscriber, ILookupAssociatedResourceFeature
    {
        #region IJobSaveEventSubscriber Members

        /// <summary>
        /// The on job save event handler.
        /// </summary>
        /// <param name="jobSaveParameters">
        /// The job event parameters.
        /// </param>
        public virtual void OnJobSave(OnJobSaveParameters jobSaveParameters)
        {
        }

        #endregion IJobSaveEventSubscriber Members

        #region ILookupAssociatedResourcesFeature Interface

        /// <summary>
        /// Gets a value indicating whether is lookup associated resource enabled.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsLookupAssociatedResourceFeatureEnabled { get; set; }

        /// <summary>
        /// Gets a list of associated resources based on the given context.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <returns>
        /// The associated resource.
        /// </returns>
        public virtual List<DataResource> GetAssociatedResources(DataResource context)
        {
            // A new empty list on each call, never null, so callers can iterate without a null
            // check.
            return new List<DataResource>();
        }

        #endregion ILookupAssociatedResourcesFeature Interface
    }
}
