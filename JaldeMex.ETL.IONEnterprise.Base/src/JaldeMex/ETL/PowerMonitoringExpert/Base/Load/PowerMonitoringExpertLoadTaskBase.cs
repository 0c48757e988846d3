using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.IONEnterprise.Base;

namespace JaldeMex.ETL.PowerMonitoringExpert.Base.Load
{
    /// <inheritdoc/>
    /// <summary>
    /// Provides the base class for implementing a PME LoadTask
    /// </summary>
    public abstract class PowerMonitoringExpertLoadTaskBase : StruxureWarePowerMonitoringLoadTaskBase, IMappingConfigurationFieldNameOptions
    {
        /// <summary>
        /// Defaults are applied at field initialization, so a freshly constructed task targets the
        /// newer system with display names and active flags enabled even before any settings are
        /// loaded.
        /// </summary>
        protected bool _IsSetDisplayNameOnSourceCreationEnabled = true;
        protected bool _IsTargetSystemPme72OrLater = true;
        /// <summary>
        /// Backs the active-flag override with a field of its own so this task keeps its own
        /// default of true instead of inheriting the base task's storage.
        /// </summary>
        protected bool _PmeTaskIsSetActiveFlagOnIonNetworkSourceCreationEnabled = true;

        protected PowerMonitoringExpertLoadTaskBase()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the target PME system version is PME V7.2, or later.  Defaults to <c>true</c>.
        /// </summary>
        [Browsable(false)]
        public override bool IsTargetSystemPme72OrLater
        {
            get { return _IsTargetSystemPme72OrLater; } 
            set {
                _IsTargetSystemPme72OrLater = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to set the display name on sources during creation.  Defaults to <c>true</c>.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsSetDisplayNameOnSourceCreationEnabled
        {
            get { return _IsSetDisplayNameOnSourceCreationEnabled; } 
            set { _IsSetDisplayNameOnSourceCreationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to set the 'IsActive' flag on IONNetworkSources during creation.  Defaults to <c>true</c>.
        /// </summary>
        /// <remarks>
        /// This value, if set to <c>true</c>, allows data sent into ELM to be immediately visible in the PME Dashboard.
        /// If your task sends in real-time data you may want to enable this setting.  Otherwise, this may be left uncheck as it provides no tangible benefit.
        /// </remarks>
        [Browsable(true)]
        public override bool IsSetActiveFlagOnIonNetworkSourceCreationEnabled
        {
            get { return _PmeTaskIsSetActiveFlagOnIonNetworkSourceCreationEnabled; }
            set { _PmeTaskIsSetActiveFlagOnIonNetworkSourceCreationEnabled = value; }
        }

        /// <summary>
        /// Determines if upgrading tasks is supported from the specified task
        /// </summary>
        /// <param name="upgradeSource">The task to use a source for upgrading</param>
        /// <returns><c>true</c> if <paramref name="upgradeSource"/> is a supported source for upgrading this task; otherwise, <c>false</c></returns>
        [Browsable(false)]
        public override bool IsUpgradeSupportedFrom(Task upgradeSource)
        {
            // Accepts only the two older task families; anything else, including null, is
            // rejected.
            bool isUpgradeSupported = upgradeSource is StruxureWarePowerMonitoringLoadTaskBase || upgradeSource is IONEnterpriseLoadTaskBaseV2;
            // A task already derived from this base is excluded even though it also passes the
            // first check, so one task of this type is never upgraded from another.
            isUpgradeSupported = isUpgradeSupported && (upgradeSource as PowerMonitoringExpertLoadTaskBase == null);
            return isUpgradeSupported;
        }

        /// <summary>
        /// Determines if upgrading tasks is supported to the specified task
        /// </summary>
        /// <param name="upgradeTarget">The task to use a source for upgrading to</param>
        /// <returns><c>true</c> if this task is supported to upgrading <paramref name="upgradeTarget"/> is a supported source for upgrading this task; otherwise, <c>false</c></returns>
        [Browsable(false)]
        public override bool IsUpgradeSupportedTo(Task upgradeTarget)
        {
            // Upgrading is one-directional: this task can absorb older tasks but never acts as the
            // source for another.
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this task supports upgrading from others
        /// </summary>
        [Browsable(false)]
        public override bool IsUpgradeFromFeatureAvailable { get { return true; } set { } }

        /// <summary>
        /// Gets a value indicating whether this task supports upgrading to others
        /// </summary>
        [Browsable(false)]
        public override bool IsUpgradeToFeatureAvailable { get { return false; } set { } }

        /// <summary>
        /// Upgrades the setting of this task from the specified task; should be preceded by a <see cref="Task.IsUpgradeSupportedFrom"/> check
        /// </summary>
        /// <param name="upgradeSource">The task to which to upgrade</param>
        public override void UpgradeFrom(Task upgradeSource)
        {
            // Both checks are repeated here so a caller that skipped the support check cannot copy
            // settings from an unsupported task.
            if (IsUpgradeFromFeatureAvailable && IsUpgradeSupportedFrom(upgradeSource))
            {
                // A task that passes the support check only as a StruxureWare load task is not an
                // IONEnterprise V2 task, so it yields null here and no settings are copied.
                IONEnterpriseLoadTaskBaseV2 ionTask = upgradeSource as IONEnterpriseLoadTaskBaseV2;
                if (ionTask != null)
                {
                    this.UpgradeToPmeLoadTask(ionTask);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to use the overwrite values stored procedure to insert data.
        /// </summary>
        [Browsable(true)]
        public override bool IsOverwriteValuesStoredProcedureEnabled { get; set; }

        /// <summary>
        /// Upgrades the setting of this task from the specified task
        /// </summary>
        /// <param name="upgradeSource">The task to use a source for upgrading</param>
        public virtual void UpgradeToPmeLoadTask(IONEnterpriseLoadTaskBaseV2 upgradeSource)
        {
            // A null source leaves every setting unchanged.
            if (upgradeSource != null)
            {
                this.CommandTimeout = upgradeSource.CommandTimeout;
                this.ConnectionString = upgradeSource.ConnectionString;
                this.DefaultSourceNamespace = upgradeSource.DefaultSourceNamespace;
                this.EnableNetworkDeviceCreation = upgradeSource.EnableNetworkDeviceCreation;
                this.EnableNetworkSourceCreation = upgradeSource.EnableNetworkSourceCreation;
                this.EnableSetCurrentConfigurationFlagForNewChannels = upgradeSource.EnableSetCurrentConfigurationFlagForNewChannels;
                this.ExcludeUnsuccesfullyMappedQuantities = upgradeSource.ExcludeUnsuccesfullyMappedQuantities;
                this.ExtractionMapperIdentifier = upgradeSource.ExtractionMapperIdentifier;
                this.GroupName = upgradeSource.GroupName;
                this.IONDataDatabaseConnectionStringTaskSetting = upgradeSource.IONDataDatabaseConnectionStringTaskSetting;
                this.IONNetworkDatabaseConnectionStringTaskSetting = upgradeSource.IONNetworkDatabaseConnectionStringTaskSetting;
                // These two copies go through setters that ignore the value, so the upgrade flags
                // stay as this type defines them.
                this.IsUpgradeFromFeatureAvailable = upgradeSource.IsUpgradeFromFeatureAvailable;
                this.IsUpgradeToFeatureAvailable = upgradeSource.IsUpgradeToFeatureAvailable;
                this.IsDataLogExistenceCheckEnabled = upgradeSource.IsDataLogExistenceCheckEnabled;
                this.IsDuplicateCheckEnabled = upgradeSource.IsDuplicateCheckEnabled;
                this.IsGroupNameEnabled = upgradeSource.IsGroupNameEnabled;
                this.IsLoadPairLookupEnabled = upgradeSource.IsLoadPairLookupEnabled;
                this.IsMultiValueStoredProcedureInsertionEnabled = upgradeSource.IsMultiValueStoredProcedureInsertionEnabled;
                this.IsNullValueInsertionEnabled = upgradeSource.IsNullValueInsertionEnabled;
                this.IsQuantityCreationEnabled = upgradeSource.IsQuantityCreationEnabled;
                this.IsQuantityMappingEnabled = upgradeSource.IsQuantityMappingEnabled;
                this.IsRecorderAndChannelCreationEnabled = upgradeSource.IsRecorderAndChannelCreationEnabled;
                // Overwritten below to true; the copied value never survives the upgrade.
                this.IsSetActiveFlagOnIonNetworkSourceCreationEnabled = upgradeSource.IsSetActiveFlagOnIonNetworkSourceCreationEnabled;
                this.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = upgradeSource.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled;
                this.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = upgradeSource.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled;
                this.IsSetMeasurementQuantityTripleStorePropertyEnabled = upgradeSource.IsSetMeasurementQuantityTripleStorePropertyEnabled;
                this.IsSourceCreationEnabled = upgradeSource.IsSourceCreationEnabled;
                this.IsSourceTypeOverrideEnabled = upgradeSource.IsSourceTypeOverrideEnabled;
                this.IsVerboseLoggingEnabled = upgradeSource.IsVerboseLoggingEnabled;
                this.LoadPairLookupManager = upgradeSource.LoadPairLookupManager;
                this.NetworkDatabaseConnectionString = upgradeSource.NetworkDatabaseConnectionString;
                this.SourceTypeOverride = upgradeSource.SourceTypeOverride;
                // PME Task properties.
                this.IsTargetSystemPme72OrLater = true;
                // These assignments must follow the bulk copy, because they replace the source
                // values with the defaults required for the newer system.
                this.IsSetActiveFlagOnIonNetworkSourceCreationEnabled = true;
                this.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = true;
                this.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = true;
            }
        }

        /// <summary>
        /// Gets the <see cref="IMappingConfigurationFieldNameOptions.MappingFieldNamesByKey"/> used by this load task.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public IDictionary<string, string> MappingFieldNamesByKey
        {
            get
            {
                // A new dictionary is built on every read, so callers may change the result
                // without affecting later reads or other callers.
                IDictionary<string, string> fieldCaptionsByKey = MappingConfigurationFields.GetDefaultMappingFieldNamesByKey();

                // Both the load-side key and the general key get the same caption, so the source
                // field reads the same wherever either key is looked up.
                List<string> keysToUpdate = new List<string>() { "LoadSourceFieldKey", "SourceFieldKey" };
                AddFieldCaptionLookupTableEntries(fieldCaptionsByKey, LoadTaskResources.LoadSourceFieldDefaultCaption, keysToUpdate);
                // The list is replaced, not cleared, so the first call's list is not changed after
                // use.
                keysToUpdate = new List<string>() { "LoadQuantityFieldKey", "QuantityFieldKey" };
                AddFieldCaptionLookupTableEntries(fieldCaptionsByKey, LoadTaskResources.LoadQuantityFieldDefaultCaption, keysToUpdate);

                return fieldCaptionsByKey;
            }
        }

        /// <summary>
        /// Sets each listed key to the caption, overwriting an existing entry or adding a missing
        /// one; an empty key list leaves the dictionary unchanged.
        /// </summary>
        private static void AddFieldCaptionLookupTableEntries(IDictionary<string, string> fieldCaptionsByKey, string fieldCaption, List<string> keysToUpdate)
        {
            foreach (string key in keysToUpdate)
            {
                // Checking first avoids the exception Add throws on a duplicate key.
                if (fieldCaptionsByKey.ContainsKey(key))
                    fieldCaptionsByKey[key] = fieldCaption;
                else
                    fieldCaptionsByKey.Add(key, fieldCaption);
            }
        }
    }
}
