namespace JaldeMex.ETL.IONEnterprise.Base
{
    /// <summary>
    /// Marks a load task that writes source quantity data into the Power Monitoring Expert
    /// databases (ION_Data, ION_Network and ApplicationModules). Both the pair-centric and the
    /// group-centric load task bases carry it; the settings and operations they share are described
    /// by <see cref="IPmeLoadTaskCoreLogic"/>.
    /// </summary>
    public interface IPmeLoadTaskFeatures
    {
    }
}
