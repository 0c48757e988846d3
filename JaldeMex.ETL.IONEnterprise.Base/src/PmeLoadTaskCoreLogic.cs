/*
 * Loads extracted source/quantity time series into a historian database, with settings taken from
 * a task object. Nearly every setting getter casts Task to PairCentricPmeLoadTaskBase, then to
 * GroupCentricPmeLoadTaskBase, and falls back to a fixed default. ExaminePairsPriorToLoad must run
 * first: it builds m_sqHelper, examines sources and quantities, caches existing rows for the
 * duplicate check, and may create recorders and channels. Rows are then written by
 * LoadSourceQuantities (one typed DataTable per group, flushed in batches) or by
 * LoadSourceQuantity (per pair, through row-by-row or multi-value calls). Record and call counters
 * build up under a lock, and Finish logs them. Logging, timing and connection lookup go through
 * host-supplied delegates, and a delegate left null is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.IONEnterprise.Common;
using JaldeMex.ETL.IONEnterprise.Common.ListProviders;
using JaldeMex.ETL.IONEnterprise.Common.NameMappers;

namespace JaldeMex.ETL.IONEnterprise.Base {
  public class PmeLoadTaskCoreLogic {
    #region Member Variables

    /// <summary>
    /// Used when the task's GroupName is null or Task is not one of the two base types, and passed
    /// to the helper as its default group name.
    /// </summary>
    protected const string c_DefaultGroupName = "ImportedGroup";
    /// <summary>
    /// Recorder label used by CreateOrGetRecorder when RecorderUtils.GetRecorderLabel returns null
    /// for the quantity.
    /// </summary>
    protected const string c_DefaultRecorderName = "ETL Recorder";
    protected const string c_DefaultResourceNamespace = "IONEnterprise";
    /// <summary>
    /// Appears only in the exception message AddChannel raises when a new channel cannot be added.
    /// </summary>
    protected const string c_IONData_DatabaseName = "ION_Data";

    /// <summary>
    /// Connection strings for a named instance on the local machine using Windows integrated
    /// authentication, one per database.
    /// </summary>
    protected const string c_DefaultConnectionString_IONData =
      "server=localhost\\ION;database=ION_Data;Trusted_Connection=true;";

    protected const string c_DefaultConnectionString_IONNetwork =
      "server=localhost\\ION;database=ION_Network;Trusted_Connection=true;";

    protected const string c_DefaultConnectionString_ApplicationModules =
      "server=localhost\\ION;database=ApplicationModules;Trusted_Connection=true;";

    /// <summary>
    /// Created by ExaminePairsPriorToLoad; CreateOrGetRecorder dereferences it, so that method
    /// needs ExaminePairsPriorToLoad to have run first on this instance.
    /// </summary>
    protected IONEnterpriseSourceQuantityHelper m_sqHelper;

    /// <summary>
    /// Column names of the DataTable that LoadSourceQuantities fills and hands to
    /// InvokeInsertDataLog2BulkTable; renaming or reordering them changes the table that call
    /// receives.
    /// </summary>
    private const string SourceColumnNameForInsertDataLog2BulkTable = "Source";
    private const string QuantityColumnNameForInsertDataLog2BulkTable = "Quantity";
    private const string TimestampUTCColumnNameForInsertDataLog2BulkTable = "TimestampUTC";
    private const string ValueColumnNameForInsertDataLog2BulkTable = "Value";
    /// <summary>
    /// Optional logging sinks set by the host; the private Log* wrappers skip a null delegate, so
    /// messages at that level are dropped.
    /// </summary>
    public Action<string> AddWarningLevelLogMessage { get; set; }
    public Action<string> AddInfoLevelLogMessage { get; set; }
    public Action<string> AddDebugLevelLogMessage { get; set; }
    public Action<string> AddErrorLevelLogMessage { get; set; }

    /// <summary>
    /// Receives a timer type id, such as TimerTypeIdForAddDatalogInfoInBulk, and returns a running
    /// Stopwatch; when unset, CreateAndStartTimer returns null and that null is later given to
    /// StopTimer.
    /// </summary>
    public Func<int, Stopwatch> CreateAndStartTimerAction { get; set; }
    /// <summary>
    /// Connection info providers; each is called every time the matching property is read, so it is
    /// not cached here.
    /// </summary>
    public Func<IDataStoreConnectionInfo> GetApplicationModulesDatabaseConnectionInfoFunction { get; set; }
    public Func<IDataStoreConnectionInfo> GetIonDataConnectionInfoFunction { get; set; }
    public Func<IDataStoreConnectionInfo> GetIonNetworkConnectionInfoFunction { get; set; }
    public Action<Stopwatch> StopTimerAction { get; set; }

    /// <summary>
    /// Outer key is the helper's SQ pair key and inner key its data row key; filled in
    /// ExaminePairsPriorToLoad and read in WriteSingleValueToDatabase, both under
    /// s_LockForDuplicateDataCheck.
    /// </summary>
    protected IDictionary<string, Dictionary<string, object>> m_ExistingDataForDuplicateCheck;
    /// <summary>
    /// Format for a tuple value that fails to parse; {0} is the raw tuple value.
    /// </summary>
    protected const string loc_QuantityIDTupleValueNotValid = "The tuple value of {0} could not be converted into a double data type.";
    protected const string loc_SourceQuantityTupleNull = "One (or more) of Source: {0} Quantity: {1} Tuple: {2} , was null.";
    protected const string loc_ExceptionMsg_InvalidTupleValue = "Invalid value detected in load task. Value cannot be Infinity or NaN.";
    /// <summary>
    /// {0} receives loc_DuplicateDataRecord_FieldsSubstring; {1} to {5} receive source ID, quantity
    /// ID, ISO 8601 UTC time, fractional seconds and the skipped value
    /// (GetDuplicateDataRecordMessage).
    /// </summary>
    protected const string loc_DuplicateDataRecord_MessageFormat = 
      "Did not insert the following record because a record already exists with matching {0}. Details: SourceID={1}, QuantityID={2}, TimestampUTC={3}, FractionOfASecond={4}, New Value that was ignored={5}.";
    protected const string loc_DuplicateDataRecord_FieldsSubstring = "SourceID, QuantityID, TimestampUTC, and FractionOfASecond";
    protected const string loc_Default_IONE_TaskDescription = "Task to load source quantity data into an ION Enterprise historical database";

    protected const string EndNames = "End Names";
    protected const string MappingsTabName = "Mappings";
    protected const string PopulateButtonName = "Populate Button";
    protected const string StartNameColumn = "Start Name";
    protected const string Source = "source";
    protected const string Quantity = "quantity";
    protected const string TaskSettingDisplayNameIsSetQuantityEndNameOnPopulateAllowed =
      "Populate Button - Automatically Set Quantity 'End Names' to 'Start Names'";

    protected const string TaskSettingDescriptionIsSetQuantityEndNameOnPopulateAllowed =
      "This setting affects the behavior of the Populate Button on the Mappingspage. When this is set to True, all quantity 'End Names' will be filled in and given the same value as the 'Start Name' column. When this is set to False, all quantity 'End Names' will be left blank.";

    protected const string TaskSettingDisplayNameIsSetSourceEndNameOnPopulateAllowed =
      "Populate Button - Automatically Set Source 'End Names' to 'Start Names'";

    protected const string TaskSettingDescriptionIsSetSourceEndNameOnPopulateAllowed =
      "This setting affects the behavior of the Populate Button on the Mappingspage. When this is set to True, all source 'End Names' will be filled in and given the same value as the 'Start Name' column. When this is set to False, all source 'End Names' will be left blank.";

    protected string m_DefaultSourceType = "presumed downstream device";
    protected string m_DefaultSourceNamespace = "IONEnterprise";
    protected bool m_IsSourceTypeIDOverrideEnabled = true;
    protected bool m_ExcludeUnsuccesfullyMappedQuantitiesFromRecommendedPairs = true;
    protected bool m_IsGroupNameEnabled = false;
    protected string m_GroupName = c_DefaultGroupName;
    /// <summary>
    /// Passed to the IONEnterpriseSourceQuantityHelper constructor in ExaminePairsPriorToLoad.
    /// </summary>
    protected DuplicateSourceStrategyType m_DuplicateSourceStrategy = DuplicateSourceStrategyType.KeepOriginalNamespaceAndName;
    protected bool m_IsNullValueInsertionEnabled = false;
    protected bool m_IsRecorderAndChannelCreationEnabled = false;
    protected bool m_IsQuantityMappingEnabled = true;
    protected bool m_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = false;

    /// <summary>
    /// Returned by MaxRecordsPerInsert when Task is not group-centric; in that case
    /// IsLimitRecordsPerInsertEnabled is false, so LoadSourceQuantities never flushes mid-group.
    /// </summary>
    private const int MaxRecordsPerInsertDefaultValue = 10000;

    /// <summary>
    /// Guards both counters below so that a total and its call count change together; these are
    /// instance fields, so each instance keeps its own totals.
    /// </summary>
    private object s_TotalRecordCountLogEntryLock = new object();

    /// <summary>
    /// Total records reported to the insert calls and the number of counted insert invocations;
    /// read through the locked public properties and logged by Finish.
    /// </summary>
    private int s_TotalRecordCountForLogEntry;
    private int s_TotalStoredProcedureInvokeCount;

    #endregion

    #region Constructors

    /// <summary>
    /// Does no setup; Task, the connection providers and any log or timer delegates are assigned
    /// through properties before use.
    /// </summary>
    public PmeLoadTaskCoreLogic() {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Source of every setting below; null is allowed, and then each getter returns its own
    /// default.
    /// </summary>
    public Task Task { get; set; }

    /// <summary>
    /// Empty string when Task or its Name is null; passed to the helper as the task name.
    /// </summary>
    protected string TaskName {
      get {
        return (Task != null) ? Task.Name ?? String.Empty : String.Empty;
      }
    }

    protected string TaskLoggerRepository {
      get {
        return (Task != null) ? Task.LoggerRepository ?? String.Empty : String.Empty;
      }
    }

    /// <summary>
    /// Only a LoadTask carries this identifier; GetQuantityNameMapper compares it against a fixed
    /// mapper identifier.
    /// </summary>
    public string ExtractionMapperIdentifierTaskProperty {
      get {
        LoadTask loadTask = Task as LoadTask;
        return (loadTask != null) ? loadTask.ExtractionMapperIdentifier ?? String.Empty : String.Empty;
      }
    }

    /// <summary>
    /// Throws GeneralApplicationException when the provider is missing or returns null, so any
    /// database step fails at once instead of passing a null connection on; LoadSourceQuantities
    /// reads it at every flush.
    /// </summary>
    private IDataStoreConnectionInfo IonDataConnectionInfo {
      get {
        IDataStoreConnectionInfo connectionInfo = GetIonDataConnectionInfo();
        if (connectionInfo == null) {
          throw new Core.Data.Exceptions.GeneralApplicationException("Could not retrieve required connection information.");
        }
        return connectionInfo;
      }
    }

    private IDataStoreConnectionInfo IonNetworkConnectionInfo {
      get {
        IDataStoreConnectionInfo connectionInfo = GetIonNetworkConnectionInfo();
        if (connectionInfo == null) {
          throw new Core.Data.Exceptions.GeneralApplicationException("Could not retrieve required connection information.");
        }
        return connectionInfo;
      }
    }

    /// <summary>
    /// Unlike the two connection properties above, returns null without throwing when no provider
    /// is set; GetQuantityNameMapper stores that value as it is.
    /// </summary>
    public IDataStoreConnectionInfo ApplicationModulesDatabaseConnectionInfo {
      get {
        return GetApplicationModulesDatabaseConnectionInfo();
      }
    }

    /// <summary>
    /// Gates every statistics update and record-count debug message; with no Task these are all
    /// off.
    /// </summary>
    protected bool IsTaskInstrumentationEnabled {
      get {
        return (Task != null) ? Task.IsInstrumentationEnabled : false;
      }
    }

    /// <summary>
    /// Only group-centric tasks can enable batching; pair-centric tasks and a null Task give false.
    /// </summary>
    public bool IsLimitRecordsPerInsertEnabled {
      get {
        GroupCentricPmeLoadTaskBase task = Task as GroupCentricPmeLoadTaskBase;
        return (task != null) ? task.IsLimitRecordsPerInsertEnabled : false;
      }
    }

    public int MaxRecordsPerInsert {
      get {
        GroupCentricPmeLoadTaskBase task = Task as GroupCentricPmeLoadTaskBase;
        return (task != null) ? task.MaxRecordsPerInsert : MaxRecordsPerInsertDefaultValue;
      }
    }

    /// <summary>
    /// Each wrapper calls its delegate only if set, so every log call in this class is safe to make
    /// without a host logger.
    /// </summary>
    private void LogWarn(string message) {
      if (AddWarningLevelLogMessage != null) {
        AddWarningLevelLogMessage(message);
      }
    }

    private void LogInfo(string message) {
      if (AddInfoLevelLogMessage != null) {
        AddInfoLevelLogMessage(message);
      }
    }

    private void LogError(string message) {
      if (AddErrorLevelLogMessage != null) {
        AddErrorLevelLogMessage(message);
      }
    }

    private void LogDebug(string message) {
      if (AddDebugLevelLogMessage != null) {
        AddDebugLevelLogMessage(message);
      }
    }

    /// <summary>
    /// The delegate is copied to a local before the null check so that the call uses the same
    /// delegate that was tested, even if the property is reassigned in between.
    /// </summary>
    private IDataStoreConnectionInfo GetApplicationModulesDatabaseConnectionInfo() {
      Func<IDataStoreConnectionInfo> getApplicationModulesConnectionInfoFunction =
        GetApplicationModulesDatabaseConnectionInfoFunction;
      if (getApplicationModulesConnectionInfoFunction != null) {
        return getApplicationModulesConnectionInfoFunction();
      }
      return null;
    }

    private IDataStoreConnectionInfo GetIonDataConnectionInfo() {
      Func<IDataStoreConnectionInfo> getIonDataConnectionInfoFunction = GetIonDataConnectionInfoFunction;
      if (getIonDataConnectionInfoFunction != null) {
        return getIonDataConnectionInfoFunction();
      }
      return null;
    }

    private IDataStoreConnectionInfo GetIonNetworkConnectionInfo() {
      Func<IDataStoreConnectionInfo> getIonNetworkConnectionInfoFunction = GetIonNetworkConnectionInfoFunction;
      if (getIonNetworkConnectionInfoFunction != null) {
        return getIonNetworkConnectionInfoFunction();
      }
      return null;
    }

    /// <summary>
    /// Returns null when no timer factory is set; StopTimer then passes that null to
    /// StopTimerAction if one is set.
    /// </summary>
    private Stopwatch CreateAndStartTimer(int timerTypeId) {
      Func<int, Stopwatch> createAndStartTimerFunction = CreateAndStartTimerAction;
      if (createAndStartTimerFunction != null) {
        return createAndStartTimerFunction(timerTypeId);
      }
      return null;
    }

    private void StopTimer(Stopwatch timer) {
      Action<Stopwatch> stopTimerAction = StopTimerAction;
      if (stopTimerAction != null) {
        stopTimerAction(timer);
      }
    }

    /// <summary>
    /// Pattern shared by the settings below: a pair-centric task is checked first, then a
    /// group-centric one, and otherwise a fixed default applies (false here, so nulls are dropped
    /// without a task).
    /// </summary>
    public bool IsNullValueInsertionEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsNullValueInsertionEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsNullValueInsertionEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Defaults to true: with no task, NaN and infinite values become null instead of throwing.
    /// </summary>
    public virtual bool IsReplaceNaNAndInfiniteValuesWithNull {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsReplaceNaNAndInfiniteValuesWithNull;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsReplaceNaNAndInfiniteValuesWithNull;
        }

        return true;
      }
    }

    public virtual bool IsRecorderAndChannelCreationEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsRecorderAndChannelCreationEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsRecorderAndChannelCreationEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Null overrides are returned as empty strings, so callers never see null.
    /// </summary>
    public virtual string SourceTypeOverride {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.SourceTypeOverride ?? String.Empty;
        }
        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.SourceTypeOverride ?? String.Empty;
        }

        return String.Empty;
      }
    }

    public virtual string DefaultSourceNamespace {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.DefaultSourceNamespace ?? String.Empty;
        }
        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.DefaultSourceNamespace ?? String.Empty;
        }

        return String.Empty;
      }
    }

    /// <summary>
    /// Defaults to true, unlike quantity creation below, which defaults to false.
    /// </summary>
    public virtual bool IsSourceCreationEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsSourceCreationEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsSourceCreationEnabled;
        }

        return true;
      }
    }

    public virtual bool IsQuantityCreationEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsQuantityCreationEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsQuantityCreationEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Falls back to c_DefaultGroupName, not to an empty string, when the task value is null or
    /// there is no task.
    /// </summary>
    public virtual string GroupName {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.GroupName ?? c_DefaultGroupName;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.GroupName ?? c_DefaultGroupName;
        }

        return c_DefaultGroupName;
      }
    }

    public virtual bool IsGroupNameEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsGroupNameEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsGroupNameEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Defaults to true when Task is neither base type.
    /// </summary>
    public virtual bool IsSourceTypeOverrideEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsSourceTypeOverrideEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsSourceTypeOverrideEnabled;
        }

        return true;
      }
    }

    /// <summary>
    /// Defaults to true; GetQuantityNameMapper returns null whenever this is false.
    /// </summary>
    public virtual bool IsQuantityMappingEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsQuantityMappingEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsQuantityMappingEnabled;
        }

        return true;
      }
    }

    public virtual bool IsMapQuantitiesUsingPdmTopicEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsMapQuantitiesUsingPdmTopicEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsMapQuantitiesUsingPdmTopicEnabled;
        }

        return false;
      }
    }

    public virtual bool EnableNetworkSourceCreation {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.EnableNetworkSourceCreation;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.EnableNetworkSourceCreation;
        }

        return false;
      }
    }

    /// <summary>
    /// Defaults to true; LoadSourceQuantity then passes false as the channel's
    /// current-configuration flag, and ExaminePairsPriorToLoad passes the negation of this value to
    /// AddChannelsAndRecorders.
    /// </summary>
    public virtual bool EnableSetCurrentConfigurationFlagForNewChannels {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.EnableSetCurrentConfigurationFlagForNewChannels;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.EnableSetCurrentConfigurationFlagForNewChannels;
        }

        return true;
      }
    }

    public virtual bool IsVerboseLoggingEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsVerboseLoggingEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsVerboseLoggingEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Hidden from property grids; the value is copied to both the helper and the network options
    /// in ExaminePairsPriorToLoad.
    /// </summary>
    [Browsable(false)]
    public virtual bool IsTargetSystemPme72OrLater {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsTargetSystemPme72OrLater;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsTargetSystemPme72OrLater;
        }

        return false;
      }
    }

    public virtual bool IsSetActiveFlagOnIonNetworkSourceCreationEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsSetActiveFlagOnIonNetworkSourceCreationEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsSetActiveFlagOnIonNetworkSourceCreationEnabled;
        }

        return false;
      }
    }

    public virtual bool IsSetMeasurementQuantityTripleStorePropertyEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsSetMeasurementQuantityTripleStorePropertyEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsSetMeasurementQuantityTripleStorePropertyEnabled;
        }

        return false;
      }
    }

    public virtual bool IsSetMeasurementEngineeringNameTripleStorePropertyEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsSetMeasurementEngineeringNameTripleStorePropertyEnabled;
        }

        return false;
      }
    }

    public virtual bool IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Defaults to true when Task is neither base type.
    /// </summary>
    public virtual bool ExcludeUnsuccesfullyMappedQuantities {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.ExcludeUnsuccesfullyMappedQuantities;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.ExcludeUnsuccesfullyMappedQuantities;
        }

        return true;
      }
    }


    /// <summary>
    /// Hidden from property grids and skipped by XmlSerializer; not virtual, unlike most settings
    /// here.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public bool EnableNetworkDeviceCreation {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.EnableNetworkDeviceCreation;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.EnableNetworkDeviceCreation;
        }

        return false;
      }
    }

    /// <summary>
    /// Controls both the helper's duplicate handling (constructor argument) and the cache lookup in
    /// WriteSingleValueToDatabase.
    /// </summary>
    public virtual bool IsDuplicateCheckEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsDuplicateCheckEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsDuplicateCheckEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Defaults to true; passed as the last argument of DataLogDao.AddDatalogInfo.
    /// </summary>
    public virtual bool IsDataLogExistenceCheckEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsDataLogExistenceCheckEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsDataLogExistenceCheckEnabled;
        }

        return true;
      }
    }

    public bool IsMultiValueStoredProcedureInsertionEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsMultiValueStoredProcedureInsertionEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsMultiValueStoredProcedureInsertionEnabled;
        }

        return false;
      }
    }

    public virtual bool IsBulkTableStoredProcedureInsertionEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsBulkTableStoredProcedureInsertionEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsBulkTableStoredProcedureInsertionEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Only group-centric tasks expose this; it switches LoadSourceQuantities between LoadDataRow
    /// under BeginLoadData/EndLoadData and NewRow plus Rows.Add.
    /// </summary>
    public virtual bool IsDisableConstraintsOnLoadDataEnabled {
      get {
        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsDisableConstraintsOnLoadDataEnabled;
        }

        return false;
      }
    }

    public virtual bool IsOverwriteValuesStoredProcedureEnabled {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.IsOverwriteValuesStoredProcedureEnabled;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.IsOverwriteValuesStoredProcedureEnabled;
        }

        return false;
      }
    }

    /// <summary>
    /// Passed to AddDatalogInfo and AddNewChannel; 3600 applies when Task is neither base type.
    /// </summary>
    public int CommandTimeout {
      get {
        PairCentricPmeLoadTaskBase pairCentricTask = Task as PairCentricPmeLoadTaskBase;
        if (pairCentricTask != null) {
          return pairCentricTask.CommandTimeout;
        }

        GroupCentricPmeLoadTaskBase groupCentricTask = Task as GroupCentricPmeLoadTaskBase;
        if (groupCentricTask != null) {
          return groupCentricTask.CommandTimeout;
        }

        return 3600;
      }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Must run before loading: it builds m_sqHelper from a snapshot of the current settings, so
    /// later changes to Task do not reach the helper. The outcome is reported only through the
    /// return value, which is true only when both source and quantity examination pass.
    /// </summary>
    public bool ExaminePairsPriorToLoad(TaskData data, out string errorMessage) {

      // intstantiate the helper
      m_sqHelper = new IONEnterpriseSourceQuantityHelper(
        TaskName,
        IonDataConnectionInfo,
        IsQuantityCreationEnabled,
        IsSourceCreationEnabled,
        IsGroupNameEnabled,
        GroupName,
        c_DefaultGroupName,
        DefaultSourceNamespace,
        IsSourceTypeOverrideEnabled,
        SourceTypeOverride,
        TaskLoggerRepository,
        m_DuplicateSourceStrategy,
        IsDuplicateCheckEnabled);
      m_sqHelper.IsTargetSystemPme72OrLater = IsTargetSystemPme72OrLater;
      m_sqHelper.MeasurementCreationTripleStoreOptions = new MeasurementTripleStoreOptions(
        IsSetMeasurementQuantityTripleStorePropertyEnabled,
        IsSetMeasurementEngineeringNameTripleStorePropertyEnabled,
        IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled);

      errorMessage = string.Empty;

      // examine the pairs prior to load
      string sourceExamineErrorMessage;
      // Network database options combine the creation flags with IonNetworkConnectionInfo, which
      // throws here if no ION network connection info is available.
      IONNetworkDatabaseOptions ionNetOptions = new IONNetworkDatabaseOptions(EnableNetworkSourceCreation,
        EnableNetworkDeviceCreation,
        IsQuantityCreationEnabled,
        IonNetworkConnectionInfo);
      ionNetOptions.IsSetActiveFlagEnabled = IsSetActiveFlagOnIonNetworkSourceCreationEnabled;
      ionNetOptions.IsTargetSystemPme72OrLater = IsTargetSystemPme72OrLater;

      // Uses data.Pairs unless the data is a pair-group payload, in which case the gathered full
      // list replaces it for every later step.
      List<SQData> pairs = data.Pairs;

      List<SQData> fullPairs = null;
      if (Core.Data.TaskDataConversion.GatherPairsFromPairGroupTaskData(data, out fullPairs)) {
        pairs = fullPairs;
      }

      // Both examinations always run, even if the source one fails, because they are separate
      // statements and not a short-circuited expression.
      bool sourcesPassedExamination = m_sqHelper.ExamineSourcesPriorToLoad(pairs, ionNetOptions,
        out sourceExamineErrorMessage);

      string quantityExamineErrorMessage;
      bool quantitiesPassedExamination = m_sqHelper.ExamineQuantitiesPriorToLoad(pairs, ionNetOptions,
        out quantityExamineErrorMessage);

      // Cache the existing data for the duplicate check
      lock (s_LockForDuplicateDataCheck) {
        m_ExistingDataForDuplicateCheck = m_sqHelper.CacheExistingDataForDuplicateCheck(pairs);
      }

      // Recorders and channels are created here only for the multi-value and bulk paths;
      // LoadSourceQuantity creates them per pair only when both are off, so each configuration
      // creates them in one place.
      if (IsRecorderAndChannelCreationEnabled &&
          (IsBulkTableStoredProcedureInsertionEnabled || IsMultiValueStoredProcedureInsertionEnabled)) {
        m_sqHelper.AddChannelsAndRecorders(pairs, !EnableSetCurrentConfigurationFlagForNewChannels);
      }

      return sourcesPassedExamination && quantitiesPassedExamination;
    }

    /// <summary>
    /// Read under the same lock that UpdateLoadDataStatistics takes, so a reader never sees a
    /// half-applied update.
    /// </summary>
    public int TotalRecordCountForLogEntry {
      get {
        lock (s_TotalRecordCountLogEntryLock) {
          return s_TotalRecordCountForLogEntry;
        }
      }
    }

    public int TotalStoredProcedureInvokeCount {
      get {
        lock (s_TotalRecordCountLogEntryLock) {
          return s_TotalStoredProcedureInvokeCount;
        }
      }
    }

    /// <summary>
    /// Group path: streams every valid tuple of the group into one typed DataTable and sends it
    /// through InvokeInsertDataLog2BulkTable, in batches when limiting is on and otherwise all at
    /// once. A null group or null pair list returns without statistics. There is no duplicate
    /// check, fractional-second split or channel creation on this path.
    /// </summary>
    public void LoadSourceQuantities(SQPairsGroup pairsGroup) {
      if (pairsGroup == null || pairsGroup.Pairs == null) {
        return;
      }
      using (DataTable sourceQuantityTable = new DataTable("SourceQuantityData")) {
        sourceQuantityTable.Columns.AddRange(new DataColumn[] {
          new DataColumn(SourceColumnNameForInsertDataLog2BulkTable, typeof(int)),
          new DataColumn(QuantityColumnNameForInsertDataLog2BulkTable, typeof(short)),
          new DataColumn(TimestampUTCColumnNameForInsertDataLog2BulkTable, typeof(DateTime)),
          new DataColumn(ValueColumnNameForInsertDataLog2BulkTable, typeof(double))
        });

        // Set to true after a batch ends load mode, telling the next row to call BeginLoadData
        // again. Example with MaxRecordsPerInsert 2 and 5 rows: rows 1–2 flush (flag true); row 3
        // restarts load mode; rows 3–4 flush; row 5 restarts; the final block ends load mode and
        // flushes 1 row, so 5 are counted.
        bool isDataTableLoadTurnedOn = false;
        // BeginLoadData turns off notifications, index maintenance and constraints until
        // EndLoadData, which is called before each send.
        if (IsDisableConstraintsOnLoadDataEnabled) {
          sourceQuantityTable.BeginLoadData();
        }

        // Session count is the number of rows now in the table; log count is the number of rows
        // already handed to the insert call.
        int totalRecordCountInSession = 0;
        int totalRecordCountInLog = 0;


        // Pairs missing a source, quantity or tuple list are skipped silently here, whereas
        // LoadSourceQuantity throws for a missing source or quantity.
        foreach (SQData pair in pairsGroup.Pairs.Where(p => p != null && p.Source != null && p.Quantity != null && p.Tuples != null)) {
          int sourceID;
          // A source ResourceID that is not a valid Int32 aborts the whole group; rows still in
          // the table are not sent, and the using block disposes it.
          if (!Int32.TryParse(pair.Source.ResourceID, out sourceID)) {
            throw new ApplicationException("Error retrieving sourceID in the PME Load task.  One possible cause is that the extract task provided a non-numeric source ID, and the load task is configured to prevent source creation. ");
          }

          short quantityID;
          // Quantity IDs must fit Int16 (−32768 to 32767); for example, "40000" fails to parse and
          // throws.
          if (!Int16.TryParse(pair.Quantity.ResourceID, out quantityID)) {
            throw new ApplicationException("Error retrieving quantityID in the PME Load task.");
          }

          IEnumerable<TVTuple> tuples = pair.Tuples.Where(t => t != null);

          foreach (TVTuple tuple in tuples) {
            // Tuples with no timestamp or a non-numeric value are skipped without a log message.
            if (tuple.Timestamp == null || !tuple.IsValueNumeric) {
              continue;
            }

            double? tupleValue;
            // The value is parsed from its ToString form. A value that parses to positive infinity
            // or NaN becomes null when IsReplaceNaNAndInfiniteValuesWithNull is set and otherwise
            // throws and stops the group.
            if (tuple.Val != null && tuple.Val != DBNull.Value) {
              double val;
              if (!Double.TryParse(tuple.Val.ToString(), out val)) {
                throw new ApplicationException(String.Format(loc_QuantityIDTupleValueNotValid, tuple.Val));
              }
              bool isInvalidValue = Double.IsInfinity(val) || Double.IsNegativeInfinity(val) || Double.IsNaN(val);
              if (isInvalidValue) {
                if (IsReplaceNaNAndInfiniteValuesWithNull) {
                  tupleValue = null;
                }
                else {
                  throw new ApplicationException(loc_ExceptionMsg_InvalidTupleValue);
                }
              }
              else {
                tupleValue = val;
              }
            }
            else {
              tupleValue = null;
            }

            // If the value from the data extractor is null or DBNull.Value then we DO need to test the 'IsNullValueInsertionAllowed' configuration
            // option to determine if the value will be inserted into the output.  we don't need to do this for other insertion methods
            // because the logic in those custom code paths already account for  null/DBNull.Value, etc.
            if (tupleValue == null && !IsNullValueInsertionEnabled) {
              continue;
            }

            DateTime timestampUTC = tuple.Timestamp.TimestampUTC;

            // Both branches add a row with the same four columns and DBNull for a missing value;
            // LoadDataRow with false leaves the row in the Added state, as Rows.Add does.
            if (IsDisableConstraintsOnLoadDataEnabled) {
              if ((totalRecordCountInSession == 0) & isDataTableLoadTurnedOn) {
                sourceQuantityTable.BeginLoadData();
                isDataTableLoadTurnedOn = false;
              }
              if (tupleValue != null) {
                sourceQuantityTable.LoadDataRow(new object[] {
                sourceID, quantityID, timestampUTC, tupleValue},
                                 false);
              }
              else {
                sourceQuantityTable.LoadDataRow(new object[] {
                sourceID, quantityID, timestampUTC, DBNull.Value
                },
                                 false);
              }
            }
            else {
              DataRow dr = sourceQuantityTable.NewRow();
              dr[SourceColumnNameForInsertDataLog2BulkTable] = sourceID;
              dr[QuantityColumnNameForInsertDataLog2BulkTable] = quantityID;
              dr[TimestampUTCColumnNameForInsertDataLog2BulkTable] = timestampUTC;
              if (tupleValue != null) {
                dr[ValueColumnNameForInsertDataLog2BulkTable] = tupleValue;
              }
              else {
                dr[ValueColumnNameForInsertDataLog2BulkTable] = DBNull.Value;
              }
              sourceQuantityTable.Rows.Add(dr);
            }

            totalRecordCountInSession++;

            // Uses >= so each mid-group send carries exactly MaxRecordsPerInsert rows; Clear
            // removes the rows but keeps the columns for the next batch.
            if (IsLimitRecordsPerInsertEnabled &&
                    totalRecordCountInSession >= MaxRecordsPerInsert) {
              if (IsDisableConstraintsOnLoadDataEnabled) {
                sourceQuantityTable.EndLoadData();
                isDataTableLoadTurnedOn = true;
              }
              DataLogDao.InvokeInsertDataLog2BulkTable(IonDataConnectionInfo, sourceQuantityTable);
              totalRecordCountInLog += totalRecordCountInSession;
              totalRecordCountInSession = 0;
              sourceQuantityTable.Clear();
            }
          }
        }

        // Sends the remaining rows; when the group produced no rows, no insert call is made.
        if (totalRecordCountInSession > 0) {
          if (IsDisableConstraintsOnLoadDataEnabled) {
            sourceQuantityTable.EndLoadData();
          }
          DataLogDao.InvokeInsertDataLog2BulkTable(IonDataConnectionInfo, sourceQuantityTable);
          totalRecordCountInLog += totalRecordCountInSession;
        }

        // Counted as one stored-procedure invocation per group, however many batches were sent,
        // with the total rows of the group.
        UpdateStatsAndAddToTraceLog(totalRecordCountInLog);
      }
    }

    /// <summary>
    /// Per-pair path: a null pair throws ArgumentNullException, and a null source or quantity
    /// throws ApplicationException before the try block, so those are neither logged nor wrapped.
    /// An empty or null tuple list does no database work and at most writes an informational log
    /// line.
    /// </summary>
    public void LoadSourceQuantity(SQData pair) {

      // validate the inputs
      if (pair == null) {
        throw new ArgumentNullException("pair");
      }
      if (pair.Source == null) {
        throw new ApplicationException("The pair's source cannot be null.");
      }
      if (pair.Quantity == null) {
        throw new ApplicationException("The pair's quantity cannot be null.");
      }

      if (pair.Tuples == null || pair.Tuples.Count == 0) {
        // log to verbose if no data is available that fulfills the range/time criteria.
        if (IsVerboseLoggingEnabled) {
          string informativeMessage = string.Format(
               "No data found for Source={0}::{1} and Quantity={2}. (This is informational only, and is not likely an error.)",
               pair.Source.ResourceNamespace,
               pair.Source.ResourceName,
               pair.Quantity.ResourceName);

          LogInfo(informativeMessage);
        }
      }
      else {
        // Any failure inside (ID parsing, invalid values, database calls) is logged with the
        // source name and rethrown wrapped, with the original as the inner exception.
        try {
          DataResource source = pair.Source;
          DataResource quantity = pair.Quantity;

          int sourceID;
          if (!Int32.TryParse(source.ResourceID, out sourceID)) {
            throw new ApplicationException("Error retrieving sourceID in the ION Enterprise Load task.  One possible cause is that the extract task provided a non-numeric source ID, and the load task is configured to prevent source creation. ");
          }

          short quantityID;
          if (!Int16.TryParse(quantity.ResourceID, out quantityID)) {
            throw new ApplicationException("Error retrieving quantityID in the ION Enterprise Load task.");
          }

          #region create the recorder / channel
          // Only when neither batched insertion mode is on, because those modes created recorders
          // and channels in ExaminePairsPriorToLoad.
          if (IsRecorderAndChannelCreationEnabled &&
            !IsMultiValueStoredProcedureInsertionEnabled &&
            !IsBulkTableStoredProcedureInsertionEnabled) {

            int? channelID;
            // Creation is already known to be enabled here, so recorderID is null only if
            // AddRecorder returns null; channelID is not used, because AddChannel checks for the
            // channel itself.
            int? recorderID = CreateOrGetRecorder(sourceID, quantityID, out channelID);

            string channelName = quantity.OldResourceName;// the channel name is the old resource name
            if (recorderID.HasValue) {
              // Null leaves the flag unset for AddNewChannel; false is passed only when
              // EnableSetCurrentConfigurationFlagForNewChannels is on.
              bool? isCurrentConfigFlag = null;
              if (EnableSetCurrentConfigurationFlagForNewChannels) {
                isCurrentConfigFlag = false;
              }
              AddChannel(quantityID, channelName, quantity.ResourceName, recorderID.Value, isCurrentConfigFlag);
            }
          }
          #endregion

          #region insert the values in the data store

          // set up the temporary timestamp / value lists if needed
          List<DateTime> datalogTimestampsForMultiValueInsert = new List<DateTime>();
          List<double?> datalogValuesForMultiValueInsert = new List<double?>();

          // Unlike the group path, a null tuple throws here, and IsValueNumeric is not checked, so
          // a non-numeric value fails TryParse and throws.
          foreach (TVTuple tuple in pair.Tuples) {
            if (tuple == null) {
              throw new ApplicationException(string.Format(loc_SourceQuantityTupleNull,
                source, quantity, tuple));
            }

            double? tupleValue;
            if (tuple.Val != null && tuple.Val != DBNull.Value) {
              double val;
              if (!Double.TryParse(tuple.Val.ToString(), out val)) {
                throw new ApplicationException(String.Format(loc_QuantityIDTupleValueNotValid, tuple.Val));
              }
              bool isInvalidValue = Double.IsInfinity(val) || Double.IsNegativeInfinity(val) || Double.IsNaN(val);
              if (isInvalidValue) {
                if (IsReplaceNaNAndInfiniteValuesWithNull) {
                  tupleValue = null;
                }
                else {
                  throw new ApplicationException(loc_ExceptionMsg_InvalidTupleValue);
                }
              }
              else {
                tupleValue = val;
              }
            }
            else {
              tupleValue = null;
            }

            // If the value from the data extractor is null or DBNull.Value then we DO need to test the 'IsNullValueInsertionAllowed' configuration
            // option to determine if the value will be inserted into the output.  we don't need to do this for other insertion methods
            // because the logic in those custom code paths already account for  null/DBNull.Value, etc.
            if (tupleValue == null && !IsNullValueInsertionEnabled) {
              continue;
            }

            // The two lists stay index-aligned, one timestamp per value. In the single-row branch
            // each tuple is written at once, so a later failure leaves earlier calls already made.
            if (IsMultiValueStoredProcedureInsertionEnabled) {
              // add the values to the end of the collections
              datalogTimestampsForMultiValueInsert.Add(tuple.Timestamp.TimestampUTC);
              datalogValuesForMultiValueInsert.Add(tupleValue);
            }
            else {
              // write a single row to PME
              WriteSingleValueToDatabase(quantityID,
                                         sourceID,
                                         tuple.Timestamp,
                                         tupleValue);
            }
          }

          // if multivalue is enabled then we need to process the collection we've gathered
          if (IsMultiValueStoredProcedureInsertionEnabled) {
            // The overwrite path records no statistics and starts no timer; Finish also skips its
            // summary when overwrite is enabled.
            if (IsOverwriteValuesStoredProcedureEnabled) {
              DataLogDao.AddDatalogInfoInBulkAllowOverwrite(sourceID, quantityID,
                datalogTimestampsForMultiValueInsert, datalogValuesForMultiValueInsert, IonDataConnectionInfo);
            }
            else {
              // Statistics are updated before the insert call, so a batch is counted even if
              // AddDatalogInfoInBulk then throws.
              UpdateStatsAndAddToTraceLog(sourceID, quantityID, datalogValuesForMultiValueInsert);
              Stopwatch timerForAddDatalogInfoInBulk = CreateAndStartTimer(TimerTypeIdForAddDatalogInfoInBulk);
              DataLogDao.AddDatalogInfoInBulk(sourceID, quantityID,
                datalogTimestampsForMultiValueInsert, datalogValuesForMultiValueInsert, IonDataConnectionInfo);
              StopTimer(timerForAddDatalogInfoInBulk);
            }
          }

          #endregion
        }
        catch (Exception e) {
          StringBuilder message = new StringBuilder();
          message.Append("Problem processing the following source in the PME load task: ");
          string sourceResourceName = string.Empty;
          if (pair.Source != null) {
            sourceResourceName = pair.Source.ResourceName;
          }
          message.Append(sourceResourceName);

          LogError(string.Format("{0}{1}{2}", message, " ERROR reported: ", e.Message));

          // The wrapper's message names the source, and the inner exception keeps the original
          // error and stack trace.
          throw new Exception(message.ToString(), e);
        }
      }
    }

    /// <summary>
    /// Timer type id passed to CreateAndStartTimerAction around AddDatalogInfoInBulk.
    /// </summary>
    public const int TimerTypeIdForAddDatalogInfoInBulk = 250;

    /// <summary>
    /// Group-path statistics: logs the record count and counts one invocation, only when
    /// instrumentation is on.
    /// </summary>
    private void UpdateStatsAndAddToTraceLog(int totalRecordCount) {
      if (IsTaskInstrumentationEnabled) {
        LogDebug(string.Format("Passing {0} new records to PME's insert data API.", totalRecordCount));
        UpdateLoadDataStatistics(totalRecordCount);
      }
    }

    /// <summary>
    /// Multi-value statistics: the record count is the number of collected values (nulls included),
    /// logged together with the pair's IDs.
    /// </summary>
    private void UpdateStatsAndAddToTraceLog(int sourceID, short quantityID,
                                             List<double?> datalogValuesForMultiValueInsert) {
      if (IsTaskInstrumentationEnabled) {
        int recordCountForLogEntry = datalogValuesForMultiValueInsert.Count;
        LogDebugPairInfoAndRecordCount(sourceID, quantityID,
          recordCountForLogEntry);
        UpdateLoadDataStatistics(recordCountForLogEntry);
      }
    }

    /// <summary>
    /// Adds the records and one invocation in a single locked step, so the two totals stay
    /// consistent for readers.
    /// </summary>
    private void UpdateLoadDataStatistics(int recordCountForLogEntry) {
      lock (s_TotalRecordCountLogEntryLock) {
        s_TotalRecordCountForLogEntry += recordCountForLogEntry;
        s_TotalStoredProcedureInvokeCount++;
      }
    }

    /// <summary>
    /// Returns the existing recorder's ID when DoesRecorderExist finds one (channelID then comes
    /// from that check), adds one labelled from RecorderUtils or c_DefaultRecorderName when
    /// creation is enabled, and otherwise returns null. It uses m_sqHelper, so
    /// ExaminePairsPriorToLoad must have run.
    /// </summary>
    public virtual int? CreateOrGetRecorder(int sourceID, short quantityID, out int? channelID) {

      int? recorderID = null;
      string recorderLabel = RecorderUtils.GetRecorderLabel(quantityID) ?? c_DefaultRecorderName;

      int existingRecorderID;
      if (!m_sqHelper.DoesRecorderExist(sourceID, quantityID, out existingRecorderID, out channelID)) {
        if (IsRecorderAndChannelCreationEnabled) {
          recorderID = m_sqHelper.AddRecorder(sourceID, recorderLabel, recorderLabel);
        }
      }
      else {
        recorderID = existingRecorderID;
      }

      return recorderID;
    }

    /// <summary>
    /// Both list methods throw through IonDataConnectionInfo when no ION data connection info is
    /// available.
    /// </summary>
    public List<DataResource> GetSources() {
      return SourceAndQuantityListProvider.GetDistinctSources(IonDataConnectionInfo);
    }

    public List<DataResource> GetQuantities() {
      return SourceAndQuantityListProvider.GetDistinctQuantities(IonDataConnectionInfo);
    }

    /// <summary>
    /// Logs the totals only when instrumentation is on and a batched mode without overwrite is set;
    /// the counters are kept either way, but are only written out here.
    /// </summary>
    public void Finish() {
      // write overall task statistics to TRACE log . 
      if (IsTaskInstrumentationEnabled &&
          (IsMultiValueStoredProcedureInsertionEnabled || IsBulkTableStoredProcedureInsertionEnabled) && !IsOverwriteValuesStoredProcedureEnabled) {
        string message = string.Format(CultureInfo.InvariantCulture,
                                       LoadTaskResources.LoadDataStatisticsFormatString,
                                       TotalStoredProcedureInvokeCount,
                                       TotalRecordCountForLogEntry);
        LogDebug(message);
      }
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Splits the time into a whole-second timestamp plus a separate fraction. The fraction is read
    /// before GetDateTimeNoMilliseconds replaces the times, so it comes from the unmodified value,
    /// and the duplicate key and the stored row both use the trimmed time.
    /// </summary>
    protected virtual void WriteSingleValueToDatabase(short quantityID,
                                                      int sourceID,
                                                      Timestamp timestamp,
                                                      double? value) {

      double fractionOfASecond = Utilities.GetFractionalSecondsFromDateTime(timestamp.TimestampUTC);

      timestamp.TimestampUTC = Utilities.GetDateTimeNoMilliseconds(timestamp.TimestampUTC);
      timestamp.TimestampSourceLocal = Utilities.GetDateTimeNoMilliseconds(timestamp.TimestampSourceLocal);

      bool addValue = true;

      // Only check the database for duplicate data if needed.
      if (IsDuplicateCheckEnabled) {
        var sqPairKey = IONEnterpriseSourceQuantityHelper.GetSQPairKeyForExtractionMetadata(sourceID, (int)quantityID);
        var dataRowKey = IONEnterpriseSourceQuantityHelper.GetDataRowKeyForDuplicateCheck(sourceID, (int)quantityID, timestamp.TimestampUTC, fractionOfASecond);

        lock (s_LockForDuplicateDataCheck) {
          if (m_ExistingDataForDuplicateCheck != null && m_ExistingDataForDuplicateCheck.ContainsKey(sqPairKey) && m_ExistingDataForDuplicateCheck[sqPairKey] != null) {
            // Now check that the SQ pair has any data, and if it does, then search that data to find FractionOfASecond and TimeStampUTC. If it does exist, then do not add the data.
            if (m_ExistingDataForDuplicateCheck[sqPairKey].ContainsKey(dataRowKey)) {
              LogWarn(GetDuplicateDataRecordMessage(sourceID, quantityID, timestamp.TimestampUTC, fractionOfASecond, value));
              addValue = false;
            }
          }
        }
      }

      if (addValue) {
        // Receives the trimmed UTC and source-local times, the fraction, a constant true, the
        // timeout and the existence-check setting.
        DataLogDao.AddDatalogInfo(sourceID,
                              quantityID,
                              timestamp.TimestampUTC,
                              timestamp.TimestampSourceLocal,
                              true,
                              fractionOfASecond,
                              value,
                              IonDataConnectionInfo,
                              CommandTimeout,
                              IsDataLogExistenceCheckEnabled);
      }
    }

    /// <summary>
    /// Static, so it serializes cache rebuilds and lookups across all instances, not just within
    /// one.
    /// </summary>
    private static object s_LockForDuplicateDataCheck = new object();

    /// <summary>
    /// A null value is printed as "null"; the non-null value and the fraction are formatted with
    /// the current culture.
    /// </summary>
    private static string GetDuplicateDataRecordMessage(int sourceID, short quantityID, DateTime timestampUtc, double fractionalSeconds, double? val) {
      string valueText = val != null ? val.Value.ToString() : "null";
      string duplicateDatalogRecordMessage = string.Format(loc_DuplicateDataRecord_MessageFormat,
        loc_DuplicateDataRecord_FieldsSubstring, sourceID, quantityID, Utilities.GetISO8601Timestamp(timestampUtc, 3), fractionalSeconds, valueText);
      return duplicateDatalogRecordMessage;
    }

    /// <summary>
    /// Adds a channel only when none exists for this recorder and quantity; an existing channel is
    /// left unchanged, and a failed add throws ApplicationException. The new channelID is not
    /// returned.
    /// </summary>
    protected virtual void AddChannel(short quantityID, string name,
      string quantityName, int recorderID, bool? valueOfIsCurrentConfigurationFlag) {

      IDataStoreConnectionInfo connectionInfo = IonDataConnectionInfo;

      int channelID = 0;
      if (!DataLogDao.DoesChannelExist(connectionInfo, recorderID, quantityID)) {
        if (!DataLogDao.AddNewChannel(recorderID, name, quantityID, quantityName,
          connectionInfo, CommandTimeout, valueOfIsCurrentConfigurationFlag, out channelID)) {
          string message = string.Format("Could not add a new channel under recorder [ID={0}] to the {1} database.", recorderID, c_IONData_DatabaseName);
          throw new ApplicationException(message);
        }
      }
    }

    /// <summary>
    /// Uses the invariant culture so the logged numbers do not depend on machine locale.
    /// </summary>
    private void LogDebugPairInfoAndRecordCount(int sourceID, short quantityID, int recordCountForLogEntry) {
      string message = string.Format(CultureInfo.InvariantCulture,
                                     LoadTaskResources.InsertDataSummaryLogMessageFormat, sourceID, quantityID, recordCountForLogEntry);
      LogDebug(message);
    }
    #endregion

    #region Mapping Getters
    /// <summary>
    /// The extract task name is ignored here; the mapper depends only on the group settings, and
    /// overrides may use the name.
    /// </summary>
    public virtual ISourceNameMapper GetSourceNameMapper(string extractTaskName) {
      return new GenericIonEnterpriseSourceNameMapper(GroupName, IsGroupNameEnabled);
    }

    /// <summary>
    /// Returns null when quantity mapping is off or no case matches, so callers must handle a null
    /// mapper. The three fixed extract task names take precedence; otherwise the PDM topic mapper
    /// is chosen by the mapper identifier or the PDM topic setting and is given the
    /// ApplicationModules connection, which may be null.
    /// </summary>
    public virtual IQuantityNameMapper GetQuantityNameMapper(string extractTaskName) {
      IQuantityNameMapper quantityMapper = null;

      if (IsQuantityMappingEnabled && (extractTaskName == "SMS AR Data Extractor" ||
        extractTaskName == "SMS Non-AR Data Extractor" ||
        extractTaskName == "SMS AR Archived Data File Extract Task")) {
        quantityMapper = new SmsIonEnterpriseQuantityNameMapper();
      }
      else if (IsQuantityMappingEnabled && (ExtractionMapperIdentifierTaskProperty == "PDM Topic Info As Quantity Mapping Input Task"
        || IsMapQuantitiesUsingPdmTopicEnabled)) {
        PdmTopicToQuantityNameMapper mapper = new PdmTopicToQuantityNameMapper();
        mapper.ConnectionInfoByName.Add("ApplicationModules", ApplicationModulesDatabaseConnectionInfo);
        quantityMapper = mapper;
      }

      return quantityMapper;
    }

    #endregion
  }
}
