/*
 * Runs the delimited-file load task end to end on small in-memory readings and checks the files it
 * writes. It also tests per-field text conversion and the grouped-by-timestamp cache on their own.
 * Readings come from the CoreTests helpers and the local Utc helper, and RunLoad drives each task.
 * Each file test writes under a fresh temp folder, or a temp file for the failure test, and
 * deletes it once its asserts pass. The expected lines show the defaults: a comma when no
 * delimiter is set, a header row unless it is turned off, and placeholder text where a reading
 * lacks an input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.FileLoadV2;
using JaldeMex.ETL.DelimitedFileLoadV2;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using JaldeMex.ETL.DelimitedFileLoadV2.StandardFields;
using ValreNex.Tactical.Common.DateTimeUtilities;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class DelimitedFileLoadTests
    {
        /// <summary>
        /// Kind is Unspecified. The field tests compare against it only through the text they
        /// produce.
        /// </summary>
        private static readonly DateTime Midnight = new DateTime(2021, 1, 1);

        /// <summary>
        /// A reading at the given minute after Midnight. The false flag makes that the UTC time
        /// itself, as the 00:00 UTC column in the overwrite run shows. Pass numeric false for text
        /// values such as "open".
        /// </summary>
        private static TVTuple Utc(int minutes, object value, bool numeric = true)
        {
            return new TVTuple(new Timestamp(Midnight.AddMinutes(minutes), false), value, numeric);
        }

        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "etl-load-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Runs the load task the way Job.Execute wires it: Init, an in-queue fed by the task
        /// before it, no out-queue, and Execute until the batch flagged IsLast.
        /// </summary>
        private static void RunLoad(LoadTask task, TaskData data, bool fails = false)
        {
            // The only batch is flagged last.
            data.IsLast = true;
            task.Init();
            task.InQueue = new TaskDataQueue(1, 5, "load-tests", false, "extract");
            // No out-queue because the load is the final task.
            task.OutQueue = null;
            task.InQueue.Enqueue(data);
            task.Execute();
            // A failed load is reported through FatalError, not an exception. The failure test
            // passes with fails true, so nothing escapes Execute.
            Assert.Equal(fails, task.FatalError);
        }

        [Fact]
        public void Load_WritesHeaderAndOneSortedRecordPerReadingAndOverwritesTheNamedFile()
        {
            string folder = NewFolder();
            // This strategy always writes readings.csv and replaces it on each run.
            var task = new DelimitedFileLoadTaskV2
            {
                OutputFolder = folder,
                Delimiter = ";",
                FileNamingStrategy = FileLoadTaskBaseV2.FileNamingStrategyType.UseFileNameTaskSettingAndOverwrite,
                FileName = "readings",
                FileNameExtension = "csv",
            };
            task.Data.Add(new SourceNameField { Header = "Source" });
            task.Data.Add(new QuantityNameField { Header = "Quantity" });
            task.Data.Add(new DateTimeField { Header = "UTC", DateFormat = "yyyy-MM-dd HH:mm" });
            task.Data.Add(new DateTimeField { Header = "Local", DateFormat = "HH:mm", IsUtc = false });
            task.Data.Add(new NumericValueField { Header = "Value", IsSurroundFieldValuesEnabled = true });
            task.Data.Add(new TimeZoneNameField { Header = "Zone" });
            task.Data.Add(new ConstantValueField { Header = "Site", Constant = "North" });

            var july = new DateTime(2021, 7, 1, 12, 0, 0);
            // The readings are out of order and one value is null. The expected lines are sorted
            // by time, with the null written as NULL.
            var pair = CoreTests.Pair("M1", "kWh",
                new TVTuple(new Timestamp(july.AddMinutes(15), true), 2.0),
                new TVTuple(new Timestamp(july, true), 1.5),
                new TVTuple(new Timestamp(july.AddMinutes(30), true), null));
            var data = CoreTests.Data(pair);
            // Renames M1 to Site.M1 and kWh to Energy, and scales by 1000: 1.5 becomes 1500 and
            // 2.0 becomes 2000. The New York zone turns local 12:00 in July into 16:00 UTC.
            var mapper = CoreTests.Mapper(new SourceQuantityMapping(
                new SourceMapping("America/New_York") { StartName = "M1", EndName = "Site.M1" },
                new List<QuantityMapping> { new QuantityMapping { StartName = "kWh", EndName = "Energy", ScalingFactor = 1000 } }));
            mapper.DoMapping(data, true, true, true);

            RunLoad(task, data);

            string file = Path.Combine(folder, "readings.csv");
            Assert.Equal(new[]
            {
                "Source;Quantity;UTC;Local;Value;Zone;Site",
                "Site.M1;Energy;2021-07-01 16:00;12:00;\"1500\";America/New_York;North",
                "Site.M1;Energy;2021-07-01 16:15;12:15;\"2000\";America/New_York;North",
                "Site.M1;Energy;2021-07-01 16:30;12:30;\"NULL\";America/New_York;North",
            }, File.ReadAllLines(file));

            // The second run has no header and unmapped names with no zone, so the zone column
            // shows its placeholder and the local column equals UTC. A single file in the folder
            // shows the first file was overwritten.
            task.IsWriteHeaderRowEnabled = false;
            RunLoad(task, CoreTests.Data(CoreTests.Pair("M2", "kW", Utc(0, 7.0))));
            Assert.Equal(new[] { "M2;kW;2021-01-01 00:00;00:00;\"7\";No Time Zone Info;North" }, File.ReadAllLines(file));
            Assert.Single(Directory.GetFiles(folder));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Load_GroupedByTimestampWritesEveryPairGroupsReadingsInTimeOrder()
        {
            string folder = NewFolder();
            // The unique name is a GUID, as asserted below. With grouping on, rows from both pair
            // groups interleave by time, g1 before g2 at equal times. The reading in data.Pairs
            // does not appear in the expected lines.
            var task = new DelimitedFileLoadTaskV2
            {
                OutputFolder = folder,
                FileNamingStrategy = FileLoadTaskBaseV2.FileNamingStrategyType.UniqueName,
                FileNameExtension = "csv",
                IsGroupAllDataByTimestampEnabled = true,
                IsWriteHeaderRowEnabled = false,
            };
            task.Data.Add(new SourceNameField());
            task.Data.Add(new DateTimeField { DateFormat = "HH:mm" });
            task.Data.Add(new NumericValueField());
            var data = new PairGroupTaskData();
            data.Pairs.Add(CoreTests.Pair("Ungrouped", "kWh", Utc(0, 9.0)));
            data.PairGroups["g1"] = new SQPairsGroup(new List<SQData> { CoreTests.Pair("M1", "kWh", Utc(15, 2.0), Utc(0, 1.0)) });
            data.PairGroups["g2"] = new SQPairsGroup(new List<SQData> { CoreTests.Pair("M2", "kWh", Utc(0, 3.0), Utc(15, 4.0)) });

            RunLoad(task, data);

            string file = Assert.Single(Directory.GetFiles(folder));
            Assert.True(Guid.TryParse(Path.GetFileNameWithoutExtension(file), out _));
            Assert.Equal(new[] { "M1,00:00,1", "M2,00:00,3", "M1,00:15,2", "M2,00:15,4" }, File.ReadAllLines(file));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Load_DateCodedNamesAreNumberedOnCollisionAndCustomNamesUseTheTimestampFormat()
        {
            string folder = NewFolder();
            // The quoted text is a literal in a .NET custom date format, so every date-coded name
            // is "daily" whatever the timestamp. The second run collides and gets daily000.csv.
            // The custom strategy uses the same format and writes custom.csv.
            var task = new DelimitedFileLoadTaskV2
            {
                OutputFolder = folder,
                FileNamingStrategy = FileLoadTaskBaseV2.FileNamingStrategyType.DateCoded,
                TimeStampFormat = "'daily'",
                FileNameExtension = "csv",
            };
            task.Data.Add(new NumericValueField { Header = "Value" });

            RunLoad(task, CoreTests.Data(CoreTests.Pair("M1", "kWh", Utc(0, 1.0))));
            RunLoad(task, CoreTests.Data(CoreTests.Pair("M1", "kWh", Utc(0, 2.0))));
            task.FileNamingStrategy = FileLoadTaskBaseV2.FileNamingStrategyType.Custom;
            task.TimeStampFormat = "'custom'";
            RunLoad(task, CoreTests.Data(CoreTests.Pair("M1", "kWh", Utc(0, 3.0))));

            Assert.Equal(new[] { "Value", "1" }, File.ReadAllLines(Path.Combine(folder, "daily.csv")));
            Assert.Equal(new[] { "Value", "2" }, File.ReadAllLines(Path.Combine(folder, "daily000.csv")));
            Assert.Equal(new[] { "Value", "3" }, File.ReadAllLines(Path.Combine(folder, "custom.csv")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Load_WithADynamicFieldWritesOneRowPerTimestamp()
        {
            string folder = NewFolder();
            var task = new DelimitedFileLoadTaskV2
            {
                OutputFolder = folder,
                FileNamingStrategy = FileLoadTaskBaseV2.FileNamingStrategyType.UseFileNameTaskSettingAndOverwrite,
                FileName = "grouped",
                FileNameExtension = "csv",
            };
            // The dynamic field writes one row per timestamp listing every pair's value there:
            // 00:00 gives "1,3" and 00:15 gives "2". Skip(1) drops the header.
            task.Data.Add(new ValuesField { Header = "Values" });

            RunLoad(task, CoreTests.Data(CoreTests.Pair("M1", "kWh", Utc(15, 2.0), Utc(0, 1.0)), CoreTests.Pair("M2", "kWh", Utc(0, 3.0))));

            Assert.Equal(new[] { "1,3", "2" }, File.ReadAllLines(Path.Combine(folder, "grouped.csv")).Skip(1));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Load_FailsTheTaskWhenTheFileCannotBeWritten()
        {
            // GetTempFileName creates a real file, so a folder below it cannot be created and the
            // task must end with FatalError set.
            string file = Path.GetTempFileName();
            var task = new DelimitedFileLoadTaskV2 { OutputFolder = Path.Combine(file, "out"), FileNameExtension = "csv" };
            task.Data.Add(new SourceNameField { Header = "Source" });

            RunLoad(task, CoreTests.Data(CoreTests.Pair("M1", "kWh", Utc(0, 1.0))), fails: true);
            File.Delete(file);
        }

        /// <summary>
        /// The smallest dynamic field: it only names itself, and the conversion treats it as a list
        /// of values.
        /// </summary>
        private class ValuesField : DynamicFieldBase
        {
            public override string DisplayName => "Values";
        }

        /// <summary>
        /// Any unlisted kind, such as "constant" in the theory, becomes a ConstantValueField of
        /// "North".
        /// </summary>
        private static FieldBase MakeField(string kind)
        {
            switch (kind)
            {
                case "source": return new SourceNameField();
                case "quantity": return new QuantityNameField();
                case "value": return new NumericValueField();
                case "time": return new DateTimeField { DateFormat = "HH:mm", IsUtc = false };
                case "zone": return new TimeZoneNameField();
                case "unit": return new QuantityUnitNameField { ValueNotFoundText = "?" };
                case "sourcequantity": return new SourceQuantityField { IsSourceQuantityDelimiterEnabled = true, SourceQuantityDelimiter = "|" };
                case "values": return new ValuesField();
                default: return new ConstantValueField { Constant = "North" };
            }
        }

        /// <summary>
        /// Each row checks three conversions: one reading of a pair, no input at all, and a grouped
        /// timestamp with values 3 and 4. The per-reading time is 12:00 UTC shown in New York in
        /// January, 07:00. The grouped time is Midnight minus 15 minutes, 23:45. The values field
        /// has no text for the first two conversions, and the constant ignores its input.
        /// </summary>
        [Theory]
        [InlineData("source", "M1", "No Source Info", "No Source Info")]
        [InlineData("quantity", "kWh", "No Quantity Info", "No Quantity Info")]
        [InlineData("value", "4", "No Value Info", "No Value Info")]
        [InlineData("time", "07:00", "No Timestamp Info", "23:45")]
        [InlineData("zone", "America/New_York", "No Time Zone Info", "No Time Zone Info")]
        [InlineData("unit", "kilowatt hours", "No Unit Info", "No Unit Info")]
        [InlineData("sourcequantity", "M1|kWh", "No Source Quantity Info", "No Source Quantity Info")]
        [InlineData("values", null, null, "3,4")]
        [InlineData("constant", "North", "North", "North")]
        public void Field_IsWrittenFromItsInputOrAPlaceholder(string kind, string perReading, string noInput, string grouped)
        {
            var quantity = new DataResource("kWh");
            // The unit field reads this metadata key. Without it the field falls back to its
            // ValueNotFoundText, as the next test shows.
            quantity.ResourceMetaDataDictionary["QuantityUnitName"] = "kilowatt hours";
            var pair = new SQData(new DataResource("M1"), quantity);
            var zone = IONTimeZoneBase.GetTimeZone("America/New_York");
            var tuple = new TVTuple(new Timestamp(new DateTime(2021, 1, 1, 12, 0, 0), zone, false), 4.0);
            FieldBase field = MakeField(kind);

            Assert.Equal(perReading, FileElementToStringVisitor.ConvertFileElementToString(field, pair, tuple));
            Assert.Equal(noInput, FileElementToStringVisitor.ConvertFileElementToString(field));
            Assert.Equal(grouped, FileElementToStringVisitor.ConvertFileElementToString(field, Midnight.AddMinutes(-15), new List<double?> { 3, 4 }));
        }

        [Fact]
        public void QuantityUnitName_FallsBackWhenTheQuantityCarriesNoUnit() =>
            Assert.Equal("?", FileElementToStringVisitor.ConvertFileElementToString(MakeField("unit"), new SQData(new DataResource("M1"), new DataResource("kW")), Utc(0, 1.0)));

        [Fact]
        public void GroupedCache_GroupsReadingsByUtcWithANullSlotForNonNumericValuesUntilInvalidated()
        {
            // The null pair is skipped. M2's non-numeric "open" reading leaves a null slot at
            // 00:00 beside M1's 1.0, and 00:15 holds only 2.0.
            var cache = new GroupedDataCache(useSimpleDataStructure: true, isSortEnabled: true);
            cache.InvalidateCache();
            cache.PopulateCacheFromData(new[]
            {
                CoreTests.Pair("M1", "kWh", Utc(15, 2.0), Utc(0, 1.0)),
                null,
                CoreTests.Pair("M2", "State", Utc(0, "open", false)),
            });

            var enumerator = cache.GetEnumeratorForActiveSimpleCache();
            var rows = new List<KeyValuePair<DateTime, List<double?>>>();
            while (enumerator.MoveNext())
            {
                rows.Add(enumerator.Current);
            }
            Assert.Equal(new[] { Midnight, Midnight.AddMinutes(15) }, rows.Select(r => r.Key));
            Assert.Equal(new double?[] { 1.0, null }, rows[0].Value);
            Assert.Equal(new double?[] { 2.0 }, rows[1].Value);

            // After invalidation there is no active cache and the enumerator is null. Populating
            // from null then gives an empty enumerator, not null.
            cache.InvalidateCache();
            Assert.Null(cache.GetEnumeratorForActiveSimpleCache());
            cache.PopulateCacheFromData(null);
            Assert.False(cache.GetEnumeratorForActiveSimpleCache().MoveNext());
        }
    }
}
