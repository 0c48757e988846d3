using System.Collections.Generic;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.IONEnterprise.Base
{
    /// <summary>
    /// Describes logic for version 1.x PME tasks.
    /// </summary>
    public interface IPmeLoadTaskCoreLogic
    {
        /// <inheritdoc cref="LoadTaskCoreLogic.IsMultiValueStoredProcedureInsertionEnabled" />
        bool IsMultiValueStoredProcedureInsertionEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsSourceCreationEnabled" />
        bool IsSourceCreationEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.EnableNetworkSourceCreation" />
        bool EnableNetworkSourceCreation { get; set; }
        
        /// <inheritdoc cref="LoadTaskCoreLogic.EnableNetworkDeviceCreation"/>
        bool EnableNetworkDeviceCreation { get; set; }
        
        /// <inheritdoc cref="LoadTaskCoreLogic.IsQuantityCreationEnabled" />
        bool IsQuantityCreationEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsDuplicateCheckEnabled" />
        bool IsDuplicateCheckEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsDataLogExistenceCheckEnabled" />
        bool IsDataLogExistenceCheckEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled" />
        bool IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled" />
        bool IsSetMeasurementEngineeringNameTripleStorePropertyEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsRecorderAndChannelCreationEnabled" />
        bool IsRecorderAndChannelCreationEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.CommandTimeout" />
        int CommandTimeout { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsMapQuantitiesUsingPdmTopicEnabled" />
        bool IsMapQuantitiesUsingPdmTopicEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.ConnectionString" />
        string ConnectionString { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IONDataDatabaseConnectionStringTaskSetting" />
        string IONDataDatabaseConnectionStringTaskSetting { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonDataSqlServer" />
        string IonDataSqlServer { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonDataInitialCatalog" />
        string IonDataInitialCatalog { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonDataAuthenticationMode" />
        ValreNex.Tactical.Common.DataUtilities.SqlServerAuthenticationMode IonDataAuthenticationMode { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonDataSqlUserName" />
        string IonDataSqlUserName { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsLoadPairLookupEnabled" />
        bool IsLoadPairLookupEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsNullValueInsertionEnabled" />
        bool IsNullValueInsertionEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsQuantityMappingEnabled" />
        bool IsQuantityMappingEnabled { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IONNetworkDatabaseConnectionStringTaskSetting" />
        string IONNetworkDatabaseConnectionStringTaskSetting { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.NetworkDatabaseConnectionString" />
        string NetworkDatabaseConnectionString { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonNetworkSqlServer" />
        string IonNetworkSqlServer { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonNetworkInitialCatalog" />
        string IonNetworkInitialCatalog { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonNetworkAuthenticationMode" />
        ValreNex.Tactical.Common.DataUtilities.SqlServerAuthenticationMode IonNetworkAuthenticationMode { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IonNetworkSqlUserName" />
        string IonNetworkSqlUserName { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.ApplicationModulesDatabaseConnectionString" />
        string ApplicationModulesDatabaseConnectionString { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.SourceTypeOverride" />
        string SourceTypeOverride { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.DefaultSourceNamespace" />
        string DefaultSourceNamespace { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.GroupName" />
        string GroupName { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.EnableSetCurrentConfigurationFlagForNewChannels" />
        bool EnableSetCurrentConfigurationFlagForNewChannels { get; set; }

        /// <inheritdoc cref="LoadTaskCoreLogic.IsSetActiveFlagOnIonNetworkSourceCreationEnabled" />
        bool IsSetActiveFlagOnIonNetworkSourceCreationEnabled {get;set;}

        /// <inheritdoc cref="LoadTaskCoreLogic.IsVerboseLoggingEnabled" />
        bool IsVerboseLoggingEnabled { get; set; }

        /// <summary>Gets the identifier of the mapper used by load tasks.</summary>
        string LoadMapperIdentifier { get; }

        /// <summary>Determines if the load task assumes PME 7.x connecting to IONNetwork and IONData.</summary>
        bool IsTargetSystemPme72OrLater { get; set; }


        /// <summary>
        /// Upgrades the given task from an older version.
        /// </summary>
        Task UpgradeTo(Task upgradeSource);

        /// <summary>
        /// Gets a list of SQL Data quantities from the target system. May require the presence of a source name mapper.
        /// </summary>
        List<DataResource> GetQuantities();

        /// <summary>
        /// Gets a <see cref="ISourceNameMapper" /> for the given extract task.
        /// </summary>
        ISourceNameMapper GetSourceNameMapper(string extractTaskName);

        /// <summary>
        /// Gets a <see cref="IQuantityNameMapper" /> for the given extract task.
        /// </summary>
        IQuantityNameMapper GetQuantityNameMapper(string extractTaskName);

        /// <inheritdoc cref="LoadTaskCoreLogic.GetConnectionStringByKey" />
        ValreNex.Tactical.Common.DataUtilities.IDataStoreConnectionInfo GetConnectionStringByKey(string key);

        /// <summary>
        /// Determines if the given up-conversion path is supported.
        /// </summary>
        bool IsUpgradeSupportedTo(Task upgradeTarget);

        /// <summary>
        /// Determines if up-conversion from the given source task is supported.
        /// </summary>
        bool IsUpgradeSupportedFrom(Task upgradeSource);
       
    }
}
