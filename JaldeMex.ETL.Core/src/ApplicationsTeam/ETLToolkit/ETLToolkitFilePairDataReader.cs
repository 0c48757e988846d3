using System.Xml.Serialization;

namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The ET l toolkit file based Pair Data Reader abstract class.
    ///
    /// It is the base for Task Builders that read paired data from a file.
    /// </summary>
    public abstract class ETLToolkitFilePairDataReader : FileSQThreadExtractTaskExtended, IJobSaveEventSubscriber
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
