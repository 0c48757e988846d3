using System.Xml.Serialization;

namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The ET l toolkit Pair Data Writer abstract class.
    ///
    /// It is the base for Task Builders that write paired data.
    /// </summary>
    public abstract class ETLToolkitPairDataWriter : SQThreadLoadTask, IJobSaveEventSubscriber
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
