using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using JaldeMex.ETL.AdminGUI;
using Framework.Interfaces.CommonDataStructures;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.IONEnterprise.Base;
using JaldeMex.ETL.IONEnterprise.Load;
using JaldeMex.ETL.PowerMonitoringExpert.Load;
using JaldeMex.ETL.PseProviderExtractTask;
using JaldeMex.ETLEngine;
using ProviderEngine;
using ValreNex.Tactical.Common.DateTimeUtilities;
using Xunit;

namespace JaldeMexETL.Tests
{
    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer) started on a free loopback port, with databases made
    /// anew from the given seed statements.
    /// </summary>
    internal sealed class SqlServerStandIn : IDisposable
    {
        private readonly Process _process;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "etl-sql-" + Guid.NewGuid().ToString("N"));

        public SqlServerStandIn(string seed)
        {
            Port = ProviderClientTests.FreePort();
            Directory.CreateDirectory(_folder);
            string seedFile = Path.Combine(_folder, "seed.sql");
            File.WriteAllText(seedFile, seed);
            string script = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(script, "stubs", "SqlServer", "sqlserver.py")))
            {
                script = Path.GetDirectoryName(script.TrimEnd(Path.DirectorySeparatorChar));
            }

            // Passes the script, the port, the data folder and the seed file, quoting the paths so
            // that spaces survive.
            _process = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" --port {1} --data \"{2}\" \"{3}\"", Path.Combine(script, "stubs", "SqlServer", "sqlserver.py"), Port, _folder, seedFile))
            {
                // Redirecting standard output requires UseShellExecute to be false.
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Assert.Contains("listening", _process.StandardOutput.ReadLine());
        }

        public ushort Port { get; }

        public string ConnectionString(string catalog)
        {
            return string.Format("Data Source=127.0.0.1,{0};Initial Catalog={1};User ID=etl;Password=etl", Port, catalog);
        }

        /// <summary>
        /// Dynamic binding sets the three properties by name at run time, so any load task with
        /// those settable properties works. A task lacking one fails with a binder exception.
        /// </summary>
        public void PointAt(dynamic task)
        {
            task.IONDataDatabaseConnectionStringTaskSetting = ConnectionString("ION_Data");
            task.IONNetworkDatabaseConnectionStringTaskSetting = ConnectionString("ION_Network");
            task.TopicInfoDatabaseConnectionString = ConnectionString("ApplicationModules");
        }

        public List<string> Query(string catalog, string sql)
        {
            var table = new DataTable();
            // Fill opens and closes the connection itself. Pooling=false keeps each query on a
            // connection of its own.
            new SqlDataAdapter(sql, ConnectionString(catalog) + ";Pooling=false").Fill(table);
            // Each row becomes one comma-joined string in invariant culture. A DataLog row reads
            // as "1,01/01/2024 00:00:00,1,1000", with the DateTime in month/day/year form.
            return table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))).ToList();
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Engine runs of jobs that load into the monitoring databases: PSE extract task (provider stand-in)
    /// into a monitoring-database load task writing to the SQL Server stand-in.
    /// </summary>
    public class MonitoringDatabaseTests : IDisposable
    {
        // The tasks that create sources need the ION_Network time zone of the pairs' time zone (UTC).
        private static readonly string Seed = @"USE ION_Data
INSERT INTO Namespace (ID, Name, Description) VALUES (1, N'', N'');
INSERT INTO SourceType (ID, Name) VALUES (1, N'Meter');
INSERT INTO Quantity (ID, Name) VALUES (1, N'kW'), (2, N'kWh');
USE ION_Network
INSERT INTO SRC_TimeZone (TimeZoneID, DisplayName) VALUES (1, N'" + IONTimeZoneBase.GetTimeZone("UTC").Name + "');";

        /// <summary>
        /// Joins each value to its stamp for the source ID and UTC time. The ordering puts kW (ID
        /// 1) before kWh (ID 2) at every timestamp.
        /// </summary>
        private const string DataLogRows = "SELECT s.SourceID, s.TimestampUTC, d.QuantityID, d.Value FROM DataLog d JOIN DataLogStamp s ON s.ID = d.DataLogStampID ORDER BY s.TimestampUTC, d.QuantityID";

        private readonly string _dataFile = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_dataFile);
        }

        private void WriteRows(params string[] times)
        {
            // Appends two lines per time, one per quantity. The value is the quantity ID's first
            // two digits followed by the time's minutes: "2024-01-01T00:15:00Z" gives 1015 for kW
            // and 1115 for kWh.
            File.AppendAllLines(_dataFile, from t in times
                                           from q in new[] { "10,kW", "11,kWh" }
                                           select string.Join(",", "1,MeterA", q, t, q.Substring(0, 2) + t.Substring(14, 2), "Good"));
        }

        private static string SaveJob(ushort providerPort, LoadTask load, params string[] quantityEndNames)
        {
            var extract = new PairGroupPseProviderExtractTask
            {
                ServerName = "127.0.0.1",
                Port = providerPort,
                InitialPositionCounterTimestampAsString = "2023-12-31T00:00:00.0000000",
            };
            // The job name is taken from the provider port, which is free at the time, so
            // concurrent tests use different job files.
            string jobName = "ion-" + providerPort;
            var job = new Job { Name = jobName };
            job.Tasks.Add(extract);
            job.Tasks.Add(load);
            // One mapping per source holding its quantities (the mapper looks quantities up by source).
            foreach (var pairs in extract.GetRecommendedPairs().GroupBy(p => p.Source.ResourceName))
            {
                // quantityEndNames[0] is used for kW and [1] for every other quantity.
                var quantities = pairs.Select(p => new QuantityMapping { StartName = p.Quantity.ResourceName, StartID = p.Quantity.ResourceID, EndName = quantityEndNames[p.Quantity.ResourceName == "kW" ? 0 : 1] }).ToList();
                // The mapping starts with the first quantity and uses the source's start name as
                // its end name, with time zone UTC. The remaining quantities are added on the next
                // line.
                var mapping = JobApi.CreateSourceAndQuantityMapping(pairs.Key, pairs.First().Source.ResourceID, pairs.Key, null, "UTC", null, false, false, quantities[0]);
                mapping.Quantities.AddRange(quantities.Skip(1));
                JobApi.AddSqmToMapper((StaticResourceMapper)job.ResourceMapper, mapping);
            }

            // The job folder may not exist yet, so it is created before the save.
            Directory.CreateDirectory(JobApi.GetJobFolder());
            Job.SaveJob(JobApi.GetJobXmlFileFullPath(jobName), job);
            return jobName;
        }

        [Theory]
        [InlineData(typeof(IONEnterpriseLoadTaskV2), DataLogRows, false)]
        [InlineData(typeof(IONEnterpriseLoadTaskV2ManualConfig), DataLogRows, false)]
        [InlineData(typeof(StruxureWarePowerMonitoringLoadTask), DataLogRows, true)]
        [InlineData(typeof(PowerMonitoringExpertLoadTask), DataLogRows, true)]
        [InlineData(typeof(PairGroupPowerMonitoringExpertLoadTask), "SELECT SourceID, TimestampUTC, QuantityID, Value FROM DataLog2 ORDER BY TimestampUTC, QuantityID", true)]
        public void LoadWritesTheExtractedValuesThenOnlyNewOnes(Type loadTaskType, string written, bool createsSources)
        {
            // Two times, two quantities each: four provider rows.
            WriteRows("2024-01-01T00:00:00Z", "2024-01-01T00:15:00Z");
            ushort port = ProviderClientTests.FreePort();
            using (var server = new SqlServerStandIn(Seed))
            using (var provider = ProviderEngineServer.Open(_dataFile, port))
            {
                var load = (LoadTask)Activator.CreateInstance(loadTaskType);
                server.PointAt(load);
                string jobName = SaveJob(port, load, "kW", "kWh");

                // The engine's output is passed as the failure message, so a nonzero exit shows
                // what it printed.
                Assert.True(ExtractToCsvTests.RunEngine(jobName, out string output) == 0, output);
                Assert.DoesNotContain("Exception caught while encrypting", output);
                // Values traced through WriteRows: 00:00 gives 1000 (kW) and 1100 (kWh), and 00:15
                // gives 1015 and 1115. Quantity IDs 1 and 2 come from the seed.
                Assert.Equal(new[]
                {
                    "1,01/01/2024 00:00:00,1,1000", "1,01/01/2024 00:00:00,2,1100",
                    "1,01/01/2024 00:15:00,1,1015", "1,01/01/2024 00:15:00,2,1115",
                }, server.Query("ION_Data", written));

                // The tasks that create sources create the device once, in both databases, keyed by its extracted name.
                Assert.Equal(createsSources ? new[] { "1,MeterA,ETL::::MeterA" } : new string[0], server.Query("ION_Data", "SELECT ID, Name, Description FROM Source"));
                // Source-creating tasks also add the device to ION_Network; the other tasks leave
                // both tables empty.
                Assert.Equal(createsSources ? new[] { "MeterA" } : new string[0], server.Query("ION_Network", "SELECT Name FROM SRC_Source"));

                // Closing the provider and reopening it on the same port lets the appended 00:30
                // rows be served, with the job's saved position carried between runs.
                provider.Close();
                WriteRows("2024-01-01T00:30:00Z");
                using (ProviderEngineServer.Open(_dataFile, port))
                {
                    Assert.True(ExtractToCsvTests.RunEngine(jobName, out output) == 0, output);
                }

                // Six rows means only the two new 00:30 values were added; nothing was written
                // twice.
                Assert.Equal(6, server.Query("ION_Data", written).Count);
                Assert.Equal(new[] { "1,01/01/2024 00:30:00,1,1030", "1,01/01/2024 00:30:00,2,1130" }, server.Query("ION_Data", written).Skip(4));
                // The second run does not create the source again.
                Assert.Equal(createsSources ? 1 : 0, server.Query("ION_Data", "SELECT ID FROM Source").Count);
            }
        }

        [Fact]
        public void DuplicateCheckSkipsValuesTheDatabaseHoldsForTheExtractedRange()
        {
            WriteRows("2024-01-01T00:00:00Z", "2024-01-01T00:15:00Z");
            ushort port = ProviderClientTests.FreePort();
            using (var server = new SqlServerStandIn(Seed))
            using (ProviderEngineServer.Open(_dataFile, port))
            {
                var load = new IONEnterpriseLoadTaskV2 { IsDuplicateCheckEnabled = true };
                server.PointAt(load);
                string jobName = SaveJob(port, load, "kW", "kWh");
                Assert.True(ExtractToCsvTests.RunEngine(jobName, out string output) == 0, output);

                // Read the same range again: the values are stored already, so none is written twice.
                string jobFile = JobApi.GetJobXmlFileFullPath(jobName);
                Job job = Job.LoadJob(jobFile);
                // Clearing the saved positions makes the next run read the same range again.
                job.PositionManager.Clear();
                Job.SaveJob(jobFile, job);
                Assert.True(ExtractToCsvTests.RunEngine(jobName, out output) == 0, output);
                // Still four rows after the second run over the same range.
                Assert.Equal(4, server.Query("ION_Data", DataLogRows).Count);
            }
        }

        [Fact]
        public void PairGroupLoadSendsEveryValueOnceWhenGroupsAndInsertsAreSplit()
        {
            // Each pair its own group (two requests a run), 101 values a pair: with at most 100 values a call, each group takes two calls.
            DateTime start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Minutes 00:00 through 01:40. Values repeat across hours: both 00:40 and 01:40 give
            // kW 1040.
            DateTime[] times = Enumerable.Range(0, 101).Select(i => start.AddMinutes(i)).ToArray();
            WriteRows(times.Select(t => t.ToString("yyyy-MM-ddTHH:mm:ssZ")).ToArray());
            ushort port = ProviderClientTests.FreePort();
            using (var server = new SqlServerStandIn(Seed))
            using (ProviderEngineServer.Open(_dataFile, port))
            {
                // At most 100 records per insert, so 101 values for a pair need two inserts.
                var load = new PairGroupPowerMonitoringExpertLoadTask { IsLimitRecordsPerInsertEnabled = true, MaxRecordsPerInsert = 100 };
                server.PointAt(load);
                string jobName = SaveJob(port, load, "kW", "kWh");
                string jobFile = JobApi.GetJobXmlFileFullPath(jobName);
                Job job = Job.LoadJob(jobFile);
                job.PositionManager.GroupPositionCounterInfo.MaxNumberOfPairsPerGroup = 1;
                ((PairGroupPseProviderExtractTask)job.Tasks[0]).MaxRequests = 2;
                Job.SaveJob(jobFile, job);

                Assert.True(ExtractToCsvTests.RunEngine(jobName, out string output) == 0, output);
                // Ordered by quantity, then time: 202 rows. The value is 10 or 11 followed by the
                // minutes, so 01:40 gives "2,01/01/2024 01:40:00,1140" for kWh.
                var expected = from q in new[] { 1, 2 }
                               from t in times
                               select string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1:MM/dd/yyyy HH:mm:ss},{2}{3:mm}", q, t, q == 1 ? 10 : 11, t);
                Assert.Equal(expected, server.Query("ION_Data", "SELECT QuantityID, TimestampUTC, Value FROM DataLog2 ORDER BY QuantityID, TimestampUTC"));
            }
        }

        [Fact]
        public void PopulateListsTheMonitoringDatabaseSourcesAndQuantitiesAsEndNames()
        {
            // Two extra sources are seeded, so Populate has names to find.
            using (var server = new SqlServerStandIn(Seed + @"
USE ION_Data
INSERT INTO Source (ID, Name, NamespaceID, SourceTypeID, TimeZoneID, Description) VALUES (7, N'Feeder7', 1, 1, 1, N''), (8, N'Pump8', 1, 1, 1, N'');"))
            using (var editor = new ResourceMapperEditor())
            {
                var load = new PowerMonitoringExpertLoadTask();
                server.PointAt(load);
                var mapper = new StaticResourceMapper();
                editor.Mapper = mapper;
                editor.LoadTask = load;

                // The Populate button's work, on a thread of its own: a lookup error stops it at a message box.
                var worker = AdminGuiTests.Field<BackgroundWorker>(editor, "bwPopulate");
                // A background thread cannot keep the test process alive if it stays blocked at a
                // message box.
                var populate = new Thread(() => AdminGuiTests.Call(editor, "bwPopulate_DoWork", worker, new DoWorkEventArgs(null))) { IsBackground = true };
                populate.Start();
                // If the thread is still running after 60 seconds, Populate is taken to be stuck
                // at its lookup-error message box.
                Assert.True(populate.Join(TimeSpan.FromSeconds(60)), "Populate showed a lookup error.");

                // The sources come from ION_Data's Source table; the quantities are the two rows
                // of the seeded Quantity table.
                Assert.Equal(new[] { "Feeder7", "Pump8" }, mapper.EndSourceSelections);
                Assert.Equal(new[] { "kW", "kWh" }, mapper.EndQuantitySelections);
            }
        }

        [Fact]
        public void IonEnterpriseLoadOfAQuantityMissingFromTheDatabaseFails()
        {
            WriteRows("2024-01-01T00:00:00Z");
            ushort port = ProviderClientTests.FreePort();
            using (var server = new SqlServerStandIn(Seed))
            using (ProviderEngineServer.Open(_dataFile, port))
            {
                var load = new IONEnterpriseLoadTaskV2();
                server.PointAt(load);
                // kWh is mapped to "Energy", which the seeded Quantity table does not contain.
                string jobName = SaveJob(port, load, "kW", "Energy");

                // The engine exits with code 1, and its output names the missing quantity.
                Assert.True(ExtractToCsvTests.RunEngine(jobName, out string output) == 1, output);
                Assert.Contains("Energy", output);
                // Not even the kW value is written: the load leaves DataLog empty.
                Assert.Empty(server.Query("ION_Data", "SELECT * FROM DataLog"));
            }
        }
    }
}
