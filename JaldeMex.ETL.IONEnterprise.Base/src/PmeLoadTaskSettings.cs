/*
 * Holds the fixed text and default values for a load task's settings. This includes category
 * headings, paired display names and descriptions, message format strings with numbered
 * placeholders, default names and default connection strings. Every member is a public const
 * string, so the class has no state and is read by member name without an instance. Several
 * display names and descriptions are built by joining other constants in the class. Changing a
 * shared piece such as PopulateButtonName therefore changes every text built from it.
 */
namespace JaldeMex.ETL.IONEnterprise.Base
{
    public class PmeLoadTaskSettings
    {
        /// <summary>
        /// Category heading strings, kept apart from the per-setting names and descriptions that
        /// follow.
        /// </summary>
        public const string loc_TaskSettingCategory_Database = "Database Settings";
        public const string loc_TaskSettingCategory_SourceAndQuantityCreationSettings = "Source And Quantity Creation Settings";
        public const string loc_TaskSettingCategory_RecommendedSQPairsSettings = "Recommended Source-Quantity Pairs Settings";
        public const string loc_TaskSettingCategory_GroupNameSettings = "Group Name Settings";
        public const string loc_TaskSettingCategory_SourceNamespaceSettings = "Source Namespace Settings";
        public const string loc_TaskSettingCategory_SourceTypeSettings = "Source Type Settings";
        public const string loc_TaskSettingCategory_LoadOptions = "Load Options";
        public const string loc_TaskSettingCategory_OverwriteValues = "Overwrite Values";

        /// <summary>
        /// Setting texts come in pairs, one description and one display name per setting. The
        /// suffix style varies between pairs (Desc/DisplayName, loc_Desc_/loc_Name_), so match a
        /// pair by the middle of its name.
        /// </summary>
        public const string loc_QueryConnectionStringDesc = "Enter the connection string to the ION_Data database into which the data should be loaded.";
        public const string loc_QueryConnectionStringDisplayName = "ION Data Database Connection String";

        public const string loc_Desc_NetworkConnectionString = "Enter the connection string to the ION_Network database into which source information should be loaded.";
        public const string loc_Name_NetworkConnectionString = "ION Network Database Connection String";

        /// <summary>
        /// More category headings, for end-name mapping, recorders and channels, and null values.
        /// </summary>
        public const string loc_TaskSettingCategory_SourceAndQuantityEndNameOptions = "Mapping Options - Source and Quantity End Names";
        public const string loc_TaskSettingCategory_RecordersAndChannels = "Recorders and Channels";
        public const string loc_TaskSettingCategory_NullValues = "Null Values";

        public const string loc_Desc_IsNullValueInsertionEnabled = "If this setting is disabled, the task will ignore any incoming null values.  If its enabled, all incoming null values will be inserted to the database.";
        public const string loc_Name_IsNullValueInsertionEnabled = "Allow Null Values";

        public const string loc_Desc_IsRecorderAndChannelCreationEnabled = "If this setting is disabled, ETL will not create any recorders and channels while inserting data. If you have enabled source creation, you should enable this setting as well so you can view the imported data in Vista.  If you are loading data against sources and quantities that already exist in the ION_Data database, you should disable this setting.";
        public const string loc_Name_IsRecorderAndChannelCreationEnabled = "Enable Recorder and Channel Creation";

        public const string loc_IsQuantityRemappingEnabledDesc = "Enabling this field allows the Recommend Pairs feature to fill in the quantity end names for you.  If this field is disabled, quantity end names will be the same as start names for recommended pairs.";
        public const string loc_IsQuantityRemappingEnabledDisplayName = "Enable End Name Lookup for Recommended Quantity Mappings";

        public const string loc_Desc_IsQuantityExclusionFromRecPairsEnabled = "If this setting is enabled, the recommend pairs feature will exclude quantities that do not have a known mapping between the extract data store and Power Monitoring Expert. If this setting is disabled, no pairs will be excluded based on this criteria, and the mapping end name will be set to the start name.";
        public const string loc_Name_IsQuantityExclusionFromRecPairsEnabled = "Limit Recommended Pairs to Known Quantities";

        /// <summary>
        /// Source creation in ION_Network (this pair) and source creation in ION_Data
        /// (loc_IsSourceCreationEnabled*) are separate settings with separate texts.
        /// </summary>
        public const string loc_Name_EnableNetworkSourceCreation = "Enable Source Creation in ION_Network";
        public const string loc_Desc_EnableNetworkSourceCreation = "Enables/Disables creating sources in the ION_Network database.";
        public const string loc_Desc_EnableSetCurrentConfigurationFlagForChannels = "Set this to True when dealing with Power Monitoring Expert (or any product in the Power Monitoring Expert line since ION Enterprise 6.0 SP1) so that all new channels are marked as non-current.  This allows Power Monitoring Expert to make the decision on whether or not to mark the channel as the 'current configuration'.";
        public const string loc_Name_EnableSetCurrentConfigurationFlagForChannels = "Set the IsCurrentConfiguration Flag to False for New Channels";
        public const string loc_Name_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = "Set Active Flag for All New Sources";
        public const string loc_Desc_IsSetActiveFlagOnIonNetworkSourceCreationEnabled = "Set this to True when dealing with PME 7.2 or later. This causes all new sources to be marked as 'active'.";

        public const string loc_Name_IsSetMeasurementQuantityTripleStorePropertyEnabled = "Set Measurement's Quantity (energy, current, voltage, count, unknown, etc)";
        public const string loc_Desc_IsSetMeasurementQuantityTripleStorePropertyEnabled = "Enables/Disables setting the 'Quantity' of new measurements to 'unknown'";

        public const string loc_Name_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = "Set Measurement Engineering Name";
        public const string loc_Desc_IsSetMeasurementEngineeringNameTripleStorePropertyEnabled = "Enables/Disables setting the 'Engineering Name' of new measurements.";

        public const string loc_Name_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = "Set Measurement Descriptive Name";
        public const string loc_Desc_IsSetMeasurementDescriptiveNameTripleStorePropertyEnabled = "Enables/Disables setting the 'Descriptive Name' of new measurements.";

        /// <summary>
        /// This pair is for ION_Data, unlike the ION_Network pair above; a change to one does not
        /// carry over to the other.
        /// </summary>
        public const string loc_IsSourceCreationEnabledDesc = "Enables/Disables creating sources if they are not already in the ION_Data Database.";
        public const string loc_IsSourceCreationEnabledDisplayName = "Enable Source Creation in ION_Data";

        public const string loc_IsQuantityCreationEnabledDesc = "Enables/Disables creating quantities if they are not already in the ION_Data Database.";
        public const string loc_IsQuantityCreationEnabledDisplayName = "Enable Quantity Creation";

        public const string loc_Desc_DuplicateSourceNameStrategy = "This determines how duplicate sources will be mapped into Power Monitoring Expert.";
        public const string loc_Name_DuplicateSourceNameStrategy = "Duplicate Source Handling";

        /// <summary>
        /// The middles of this pair differ: loc_Desc_DefaultResourceNamespace goes with
        /// loc_Name_DefaultSourceNamespace.
        /// </summary>
        public const string loc_Desc_DefaultResourceNamespace = "Default namespace given to all sources that do not have a namespace or are created during this Load Task.";
        public const string loc_Name_DefaultSourceNamespace = "Source Namespace Override";

        public const string loc_Desc_EnableGroupName = "If this task setting is enabled, the task will add the 'Group Name' prefix to all sources that do not already have one. This is done to align with the traditional naming convention of 'GroupName.MeterName'.";
        public const string loc_Name_EnableGroupName = "Add the 'Group Name' Prefix to Sources if Needed";

        /// <summary>
        /// The example here uses the same 'ImportedGroup' text as c_DefaultGroupName below, so the
        /// help text falls out of step if only one of them changes.
        /// </summary>
        public const string loc_Desc_GroupName = "When this feature is enabled, the task will add this Group Name prefix to all sources that do not already have one.  Ex: A source from the extract task called Meter1 would be renamed ImportedGroup.Meter1 before being created in Power Monitoring Expert.  Enable this feature if you want all sources created by this task to have a grouping prefix.  This can be useful when you are auto-discovering sources, but is not needed in most cases.";
        public const string loc_Name_GroupName = "Group Name";

        public const string loc_Desc_EnableSourceTypeOverride = "Enables/Disables the use of the 'Source Type Override' value when creating sources.";
        public const string loc_Name_EnableSourceTypeOverride = "Override Source Type";

        public const string loc_Desc_DefaultSourceTypeOverride = "The source type to use when creating sources.";
        public const string loc_Name_DefaultSourceTypeOverride = "Source Type Override";

        /// <summary>
        /// Format string with six placeholders. {0} takes the list of matching fields, and {1} to
        /// {5} take source ID, quantity ID, UTC timestamp, fraction of a second and the ignored
        /// value, in that order. Passing string.Format fewer than six arguments throws
        /// FormatException.
        /// </summary>
        public const string loc_DuplicateDataRecord_MessageFormat = "Did not insert the following record because a record already exists with matching {0}. Details: SourceID={1}, QuantityID={2}, TimestampUTC={3}, FractionOfASecond={4}, New Value that was ignored={5}.";
        /// <summary>
        /// Names the same four fields that {1} to {4} above report. Placed in {0}, it gives
        /// "...already exists with matching SourceID, QuantityID, TimestampUTC, and
        /// FractionOfASecond. Details: ...".
        /// </summary>
        public const string loc_DuplicateDataRecord_FieldsSubstring = "SourceID, QuantityID, TimestampUTC, and FractionOfASecond";

        // Topic Database Setting
        public const string c_loc_TopicDatabaseConnectionStringDescription = "A database connection string for PME topic lookups.";
        /// <summary>
        /// The default value matching this setting is c_DefaultConnectionString_ApplicationModules
        /// below.
        /// </summary>
        public const string c_loc_TopicDatabaseConnectionStringDisplayName = "ApplicationModules Database Connection String";

        // Constants
        public const string c_DefaultGroupName = "ImportedGroup";
        /// <summary>
        /// Default names as plain literals, with no separators or formatting applied.
        /// </summary>
        public const string c_DefaultRecorderName = "ETL Recorder";
        public const string c_DefaultResourceNamespace = "IONEnterprise";

        /// <summary>
        /// The ION_Data default connection string below repeats this name in its database= part, so
        /// the two must change together.
        /// </summary>
        public const string c_IONData_DatabaseName = "ION_Data";
        /// <summary>
        /// Three defaults that all point at the named instance ION on the local SQL Server and
        /// differ only in database=. Trusted_Connection=true selects Windows integrated
        /// authentication, so no user name or password is embedded.
        /// </summary>
        public const string c_DefaultConnectionString_IONData = @"server=localhost\ION;database=ION_Data;Trusted_Connection=true;";
        public const string c_DefaultConnectionString_IONNetwork = @"server=localhost\ION;database=ION_Network;Trusted_Connection=true;";
        public const string c_DefaultConnectionString_ApplicationModules = @"server=localhost\ION;database=ApplicationModules;Trusted_Connection=true;";

        // Exception Messages
        public const string loc_QuantityIDTupleValueNotValid = "The tuple value of {0} could not be converted into a double data type.";
        /// <summary>
        /// Takes three arguments, in the order source, quantity, tuple.
        /// </summary>
        public const string loc_SourceQuantityTupleNull = "One (or more) of Source: {0} Quantity: {1} Tuple: {2} , was null.";
        /// <summary>
        /// Has no placeholders, so it can be passed as an exception message unchanged.
        /// </summary>
        public const string loc_ExceptionMsg_InvalidTupleValue = "Invalid value detected in load task. Value cannot be Infinity or NaN.";

        public const string loc_Default_IONE_TaskDescription = "Task to load source quantity data into an ION Enterprise historical database";

        /// <summary>
        /// The paired description gives the timeout unit as seconds.
        /// </summary>
        public const string loc_CommandTimeoutDisplayName = "SQL Command Timeout";
        public const string loc_CommandTimeoutDesc = "The wait time in seconds before stopping the attempt to execute a SQL command and generating an error";

        /// <summary>
        /// Building blocks for the composed texts below. Source and Quantity are lower case for use
        /// inside sentences, while the display names write "Source" and "Quantity" as capitalised
        /// literals instead.
        /// </summary>
        public const string EndNames = "End Names";
        public const string MappingsTabName = "Mappings";
        public const string PopulateButtonName = "Populate Button";
        public const string StartNameColumn = "Start Name";
        public const string Source = "source";
        public const string Quantity = "quantity";

        /// <summary>
        /// Joining only constants keeps the result a const, so it can still be used where a
        /// constant is required, such as an attribute argument. It evaluates to "Populate Button -
        /// Automatically Set Quantity 'End Names' to 'Start Names'".
        /// </summary>
        public const string TaskSettingDisplayNameIsSetQuantityEndNameOnPopulateAllowed = PopulateButtonName + " - Automatically Set " + "Quantity" + " '" + EndNames + "' to '" + StartNameColumn + "s'";
        /// <summary>
        /// Uses the same template as the source description below and differs only in using
        /// Quantity instead of Source; edit both to keep them matching.
        /// </summary>
        public const string TaskSettingDescriptionIsSetQuantityEndNameOnPopulateAllowed = "This setting affects the behavior of the " + PopulateButtonName + " on the " + MappingsTabName + "page. When this is set to True, all " + Quantity + " '" + EndNames + "' will be filled in and given the same value as the '" + StartNameColumn + "' column. When this is set to False, all " + Quantity + " '" + EndNames + "' will be left blank.";

        /// <summary>
        /// Evaluates to "Populate Button - Automatically Set Source 'End Names' to 'Start Names'";
        /// the capitalised word is a literal, not the lower-case Source constant.
        /// </summary>
        public const string TaskSettingDisplayNameIsSetSourceEndNameOnPopulateAllowed = PopulateButtonName + " - Automatically Set " + "Source" + " '" + EndNames + "' to '" + StartNameColumn + "s'";
        public const string TaskSettingDescriptionIsSetSourceEndNameOnPopulateAllowed = "This setting affects the behavior of the " + PopulateButtonName + " on the " + MappingsTabName + "page. When this is set to True, all " + Source + " '" + EndNames + "' will be filled in and given the same value as the '" + StartNameColumn + "' column. When this is set to False, all " + Source + " '" + EndNames + "' will be left blank.";

        public const string SqlCredentialItemPlaceholderValue = "_h&Y8@+&!&";
    }
}
