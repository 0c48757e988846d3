/*
 * Unit tests pin down the ETL core's behaviour: job ordering and naming, position counters,
 * shoulder data, time zone and DST handling, interval lengths, the static resource mapper, mapping
 * keys and file naming. Small builders at the top create source/quantity pairs, mappings and task
 * data so each test states its inputs in one line. Several tests save a job to the temp folder and
 * load it back to check what survives. The shoulder test changes the static
 * ShoulderDataKeyGenerator.KeyType and puts it back in a finally block, because that setting is
 * shared by every test that runs later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.FileNaming;
using JaldeMex.ETL.DelimitedFileLoadV2;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using ValreNex.Tactical.Common.DateTimeUtilities;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// The zone that most tests use: four hours behind UTC in July (daylight time) and five
        /// hours behind in January.
        /// </summary>
        private const string NewYork = "America/New_York";
        /// <summary>
        /// Noon local time on a summer day, so New York conversions give 16:00 UTC when DST is
        /// observed and 17:00 when it is not.
        /// </summary>
        private static readonly DateTime July = new DateTime(2021, 7, 1, 12, 0, 0);

        /// <summary>
        /// Builds a pair from a source name, a quantity name and any number of tuples; with no
        /// tuples the pair has an empty list.
        /// </summary>
        internal static SQData Pair(string source, string quantity, params TVTuple[] tuples)
        {
            return new SQData(new DataResource(source), new DataResource(quantity), tuples.ToList());
        }

        /// <summary>
        /// A tuple whose timestamp holds only a local time and no zone, so the mapper's source zone
        /// decides its UTC value.
        /// </summary>
        private static TVTuple Local(DateTime local, object value)
        {
            return new TVTuple(new Timestamp(local, true), value);
        }

        /// <summary>
        /// Quantity mapping with a scaling factor that defaults to 1, so values pass through
        /// unchanged unless a test gives one.
        /// </summary>
        private static QuantityMapping Qm(string start, string end, double scale = 1)
        {
            return new QuantityMapping { StartName = start, EndName = end, ScalingFactor = scale };
        }

        /// <summary>
        /// Source mapping in the given zone that carries the listed quantity mappings; quantities
        /// can be left out.
        /// </summary>
        private static SourceQuantityMapping Sqm(string start, string end, string timezone, params QuantityMapping[] quantities)
        {
            return new SourceQuantityMapping(new SourceMapping(timezone) { StartName = start, EndName = end }, quantities.ToList());
        }

        /// <summary>
        /// Mapper preloaded with the given mappings in order; the order matters where two mappings
        /// share a start name.
        /// </summary>
        internal static StaticResourceMapper Mapper(params SourceQuantityMapping[] mappings)
        {
            var mapper = new StaticResourceMapper();
            mapper.SourceQuantityMappings.AddRange(mappings);
            return mapper;
        }

        /// <summary>
        /// Wraps pairs in the task data that DoMapping works on.
        /// </summary>
        internal static TaskData Data(params SQData[] pairs)
        {
            var data = new TaskData();
            data.Pairs.AddRange(pairs);
            return data;
        }

        [Fact]
        public void Job_WithoutExtractFirstIsRefusedBeforeAnyTaskIsSetUp()
        {
            // Kept so the test can check later that this second load task was never set up.
            var last = new DelimitedFileLoadTaskV2();
            var job = new Job { Name = "wrong-order" };
            job.Tasks.Add(new DelimitedFileLoadTaskV2());
            job.Tasks.Add(last);
            // The log repository is looked up by the job's name in the next lines, so logging must
            // be set up before the appender is attached.
            job.LogInfo.SetupLogging(job.Name);
            var memory = new MemoryAppender();
            ((Hierarchy)LogManager.GetRepository(job.Name)).Root.AddAppender(memory);

            // The first task is a load task, not an extract, so Execute returns false and the
            // refusal is logged.
            Assert.False(job.Execute());
            Assert.Contains(memory.GetEvents(), e => e.RenderedMessage.Contains("You have not defined both an extract and load task"));
            // A null repository on the last task shows the job stopped before setting up any task.
            Assert.Null(last.LoggerRepository);
        }

        [Theory]
        [InlineData("Daily import", true, "valid")]
        [InlineData("   ", false, "cannot be empty")]
        [InlineData("north/south", false, "cannot include")]
        [InlineData("Run-Job-North", false, "cannot contain -job")]
        public void ValidateJobName_RefusesEmptyNamesPathCharactersAndEngineSwitches(string name, bool valid, string message)
        {
            // The message is filled in for valid names too, which is why every case, including the
            // valid one, checks a piece of text.
            Assert.Equal(valid, Job.ValidateJobName(name, out string text));
            Assert.Contains(message, text);
        }

        [Fact]
        public void PositionCounters_KeepTheirFirstValueAndAreLookedUpDeletedAndClearedByKey()
        {
            // An empty manager answers null through the indexer instead of throwing.
            var positions = new PositionManager();
            Assert.Null(positions["M1.kWh"]);

            PositionCounter first = positions.AddPositionCounter("M1.kWh", "100");
            // Adding an existing key gives back the first counter, and its value stays "100"
            // instead of becoming "200".
            Assert.Same(first, positions.AddPositionCounter("M1.kWh", "200"));
            Assert.Equal("100", positions["M1.kWh"].Val);

            positions.AddPositionCounter("M2.kW", "5");
            // FindByKeyword matches part of a key, while FindExact needs the whole key, so "M2"
            // finds nothing.
            Assert.Equal("M2.kW", positions.FindByKeyword("M2").Key);
            Assert.Null(positions.FindExact("M2"));
            Assert.True(positions.DeletePositionCounter(positions.FindExact("M2.kW")));
            Assert.Null(positions["M2.kW"]);
            // After deleting M2.kW, only M1.kWh is left.
            Assert.Single(positions.PositionCounters);

            positions.Clear();
            Assert.Null(positions["M1.kWh"]);
            // Once Clear has run, the key can be added again with a new value.
            Assert.Equal("300", positions.AddPositionCounter("M1.kWh", "300").Val);
        }

        [Fact]
        public void PositionCounters_SavedWithTheJobAreFoundAgainAfterLoading()
        {
            var job = new Job { Name = "positions" };
            job.PositionManager.AddPositionCounter("M1.kWh", "2021-07-01");
            // These two entries go straight into the list, skipping AddPositionCounter: one has an
            // empty key, the other repeats M1.kWh.
            job.PositionManager.PositionCounters.Add(new PositionCounter("", "no key"));
            job.PositionManager.PositionCounters.Add(new PositionCounter("M1.kWh", "duplicate"));
            string file = Path.Combine(Path.GetTempPath(), "JOB_positions.xml");
            Job.SaveJob(file, job);

            PositionManager loaded = Job.LoadJob(file).PositionManager;
            // After loading, the duplicate's value is lost and the first value "2021-07-01" is
            // kept.
            Assert.Equal("2021-07-01", loaded["M1.kWh"].Val);
            // The empty key is dropped, so the loaded dictionary has exactly one key.
            Assert.Equal(new[] { "M1.kWh" }, loaded.PositionCounterDictionary.Keys);
        }

        [Fact]
        public void ShoulderData_SetUnderCallerKeysIsFoundAgainAfterLoading()
        {
            var job = new Job { Name = "shoulders", ShoulderManager = new ShoulderManager(ShoulderDataKeyOptionType.Key) };
            try
            {
                // Each tuple's value is its own quantity name, so reading Val after loading shows
                // which pair's data was found.
                var pairs = new[] { "kW", "kWh" }.Select(q => Pair("M1", q, new TVTuple(new Timestamp(July, IONTimeZoneBase.GetTimeZone(NewYork), true), q))).ToList();
                // Each pair gets a position counter named after its source and quantity.
                pairs.ForEach(p => p.PositionCounter = new PositionCounter("M1." + p.Quantity.ResourceName, ""));
                pairs.ForEach(p => job.ShoulderManager.SetShoulderDataFor("module", "M1", p.Quantity.ResourceName, p));
                string file = Path.Combine(Path.GetTempPath(), "JOB_shoulders.xml");
                Job.SaveJob(file, job);

                ShoulderManager loaded = Job.LoadJob(file).ShoulderManager;
                // Set only after loading, so the lookup uses the caller's key; the static setting
                // affects every later test, which is why it is reset below.
                ShoulderDataKeyGenerator.KeyType = ShoulderDataKeyOptionType.Key;
                // The ?. turns a missing entry into null, so the sequence would fail to match
                // instead of throwing.
                Assert.Equal(new[] { "kW", "kWh" }, pairs.Select(p => loaded.GetShoulderDataFor("module", p, "M1", p.Quantity.ResourceName)?.Val));
            }
            finally
            {
                // Put the shared setting back to SQStartNames, even when an assertion above fails.
                ShoulderDataKeyGenerator.KeyType = ShoulderDataKeyOptionType.SQStartNames;
            }
        }

        [Fact]
        public void Timestamp_AssigningAZoneFillsWhicheverTimeIsMissing()
        {
            var zone = IONTimeZoneBase.GetTimeZone(NewYork);
            var fromLocal = new Timestamp(July, true);
            // A local time with no zone cannot give a UTC time, so the timestamp counts as
            // incomplete.
            Assert.False(fromLocal.IsComplete);
            fromLocal.Timezone = zone;
            // Here the UTC time is known and the zone fills in the local time: 12:00 UTC in
            // January is 07:00 in New York.
            var fromUtc = new Timestamp(new DateTime(2021, 1, 1, 12, 0, 0), false) { Timezone = zone };
            // When both times are already present, giving a new zone leaves the stored local time
            // as it was.
            var both = new Timestamp(July, new DateTime(2000, 1, 1), zone) { Timezone = IONTimeZoneBase.GetTimeZone("UTC") };

            // 12:00 local in July plus the four-hour daylight offset gives 16:00 UTC.
            Assert.Equal(new DateTime(2021, 7, 1, 16, 0, 0), fromLocal.TimestampUTC);
            Assert.True(fromLocal.IsComplete);
            Assert.Equal(new DateTime(2021, 1, 1, 7, 0, 0), fromUtc.TimestampSourceLocal);
            Assert.Equal(new DateTime(2000, 1, 1), both.TimestampSourceLocal);
            // In January the offset is five hours, so 12:00 local becomes 17:00 UTC.
            Assert.Equal(new DateTime(2021, 1, 1, 17, 0, 0), new Timestamp(new DateTime(2021, 1, 1, 12, 0, 0), zone, true).TimestampUTC);
        }

        [Fact]
        public void HandleDSTBoundaries_ShiftsOnlyTheRepeatOfALocalTimeInTheFallBackHour()
        {
            var zone = IONTimeZoneBase.GetTimeZone(NewYork);
            // 01:30 on the day New York leaves daylight time; this local time happens twice, at
            // 05:30 and at 06:30 UTC.
            var fallBack = new DateTime(2021, 11, 7, 1, 30, 0);
            var pair = Pair("M1", "kWh",
                new TVTuple(new Timestamp(fallBack, zone, true), 1.0),
                new TVTuple(new Timestamp(fallBack, zone, true), 2.0),
                new TVTuple(new Timestamp(fallBack.AddMinutes(15), zone, true), 3.0),
                new TVTuple(new Timestamp(July, zone, true), 4.0),
                new TVTuple(new Timestamp(July, zone, true), 5.0));
            var manager = new TimeManager();
            // Reads the current UTC times again on each call, so the lists before and after can be
            // compared.
            Func<DateTime[]> utc = () => pair.Tuples.Select(t => t.Timestamp.TimestampUTC).ToArray();
            DateTime[] before = utc();

            // With the flag off, no timestamp moves.
            manager.HandleDSTBoundaries(new List<SQData> { pair }, false);
            Assert.Equal(before, utc());

            manager.HandleDSTBoundaries(new List<SQData> { pair }, true);
            // Only the second 01:30 moves an hour later; 01:45 is not a repeat, and the repeated
            // July time is not in a fall-back hour, so neither moves.
            Assert.Equal(new[] { before[0], before[1].AddHours(1), before[2], before[3], before[4] }, utc());
            // The shifted repeat lands at 06:30 UTC, the second time 01:30 happens that night.
            Assert.Equal(new DateTime(2021, 11, 7, 6, 30, 0), utc()[1]);
        }

        /// <summary>
        /// Minimal value object carrying extra timestamps inside a tuple's value, which TimeManager
        /// looks for and converts.
        /// </summary>
        private class ReadingWithTimestamps : IConvertibleTimestampManager
        {
            public IDictionary<string, TimestampWrapper> TimestampsToConvert { get; } = new Dictionary<string, TimestampWrapper>();
        }

        [Fact]
        public void HandleAdditionalTimestampConversions_ConvertsValueTimestampsInTheTuplesZone()
        {
            var zoned = new ReadingWithTimestamps();
            // Both readings start with the same local peak time and no zone of their own.
            zoned.TimestampsToConvert["peak"] = new TimestampWrapper(July, null, true, false);
            var unzoned = new ReadingWithTimestamps();
            unzoned.TimestampsToConvert["peak"] = new TimestampWrapper(July, null, true, false);
            var pair = Pair("M1", "kWh",
                new TVTuple(new Timestamp(July, IONTimeZoneBase.GetTimeZone(NewYork), true), zoned),
                new TVTuple(new Timestamp(July, true), unzoned));

            // Each peak time is converted in the zone of the tuple that holds it.
            new TimeManager().HandleAdditionalTimestampConversions(new List<SQData> { pair });

            bool converted = false;
            // The zoned tuple's peak becomes 16:00 UTC, July noon in New York.
            Assert.Equal(new DateTime(2021, 7, 1, 16, 0, 0), zoned.TimestampsToConvert["peak"].GetTimestampUTC(ref converted));
            Assert.True(converted);
            // The same flag variable is reused; this call sets it back to false because the
            // tuple's timestamp has no zone.
            unzoned.TimestampsToConvert["peak"].GetTimestampUTC(ref converted);
            Assert.False(converted);
        }

        /// <summary>
        /// First case: sorted times 0, 14, 29, 60, 74 leave gaps of 14, 15, 31 and 14 minutes; the
        /// expected 15 shows that nearby gaps count as one length.
        /// </summary>
        [Theory]
        [InlineData(15, new[] { 29, 0, 74, 14, 60 })]
        [InlineData(1440, new[] { 0, 1430, 2870 })]
        [InlineData(5, new[] { 0, 15 })]
        [InlineData(-1, new int[0])]
        public void IntervalLength_IsTheMostFrequentSnappedGapOrTheDefault(int expected, int[] minutes)
        {
            // The default of 5 lets the test tell a discovered length from a fallback.
            var manager = new IntervalLengthManager { DefaultIntervalMinutes = 5 };
            var pair = Pair("M1", "kWh", minutes.Select(m => new TVTuple(new Timestamp(July.AddMinutes(m), false), 1.0)).ToArray());

            manager.ProcessIntervalLengths(new List<SQData> { pair });

            Assert.Equal(expected, pair.IntervalMinutes);
            // Only lengths worked out from data (15 and 1440 here) are stored; the default and -1
            // add no entry.
            Assert.Equal(expected > 5 ? 1 : 0, manager.IntervalLengths.Count);
        }

        [Fact]
        public void IntervalLength_ConfiguredEntriesWinAndDiscoveredOnesAreFoundByThePreMappingName()
        {
            var manager = new IntervalLengthManager();
            // A length set in advance for M2 replaces whatever its samples would give.
            manager.IntervalLengths.Add(new IntervalLength("M2", "kWh", 60));
            TVTuple[] fiveMinutes = { new TVTuple(new Timestamp(July, false), 1.0), new TVTuple(new Timestamp(July.AddMinutes(5), false), 1.0), new TVTuple(new Timestamp(July.AddMinutes(10), false), 1.0) };
            var discovered = Pair("M1", "kWh", fiveMinutes);
            var configured = Pair("M2", "kWh", fiveMinutes);
            manager.ProcessIntervalLengths(new List<SQData> { discovered, configured });
            // M1 has no configured entry, so its five-minute gaps give 5.
            Assert.Equal(5, discovered.IntervalMinutes);
            Assert.Equal(60, configured.IntervalMinutes);

            var mapped = Pair("M1", "kWh");
            // After being renamed, the pair is still found by its name before mapping, M1, and
            // takes up the 5 stored above.
            mapped.Source.MapToNewResourceName("Site.M1");
            var unknown = Pair("M3", "kWh");
            manager.RetrieveProcessedIntervalLengths(new List<SQData> { mapped, unknown });
            Assert.Equal(5, mapped.IntervalMinutes);
            // A pair that was never processed gets -1.
            Assert.Equal(-1, unknown.IntervalMinutes);
        }

        [Theory]
        [InlineData(true, 16)]
        [InlineData(false, 17)]
        public void StaticMapper_RenamesThePairAppliesTheSourceZoneAndScalesNumericValues(bool observeDST, int utcHour)
        {
            // kWh is scaled by 1000; kW has a factor of 0, which the assertions show leaves values
            // unchanged.
            var mapper = Mapper(Sqm("M1", "Site.M1", NewYork, Qm("kWh", "Energy", 1000), Qm("kW", "Power", 0)));
            // The second tuple holds text, which is kept as it is and not scaled.
            var energy = Pair("M1", "kWh", Local(July, 2.5), new TVTuple(new Timestamp(July, true), "n/a", false));
            var power = Pair("M1", "kW", Local(July, 3.0));
            // The mapping has no V quantity, so this pair keeps its name and value.
            var voltage = Pair("M1", "V", Local(July, 4.0));

            mapper.DoMapping(Data(energy, power, voltage), true, observeDST, true);

            Assert.Equal("Site.M1", energy.Source.ResourceName);
            // The resource name changes, but StartName still holds the name before mapping.
            Assert.Equal("M1", energy.Source.StartName);
            Assert.Equal(new[] { "Energy", "Power", "V" }, new[] { energy, power, voltage }.Select(p => p.Quantity.ResourceName));
            // The local noon is read in the source's New York zone: 16:00 UTC with DST observed,
            // 17:00 without.
            Assert.Equal(new DateTime(2021, 7, 1, utcHour, 0, 0), energy.Tuples[0].Timestamp.TimestampUTC);
            // 2.5 × 1000 = 2500; text, the zero factor and the unmapped quantity all keep their
            // values.
            Assert.Equal(new object[] { 2500.0, "n/a", 3.0, 4.0 }, new[] { energy, power, voltage }.SelectMany(p => p.Tuples).Select(t => t.Val));
        }

        [Fact]
        public void StaticMapper_RefusesASourceWithoutATimeZone()
        {
            var mapper = Mapper(Sqm("M1", "Site.M1", NewYork, Qm("kWh", "Energy")));
            // M9 has no mapping and no default zone is set, so mapping throws, and the message
            // names the source.
            var ex = Assert.Throws<ApplicationException>(() => mapper.DoMapping(Data(Pair("M9", "kWh", Local(July, 1.0))), true, true, false));
            Assert.Contains("M9", ex.Message);
        }

        [Theory]
        [InlineData(true, "B.M1", "Power", 3.0, 12)]
        [InlineData(false, "A.M1", "kW", 1.0, 16)]
        public void StaticMapper_SingleQuantityModeKeysEachPairOnItsOwn(bool singleQuantity, string source, string quantity, double value, int utcHour)
        {
            // Two mappings share the start name M1: one in New York for kWh ×2, one in UTC for kW
            // ×3.
            var mapper = Mapper(Sqm("M1", "A.M1", NewYork, Qm("kWh", "Energy", 2)), Sqm("M1", "B.M1", "UTC", Qm("kW", "Power", 3)));
            mapper.IsSingleQuantityPerMappingItemEnabled = singleQuantity;
            var energy = Pair("M1", "kWh", Local(July, 1.0));
            var power = Pair("M1", "kW", Local(July, 1.0));

            // In single-quantity mode each pair is matched by source and quantity, so kW finds the
            // second mapping.
            mapper.DoMapping(Data(energy, power), true, true, true);

            Assert.Equal(("A.M1", "Energy", 2.0), (energy.Source.ResourceName, energy.Quantity.ResourceName, (double)energy.Tuples[0].Val));
            // Otherwise the pair is matched on source alone, takes the first mapping, which has no
            // kW, and keeps its quantity name and value.
            Assert.Equal((source, quantity, value), (power.Source.ResourceName, power.Quantity.ResourceName, (double)power.Tuples[0].Val));
            // The chosen mapping's zone sets the UTC hour: 12 in UTC, 16 in New York.
            Assert.Equal(new DateTime(2021, 7, 1, utcHour, 0, 0), power.Tuples[0].Timestamp.TimestampUTC);
        }

        [Theory]
        [InlineData(false, "Down.M1", "DownEnergy", 10.0, 12)]
        [InlineData(true, "Site.M1", "Energy", 1000.0, 16)]
        public void StaticMapper_DownstreamEntryTakesOverUnlessTheSourceIsLinked(bool linked, string source, string quantity, double value, int utcHour)
        {
            // The downstream entry's start name joins source and quantity (M1.kWh).
            var downstream = Sqm("M1.kWh", "Down.M1", "UTC", Qm("kWh", "DownEnergy", 10));
            downstream.Source.IsDownstream = true;
            var mapper = Mapper(Sqm("M1", "Site.M1", NewYork, Qm("kWh", "Energy", 1000)), downstream);
            var pair = Pair("M1", "kWh", Local(July, 1.0));
            if (linked)
            {
                pair.Source.SetIsLinkedFlag(true);
            }

            mapper.DoMapping(Data(pair), true, true, true);

            // An unlinked pair takes the downstream entry (scale 10, UTC); a linked one keeps its
            // normal mapping (scale 1000, New York).
            Assert.Equal((source, quantity, value), (pair.Source.ResourceName, pair.Quantity.ResourceName, (double)pair.Tuples[0].Val));
            Assert.Equal(new DateTime(2021, 7, 1, utcHour, 0, 0), pair.Tuples[0].Timestamp.TimestampUTC);
        }

        [Fact]
        public void StaticMapper_AutoSourceDiscoveryUsesQuantityListCandidateNameAndDefaultZone()
        {
            var mapper = new StaticResourceMapper { ResourceMappingMode = ResourceMappingMode.AutoSourceDiscovery, DefaultTimezone = "UTC" };
            // In discovery mode, quantities are mapped by their position in the start and end
            // lists: kWh becomes Energy.
            mapper.SetStartQuantities(new List<DataResource> { new DataResource("kWh") });
            mapper.SetEndQuantities(new List<DataResource> { new DataResource("Energy") });
            var pair = Pair("M9", "kWh", Local(July, 1.0));
            // The source's end name comes from the candidate set on the pair itself.
            pair.Source.SetEndNameCandidate("Site.M9");

            mapper.DoMapping(Data(pair), true, true, false);

            Assert.Equal(("Site.M9", "Energy"), (pair.Source.ResourceName, pair.Quantity.ResourceName));
            // DefaultTimezone is UTC, so the local noon is also noon in UTC.
            Assert.Equal(July, pair.Tuples[0].Timestamp.TimestampUTC);
        }

        [Fact]
        public void StaticMapper_ImportsOnePairPerQuantityOfEnabledMappings()
        {
            var disabled = Sqm("M2", "Site.M2", NewYork, Qm("kWh", "Energy"));
            // Mappings with Import turned off give no pairs.
            disabled.Import = false;
            var linked = Sqm("M3", "Site.M3", NewYork, Qm("kWh", "Energy"));
            linked.Source.IsLinked = true;
            var mapper = Mapper(Sqm("M1", "Site.M1", NewYork, Qm("kWh", "Energy"), Qm("kW", "Power")), disabled, linked);

            List<SQData> pairs = mapper.GetSourceQuantityPairsForImport();
            // One pair per quantity, in mapping order; the disabled M2 is left out.
            Assert.Equal(new[] { "M1.kWh", "M1.kW", "M3.kWh" }, pairs.Select(p => p.Source.ResourceName + "." + p.Quantity.ResourceName));
            // Only pairs from a linked source carry the IsLinked metadata entry.
            Assert.True((bool)pairs[2].Source.ResourceMetaDataDictionary["IsLinked"]);
            Assert.False(pairs[0].Source.ResourceMetaDataDictionary.ContainsKey("IsLinked"));

            mapper.SetStartQuantities(new List<DataResource> { new DataResource("kWh"), new DataResource("kW") });
            // Given a source list, the result is every source crossed with every start quantity,
            // sources in the outer loop.
            List<SQData> product = mapper.GetSourceQuantityPairsForImport(new List<DataResource> { new DataResource("S1"), new DataResource("S2") });
            Assert.Equal(new[] { "S1.kWh", "S1.kW", "S2.kWh", "S2.kW" }, product.Select(p => p.Source.ResourceName + "." + p.Quantity.ResourceName));
        }

        [Fact]
        public void StaticMapper_StartAndEndSourcesPairByIndexAndRetainedEndNamesSurviveANewLookup()
        {
            var mapper = new StaticResourceMapper { DefaultTimezone = "UTC" };
            // Blank entries are skipped before pairing by position, so M2 lines up with Site.M2
            // and not with the blank.
            mapper.SetStartSources(new List<DataResource> { new DataResource("M1"), new DataResource(" "), new DataResource("M2") });
            mapper.SetEndSources(new List<DataResource> { new DataResource("Site.M1"), new DataResource("Site.M2") });
            Assert.Equal(new[] { "M1>Site.M1", "M2>Site.M2" }, mapper.SourceMappings.Select(s => s.StartName + ">" + s.EndName));
            Assert.All(mapper.SourceMappings, s => Assert.Equal("UTC", s.Timezone));

            // With retention on, M1 keeps its mapping and moves after the others; M2 keeps only
            // its end name and M3 arrives without one.
            mapper.SetStartSources(new List<DataResource> { new DataResource("M1"), new DataResource("M3") }, true);
            Assert.Equal(new[] { ">Site.M2", "M1>Site.M1", "M3>" }, mapper.SourceMappings.Select(s => s.StartName + ">" + s.EndName));
            Assert.True(mapper.SourceMappings[1].IsRetainedFromPreviousLookup);

            mapper.SetEndSources(new List<DataResource> { new DataResource("X"), new DataResource("Y"), new DataResource("Z") }, true);
            // New end names fill positions 0 and 2; the retained M1 keeps Site.M1, and Y, which
            // falls on its position, is not used.
            Assert.Equal(new[] { ">X", "M1>Site.M1", "M3>Z" }, mapper.SourceMappings.Select(s => s.StartName + ">" + s.EndName));
        }

        [Fact]
        public void StaticMapper_AddedQuantitiesJoinAnExistingSourceOnceAndNewSourcesAreMarkedNew()
        {
            var existing = Sqm("M1", "Site.M1", "UTC", Qm("kWh", "Energy"));
            var mapper = Mapper(existing);
            var power = Qm("kW", "Power");

            // The M1 entry has no end name, so it is merged into the existing M1 mapping instead
            // of being added.
            mapper.AddSourceQuantityMappings(
                new List<SourceMapping> { new SourceMapping("UTC") { StartName = "M1" }, new SourceMapping("UTC") { StartName = "M2", EndName = "Site.M2" } },
                new List<QuantityMapping> { Qm("kWh", "Other"), power });

            // kWh is already mapped for M1, so only kW is added; kWh keeps its end name Energy,
            // not Other.
            Assert.Equal(new[] { "Energy", "Power" }, existing.Quantities.Select(q => q.EndName));
            Assert.Equal(MappingState.Modified, existing.SourceMappingState);
            Assert.Equal(MappingState.New, existing.GetQuantityState(power));
            SourceQuantityMapping added = Assert.Single(mapper.SourceQuantityMappings, s => s.SourceStartName == "M2");
            Assert.Equal(MappingState.New, added.SourceMappingState);
            // The new source M2 gets both quantities, including kWh mapped to Other.
            Assert.Equal(new[] { "Other", "Power" }, added.Quantities.Select(q => q.EndName));
        }

        [Fact]
        public void StaticMapper_FlattenedPairsAreCopiesAndConfiguredPairsWinOverDiscoveredOnes()
        {
            var mapper = Mapper(Sqm("M1", "Site.M1", "UTC", Qm("kWh", "Energy"), Qm("kW", "Power")));
            // A discovered pair with the same M1/kWh start as a configured one is dropped in
            // favour of the configured one.
            mapper.AddItemToPairsDiscoveryResultSet(Sqm("M1", "Elsewhere", "UTC", Qm("kWh", "Other")));
            mapper.AddItemToPairsDiscoveryResultSet(Sqm("M2", "Site.M2", "UTC", Qm("kWh", "Energy")));

            // Flattening gives one mapping per quantity; true brings in the discovered pairs that
            // were not already configured.
            List<SourceQuantityMapping> flat = mapper.GetFlattenedPairs(true).ToList();
            Assert.Equal(new[] { "M1/kWh>Site.M1/Energy", "M1/kW>Site.M1/Power", "M2/kWh>Site.M2/Energy" },
                flat.Select(s => s.SourceStartName + "/" + s.Quantities.Single().StartName + ">" + s.SourceEndName + "/" + s.Quantities[0].EndName));
            // Without discovered pairs only the two configured quantities are left.
            Assert.Equal(2, mapper.GetFlattenedPairs(false).Count());

            flat[0].Quantities[0].EndName = "changed";
            // Changing a flattened item leaves the mapper's own mapping unchanged.
            Assert.Equal("Energy", mapper.SourceQuantityMappings[0].Quantities[0].EndName);
        }

        [Theory]
        [InlineData("North", "North.Meter1")]
        [InlineData("", "Meter1")]
        public void SourceMapping_EndNameCarriesItsGroupPrefixAndFollowsANewOne(string group, string expected)
        {
            var mapping = new SourceMapping { EndName = "Site.Meter1" };
            // The prefix is the part of the end name before the dot.
            Assert.Equal("Site", mapping.GroupingPrefixForEndName);

            mapping.GroupingPrefixForEndName = group;

            // A new prefix replaces the old one; an empty prefix leaves only the name after the
            // dot.
            Assert.Equal(expected, mapping.EndName);
            Assert.Equal(expected, mapping.Clone().EndName);
        }

        [Fact]
        public void MappingItemKeys_UseTheChosenNamesAndAreEmptyWhenOneIsMissing()
        {
            var source = new DataResource("M1");
            source.MapToNewResourceName("Site.M1");
            var quantity = new DataResource("kWh");
            quantity.MapToNewResourceName("Energy");
            var pair = new SQData(source, quantity);

            // Keys join source and quantity with ":::"; true uses the names before mapping and
            // false the mapped names.
            Assert.Equal("M1:::kWh", MappingItemKeyHelper.GetPairKey(pair, true));
            Assert.Equal("Site.M1:::Energy", MappingItemKeyHelper.GetPairKey(pair, false));
            Assert.Equal("M1:::kWh", MappingItemKeyHelper.GetPairKey(source, quantity, true));
            Assert.Equal("Site.M1:::Energy", MappingItemKeyHelper.GetPairKey(source, quantity, false));
            // A source that was never renamed has no mapped name, so the key is empty.
            Assert.Equal(string.Empty, MappingItemKeyHelper.GetPairKey(new DataResource("M1"), quantity, true));
            Assert.Equal(string.Empty, MappingItemKeyHelper.GetPairKey(new SQData(source, null), true));
            Assert.Equal("M1:::kWh", Sqm("M1", "Site.M1", "UTC", Qm("kWh", "Energy")).PairKey);
            // A blank start name also gives an empty key.
            Assert.Equal(string.Empty, Sqm(" ", "Site.M1", "UTC", Qm("kWh", "Energy")).PairKey);
            // A null quantity mapping throws here, whereas a null quantity on a pair gives an
            // empty key.
            Assert.Throws<ArgumentNullException>(() => MappingItemKeyHelper.GetPairKey(new SourceMapping(), null));
        }

        [Fact]
        public void SingleTimestampFileName_NeedsEveryParameterAndUsesTheGivenFormat()
        {
            var parameters = new Dictionary<string, object>
            {
                { GetFileNameParameterNames.RepresentativeDataTimestamp, new DateTime(2021, 7, 1, 12, 30, 0) },
                { GetFileNameParameterNames.DateTimeFormatString, "yyyy'/'MM'/'dd HHmm" },
                { GetFileNameParameterNames.FileExtension, "csv" },
                { GetFileNameParameterNames.DirectoryPath, "out" + Path.DirectorySeparatorChar },
            };
            var dataTime = new SingleTimestampFileNamingConvention(SingleTimestampFileNamingConvention.FileNamingOptions.SingleTimestampRepresentingDataInFile);

            var named = dataTime.GetFileName(new GetFileNameParameters(parameters));
            Assert.True(named.WasOperationSuccessful);
            // The slashes in the format come out as underscores in the file name.
            Assert.Equal("out" + Path.DirectorySeparatorChar + "2021_07_01 1230.csv", named.FileName);
            // The default naming option does not work with only these parameters, so the call
            // fails.
            Assert.False(new SingleTimestampFileNamingConvention().GetFileName(new GetFileNameParameters(parameters)).WasOperationSuccessful);

            // A lone % is not a valid date format on its own, so formatting fails and the error is
            // reported instead of thrown.
            parameters[GetFileNameParameterNames.DateTimeFormatString] = "%";
            var badFormat = dataTime.GetFileName(new GetFileNameParameters(parameters));
            Assert.False(badFormat.WasOperationSuccessful);
            Assert.NotEmpty(badFormat.ErrorMessage);

            parameters.Remove(GetFileNameParameterNames.DirectoryPath);
            // Without a directory path the name cannot be built.
            Assert.False(dataTime.GetFileName(new GetFileNameParameters(parameters)).WasOperationSuccessful);
        }
    }
}
