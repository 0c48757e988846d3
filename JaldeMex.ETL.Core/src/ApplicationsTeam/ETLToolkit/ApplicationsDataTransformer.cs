namespace JaldeMex.ETL.Core.ApplicationsTeam.ETLToolkit
{
    /// <summary>
    /// The applications data transformer.
    /// </summary>
    public abstract class ApplicationsDataTransformer : TransformTask
    {
    }
}
