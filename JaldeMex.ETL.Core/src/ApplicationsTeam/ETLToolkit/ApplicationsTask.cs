namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The applications task.
    /// </summary>
    public abstract class ApplicationsTask : Task
    {
    }
}
