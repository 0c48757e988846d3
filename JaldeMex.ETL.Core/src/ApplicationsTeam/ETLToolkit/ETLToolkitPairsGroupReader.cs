using System.Xml.Serialization;

namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The E T l toolkit pairs group reader abstract class.
    /// </summary>
    public abstract class ETLToolkitPairsGroupReader : SQListThreadExtractTask, IJobSaveEventSubscriber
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

        #endregion
    }
}
