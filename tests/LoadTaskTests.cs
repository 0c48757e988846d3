/*
 * Covers the PME and ION Enterprise load tasks. Five task types are driven through dynamic with
 * the same property names, and each must keep its settings and credentials through the job file,
 * split connection string settings into separate server, catalog, authentication, user and
 * credential properties, and start from the shared defaults in PmeLoadTaskSettings. Further tests
 * check that the core load logic logs a database failure with the source name, how
 * PositionCounterValue parses and compares, and how the source helper makes names unique and
 * matches by ETL key over an in-memory DataSet. The rest check the source name, device type and
 * quantity name mappers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;
using JaldeMex.ETL.IONEnterprise.Base;
using JaldeMex.ETL.IONEnterprise.Common;
using JaldeMex.ETL.IONEnterprise.Common.NameMappers;
using JaldeMex.ETL.IONEnterprise.Load;
using JaldeMex.ETL.PowerMonitoringExpert.Load;
using ValreNex.Tactical.Common.DataUtilities;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class LoadTaskTests
    {
        /// <summary>
        /// The value a connection string setting shows in place of a real password; tests only
        /// compare against it.
        /// </summary>
        private const string Placeholder = PmeLoadTaskSettings.SqlCredentialItemPlaceholderValue;

        /// <summary>
        /// Each yield is one theory case holding a single task type. Every type listed must expose
        /// all properties the dynamic tests set and read.
        /// </summary>
        public static IEnumerable<object[]> LoadTaskTypes()
        {
            yield return new object[] { typeof(IONEnterpriseLoadTaskV2) };
            yield return new object[] { typeof(IONEnterpriseLoadTaskV2ManualConfig) };
            yield return new object[] { typeof(StruxureWarePowerMonitoringLoadTask) };
            yield return new object[] { typeof(PowerMonitoringExpertLoadTask) };
            yield return new object[] { typeof(PairGroupPowerMonitoringExpertLoadTask) };
        }

        /// <summary>
        /// Secret wraps plain text in a SecureString item and Plain converts it back, so
        /// credentials can be compared as strings.
        /// </summary>
        private static SingleConfigurationItem Secret(string text) => new SingleConfigurationItem(CryptoUtilities.ToSecureString(text));

        private static string Plain(SingleConfigurationItem item) => CryptoUtilities.ConvertSecureStringToString(item.ConfigurationItemValue);

        [Theory]
        [MemberData(nameof(LoadTaskTypes))]
        public void LoadTaskKeepsItsSettingsAndCredentialsThroughTheJobFile(Type taskType)
        {
            // dynamic lets one test body set the same properties on all five types; a type lacking
            // one of them fails at run time instead of at compile time.
            dynamic task = Activator.CreateInstance(taskType);
            task.IonDataSqlServer = "dbhost\\PME";
            task.IonDataInitialCatalog = "ION_Data_Test";
            task.IonDataAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
            task.IonDataSqlUserName = "etl";
            task.IonDataCredentialItem = Secret("data-secret");
            task.IonNetworkSqlServer = "nethost";
            task.IonNetworkInitialCatalog = "ION_Network_Test";
            task.IonNetworkAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
            task.IonNetworkSqlUserName = "net";
            task.IonNetworkCredentialItem = Secret("network-secret");
            task.ApplicationModulesSqlServer = "apphost";
            task.ApplicationModulesInitialCatalog = "AppMods";
            task.ApplicationModulesAuthenticationMode = SqlServerAuthenticationMode.SqlServer;
            task.ApplicationModulesSqlUserName = "apps";
            task.ApplicationModulesCredentialItem = Secret("apps-secret");
            task.CommandTimeout = 120;
            task.GroupName = "Plant7";
            task.IsGroupNameEnabled = true;
            task.DefaultSourceNamespace = "NS7";
            task.SourceTypeOverride = "meter";
            task.IsNullValueInsertionEnabled = true;
            task.IsRecorderAndChannelCreationEnabled = true;
            task.IsQuantityCreationEnabled = true;
            // Source creation is the one flag left false while the others are true, so a flag that
            // loses or inverts its value in the round trip is caught.
            task.IsSourceCreationEnabled = false;

            var job = new Job { Name = "pme-" + taskType.Name };
            job.Tasks.Add((Task)task);
            string file = Path.Combine(Path.GetTempPath(), "JOB_" + taskType.Name + ".xml");
            Job.SaveJob(file, job);
            string saved = File.ReadAllText(file);
            // All three credential values contain the word "secret", so this fails if any of them
            // is written to the job file as plain text.
            Assert.DoesNotContain("secret", saved);

            dynamic loaded = Assert.Single(Job.LoadJob(file).Tasks);
            Assert.IsType(taskType, loaded);
            Assert.Equal("dbhost\\PME", (string)loaded.IonDataSqlServer);
            Assert.Equal("ION_Data_Test", (string)loaded.IonDataInitialCatalog);
            Assert.Equal(SqlServerAuthenticationMode.SqlServer, (SqlServerAuthenticationMode)loaded.IonDataAuthenticationMode);
            Assert.Equal("etl", (string)loaded.IonDataSqlUserName);
            // Credentials are read back as the same plain text after loading, even though the file
            // itself does not contain them in clear.
            Assert.Equal("data-secret", Plain(loaded.IonDataCredentialItem));
            Assert.Equal("nethost", (string)loaded.IonNetworkSqlServer);
            Assert.Equal("ION_Network_Test", (string)loaded.IonNetworkInitialCatalog);
            Assert.Equal("net", (string)loaded.IonNetworkSqlUserName);
            Assert.Equal("network-secret", Plain(loaded.IonNetworkCredentialItem));
            Assert.Equal("apphost", (string)loaded.ApplicationModulesSqlServer);
            Assert.Equal("AppMods", (string)loaded.ApplicationModulesInitialCatalog);
            Assert.Equal(SqlServerAuthenticationMode.SqlServer, (SqlServerAuthenticationMode)loaded.ApplicationModulesAuthenticationMode);
            Assert.Equal("apps", (string)loaded.ApplicationModulesSqlUserName);
            Assert.Equal("apps-secret", Plain(loaded.ApplicationModulesCredentialItem));
            Assert.Equal(120, (int)loaded.CommandTimeout);
            Assert.Equal("Plant7", (string)loaded.GroupName);
            Assert.True((bool)loaded.IsGroupNameEnabled);
            Assert.Equal("NS7", (string)loaded.DefaultSourceNamespace);
            Assert.Equal("meter", (string)loaded.SourceTypeOverride);
            Assert.True((bool)loaded.IsNullValueInsertionEnabled);
            Assert.True((bool)loaded.IsRecorderAndChannelCreationEnabled);
            Assert.True((bool)loaded.IsQuantityCreationEnabled);
            Assert.False((bool)loaded.IsSourceCreationEnabled);
        }

        [Theory]
        [MemberData(nameof(LoadTaskTypes))]
        public void ConnectionStringsSplitIntoSettingsAndCarryOnlyThePasswordPlaceholder(Type taskType)
        {
            dynamic task = Activator.CreateInstance(taskType);
            task.IonDataCredentialItem = Secret("kept");
            // A setting whose password is the placeholder fills in server, authentication mode and
            // user. The credential already set is kept, since the placeholder carries no new
            // password.
            task.IONDataDatabaseConnectionStringTaskSetting = "Data Source=db1;Initial Catalog=ION_Data;User ID=etl;Password=" + Placeholder;
            Assert.Equal("db1", (string)task.IonDataSqlServer);
            Assert.Equal(SqlServerAuthenticationMode.SqlServer, (SqlServerAuthenticationMode)task.IonDataAuthenticationMode);
            Assert.Equal("etl", (string)task.IonDataSqlUserName);
            Assert.Equal("kept", Plain(task.IonDataCredentialItem));

            // A real password in the setting replaces the stored credential. Reading the setting
            // back shows only the placeholder, while the connection info fetched by the "ION_Data"
            // key carries the real password.
            task.IONDataDatabaseConnectionStringTaskSetting = "Data Source=db1;Initial Catalog=ION_Data;User ID=etl;Password=new";
            var built = new SqlConnectionStringBuilder((string)task.IONDataDatabaseConnectionStringTaskSetting);
            Assert.Equal(Placeholder, built.Password);
            Assert.False(built.IntegratedSecurity);
            IDataStoreConnectionInfo info = ((ICategorizedConnectionInformationProvider)task).GetConnectionStringByKey("ION_Data");
            Assert.Equal("etl", info.Credentials.UserId);
            Assert.Equal("new", CryptoUtilities.ConvertSecureStringToString(info.Credentials.Password));

            // A trusted connection switches the mode to Windows and clears user name and
            // credential to empty strings, and the rebuilt setting uses integrated security.
            task.IONDataDatabaseConnectionStringTaskSetting = "Server=db2;Database=ION_Data;Trusted_Connection=true";
            Assert.Equal(SqlServerAuthenticationMode.Windows, (SqlServerAuthenticationMode)task.IonDataAuthenticationMode);
            Assert.Equal(string.Empty, (string)task.IonDataSqlUserName);
            Assert.Equal(string.Empty, Plain(task.IonDataCredentialItem));
            Assert.True(new SqlConnectionStringBuilder((string)task.IONDataDatabaseConnectionStringTaskSetting).IntegratedSecurity);

            // Text that is not a connection string leaves the network settings at the server and
            // catalog of the default network connection string.
            task.IONNetworkDatabaseConnectionStringTaskSetting = "not a connection string";
            var fallback = new SqlConnectionStringBuilder(PmeLoadTaskSettings.c_DefaultConnectionString_IONNetwork);
            Assert.Equal(fallback.DataSource, (string)task.IonNetworkSqlServer);
            Assert.Equal(fallback.InitialCatalog, (string)task.IonNetworkInitialCatalog);

            // The application modules setting follows the same rule: the password goes into the
            // credential item and the setting shows the placeholder.
            task.ApplicationModulesDatabaseConnectionString = "Data Source=apps;Initial Catalog=ApplicationModules;User ID=a;Password=p";
            Assert.Equal("apps", (string)task.ApplicationModulesSqlServer);
            Assert.Equal(SqlServerAuthenticationMode.SqlServer, (SqlServerAuthenticationMode)task.ApplicationModulesAuthenticationMode);
            Assert.Equal("p", Plain(task.ApplicationModulesCredentialItem));
            Assert.Equal(Placeholder, new SqlConnectionStringBuilder((string)task.ApplicationModulesDatabaseConnectionString).Password);
            // With PDM topic mapping enabled, the quantity mapper carries the application modules
            // connection, and it holds the password taken from the setting above.
            task.IsMapQuantitiesUsingPdmTopicEnabled = true;
            IDataStoreConnectionInfo topics = ((IConnectionInfoByName)task.GetQuantityNameMapper("any"))
                .ConnectionInfoByName[CommonConnectionKeys.PmeApplicationModulesDatabaseConnectionString];
            Assert.Equal("p", CryptoUtilities.ConvertSecureStringToString(topics.Credentials.Password));
        }

        [Theory]
        [MemberData(nameof(LoadTaskTypes))]
        public void NewTasksStartFromTheSharedSettingDefaults(Type taskType)
        {
            dynamic task = Activator.CreateInstance(taskType);
            // A new task's ION data setting has the default server and catalog and uses integrated
            // security.
            var ionData = new SqlConnectionStringBuilder((string)task.IONDataDatabaseConnectionStringTaskSetting);
            var expected = new SqlConnectionStringBuilder(PmeLoadTaskSettings.c_DefaultConnectionString_IONData);
            Assert.Equal(expected.DataSource, ionData.DataSource);
            Assert.Equal(expected.InitialCatalog, ionData.InitialCatalog);
            Assert.True(ionData.IntegratedSecurity);
            Assert.Equal(PmeLoadTaskSettings.c_DefaultGroupName, (string)task.GroupName);
            Assert.Equal(PmeLoadTaskSettings.c_DefaultResourceNamespace, (string)task.DefaultSourceNamespace);
            // The display name is read through TypeDescriptor, as a property grid would read it,
            // and must equal the shared settings constant.
            PropertyDescriptor populate = TypeDescriptor.GetProperties(taskType)["IsSetQuantityEndNameOnPopulateAllowed"];
            Assert.Equal(PmeLoadTaskSettings.TaskSettingDisplayNameIsSetQuantityEndNameOnPopulateAllowed, populate.DisplayName);
        }

        [Fact]
        public void LoadingAPairFailsAtTheDatabaseAndIsLoggedWithItsSource()
        {
            // Hosts under the reserved .invalid domain never resolve, so the connection to the
            // database is certain to fail.
            var task = new PowerMonitoringExpertLoadTask { IonDataSqlServer = "nohost.invalid\\ION", IonDataInitialCatalog = "ION_Data" };
            var errors = new List<string>();
            var logic = new PmeLoadTaskCoreLogic
            {
                Task = task,
                GetIonDataConnectionInfoFunction = () => task.GetConnectionStringByKey("ION_Data"),
                AddErrorLevelLogMessage = errors.Add,
            };
            var pair = new SQData(new DataResource("Meter1", "NS", "12", string.Empty), new DataResource("kWh", string.Empty, "7", string.Empty));
            pair.Tuples.Add(new TVTuple(new Timestamp(new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc), false), 1.5));

            // The failure is rethrown with the SQL client error as the inner exception, and
            // exactly one error message is logged, naming the source.
            Exception failure = Assert.ThrowsAny<Exception>(() => logic.LoadSourceQuantity(pair));

            Assert.Contains("SQL Server", failure.InnerException.Message);
            Assert.Contains("Meter1", Assert.Single(errors));
        }

        /// <summary>
        /// Only plain digits are accepted: a minus sign, a leading space or a thousands separator
        /// each make the constructor throw ArgumentException.
        /// </summary>
        [Theory]
        [InlineData("12345", true)]
        [InlineData("-5", false)]
        [InlineData(" 12", false)]
        [InlineData("1,000", false)]
        public void DatalogIdPositionCountersAcceptOnlyPlainDigits(string text, bool accepted)
        {
            if (!accepted)
            {
                Assert.Throws<ArgumentException>(() => new PositionCounterValue(PositionCounterStrategy.DatalogId, text));
                return;
            }

            var value = new PositionCounterValue(PositionCounterStrategy.DatalogId, text);
            Assert.Equal(12345L, value.DataLogId);
            // The accepted text is kept unchanged as the counter's string form.
            Assert.Equal(text, value.PositionCounterAsString);
        }

        [Fact]
        public void TimestampPositionCountersRoundTripToTheMillisecondAndCompareByTheirOwnStrategy()
        {
            var value = new PositionCounterValue(PositionCounterStrategy.Timestamp, "2021-03-04T05:06:07.8919Z");
            // The fraction .8919 gives 891 milliseconds, so extra digits are cut off rather than
            // rounded to 892. The string form drops the Z and keeps three fraction digits.
            Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7, 891, DateTimeKind.Utc), value.TimestampUtc);
            Assert.Equal("2021-03-04T05:06:07.891", value.PositionCounterAsString);
            Assert.Throws<ArgumentException>(() => new PositionCounterValue(PositionCounterStrategy.Timestamp, "yesterday"));

            var later = new PositionCounterValue(value.TimestampUtc.AddSeconds(1));
            Assert.True(value.CompareTo(later) < 0);
            // Comparing with null gives -1.
            Assert.Equal(-1, value.CompareTo((object)null));

            // Setting a data log id switches the strategy to DatalogId and resets the timestamp to
            // DateTime.MinValue. From then on values compare by id, so 3 is greater than 2.
            value.DataLogId = 3;
            Assert.Equal(PositionCounterStrategy.DatalogId, value.PositionCounterStrategy);
            Assert.Equal(DateTime.MinValue, value.TimestampUtc);
            Assert.True(value.CompareTo(new PositionCounterValue(2)) > 0);
        }

        [Fact]
        public void DuplicateSourcesGetANumberedNameOrAreMatchedByTheirEtlKey()
        {
            // Each row is id, name, namespace and a description holding the ETL key in the form
            // ETL::namespace::name. Rows 3 and 4 share one ETL key, which makes a match by key
            // alone ambiguous.
            var sources = new SourceTable(
                "1|Meter|NS|ETL::OldNs::OldMeter",
                "2|Meter_1|NS|",
                "3|Pump|NS|ETL::Dup::Pump",
                "4|Pump|Other|ETL::Dup::Pump");

            var meter = new DataResource("Meter", "NS", string.Empty, string.Empty);
            sources.MakeUnique(meter);
            // Meter and Meter_1 are both taken in NS, so the next free number gives Meter_2. In
            // another namespace the name is free and stays as it is.
            Assert.Equal("Meter_2", meter.ResourceName);
            var elsewhere = new DataResource("Meter", "Fresh", string.Empty, string.Empty);
            sources.MakeUnique(elsewhere);
            Assert.Equal("Meter", elsewhere.ResourceName);

            var known = new DataResource("OldMeter", "OldNs", string.Empty, string.Empty);
            // The resource keeps OldMeter in OldNs as its original identity while being mapped to
            // a new name. The ETL key in row 1's description still matches it, and the match fills
            // in ResourceID "1".
            known.MapToNewResourceName("Renamed", "NS");
            Assert.True(sources.MatchByEtlKey(known));
            Assert.Equal("1", known.ResourceID);
            var ambiguous = new DataResource("Pump", "Dup", string.Empty, string.Empty);
            ambiguous.MapToNewResourceName("Pump", "NS");
            // Two rows carry the same ETL key, so matching by key alone fails. Matching by name
            // and namespace with the ETL key picks row 3, the Pump in NS.
            Assert.False(sources.MatchByEtlKey(ambiguous));
            Assert.True(sources.MatchByNameAndEtlKey(ambiguous));
            Assert.Equal("3", ambiguous.ResourceID);

            // On PME 7.2 and later a display name from the metadata must not keep the loop going.
            sources.IsTargetSystemPme72OrLater = true;
            var shown = new DataResource("Meter", "NS", string.Empty, string.Empty);
            shown.ResourceMetaDataDictionary["DisplayName"] = "Meter";
            // Running on a task with a five-second wait makes an endless renaming loop fail the
            // test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => sources.MakeUnique(shown)).Wait(5000));
            Assert.Equal("Meter_2", shown.ResourceName);
        }

        /// <summary>
        /// Exposes the helper's name-uniqueness and matching methods over an in-memory DataSet. The
        /// table and column names come from the base class's constants, so the helper finds its
        /// columns as it would in real metadata. The base constructor is given the
        /// OverrideNamespaceAndMakeNameUnique strategy for duplicate sources.
        /// </summary>
        private sealed class SourceTable : IONEnterpriseSourceQuantityHelper
        {
            private readonly DataSet _metaData = new DataSet();

            public SourceTable(params string[] rows)
                : base("task", null, false, false, false, null, null, null, false, null, null, DuplicateSourceStrategyType.OverrideNamespaceAndMakeNameUnique, false)
            {
                DataTable table = _metaData.Tables.Add(c_SourceTable);
                table.Columns.Add(c_SourceID, typeof(int));
                foreach (string column in new[] { c_SourceName, c_SourceNamespace, c_SourceType, c_SourceDesc, c_SourceDisplayName })
                {
                    table.Columns.Add(column, typeof(string));
                }

                foreach (string[] row in rows.Select(r => r.Split('|')))
                {
                    // Every row gets the type "meter", and its display name is the same as its
                    // source name.
                    table.Rows.Add(int.Parse(row[0]), row[1], row[2], "meter", row[3], row[1]);
                }
            }

            public void MakeUnique(DataResource source) => MakeNameUnique(_metaData, source);

            public bool MatchByEtlKey(DataResource source) => MatchSourceByEtlID(_metaData, source);

            /// <summary>
            /// Only the first flag is set, and both out values are discarded; the test needs only
            /// the match result and the ResourceID it fills in.
            /// </summary>
            public bool MatchByNameAndEtlKey(DataResource source) => MatchSourceByNameAndNamespace(_metaData, source, true, false, false, false, false, out bool _, out string _);
        }

        /// <summary>
        /// A plain name gets the configured group as prefix, and that group is recorded in
        /// metadata. A group from metadata overrides the configured one, and a space becomes an
        /// underscore. A name already containing a dot uses its part before the dot as the group.
        /// With grouping disabled the name is unchanged and nothing is recorded.
        /// </summary>
        [Theory]
        [InlineData("Meter3", "Plant1", true, null, "Plant1.Meter3", "Plant1")]
        [InlineData("Meter 3", "Plant1", true, "Site9", "Site9.Meter_3", "Site9")]
        [InlineData("Grp.Meter3", "Plant1", true, null, "Grp.Meter3", "Grp")]
        [InlineData("Meter3", "Plant1", false, null, "Meter3", null)]
        public void SourceNamesAreCleanedAndPrefixedWithTheirGroup(string start, string group, bool groupEnabled, string metadataGroup, string expectedName, string expectedMetadataGroup)
        {
            var source = new DataResource(start);
            if (metadataGroup != null)
            {
                source.ResourceMetaDataDictionary["GroupingPrefixForSourceName"] = metadataGroup;
            }

            new GenericIonEnterpriseSourceNameMapper(group, groupEnabled).MapSourceName(start, source, out string end);

            Assert.Equal(expectedName, end);
            // TryGetValue leaves recorded null when nothing was stored, which matches the null
            // expected in the disabled case.
            source.ResourceMetaDataDictionary.TryGetValue("GroupingPrefixForSourceName", out object recorded);
            Assert.Equal(expectedMetadataGroup, recorded);
        }

        [Theory]
        [InlineData("Meter_Power_Quality", true, "Meter_Power_Quality")]
        [InlineData("IED", true, "IED")]
        [InlineData("CircuitMonitor2000", false, "")]
        [InlineData("ied", false, "")]
        public void DeviceTypesMapByMemberName(string start, bool mapped, string expected)
        {
            // Matching is by exact name: "IED" maps but "ied" does not, and an unmatched type
            // gives false with an empty end name.
            Assert.Equal(mapped, GenericIonEnterpriseDeviceTypeMapper.MapDeviceType(start, out string end));
            Assert.Equal(expected, end);
        }

        [Fact]
        public void TopicMapperWithoutItsApplicationModulesConnectionMapsNothing()
        {
            var mapper = new PdmTopicToQuantityNameMapper();
            // Only an ION data entry with no connection is registered, so the mapper has no
            // application modules connection to read topics from.
            mapper.ConnectionInfoByName.Add("ION_Data", null);
            mapper.InitQuantityNameMapper();

            Assert.False(mapper.MapQuantityName(new DataResource("kWh", string.Empty, "42", string.Empty), out string end, out double scale));
            Assert.Equal(string.Empty, end);
            // Without a mapping the end name is empty and the scale stays at 1.0.
            Assert.Equal(1.0, scale);
        }

        [Fact]
        public void SmsQuantityMapReadsTopicIdsFromTheXmlFileNextToTheProgram()
        {
            // The file is written next to the test binaries because the mapper reads it from the
            // application base directory.
            string map = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SMS_IONEQuantityMap.xml");
            File.WriteAllText(map, "<map><q topicid=\"101\" measurement=\"Voltage A-N\"/><q topicid=\"102\" measurement=\"Current A\"/></map>");
            try
            {
                var mapper = new SmsIonEnterpriseQuantityNameMapper();
                // The lookup uses the quantity's ResourceID, not its name. An unknown id returns
                // false but still gives the start name as the end name.
                Assert.True(mapper.MapQuantityName(new DataResource("Va", string.Empty, "101", string.Empty), out string end, out double scale));
                Assert.Equal("Voltage A-N", end);
                Assert.Equal(1.0, scale);
                Assert.False(mapper.MapQuantityName(new DataResource("Freq", string.Empty, "999", string.Empty), out end, out scale));
                Assert.Equal("Freq", end);

                File.WriteAllText(map, "<map><q topicid=\"101\" measurement=\"A\"/><q topicid=\"101\" measurement=\"B\"/></map>");
                var reader = new SMSIonEnterpriseQuantityMappingXmlFileReader(map, "topicid", "measurement");
                Assert.True(reader.ReadFromXmlFile(out string _));
                // With a duplicate topic id, the first measurement read is the one kept.
                Assert.True(reader.GetMappingDictionary().TryGetValue("101", out string first));
                Assert.Equal("A", first);
                File.WriteAllText(map, "<map><q measurement=\"C\"/></map>");
                // An entry without the id attribute throws ArgumentNullException, and a missing
                // file makes the read throw.
                Assert.Throws<ArgumentNullException>(() => reader.ReadFromXmlFile(out string _));
                var missing = new SMSIonEnterpriseQuantityMappingXmlFileReader(map + ".none", "topicid", "measurement");
                Assert.ThrowsAny<Exception>(() => missing.ReadFromXmlFile(out string _));
            }
            finally
            {
                // The file is deleted in finally so later tests in the same base directory do not
                // read it.
                File.Delete(map);
            }
        }

        [Theory]
        [InlineData("  Voltage A ", "Voltage A")]
        [InlineData(null, "")]
        public void QuantityKeysAreTheTrimmedNameWrittenBackToTheResource(string name, string key)
        {
            var quantity = new DataResource { ResourceName = name };
            // The key is the name with surrounding whitespace removed, and a null name gives an
            // empty key. The trimmed name is written back to the resource, while a null name stays
            // null.
            Assert.Equal(key, QuantityHelper.GetQuantityKeyAndUpdateDataResourceName(quantity));
            Assert.Equal(name?.Trim(), quantity.ResourceName);
        }
    }
}
