namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The IJobSaveEventSubscriber interface.
    /// </summary>
    public interface IJobSaveEventSubscriber
    {
        /// <summary>
        /// The on job save event handler.
        /// </summary>
        /// <param name="jobSaveParameters">
        /// The job event parameters.
        /// </param>
        void OnJobSave(OnJobSaveParameters jobSaveParameters);
    }

    /// <summary>
    /// The OnJobSaveParameters class. 
    /// </summary>
    public class OnJobSaveParameters
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public object Data { get; set; }

        #endregion
    }
}
