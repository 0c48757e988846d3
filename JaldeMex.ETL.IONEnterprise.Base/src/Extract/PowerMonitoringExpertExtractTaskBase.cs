/*
 * Marker base class that adds no members or behaviour to its parent extract-task base.
 */
namespace JaldeMex.ETL.IONEnterprise.Base.Extract
{
    public abstract class PowerMonitoringExpertExtractTaskBase : StruxureWarePowerMonitoringExtractTaskBase
    {
        protected PowerMonitoringExpertExtractTaskBase() : base()
        {
        }
    }
}
