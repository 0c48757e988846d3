/*
 * Runs a full job through the engine, in which a pair-group PSE extract task reads from a provider
 * server opened on a free loopback port and feeds a delimited file load task that writes CSV
 * files. The tests also check how position counter values are parsed and created. Each test
 * instance owns a temp data file the server reads and a unique output folder, and Dispose removes
 * both. WriteRows appends provider rows, RunEngine runs one engine pass with console output
 * captured, and TakeOutput collects and then deletes the written files so each run's output is
 * compared on its own.
 */
using System;
using System.IO;
using System.Linq;
using Framework.Interfaces.CommonDataStructures;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.DelimitedFileLoadV2;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using JaldeMex.ETL.PseProviderExtractTask;
using JaldeMex.ETLEngine;
using ProviderEngine;
using Xunit;

namespace JaldeMexETL.Tests
{
    /// <summary>
    /// The engine run of a job: PSE extract task (provider stand-in on a loopback port) into the delimited file load task.
    /// </summary>
    public class ExtractToCsvTests : IDisposable
    {
        private readonly string _dataFile = Path.GetTempFileName();
        private readonly string _outputFolder = Path.Combine(Path.GetTempPath(), "etl-e2e-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The output folder is only removed if it exists, since the load task creates it only
            // when it writes.
            File.Delete(_dataFile);
            if (Directory.Exists(_outputFolder))
            {
                Directory.Delete(_outputFolder, true);
            }
        }

        /// <summary>
        /// Each time yields four rows, one for each of two devices times two quantities. The value
        /// column is built from the device id digit, the first two characters of the quantity id
        /// and the minutes of the time (characters 14 and 15 of the ISO text). For example, device
        /// "1,MeterA", quantity "10,kW" and a time ending T00:15:00Z give "1" + "10" + "15" =
        /// 11015, so the row is "1,MeterA,10,kW,&lt;time&gt;,11015,Good".
        /// </summary>
        private void WriteRows(params string[] times)
        {
            var rows = from t in times
                       from d in new[] { "1,MeterA", "2,MeterB" }
                       from q in new[] { "10,kW", "11,kWh" }
                       select string.Join(",", d, q, t, d[0] + q.Substring(0, 2) + t.Substring(14, 2), "Good");
            File.AppendAllLines(_dataFile, rows);
        }

        /// <summary>
        /// Console.SetOut is called before try, and the original writer comes back in finally, so
        /// output holds whatever was printed even if Main throws.
        /// </summary>
        internal static int RunEngine(string jobName, out string output)
        {
            var console = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                return ETLEngineApp.Main(new[] { "-singlerun", "-job", jobName });
            }
            finally
            {
                Console.SetOut(console);
                output = captured.ToString();
            }
        }

        private string[] TakeOutput()
        {
            var files = Directory.GetFiles(_outputFolder);
            // Header lines, which start with the "Source" column header, are skipped and rows are
            // sorted, so neither the number of files nor the row order affects the comparison.
            var lines = files.SelectMany(File.ReadAllLines).Where(l => !l.StartsWith("Source")).OrderBy(l => l).ToArray();
            // Deleting the files here means the next run's TakeOutput sees only what that run
            // wrote.
            Array.ForEach(files, File.Delete);
            return lines;
        }

        [Fact]
        public void RunWritesTheMappedPairsThenOnlyNewRowsAndFailsWithoutTheProvider()
        {
            WriteRows("2024-01-01T00:00:00Z", "2024-01-01T00:15:00Z");
            // Two times give eight provider rows; the port number also goes into the job name so
            // runs on different ports do not share a job file.
            ushort port = ProviderClientTests.FreePort();
            string jobName = "e2e-" + port;
            var host = ProviderEngineServer.Open(_dataFile, port);
            try
            {
                // The initial position counter lies before every row, so the first run reads all
                // rows, and only rows with Good quality pass the filter.
                var extract = new PairGroupPseProviderExtractTask
                {
                    ServerName = "127.0.0.1",
                    Port = port,
                    InitialPositionCounterTimestampAsString = "2023-12-31T00:00:00.0000000",
                    IsExcludeRecordsBasedOnDataQualityEnabled = true,
                    DataQualityFilter = DataQuality.Good,
                };
                var load = new DelimitedFileLoadTaskV2 { OutputFolder = _outputFolder, FileNameExtension = "csv" };
                load.Data.Add(new SourceNameField { Header = "Source" });
                load.Data.Add(new QuantityNameField { Header = "Quantity" });
                // The HH:mm format is why the expected lines show times such as 00:15 instead of
                // full timestamps.
                load.Data.Add(new DateTimeField { Header = "Time", DateFormat = "HH:mm", IsUtc = true });
                load.Data.Add(new NumericValueField { Header = "Value" });
                var job = new Job { Name = jobName };
                job.Tasks.Add(extract);
                job.Tasks.Add(load);

                // Map three of the four pairs the provider recommends; MeterB/kW gets a new end name.
                foreach (SQData pair in extract.GetRecommendedPairs().Where(p => !(p.Source.ResourceName == "MeterB" && p.Quantity.ResourceName == "kWh")))
                {
                    // The quantity keeps its start name as its end name; only the source name
                    // changes.
                    var quantity = new QuantityMapping { StartName = pair.Quantity.ResourceName, StartID = pair.Quantity.ResourceID, EndName = pair.Quantity.ResourceName };
                    // MeterB is renamed to Feeder2 in the output, while MeterA keeps its name.
                    // Because MeterB/kWh is never mapped, the first run writes six lines instead
                    // of eight.
                    string endName = pair.Source.ResourceName == "MeterB" ? "Feeder2" : pair.Source.ResourceName;
                    JobApi.AddSqmToMapper((StaticResourceMapper)job.ResourceMapper,
                        JobApi.CreateSourceAndQuantityMapping(pair.Source.ResourceName, pair.Source.ResourceID, endName, null, "UTC", null, false, false, quantity));
                }

                Directory.CreateDirectory(JobApi.GetJobFolder());
                Job.SaveJob(JobApi.GetJobXmlFileFullPath(jobName), job);

                // The captured engine output is passed as the assert message, so a failing run
                // shows what the engine printed.
                Assert.True(RunEngine(jobName, out string output) == 0, output);
                Assert.Equal(new[]
                {
                    "Feeder2,kW,00:00,21000", "Feeder2,kW,00:15,21015",
                    "MeterA,kW,00:00,11000", "MeterA,kW,00:15,11015",
                    "MeterA,kWh,00:00,11100", "MeterA,kWh,00:15,11115",
                }.OrderBy(l => l), TakeOutput());

                // The second run must return only the 00:30 rows. The rows already written are not
                // read again, which shows the position counters saved by the first run are used.
                // The appended 00:45 row is marked Bad, so the quality filter drops it.
                WriteRows("2024-01-01T00:30:00Z");
                File.AppendAllLines(_dataFile, new[] { "1,MeterA,10,kW,2024-01-01T00:45:00Z,9,Bad" });
                Assert.True(RunEngine(jobName, out output) == 0, output);
                Assert.Equal(new[] { "Feeder2,kW,00:30,21030", "MeterA,kW,00:30,11030", "MeterA,kWh,00:30,11130" }.OrderBy(l => l), TakeOutput());
            }
            finally
            {
                host.Close();
            }

            // After the server is closed the same job can no longer reach the provider, so the
            // engine returns a nonzero code and prints a failure message.
            Assert.NotEqual(0, RunEngine(jobName, out string failure));
            Assert.Contains("failed", failure);
        }

        /// <summary>
        /// Only the round-trip format with seven fraction digits is accepted. A space-separated
        /// time, an empty string and null all fall back to the initial timestamp.
        /// </summary>
        [Theory]
        [InlineData("2024-01-01T00:15:00.0000000", "2024-01-01T00:15:00")]
        [InlineData("2024-01-01 00:15:00", "2023-12-31T00:00:00")]
        [InlineData("", "2023-12-31T00:00:00")]
        [InlineData(null, "2023-12-31T00:00:00")]
        public void PositionCounterValuesParseAsUtcOrFallBackToTheInitialTimestamp(string counter, string expected)
        {
            var initial = new DateTime(2023, 12, 31, 0, 0, 0, DateTimeKind.Utc);
            DateTime parsed = PseExtractPositionCounterHelper.ParsePositionCounter(counter, initial);
            // AdjustToUniversal makes the expected value UTC, to match the Kind the parser is
            // required to return.
            Assert.Equal(DateTime.Parse(expected, null, System.Globalization.DateTimeStyles.AdjustToUniversal), parsed);
            Assert.Equal(DateTimeKind.Utc, parsed.Kind);
        }

        [Fact]
        public void PairWithoutCounterGetsOneKeyedByTheTaskAndTheDefaultTimestamp()
        {
            var task = new PairGroupPseProviderExtractTask();
            var pair = new SQData(new DataResource("MeterA", null, "1", null), new DataResource("kW", null, "10", null));
            var initial = new DateTime(2023, 12, 31, 0, 0, 0, DateTimeKind.Utc);

            IPseExtractPositionCounterValueRetriever helper = new PseExtractPositionCounterHelper();
            // A pair without a counter gets the initial timestamp, and a counter is created on the
            // pair under the key the task builds from its source and quantity.
            Assert.Equal(initial, helper.GetCurrentOrDefaultPositionCounterValue(pair, true, initial, task));
            Assert.Equal(task.GetPositionCounterKey(pair.Source, pair.Quantity), pair.PositionCounter.Key);

            pair.PositionCounter.Val = "2024-01-01T00:30:00.0000000";
            // Once the counter has a value, that value is parsed instead of the default. DateTime
            // equality compares ticks only, so the Kind of the expected value does not matter
            // here.
            Assert.Equal(new DateTime(2024, 1, 1, 0, 30, 0), helper.GetCurrentOrDefaultPositionCounterValue(pair, true, initial, task));
        }
    }
}
