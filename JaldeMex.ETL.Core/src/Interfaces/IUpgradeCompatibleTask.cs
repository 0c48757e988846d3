/*
 * Lets a task declare and check whether it can be upgraded from or to another task, then carry out
 * the upgrade, with UpgradeTo returning the resulting task.
 */
namespace JaldeMex.ETL.Core.Interfaces
{
    public interface IUpgradeCompatibleTask
    {
        bool IsUpgradeFromFeatureAvailable { get; set; }
        bool IsUpgradeSupportedFrom(Task upgradeSource);

        bool IsUpgradeToFeatureAvailable { get; set; }
        bool IsUpgradeSupportedTo(Task upgradeTarget);

        void UpgradeFrom(Task upgradeSource);
        Task UpgradeTo(Task upgradeSource);
    }
}
