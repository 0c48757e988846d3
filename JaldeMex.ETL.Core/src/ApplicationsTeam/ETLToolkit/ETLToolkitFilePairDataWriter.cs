using System.Xml.Serialization;
using JaldeMex.ETL.Core.FileLoadV2;

namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The ET l toolkit file based Pair Data Writer abstract class.
    ///
    /// It is the base for Task Builders that write paired data to a file.  Derives from
    /// FileLoadTaskBaseV2, which already has some common code for writing to a file.
    /// </summary>
    public abstract class ETLToolkitFilePairDataWriter : FileLoadTaskBaseV2, IJobSaveEventSubscriber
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
