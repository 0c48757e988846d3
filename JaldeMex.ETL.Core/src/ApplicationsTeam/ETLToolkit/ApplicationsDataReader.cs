namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The applications data reader.
    /// </summary>
    public abstract class ApplicationsDataReader : ExtractTask
    {
    }
}
