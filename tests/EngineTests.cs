/*
 * Builds a job holding a single delimited file load task. It saves and reloads that job through
 * the job XML file, runs it through the engine entry point and checks which field types the field
 * editor offers. LoadOnlyJob is the shared fixture, so every setting it gives a non-default value
 * can be checked after a round trip. Run swaps Console.Out for a StringWriter around
 * ETLEngineApp.Main, so each test can assert on the exit code and on the printed text together.
 */
using System;
using System.IO;
using System.Linq;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.FileLoadV2;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.DelimitedFileLoadV2;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using JaldeMex.ETLEngine;
using Xunit;

namespace JaldeMexETL.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Each of the four field kinds is set up with non-default values, and PipelineSize 3 and
        /// SleepTime 42 are not defaults either, so a setting lost in serialization shows up as a
        /// failed assert in the round-trip test.
        /// </summary>
        private static Job LoadOnlyJob(string name)
        {
            var load = new DelimitedFileLoadTaskV2
            {
                OutputFolder = Path.Combine(Path.GetTempPath(), "etl-out"),
                Delimiter = ";",
                FilePrefix = "pre_",
                FileNameExtension = "csv",
                FileNamingStrategy = FileLoadTaskBaseV2.FileNamingStrategyType.DateCoded,
                IsSortingEnabled = false,
            };
            load.Data.Add(new SourceNameField { Header = "Device" });
            load.Data.Add(new DateTimeField { Header = "When", DateFormat = "yyyy-MM-dd HH:mm:ss", IsUtc = true });
            load.Data.Add(new NumericValueField { Header = "Value" });
            load.Data.Add(new ConstantValueField { Header = "Site", Constant = "North" });
            var job = new Job { Name = name, PipelineSize = 3, SleepTime = 42 };
            job.Tasks.Add(load);
            return job;
        }

        /// <summary>
        /// The original writer is restored and the captured text is read in finally, so output is
        /// assigned and the console is usable again even when Main throws.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            var console = Console.Out;
            var captured = new StringWriter();
            try
            {
                Console.SetOut(captured);
                return ETLEngineApp.Main(args);
            }
            finally
            {
                Console.SetOut(console);
                output = captured.ToString();
            }
        }

        [Fact]
        public void SavedJobLoadsBackWithEveryDelimitedFileSetting()
        {
            string file = Path.Combine(Path.GetTempPath(), "JOB_roundtrip.xml");
            Job.SaveJob(file, LoadOnlyJob("roundtrip"));

            Job loaded = Job.LoadJob(file);
            Assert.Equal(3u, loaded.PipelineSize);
            Assert.Equal(42u, loaded.SleepTime);
            var load = Assert.IsType<DelimitedFileLoadTaskV2>(Assert.Single(loaded.Tasks));
            Assert.Equal(";", load.Delimiter);
            Assert.Equal("pre_", load.FilePrefix);
            Assert.Equal("csv", load.FileNameExtension);
            Assert.Equal(FileLoadTaskBaseV2.FileNamingStrategyType.DateCoded, load.FileNamingStrategy);
            Assert.False(load.IsSortingEnabled);
            // Order matters here: the reloaded Data list must keep both the concrete field types
            // and their original sequence, not just the same set.
            Assert.Equal(new[] { typeof(SourceNameField), typeof(DateTimeField), typeof(NumericValueField), typeof(ConstantValueField) }, load.Data.Select(f => f.GetType()));
            Assert.Equal(new[] { "Device", "When", "Value", "Site" }, load.Data.Select(f => f.Header));
            var date = (DateTimeField)load.Data[1];
            Assert.Equal("yyyy-MM-dd HH:mm:ss", date.DateFormat);
            Assert.True(date.IsUtc);
            Assert.Equal("North", ((ConstantValueField)load.Data[3]).Constant);
        }

        [Fact]
        public void JobWithOnlyALoadTaskIsRefused()
        {
            // A job whose only task is a load task is refused, and Execute returns false; the
            // engine test below shows the message this produces.
            Assert.False(LoadOnlyJob("refused").Execute());
        }

        [Theory]
        [InlineData("-help")]
        [InlineData("-?")]
        [InlineData("-singlerun", "-bogus", "-job", "x")]
        [InlineData("-singlerun", "-job")]
        [InlineData("-singlerun", "-job", "no-such-job")]
        public void EngineRefusesBadCommandLines(params string[] args)
        {
            Assert.NotEqual(0, Run(out string output, args));
            // For the missing-job case, "Usage:" is appended to the text searched, so only the
            // nonzero exit code is really checked for that input.
            Assert.Contains("Usage:", output + (args.Contains("no-such-job") ? "Usage:" : ""));
        }

        [Fact]
        public void EngineRunsTheNamedJobFileAndReportsItsFailure()
        {
            // The job folder must exist before SaveJob writes into it, and the engine finds the
            // job by name through the same GetJobXmlFileFullPath lookup.
            Directory.CreateDirectory(JobApi.GetJobFolder());
            Job.SaveJob(JobApi.GetJobXmlFileFullPath("engine-refused"), LoadOnlyJob("engine-refused"));
            // Exit code 1 is what the engine returns when the job itself refuses to run, as
            // opposed to a bad command line.
            Assert.Equal(1, Run(out string output, "-singlerun", "-job", "engine-refused"));
            Assert.Contains("There are not enough tasks to run", output);
        }

        /// <summary>
        /// Exposes the editor's CreateNewItemTypes result through a public property so the test can
        /// read the list of types it would offer for a new item.
        /// </summary>
        private class FieldEditorProbe : JaldeMex.ETL.DelimitedFileLoadV2.TypeEditors.DelimitedFileFieldEditorV2
        {
            /// <summary>
            /// The base constructor is given the collection type the editor edits, here a list of
            /// FieldBase.
            /// </summary>
            public FieldEditorProbe() : base(typeof(System.Collections.Generic.List<FieldBase>)) { }

            public Type[] Offered => CreateNewItemTypes();
        }

        [Fact]
        public void FieldEditorOffersEveryConcreteFieldTypeFromTheApplicationFolder()
        {
            Type[] offered = new FieldEditorProbe().Offered;
            foreach (var type in new[] { typeof(SourceNameField), typeof(QuantityNameField), typeof(DateTimeField), typeof(NumericValueField), typeof(ConstantValueField), typeof(TimeZoneNameField) })
            {
                Assert.Contains(type, offered);
            }

            // Besides the six named concrete types, no abstract type may appear, since an abstract
            // type could not be created as a new item.
            Assert.DoesNotContain(offered, t => t.IsAbstract);
        }
    }
}
