/*
 * Unit tests for the name, PQ-event, waveform, data-log and schema helpers. Most tests call static
 * helpers with inline data. Three private types supply the inputs the transformer and
 * quantity-name lookup need: a phase-type dictionary, and an event that also exposes a priority, a
 * state and a fixed timestamp. The waveform tests share CreateWaveform, which fixes the time zone,
 * scale and offset so that expected sample values and timestamps can be worked out by hand. Two
 * tests touch outside resources: one writes a Recorders.xml file beside the application, and one
 * reads Registry rows from two seeded databases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaldeMex.ETL.Common.IONEnterpriseUtilities.NameManagement;
using JaldeMex.ETL.Common.StruxurewarePowerMonitoringUtilities;
using JaldeMex.Tactical.Common.PQEvents;
using JaldeMex.Tactical.Common.Waveforms;
using JaldeMex.Tactical.Common.Waveforms.SampleConverters.Factory;
using ValreNex.Tactical.Common.DataUtilities.Metadata;
using ValreNex.Tactical.Common.DateTimeUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.Classification;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.PowerQuality;
using ValreNex.Tactical.Common.IONEnterpriseUtilities.SMSIntegration;
using Xunit;
using StringHelpers = ValreNex.Tactical.Common.StringUtilities.StringUtilities;

namespace JaldeMexETL.Tests
{
    public class IONEnterpriseUtilitiesTests
    {
        #region Source and group names

        [Theory]
        [InlineData("Group.Meter 1", "Group.Meter_1", "Group", true)]
        [InlineData("My Group.A.B", "My_Group.A_B", "My_Group", true)]
        [InlineData(".Meter", "_Meter", "", false)]
        [InlineData("Meter (main)#2", "Meter_(main)_2", "", false)]
        public void ValidateIonEnterpriseName_SplitsAtFirstPeriodAndCleansBothParts(string raw, string expected, string expectedGroup, bool expectedHasGroup)
        {
            string cleaned, group;
            bool hasGroup;
            IONEnterpriseUtilities.ValidateIonEnterpriseName(raw, out cleaned, out group, out hasGroup);

            Assert.Equal(expected, cleaned);
            Assert.Equal(expectedGroup, group);
            Assert.Equal(expectedHasGroup, hasGroup);
        }

        [Theory]
        [InlineData("ns//src", true, "ns", "src")]
        [InlineData("a//b//c", false, "", "")]
        [InlineData("no separator", false, "", "")]
        public void GetNamespaceAndSourceFromDelimitedString_NeedsExactlyTwoParts(string text, bool expected, string expectedNamespace, string expectedSource)
        {
            string ns, source;
            Assert.Equal(expected, IONEnterpriseUtilities.GetNamespaceAndSourceFromDelimitedString(text, out ns, out source));
            Assert.Equal(expectedNamespace, ns);
            Assert.Equal(expectedSource, source);
        }

        [Theory]
        [InlineData("Voltage A-B (avg) max", true)]
        [InlineData("Voltage A-B (avg)", false)]
        [InlineData(" Voltage", false)]
        [InlineData("Voltage-", false)]
        [InlineData("kWh/h", false)]
        public void IsValidPmeQuantityNameCandidate_FollowsThePmeNamingRule(string name, bool expected)
        {
            Assert.Equal(expected, IONEnterpriseUtilities.IsValidPmeQuantityNameCandidate(name));
        }

        [Fact]
        public void IsValidPmeQuantityNameCandidate_RejectsNamesLongerThan255()
        {
            // 255 characters is the longest name accepted, and one more character fails.
            Assert.True(IONEnterpriseUtilities.IsValidPmeQuantityNameCandidate(new string('a', 255)));
            Assert.False(IONEnterpriseUtilities.IsValidPmeQuantityNameCandidate(new string('a', 256)));
        }

        [Theory]
        [InlineData("Grp.Src", true, "Grp", "Src")]
        [InlineData("Src", true, "", "Src")]
        [InlineData("A.B.C", false, "", "")]
        public void SplitSourceName_AcceptsAtMostOneGroup(string name, bool expected, string expectedGroup, string expectedSource)
        {
            string group, source;
            Assert.Equal(expected, IONEnterpriseSourceNameManager.SplitSourceName(name, out group, out source));
            Assert.Equal(expectedGroup, group);
            Assert.Equal(expectedSource, source);
        }

        [Fact]
        public void JoinIONELoadSource_IsUndoneBySplitSourceName()
        {
            string group, source;
            // Joining a group and a source and then splitting the result must give back both parts
            // unchanged.
            IONEnterpriseSourceNameManager.SplitSourceName(IONEnterpriseSourceNameManager.JoinIONELoadSource("Site", "Meter_1"), out group, out source);

            Assert.Equal("Site", group);
            Assert.Equal("Meter_1", source);
        }

        [Fact]
        public void ValidateSourceAndGroupName_LengthMustStayBelowTheMaximumAndTheMessageComesFromTheResources()
        {
            // The limits given to the constructor are 5 for groups and 10 for sources. A name
            // passes only while its length stays below its limit: "Meter_001" has 9 characters and
            // "Meter_0001" has 10, while "Site" has 4 and "Sites" has 5.
            var manager = new IONEnterpriseSourceNameManager(5, 10);
            string message = null;

            Assert.True(manager.ValidateSourceName("Meter_001", ref message));
            Assert.False(manager.ValidateSourceName("Meter_0001", ref message));
            Assert.False(manager.ValidateSourceName("###", ref message));
            // After the "###" call the message describes a regular-expression mismatch, so the
            // assert reads the message from the latest failing call.
            Assert.Contains("matches Regular Expression", message);

            Assert.True(manager.ValidateGroupName("Site", ref message));
            Assert.False(manager.ValidateGroupName("Sites", ref message));
            Assert.StartsWith("Group Record with Group ID 0", message);
        }

        [Fact]
        public void CreateNetworkDevice_ReadsTheLabelsDeviceMetadataWrites()
        {
            var metadata = new DeviceMetadata
            {
                DeviceName = "Site.Meter 7",
                DeviceType = "PM800",
                IPAddress = "10.1.2.3",
                ModbusID = "17",
                ConnectionName = "Line 1",
                CommunicationType = "ModbusTCP",
            };

            // The metadata collection is fed straight into the device factory, so the labels
            // DeviceMetadata writes must match the keys the factory reads.
            var device = IONEnterpriseNetworkDevice.CreateNetworkDevice(new Dictionary<string, object>(metadata.GetMetadataCollection()));

            // The device name goes through the same cleaning as ValidateIonEnterpriseName, so the
            // space becomes an underscore.
            Assert.Equal("Site.Meter_7", device.DeviceName);
            Assert.Equal("PM800", device.DeviceTypeName);
            Assert.Equal("10.1.2.3", device.TcpIpAddress);
            Assert.Equal("17", device.ModbusUnitID);
            Assert.Equal("Line 1", device.ConnectionName);
            Assert.Equal("ModbusTCP", device.CommunicationType);
            // A device built without metadata reports "Unknown" as its communication type.
            Assert.Equal("Unknown", new IONEnterpriseNetworkDevice().CommunicationType);
        }

        #endregion

        #region SQL text helpers

        [Theory]
        [InlineData("42", true)]
        [InlineData(" -7 ", true)]
        [InlineData("", false)]
        [InlineData("4.2", false)]
        [InlineData("99999999999", false)]
        public void IsInteger_AcceptsWholeNumbersThatIntParseReads(string text, bool expected)
        {
            Assert.Equal(expected, StringHelpers.IsInteger(text));
        }

        [Fact]
        public void CSV_JoinsValuesWithCommas()
        {
            Assert.Equal("1,-2,300", StringHelpers.CSV(new short[] { 1, -2, 300 }));
            // An empty array gives an empty string, with no stray comma.
            Assert.Equal(string.Empty, StringHelpers.CSV(new short[0]));
        }

        #endregion

        #region Phase types and quantity names of PQ events

        [Theory]
        [InlineData("Impulsive Trans", "Any")]
        [InlineData("Sag Van", "A")]
        [InlineData("Over Vbc HS", "BC")]
        [InlineData("Under Vca", "AC")]
        [InlineData("Current A cm4", "Ia")]
        public void SMSToIONEPhaseTypeDictionary_MapsEventNamesToPhaseKeys(string eventName, string expectedKey)
        {
            var dictionary = new SMSToIONEPhaseTypeDictionary().PhaseTypeDictionary;
            // The dictionary maps each event name to phase types, and GetPhaseTypeKey turns them
            // into the expected key, for example "Sag Van" becomes "A" and "Under Vca" becomes
            // "AC".
            Assert.Equal(expectedKey, IONEnterprisePQ.GetPhaseTypeKey(dictionary[eventName]));
        }

        [Fact]
        public void SMSToIONEPhaseTypeDictionary_LookupIsExactAndTheTransformerSharesIt()
        {
            IPhaseTypeDictionaryProvider provider = new SMSToIONEPhaseTypeDictionary();
            // Lookup is case-sensitive, so a lower-case event name is not found.
            Assert.False(provider.PhaseTypeDictionary.ContainsKey("sag van"));

            var transformer = new DefaultIONEnterprisePQEventTransformer();
            Assert.True(transformer.PhaseTypeDictionary.ContainsKey("Swell Vcn"));
            // The transformer reads its dictionary through the provider, so clearing the provider
            // makes the dictionary null.
            transformer.PhaseTypeDictionaryProvider = null;
            Assert.Null(transformer.PhaseTypeDictionary);
            Assert.Throws<ArgumentException>(() => new DefaultPhaseTypeLookupKeyProvider().GetPhaseTypeLookupKey(null));
        }

        [Fact]
        public void GetEventQuantityNames_LooksUpByEventTypeAndPhaseKey()
        {
            var names = IONEnterprisePQEventTransformerFactory.GetQuantityNamesDictionaryByEventAndPhaseType();
            // "Sag V2" maps to phase V2 and "Sag Van" to phase A. Swells have no quantity names
            // for phase A, which is why the last lookup throws.
            var provider = new PhaseTypes { { "Sag V2", new List<PQPhaseType> { PQPhaseType.V2 } }, { "Sag Van", new List<PQPhaseType> { PQPhaseType.A } } };

            IONEPQEventQuantityNames found = IONEnterprisePQ.GetEventQuantityNames(provider, names, "Sag V2", PQEventType.Sags);
            Assert.Equal("Voltage Disturbance Minimum Voltage on Input V2", found.MinQuantityName);
            // Event type None returns null, while types or phases that have no entry throw
            // ApplicationException.
            Assert.Null(IONEnterprisePQ.GetEventQuantityNames(provider, names, "Sag V2", PQEventType.None));
            Assert.Throws<ApplicationException>(() => IONEnterprisePQ.GetEventQuantityNames(provider, names, "Sag V2", PQEventType.Interruption));
            Assert.Throws<ApplicationException>(() => IONEnterprisePQ.GetEventQuantityNames(provider, names, "Sag Van", PQEventType.Swells));
            Assert.Throws<ArgumentException>(() => IONEnterprisePQ.GetEventQuantityNames(provider, names, null, PQEventType.Sags));
        }

        [Fact]
        public void TransformPQEvent_CarriesTheEventOverWithDevicePriorityAndEffect()
        {
            var source = new SourceEvent { Priority = 2, WaveformCorrelationID = 17, ClassificationName = "Sag Van", PQEventType = PQEventType.Sags };
            source.NominalValue = 120;
            source.Duration = TimeSpan.FromMilliseconds(40);
            // A 90% magnitude on a 120 nominal gives 108, which the assertions expect both as
            // MagnitudeValue and as CauseValue text.
            source.SetMagnitude(90, PQEventMagnitudeType.PercentOfNominal);
            source.Waveforms.Add(null);

            IIONEnterprisePQEventTransformer transformer = IONEnterprisePQEventTransformerFactory.GetTransformer(PQEventTransformerFactoryOptions.Transform_SMS_To_IONE);
            IONEnterprisePQEventV2 result;
            // The first argument is not used by this transformer. The device ID 42 is copied onto
            // the result.
            Assert.True(transformer.TransformPQEvent("unused", source, 42, out result));

            Assert.Equal(42, result.DeviceID);
            // A source priority of 2 becomes 0x80 (128). Priority 5 has no mapping, and the last
            // call shows that it throws.
            Assert.Equal(0x80, result.Priority);
            Assert.Equal(108, result.MagnitudeValue.Value, 6);
            Assert.Equal("108", result.CauseValue);
            // The effect text carries the waveform correlation ID 17 taken from the source event.
            Assert.Equal("Disturbance Start CSN:17 WFC", result.EffectValue);
            Assert.Equal(PQEventType.Sags, result.EventType);
            // The local timestamp comes from the source's TimestampWrapper. The UTC value is four
            // hours later because of the source zone's daylight-saving offset at that instant.
            Assert.Equal(new DateTime(2021, 6, 1, 12, 0, 0), result.EventTimestampLocal);
            Assert.Equal(new DateTime(2021, 6, 1, 16, 0, 0), result.EventTimestampUTC);
            Assert.True(result.AllDataReceived);

            source.Priority = 5;
            Assert.Throws<ApplicationException>(() => transformer.TransformPQEvent("unused", source, 42, out result));
        }

        /// <summary>
        /// Lets a plain dictionary of event names and phase types serve as the provider that
        /// GetEventQuantityNames expects.
        /// </summary>
        private class PhaseTypes : Dictionary<string, List<PQPhaseType>>, IPhaseTypeDictionaryProvider
        {
            public Dictionary<string, List<PQPhaseType>> PhaseTypeDictionary
            {
                get { return this; }
            }
        }

        /// <summary>
        /// Builds on the transformer's own output type and adds the interfaces the transformer
        /// reads. It hides Priority with an int property so that raw source priorities can be
        /// given, reports a Started state, and supplies a fixed local timestamp in the New York
        /// zone.
        /// </summary>
        private class SourceEvent : IONEnterprisePQEventV2, IPQEvent, IPQEventStateProvider, IEventPriorityProvider
        {
            public new int Priority { get; set; }

            public PQEventStateType EventState
            {
                get { return PQEventStateType.Started; }
            }

            TimestampWrapper IPQEvent.EventTimestamp
            {
                get { return new TimestampWrapper(new DateTime(2021, 6, 1, 12, 0, 0), IONTimeZoneBase.GetTimeZone("America/New_York"), true, false); }
            }
        }

        #endregion

        #region Waveforms

        [Fact]
        public void WaveformData_ConvertsStoredSamplesAndConvertsBackToTheSameBytes()
        {
            byte[] samples = ToBytes(new short[] { 100, -200, 0 });
            var firstPoint = new DateTime(2021, 1, 1, 12, 0, 5);
            IONEnterpriseWaveform waveform = CreateWaveform("int-16", samples, firstPoint, 0.25f, 1000);

            IWaveformDataTable data = waveform.WaveformData;
            // Each value is the stored sample times 0.5 plus 1, matching the scale and offset in
            // CreateWaveform: 100 becomes 51, -200 becomes -99 and 0 becomes 1.
            Assert.Equal(new[] { 51.0, -99.0, 1.0 }, Enumerable.Range(0, data.NumberOfSamples).Select(data.GetValue));
            // Sample 2 lies 0.25 s (the first-point fraction) plus 2/1000 s after the first point,
            // which is 252 ms.
            Assert.Equal(firstPoint.AddMilliseconds(252), data.GetTimestamp(2));
            Assert.Equal(typeof(short), waveform.SampleDataType);
            // Converting back without the scale and offset must give the stored little-endian
            // int16 bytes exactly.
            Assert.Equal(samples, WaveformUtilities.GetNonTransformedDataAsByteArray(waveform));
        }

        [Fact]
        public void WaveformData_UnknownDataPointTypeFailsWhenTheDataIsRead()
        {
            IONEnterpriseWaveform waveform = CreateWaveform("int-64", new byte[8], DateTime.Today, 0, 1);
            // Construction succeeds with an unknown type string, and the error appears only when
            // WaveformData is read.
            Assert.Throws<ApplicationException>(() => waveform.WaveformData);
        }

        [Theory]
        [InlineData("int-8")]
        [InlineData("int-16")]
        [InlineData("int-32")]
        [InlineData("float-32")]
        [InlineData("float-64")]
        [InlineData("uint-8")]
        [InlineData("uint-16")]
        [InlineData("uint-32")]
        public void DataPointTypes_ReadAndWrittenAlike(string dataPointType)
        {
            Type type = IONWaveformSampleConverterFactory.GetDataTypeFromIONWaveformDataPointTypeString(dataPointType);
            // Each type string maps to a .NET type and back to the same string, so reading and
            // writing use one naming scheme.
            Assert.Equal(dataPointType, IONEnterprisePQ.GetIONWaveformDataPointType(type));
        }

        [Fact]
        public void LongWaveforms_AreSplitIntoPartsOfAtMost15360Samples()
        {
            var firstPoint = new DateTime(2021, 1, 1);
            IONEnterpriseWaveform shortWaveform = CreateWaveform("int-8", new byte[15360], firstPoint, 0, 1000);
            // 30725 samples split into parts of 15360, 15360 and 5. Exactly 15360 samples is not
            // split.
            IONEnterpriseWaveform longWaveform = CreateWaveform("int-8", new byte[15360 * 2 + 5], firstPoint, 0, 1000);

            MultipartWaveform parts;
            Assert.False(IONEnterprisePQ.CheckForLongWaveform(shortWaveform, out parts));
            Assert.True(IONEnterprisePQ.CheckForLongWaveform(longWaveform, out parts));
            Assert.Equal(3, parts.NumberOfSubwaveforms);

            IWaveformDataTable data = null;
            StartIndexLengthPair range = default(StartIndexLengthPair);
            DateTime partStart = default(DateTime);
            Assert.True(parts.GetSubwaveformDetails(2, ref data, ref range, ref partStart));
            Assert.Equal(30720, range.StartIndex);
            Assert.Equal(5, range.Length);
            // The third part starts at sample 30720, and at 1000 Hz that is 30.72 s after the
            // first point.
            Assert.Equal(firstPoint.AddSeconds(30.72), partStart);
            Assert.Equal(5, WaveformUtilities.GetNonTransformedDataAsByteArray(data, typeof(sbyte), true, range).Length);
            // Part indexes run from 0, so index 3 lies past the last of the three parts and
            // returns false.
            Assert.False(parts.GetSubwaveformDetails(3, ref data, ref range, ref partStart));
        }

        [Fact]
        public void WaveformTimes_JoinWholeSecondsAndFractionAndConvertToSourceLocal()
        {
            // The UTC first point plus the 0.5 s fraction gives the UTC value, and the New York
            // zone four hours back gives source-local time.
            IONEnterpriseWaveform waveform = CreateWaveform("int-8", new byte[1], new DateTime(2021, 7, 1, 16, 0, 5), 0.5f, 1);

            Assert.Equal(new DateTime(2021, 7, 1, 16, 0, 5, 500), waveform.FirstPointDateTimeUTC);
            Assert.Equal(new DateTime(2021, 7, 1, 12, 0, 5, 500), waveform.FirstPointDateTime.GetTimestampSourceLocal());
        }

        /// <summary>
        /// The zone, the repeated timestamps, the 0.5 scale and the offset of 1 are fixed here, and
        /// the expected values in the waveform tests are derived from them.
        /// </summary>
        private static IONEnterpriseWaveform CreateWaveform(string dataPointType, byte[] samples, DateTime firstPointUtc, float firstFraction, double samplingFrequency)
        {
            return new IONEnterpriseWaveform(false, 1, 2, true, IONTimeZoneBase.GetTimeZone("America/New_York"), firstPointUtc, firstPointUtc,
                0, 3, firstPointUtc, 0, firstPointUtc, firstFraction, samplingFrequency, 0.5, 1, dataPointType, samples, "3", "V");
        }

        private static byte[] ToBytes(short[] values)
        {
            // BitConverter writes each short in the machine's byte order, two bytes per sample.
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        #endregion

        #region Data-log records and recorder labels

        [Fact]
        public void DataLogRecord_BecomesARowOnlyWhenStampAndDataArePresent()
        {
            // A record built from a stamp alone cannot become a row, and the out row is left null.
            var stampOnly = new IonEnterpriseDataLogRecord(5, new DateTime(2021, 1, 1), 0f);
            DataRow row;
            Assert.True(stampOnly.ContainsOnlyDataLogStampInfo());
            Assert.False(stampOnly.ConvertToDataLog2Row(out row));
            Assert.Null(row);

            // After the quantity is set the record converts even with a null value, which is
            // stored as DBNull. QuantityID is stored as a short.
            stampOnly.SetDataLogProperties(7, null);
            Assert.True(stampOnly.ConvertToDataLog2Row(out row));
            Assert.Equal(DBNull.Value, row["Value"]);
            Assert.Equal((short)7, row["QuantityID"]);
            Assert.True(stampOnly.IsNearDuplicate(5, 7, new DateTime(2021, 1, 1)));
            // A record built from a value and a quantity alone does not match the stamp, quantity
            // and time, so it is not a near duplicate.
            Assert.False(new IonEnterpriseDataLogRecord(1.5, 7).IsNearDuplicate(5, 7, new DateTime(2021, 1, 1)));
        }

        [Fact]
        public void RecorderUtils_ReadsLabelsFromRecordersXmlBesideTheApplication()
        {
            // Built as RecorderUtils builds it (the test host's base directory has no trailing slash).
            string path = AppDomain.CurrentDomain.BaseDirectory + "Recorders.xml";
            // The file holds one labelled quantity and one with an empty label, to cover lookup by
            // ID, lookup by name and the empty case.
            File.WriteAllText(path,
                "<recorders><quantity quantityid=\"7\" quantityname=\"V1 Waveform\" recorderlabel=\"Rec A\"/>" +
                "<quantity quantityid=\"8\" quantityname=\"V2 Waveform\" recorderlabel=\"\"/></recorders>");
            try
            {
                // Lookup works by quantity ID and by name. An empty label comes back as null, and
                // name matching is case-sensitive.
                Assert.Equal("Rec A", RecorderUtils.GetRecorderLabel(7));
                Assert.Equal("Rec A", RecorderUtils.GetRecorderLabel("V1 Waveform"));
                Assert.Null(RecorderUtils.GetRecorderLabel(8));
                Assert.Null(RecorderUtils.GetRecorderLabel("v1 waveform"));
            }
            finally
            {
                // The file is deleted in finally so that later tests and runs do not find it.
                File.Delete(path);
            }
        }

        [Fact]
        public void SchemaRevisionCheck_NeedsBothDatabasesAtTheirTargets()
        {
            const string Registry = "CREATE TABLE Registry (Name NVARCHAR, Value NVARCHAR); INSERT INTO Registry VALUES (N'Revision', N'{0}');";
            // Seeds the data database with revision 6.0 and the network database with 13.0 through
            // a Registry table in each.
            using (var server = new SqlServerStandIn("USE ION_Data\n" + string.Format(Registry, "6.0") + "\nUSE ION_Network\n" + string.Format(Registry, "13.0")))
            {
                string data = server.ConnectionString("ION_Data"), network = server.ConnectionString("ION_Network");
                // Both databases must meet their targets. The network revision 13.0 falls short of
                // 14.0, so the check fails even though the data revision matches.
                Assert.False(IONEnterpriseDAO.IsDatabaseSchemaTargetRevisionOrLater(data, network, 6.0, 14.0));
                Assert.True(IONEnterpriseDAO.IsDatabaseSchemaTargetRevisionOrLater(data, network, 6.0, 13.0));
            }
        }

        [Fact]
        public void Duplicates_WithoutConnectionInformationThrowInsteadOfReportingNoDuplicate()
        {
            // A null connection argument throws ArgumentNullException instead of returning a
            // no-duplicate result.
            Assert.Throws<ArgumentNullException>(() => Duplicates.CheckForDuplicates("1", "2", DateTime.Today, 1.0, null));
        }

        #endregion
    }
}
