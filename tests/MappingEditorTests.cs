/*
 * Tests for the mapping tab's rules. Each builds a StaticResourceMapper by hand and drives either
 * a MapperController, wired to pair-to-pair or tag-to-pair logic, or a mapping editor control
 * placed in a Form. Each test instance writes a four-line provider data file, two devices by two
 * quantities, and deletes it in Dispose; the first test serves that file through
 * ProviderEngineServer on a free port. Editor tests reach private handlers and fields by name
 * through Call and Field from AdminGuiTests. WhileModal takes an action plus a callback that gets
 * the dialog, which the callbacks here fill in and accept. Every test checks its result by reading
 * back the mapper's SourceQuantityMappings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI;
using JaldeMex.ETL.AdminGUI.Dialogs;
using JaldeMex.ETL.Configuration.Common.Implementations;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.PseProviderExtractTask;
using ProviderEngine;
using Xunit;
using static JaldeMexETL.Tests.AdminGuiTests;

namespace JaldeMexETL.Tests
{
    /// <summary>
    /// The mapping rules behind the mapping tab: the grid controller with its pair-to-pair and tag-to-pair logic, the
    /// bulk edit of downstream mappings, and commands of the two mapping editors.
    /// </summary>
    public class MappingEditorTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own temporary file,
        /// which Dispose deletes.
        /// </summary>
        private readonly string _dataFile = Path.GetTempFileName();

        public MappingEditorTests()
        {
            // The cross join gives four lines in the order MeterA/kW, MeterA/kWh, MeterB/kW,
            // MeterB/kWh. The first is "1,MeterA,10,kW,2024-01-01T00:00:00Z,1,Good".
            File.WriteAllLines(_dataFile, from d in new[] { "1,MeterA", "2,MeterB" }
                                          from q in new[] { "10,kW", "11,kWh" }
                                          select d + "," + q + ",2024-01-01T00:00:00Z,1,Good");
        }

        public void Dispose()
        {
            File.Delete(_dataFile);
        }

        /// <summary>
        /// Both logic types receive the same mapper and the controller that will own them. The
        /// pair-to-pair and tag-to-pair tests read CellData straight after this returns, without
        /// any load call, and expect rows.
        /// </summary>
        private static MapperController Controller(StaticResourceMapper mapper, ISourceQuantityTask extractTask, bool tagToPair)
        {
            var controller = new MapperController(null) { ExtractTask = extractTask };
            controller.ControllerLogic = tagToPair
                ? (IResourceMapperControllerLogic)new TagToPairResourceMapperControllerLogic(mapper, controller)
                : new PairToPairResourceMapperControllerLogic(mapper, controller);
            controller.Mapper = mapper;
            return controller;
        }

        /// <summary>
        /// Builds one source with a single quantity. For example, Pair("MeterA", "Main", "kW",
        /// "Power", false) later shows as a row with TargetDevice Main, TargetMeasurement Power and
        /// IsIncluded false.
        /// </summary>
        private static SourceQuantityMapping Pair(string source, string sourceEnd, string quantity, string quantityEnd, bool import)
        {
            return new SourceQuantityMapping(new SourceMapping { StartName = source, EndName = sourceEnd },
                new List<QuantityMapping> { new QuantityMapping { StartName = quantity, EndName = quantityEnd } }) { Import = import };
        }

        [Fact]
        public void LoadSourcesAddsOnlyNewRecommendedPairsAndTheEditedMappingsAreWhatTheJobImports()
        {
            ushort port = ProviderClientTests.FreePort();
            using (ProviderEngineServer.Open(_dataFile, port))
            {
                var mapper = new StaticResourceMapper();
                // This pair is mapped in advance but not imported, so the load can be shown to
                // keep its end names and its flag.
                mapper.SourceQuantityMappings.Add(Pair("MeterA", "Main", "kW", "Power", false));
                var extract = new PairGroupPseProviderExtractTask { ServerName = "127.0.0.1", Port = port };
                MapperController controller = Controller(mapper, extract, false);

                // Loading twice checks that the second load adds nothing: the count below stays at
                // four.
                controller.LoadSourceAndTargetData();
                controller.LoadSourceAndTargetData();

                // Four rows, one per recommended pair; the pair already mapped keeps its end names and flag.
                Assert.Equal(new[] { "MeterA:::kW", "MeterA:::kWh", "MeterB:::kW", "MeterB:::kWh" }, controller.CellData.Select(row => row.SortKey));
                // Four is the pre-mapped MeterA/kW plus the three recommended pairs that were not
                // yet in the mapper.
                Assert.Equal(4, mapper.SourceQuantityMappings.Count);
                // Index 0 is MeterA/kW, following the sort-key order asserted above.
                TagToPairResourceMapping kept = controller.CellData[0];
                Assert.Equal(new[] { "Main", "Power" }, new[] { kept.TargetDevice, kept.TargetMeasurement });
                Assert.False(kept.IsIncluded);

                // Include a renamed pair; a pair without an end name cannot be included; delete another.
                kept.IsIncluded = true;
                controller.SaveSourceQuantityMapping(kept);
                TagToPairResourceMapping renamed = controller.CellData.Single(row => row.SortKey == "MeterB:::kW");
                renamed.TargetDevice = "Feeder2";
                renamed.TargetMeasurement = "kW";
                renamed.IsIncluded = true;
                controller.SaveSourceQuantityMapping(renamed);
                // MeterB/kWh has no end names; saving it with IsIncluded set still leaves it out
                // of the imported pairs checked below.
                TagToPairResourceMapping incomplete = controller.CellData.Single(row => row.SortKey == "MeterB:::kWh");
                incomplete.IsIncluded = true;
                controller.SaveSourceQuantityMapping(incomplete);
                // Removing a row deletes its pair from the mapper, taking the count from four to
                // three.
                controller.RemovePair(controller.CellData.Single(row => row.SortKey == "MeterA:::kWh"));

                Assert.Equal(3, mapper.SourceQuantityMappings.Count);
                // The pairs for import are listed by start names. Only the two included rows with
                // end names qualify.
                Assert.Equal(new[] { "MeterA/kW", "MeterB/kW" }, mapper.GetSourceQuantityPairsForImport().Select(p => p.Source.ResourceName + "/" + p.Quantity.ResourceName).OrderBy(n => n));
                // The same two mappings seen by end name: the renamed row's Feeder2/kW and the
                // kept row's Main/Power.
                Assert.Equal(new[] { "Feeder2/kW", "Main/Power" },
                    mapper.SourceQuantityMappings.Where(m => m.Import).Select(m => m.SourceEndName + "/" + m.Quantities[0].EndName).OrderBy(n => n));
            }
        }

        [Fact]
        public void PairToPairGridShowsDiscoveredPairsOnlyWhereNoPairIsConfigured()
        {
            var mapper = new StaticResourceMapper();
            // This configured pair has the same start names as the first discovered pair below,
            // which therefore gets no row of its own.
            mapper.SourceQuantityMappings.Add(Pair("MeterA", "Main", "kW", "Power", true));
            mapper.DefaultDiscoveredPairMappings = new[] { Pair("MeterA", "Other", "kW", "Other", false), Pair("MeterB", "B", "kW", "kW", false) };

            MapperController controller = Controller(mapper, null, false);

            // Configured rows come first, then the discovered rows whose pair is not configured.
            Assert.Equal(new[] { "Main/Power", "B/kW" }, controller.CellData.Select(row => row.TargetDevice + "/" + row.TargetMeasurement));
        }

        [Fact]
        public void TagToPairSavesOneMappingPerTagAndShowsUnmappedTagsAsExcludedRows()
        {
            // "M1" is the only measurement on offer, so the "Gone" measurement of T3's pair counts
            // as unknown.
            var mapper = new StaticResourceMapper { EndQuantitySelections = new List<string> { "M1" } };
            // T1 and T2 are the extracted tags. T3 has a pair but no source mapping.
            mapper.SourceMappings.Add(new SourceMapping { StartName = "T1" });
            mapper.SourceMappings.Add(new SourceMapping { StartName = "T2" });
            mapper.QuantityMappings.Add(new QuantityMapping { StartName = "Value" });
            mapper.SourceQuantityMappings.Add(Pair("T1", "D1", "Value", "M1", true));
            mapper.SourceQuantityMappings.Add(Pair("T3", "D3", "Value", "Gone", true));

            MapperController controller = Controller(mapper, null, true);

            // An extracted tag without a mapping gets an excluded row; T3's measurement is not among the load task's
            // measurements, so its row shows none and is no longer included.
            Assert.Equal(new[] { "T1:D1:M1:True", "T2:::False", "T3:D3::False" },
                controller.CellData.Select(row => string.Join(":", row.SourceTag, row.TargetDevice, row.TargetMeasurement, row.IsIncluded)));

            TagToPairResourceMapping t2 = controller.CellData[1];
            t2.TargetDevice = "D2";
            t2.TargetMeasurement = "M1";
            t2.IsIncluded = true;
            // Saving the same row twice still leaves one mapping for T2, added after the existing
            // ones.
            controller.SaveSourceQuantityMapping(t2);
            controller.SaveSourceQuantityMapping(t2);
            // T3's Import is now false, matching its excluded row.
            Assert.Equal(new[] { "T1:True", "T3:False", "T2:True" }, mapper.SourceQuantityMappings.Select(m => m.SourceStartName + ":" + m.Import));
            // Tag-to-pair logic rejects a save with the second argument false.
            Assert.Throws<NotSupportedException>(() => controller.ControllerLogic.SaveSourceQuantityMapping(t2, false));

            // Row 0 is T1's, so T1's mapping is removed and T3 and T2 keep their order.
            controller.RemovePair(controller.CellData[0]);
            Assert.Equal(new[] { "T3", "T2" }, mapper.SourceQuantityMappings.Select(m => m.SourceStartName));
        }

        [Fact]
        public void SelectOpensTheMeasurementDialogFoundInTheApplicationFolderAndTheNameTypedThereCompletesTheRow()
        {
            var mapper = new StaticResourceMapper();
            // The empty end quantity leaves the row incomplete until a name is chosen in the
            // dialog.
            mapper.SourceQuantityMappings.Add(Pair("Feeder7", "Main", "Ia", string.Empty, false));
            var editor = new TagToPairResourceMapperEditor { Mapper = mapper };
            using (var form = new Form { Controls = { editor } })
            {
                // Reading Handle forces the editor's window, and those of its parents, to be
                // created.
                Assert.NotEqual(IntPtr.Zero, editor.Handle);
                // Before opening anything, confirm that the editor holds the concrete dialog
                // provider.
                Assert.IsType<MeasurementSelectionAndCreationDialogProvider>(Field<object>(editor, "_measurementSelectionAndCreationDialogProvider"));

                // The button handler is invoked with null sender and args. The callback types
                // "Current" into the dialog's measurement box and accepts.
                WhileModal(() => Call(editor, "repositoryItemButtonEdit1_ButtonClick", null, null), dialog =>
                {
                    Field<ComboBox>(dialog, "_measurement").Text = "Current";
                    ((Button)dialog.AcceptButton).PerformClick();
                });
            }

            // The controller's rows are still readable after the form is disposed, and the single
            // row now holds the typed name.
            TagToPairResourceMapping row = Field<MapperControllerBase>(editor, "_controller").CellData.Single();
            Assert.Equal("Current", row.TargetMeasurement);
            Assert.True(row.IsMappingComplete);
        }

        /// <summary>
        /// The full mapping editor showing <paramref name="mapper"/>, in a form so that its grids hold rows.
        /// </summary>
        private static ResourceMapperEditor FullEditor(Form form, StaticResourceMapper mapper)
        {
            var editor = new ResourceMapperEditor();
            form.Controls.Add(editor);
            // The mapper is assigned only after the editor sits in the form.
            editor.Mapper = mapper;
            // The assertion makes sure the window handle was really created before the grids are
            // used.
            Assert.NotEqual(IntPtr.Zero, editor.Handle);
            return editor;
        }

        [Fact]
        public void AddSelectedGivesEachSelectedSourceItsOwnQuantities()
        {
            var mapper = new StaticResourceMapper();
            // Two sources and one quantity, so selecting all rows asks for two pairs.
            mapper.SourceMappings.Add(new SourceMapping { StartName = "Feeder7" });
            mapper.SourceMappings.Add(new SourceMapping { StartName = "Pump8" });
            mapper.QuantityMappings.Add(new QuantityMapping { StartName = "Ia" });
            using (var form = new Form())
            {
                ResourceMapperEditor editor = FullEditor(form, mapper);
                // Selects every row in both the source grid and the quantity grid.
                foreach (DataGridViewRow row in Field<DataGridView>(editor, "dgvSourceMappings").Rows.Cast<DataGridViewRow>()
                    .Concat(Field<DataGridView>(editor, "dgvQuantityMappings").Rows.Cast<DataGridViewRow>()))
                {
                    row.Selected = true;
                }

                // The worker method is invoked on the test thread, so the mapper is complete when
                // the call returns.
                Call(editor, "PairsAdd_DoWork");
            }

            Assert.Equal(new[] { "Feeder7/Ia", "Pump8/Ia" }, mapper.SourceQuantityMappings.Select(m => m.SourceStartName + "/" + m.Quantities.Single().StartName).OrderBy(n => n));
            // Each new pair gets its own QuantityMapping instance, not one shared between the two
            // sources.
            Assert.NotSame(mapper.SourceQuantityMappings[0].Quantities[0], mapper.SourceQuantityMappings[1].Quantities[0]);
        }

        [Fact]
        public void DeletingAQuantityDeletesTheDownstreamMappingMadeForItEarlierInTheSameSession()
        {
            var mapper = new StaticResourceMapper();
            // Imported pair with empty end names, the starting point for making a downstream
            // mapping.
            mapper.SourceQuantityMappings.Add(Pair("Feeder7", string.Empty, "Ia", string.Empty, true));
            using (var form = new Form())
            {
                ResourceMapperEditor editor = FullEditor(form, mapper);
                // The enter handler runs with the quantities grid as sender, as if that grid had
                // received focus.
                Call(editor, "dgvMappings_Enter", Field<DataGridView>(editor, "quantitesDataGridView"), EventArgs.Empty);
                // Accepting the downstream dialog unchanged adds a mapping named from the source
                // and quantity joined by a dot, here "Feeder7.Ia".
                WhileModal(() => Call(editor, "setEditDownstreamDeviceToolStripMenuItem_Click", null, EventArgs.Empty),
                    dialog => ((Button)dialog.AcceptButton).PerformClick());
                Assert.Equal(new[] { "Feeder7", "Feeder7.Ia" }, mapper.SourceQuantityMappings.Select(m => m.SourceStartName));

                Field<DataGridView>(editor, "quantitesDataGridView").Rows[0].Selected = true;
                // Selecting the only quantity row and accepting the warning starts the delete.
                WhileModal(() => Call(editor, "deleteToolStripMenuItem_Click", null, EventArgs.Empty),
                    warning => ((Button)warning.AcceptButton).PerformClick());
                // Pumps the message queue until the editor is enabled again or ten seconds pass,
                // so the assertions below see the result of the delete.
                for (DateTime until = DateTime.Now.AddSeconds(10); !editor.Enabled && DateTime.Now < until;)
                {
                    Application.DoEvents();
                }
            }

            // Both the Ia quantity and the Feeder7.Ia downstream mapping are gone, leaving Feeder7
            // with an empty quantity list.
            SourceQuantityMapping left = Assert.Single(mapper.SourceQuantityMappings);
            Assert.Equal("Feeder7", left.SourceStartName);
            Assert.Empty(left.Quantities);
        }

        [Fact]
        public void BulkEditBuildsOneDownstreamMappingPerQuantityReusingExistingOnesAndCommitsNewOnesToTheMapper()
        {
            var mapper = new StaticResourceMapper();
            // kW has no end name; kWh has the end name Energy.
            var meter = new SourceQuantityMapping(new SourceMapping { StartName = "MeterA" },
                new List<QuantityMapping> { new QuantityMapping { StartName = "kW" }, new QuantityMapping { StartName = "kWh", EndName = "Energy" } });
            mapper.SourceQuantityMappings.Add(meter);
            // A downstream mapping already exists for MeterA.kW, with end name Demand.
            var existing = new SourceQuantityMapping(new SourceMapping { StartName = "MeterA.kW", IsDownstream = true },
                new List<QuantityMapping> { new QuantityMapping { StartName = "MeterA.kW", EndName = "Demand", IsDownstream = true } });
            mapper.SourceQuantityMappings.Add(existing);

            var operation = new BulkEditSourceAndQuantityMappingOperationData(mapper, meter, meter.Quantities);

            // One item per quantity. kW reuses the existing mapping (IsNew False, Demand). kWh is
            // new and takes its end name, Energy, from the quantity.
            Assert.Equal(new[] { "MeterA.kW:False:Demand", "MeterA.kWh:True:Energy" },
                operation.NewDownstreamSourceQuantityItems.Select(item => item.SourceStartName + ":" + item.IsNew + ":" + item.QuantityEndName));
            DownstreamMappingInfoExtended added = operation.NewDownstreamSourceQuantityItems[1];
            // The edit is made on the extended item; the committed mapping below shows that it
            // reached DowntreamMappingItem.
            added.QuantityEndName = "kWh total";
            // Committing with false leaves the mapper unchanged at two mappings; committing with
            // true appends the new one.
            DownstreamMappingApi.CommitDownstreamMappingUpsert(mapper, false, added.DowntreamMappingItem);
            Assert.Equal(2, mapper.SourceQuantityMappings.Count);
            DownstreamMappingApi.CommitDownstreamMappingUpsert(mapper, true, added.DowntreamMappingItem);

            SourceQuantityMapping committed = mapper.SourceQuantityMappings.Last();
            Assert.Equal(new object[] { "MeterA.kWh", true, "kWh total" }, new object[] { committed.SourceStartName, committed.Source.IsDownstream, committed.Quantities.Single().EndName });
            // A SourceQuantityMapping made with the parameterless constructor is rejected.
            Assert.Throws<ArgumentNullException>(() => new BulkEditSourceAndQuantityMappingOperationData(mapper, new SourceQuantityMapping(), meter.Quantities));
        }
    }
}
