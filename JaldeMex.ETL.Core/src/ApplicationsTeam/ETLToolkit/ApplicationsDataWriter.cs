namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The applications data writer.
    /// </summary>
    public abstract class ApplicationsDataWriter : LoadTask
    {
    }
}
