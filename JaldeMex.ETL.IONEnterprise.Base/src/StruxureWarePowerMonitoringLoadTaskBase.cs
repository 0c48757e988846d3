/*
 * Defines an abstract load-task base whose settings fall into three kinds. Some are backed by
 * private fields with their own defaults, some are pinned to constants with empty setters that
 * discard assignments, and some are hidden from property grids with Browsable(false). UpgradeFrom
 * takes over an IONEnterpriseLoadTaskBaseV2 task's settings: it checks that the upgrade-from
 * feature is on and that the source type is accepted, then calls UpgradeToSpmLoadTask. That method
 * copies each setting and finally forces a few flags to fixed values. Upgrading onward from this
 * class is reported as unavailable.
 */
using JaldeMex.ETL.Core;
using JaldeMex.ETL.PowerMonitoringExpert.Base.Load;
using System.ComponentModel;

namespace JaldeMex.ETL.IONEnterprise.Base
{
    public abstract class StruxureWarePowerMonitoringLoadTaskBase : PairCentricPmeLoadTaskBase
    {
        /// <summary>
        /// Backing fields for the overridden settings below; their initializers are a new task's
        /// defaults. Quantity creation and recorder/channel creation start off; source creation in
        /// both databases and the two measurement-name flags start on.
        /// </summary>
        private bool _isSpmQuantityCreationEnabled = false;
        private bool _isSpmIonDataSourceCreationEnabled = true;
        private bool _isSpmIonNetworkSourceCreationEnabled = true;
        private bool _isSetMeasurementDescriptiveNameEnabled = true;
        private bool _isSetMeasurementEngineeringNameTripleStorePropertyEnabled = true;
        private bool _isRecorderAndChannelCreationEnabled = false;

        /// <summary>
        /// The two check getters below return these, so both checks always read as disabled
        /// whatever is assigned.
        /// </summary>
        private const bool CIsPre70DataLogExistenceCheckEnabled = false;
        private const bool CIsPre70DuplicateDataCheckEnabled = false;

        /// <summary>
        /// Copies each setting from a V2 task; null input changes nothing and throws nothing.
        /// Properties whose setters are empty in this class (upgrade flags, duplicate and data-log
        /// checks, multi-value insertion) ignore their copied values here.
        /// </summary>
        public virtual void UpgradeToSpmLoadTask(IONEnterpriseLoadTaskBaseV2 upgradeSource)
        {
            if (upgradeSource != null)
            {
                CommandTimeout = upgradeSource.CommandTimeout;
                ConnectionString = upgradeSource.ConnectionString;
                DefaultSourceNamespace = upgradeSource.DefaultSourceNamespace;
                EnableNetworkDeviceCreation = upgradeSource.EnableNetworkDeviceCreation;
                EnableNetworkSourceCreation = upgradeSource.EnableNetworkSourceCreation;
                EnableSetCurrentConfigurationFlagForNewChannels = upgradeSource.EnableSetCurrentConfigurationFlagForNewChannels;
                ExcludeUnsuccesfullyMappedQuantities = upgradeSource.ExcludeUnsuccesfullyMappedQuantities;
                ExtractionMapperIdentifier = upgradeSource.ExtractionMapperIdentifier;
                GroupName = upgradeSource.GroupName;
                IONDataDatabaseConnectionStringTaskSetting = upgradeSource.IONDataDatabaseConnectionStringTaskSetting;
                IONNetworkDatabaseConnectionStringTaskSetting = upgradeSource.IONNetworkDatabaseConnectionStringTaskSetting;
                IsUpgradeFromFeatureAvailable = upgradeSource.IsUpgradeFromFeatureAvailable;
                IsUpgradeToFeatureAvailable = upgradeSource.IsUpgradeToFeatureAvailable;
                IsDataLogExistenceCheckEnabled = upgradeSource.IsDataLogExistenceCheckEnabled;
                IsDuplicateCheckEnabled = upgradeSource.IsDuplicateCheckEnabled;
                IsGroupNameEnabled = upgradeSource.IsGroupNameEnabled;
                IsLoadPairLookupEnabled = upgradeSource.IsLoadPairLookupEnabled;
                IsMultiValueStoredProcedureInsertionEnabled = upgradeSource.IsMultiValueStoredProcedureInsertionEnabled;
                IsNullValueInsertionEnabled = upgradeSource.IsNullValueInsertionEnabled;
                IsQuantityCreationEnabled = upgradeSource.IsQuantityCreationEnabled;
                IsQuantityMappingEnabled = upgradeSource.IsQuantityMappingEnabled;
                IsRecorderAndChannelCreationEnabled = upgradeSource.IsRecorderAndChannelCreationEnabled;
                IsSetActiveFlagOnIonNetworkSourceCreationEnabled = upgradeSource.IsSetActiveFlagOnIonNetworkSourceCreationEnabled;
                IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = upgradeSource.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled;
                IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = upgradeSource.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled;
                IsSetMeasurementQuantityTripleStorePropertyEnabled = upgradeSource.IsSetMeasurementQuantityTripleStorePropertyEnabled;
                IsSourceCreationEnabled = upgradeSource.IsSourceCreationEnabled;
                IsSourceTypeOverrideEnabled = upgradeSource.IsSourceTypeOverrideEnabled;
                IsVerboseLoggingEnabled = upgradeSource.IsVerboseLoggingEnabled;
                LoadPairLookupManager = upgradeSource.LoadPairLookupManager;
                NetworkDatabaseConnectionString = upgradeSource.NetworkDatabaseConnectionString;
                SourceTypeOverride = upgradeSource.SourceTypeOverride;
                // These run after the copies, so they win. A source whose engineering-name flag is
                // false still ends with true, and the active flag copied above is overwritten with
                // true.
                IsTargetSystemPme72OrLater = false;
                IsSetActiveFlagOnIonNetworkSourceCreationEnabled = true;
                IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = true;
                IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = true;
            }
        }

        // OVERRIDES

        #region Disabled Settings

        [Browsable(false)]
        public override bool IsMultiValueStoredProcedureInsertionEnabled
        {
            // Always reports true; the empty setter discards every assignment, including the one
            // made during upgrade.
            get { return true; }
            set { }
        }

        public override bool IsSourceCreationEnabled
        {
            get
            {
                return _isSpmIonDataSourceCreationEnabled;
            }
            set
            {
                _isSpmIonDataSourceCreationEnabled = value;
            }
        }

        /// <summary>
        /// A flag separate from IsSourceCreationEnabled above, so each database's source creation
        /// can be switched on its own; default true.
        /// </summary>
        public override bool EnableNetworkSourceCreation
        {
            get
            {
                return _isSpmIonNetworkSourceCreationEnabled;
            }
            set
            {
                _isSpmIonNetworkSourceCreationEnabled = value;
            }
        }

        /// <summary>
        /// Default false, so quantities are not created unless this is turned on.
        /// </summary>
        public override bool IsQuantityCreationEnabled
        {
            get
            {
                return _isSpmQuantityCreationEnabled;
            }
            set
            {
                _isSpmQuantityCreationEnabled = value;
            }
        }

        [Browsable(false)]
        public override bool IsDuplicateCheckEnabled
        {
            // Hidden and fixed at the constant; assigning it has no effect.
            get { return CIsPre70DuplicateDataCheckEnabled; }
            set { }
        }

        [Browsable(false)]
        public override bool IsDataLogExistenceCheckEnabled
        {
            get { return CIsPre70DataLogExistenceCheckEnabled; }
            set { }
        }

        #endregion Disabled Settings

        #region Soft Block Settings
        /// <summary>
        /// Browsable(true) shows both name flags in property grids; both default to true and are
        /// forced to true again on upgrade.
        /// </summary>
        [Browsable(true)]
        public override bool IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled
        {
            get
            {
                return _isSetMeasurementDescriptiveNameEnabled;
            }
            set
            {
                _isSetMeasurementDescriptiveNameEnabled = value;
            }
        }

        [Browsable(true)]
        public override bool IsSetMeasurementEngineeringNameTripleStorePropertyEnabled
        {
            get
            {
                return _isSetMeasurementEngineeringNameTripleStorePropertyEnabled;
            }
            set
            {
                _isSetMeasurementEngineeringNameTripleStorePropertyEnabled = value;
            }
        }
        #endregion

        #region Upgrade Settings
        [Browsable(false)]
        public override bool IsUpgradeSupportedFrom(Task upgradeSource)
        {
            // True only for a V2 task that is not also a PowerMonitoringExpertLoadTaskBase. Null
            // fails the is test and yields false.
            return upgradeSource is IONEnterpriseLoadTaskBaseV2 && (upgradeSource as PowerMonitoringExpertLoadTaskBase) == null;
        }

        [Browsable(false)]
        public override bool IsUpgradeSupportedTo(Task upgradeTarget)
        {
            // Accepts any PowerMonitoringExpertLoadTaskBase, while IsUpgradeToFeatureAvailable
            // below reports false.
            return upgradeTarget is PowerMonitoringExpertLoadTaskBase;
        }

        [Browsable(false)]
        public override bool IsUpgradeFromFeatureAvailable
        {
            // Fixed true, so the feature check in UpgradeFrom always passes in this class.
            get { return true; }
            set { }
        }

        [Browsable(false)]
        public override bool IsUpgradeToFeatureAvailable
        {
            get { return false; }
            set { }
        }

        #endregion

        /// <summary>
        /// Field-backed, with default false; unlike the pinned settings, its value can be changed
        /// and is taken over on upgrade.
        /// </summary>
        public override bool IsRecorderAndChannelCreationEnabled
        {
            get
            {
                return _isRecorderAndChannelCreationEnabled;
            }
            set
            {
                _isRecorderAndChannelCreationEnabled = value;
            }
        }

        public override void UpgradeFrom(Task upgradeSource)
        {
            // Both checks must pass; an unsupported source, including null, is ignored silently
            // rather than rejected with an exception.
            if(IsUpgradeFromFeatureAvailable && IsUpgradeSupportedFrom(upgradeSource))
            {
                // IsUpgradeSupportedFrom has already required this type, so with this class's
                // implementation the cast cannot produce null; the check matters only if an
                // override loosens that test.
                IONEnterpriseLoadTaskBaseV2 iONEnterpriseLoadTaskBaseV2 = upgradeSource as IONEnterpriseLoadTaskBaseV2;
                if(iONEnterpriseLoadTaskBaseV2 != null)
                {
                    UpgradeToSpmLoadTask(iONEnterpriseLoadTaskBaseV2);
                }
            }
        }
    }
}
