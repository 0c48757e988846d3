/*
 * Exercises the admin GUI's job manager, job editor, position-counter editor, time-zone dialog and
 * task-list editor by calling their non-public handlers and reading their non-public fields
 * through reflection, so most tests never show a form. Call and Field are the reflection helpers
 * the tests share, and WhileModal drives the one modal dialog from a timer that ticks inside its
 * message loop. Tests that save jobs write real XML files at the path JobApi gives for a freshly
 * generated name and delete them afterwards. EditedJob fills in an editor as a user would, and the
 * round-trip tests check what survives saving and reloading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.JobManagement;
using JaldeMex.ETL.DelimitedFileLoadV2;
using JaldeMex.ETL.DelimitedFileLoadV2.Fields;
using Xunit;

namespace JaldeMexETL.Tests
{
    /// <summary>
    /// The admin GUI's screens driven through their own handlers and helpers, without showing them
    /// (Mono's WinForms needs an X display for that: the CI runs the tests under xvfb-run).
    /// </summary>
    public class AdminGuiTests
    {
        /// <summary>
        /// Looks up an instance, non-public method by name and invokes it, so public or static
        /// methods are not found. A missing name makes GetMethod return null and Invoke throw.
        /// Arguments go in as an array, and Invoke writes out-parameter results back into that
        /// array, which the CanTaskBeAdded test reads.
        /// </summary>
        internal static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>
        /// Reads an instance, non-public field by name and casts it to T. A wrong name fails on the
        /// null lookup, and a wrong T fails the cast.
        /// </summary>
        internal static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Runs <paramref name="show"/>, which opens a modal dialog, and from the dialog's message loop calls each step
        /// with the form then on top (the dialog or a message box it opened); a form still open a while after the last
        /// step is closed, so a test never waits on it.
        /// </summary>
        internal static void WhileModal(Action show, params Action<Form>[] steps)
        {
            // next is the index of the step to dispatch. idle counts ticks after the last step:
            // the tick returns while ++idle is below 10, so the tenth such tick, about two seconds
            // at 200 ms, closes the top form.
            int next = 0, idle = 0;
            // Timer here is the WinForms timer, whose Tick runs on the UI thread's message loop.
            // ShowDialog keeps that loop pumping, so ticks go on while show() blocks. Disposing
            // the timer after show returns stops it.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Application.OpenForms lists forms in the order they opened, so the last one
                    // is taken as the form on top.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
                    // With no form open yet, the tick waits without counting idle ticks. Once all
                    // steps are sent, it waits until the idle count reaches 10.
                    if (top == null || (next == steps.Length && ++idle < 10))
                    {
                        return;
                    }
                    if (next == steps.Length)
                    {
                        // idle stays at 10 or more, so every later tick closes the form then on
                        // top. A leftover message box is closed first and the dialog on the next
                        // tick, until ShowDialog returns.
                        top.Close();
                        return;
                    }
                    // next advances before the step runs. A step still busy on the next tick is
                    // not sent again, and the following step gets whatever form is on top then.
                    Action<Form> step = steps[next++];
                    // Begun from the loop, so a step that opens another modal form does not stop the ticks.
                    top.BeginInvoke((Action)(() => step(top)));
                };
                // Started before show() because show() blocks until the dialog closes.
                timer.Start();
                show();
            }
        }

        /// <summary>
        /// Builds a job with one delimited load task holding a Device field and a Value field,
        /// writing to a temp gui-out folder. The name and sleep time are typed into the editor's
        /// controls after CurrentJob is set, so the values handed back are these: the round-trip
        /// test then expects the bare name and 77.
        /// </summary>
        private static Job EditedJob(string name)
        {
            var load = new DelimitedFileLoadTaskV2 { OutputFolder = Path.Combine(Path.GetTempPath(), "gui-out"), Delimiter = ";" };
            load.Data.Add(new SourceNameField { Header = "Device" });
            load.Data.Add(new NumericValueField { Header = "Value" });
            var editor = new JobEditor { CurrentJob = new Job { Tasks = { load } } };
            // As typed by the user: the editor trims the name when it hands the job out.
            Field<TextBox>(editor, "txtName").Text = "  " + name + " ";
            Field<NumericUpDown>(editor, "nudSleepTime").Value = 77;
            return editor.CurrentJob;
        }

        [Fact]
        public void JobSavedFromTheEditorIsListedAndLoadsBackIntoTheEditor()
        {
            // The GUID's "N" format is 32 hex digits without hyphens, so each run uses a job file
            // name no other run or test shares.
            string name = "gui_" + Guid.NewGuid().ToString("N");
            var manager = new JobManager();
            try
            {
                Assert.True((bool)Call(manager, "TryToSaveJob", EditedJob(name)));
                Assert.Contains(name, (string[])Call(manager, "GetJobs"));

                // The loaded job goes through a fresh editor and is read back, so the checks cover
                // the editor's load path as well as the manager's.
                var editor = new JobEditor { CurrentJob = (Job)Call(manager, "TryToLoadJob", name) };
                Job reloaded = editor.CurrentJob;
                Assert.Equal(name, reloaded.Name);
                Assert.Equal(77u, reloaded.SleepTime);
                var load = Assert.IsType<DelimitedFileLoadTaskV2>(Assert.Single(reloaded.Tasks));
                Assert.Equal(";", load.Delimiter);
                Assert.StartsWith(Path.Combine(Path.GetTempPath(), "gui-out"), load.OutputFolder);
                Assert.Equal(new[] { "Device", "Value" }, load.Data.Select(f => f.Header));
            }
            finally
            {
                // Runs even when an assert fails, so no job file is left behind.
                File.Delete(JobApi.GetJobXmlFileFullPath(name));
            }
        }

        [Fact]
        public void DeletedJobIsGoneFromTheFolderAndTheList()
        {
            string name = "gui_" + Guid.NewGuid().ToString("N");
            var manager = new JobManager();
            // Saved with Job.SaveJob directly, not through the manager, so only DeleteJob is under
            // test. The assert on File.Exists below takes the place of a cleanup block.
            Job.SaveJob(JobApi.GetJobXmlFileFullPath(name), EditedJob(name));

            Assert.True((bool)Call(manager, "DeleteJob", name));
            Assert.False(File.Exists(JobApi.GetJobXmlFileFullPath(name)));
            Assert.DoesNotContain(name, (string[])Call(manager, "GetJobs"));
            // TryToLoadJob returns null for a name that has no file.
            Assert.Null(Call(manager, "TryToLoadJob", name));
        }

        [Fact]
        public void ClearingPositionCountersEmptiesTheEditedJobs()
        {
            var job = new Job();
            job.PositionManager.AddPositionCounter("meter1:kWh", "2024-01-01");
            var editor = new JobEditor { CurrentJob = job };

            // The handler gets a null sender and EventArgs.Empty because only its body matters
            // here.
            Call(editor, "btnClearPositionCounters_Click", null, EventArgs.Empty);

            Assert.Empty(editor.CurrentJob.PositionManager.PositionCounters);
        }

        [Fact]
        public void PositionCounterDeletedInTheEditorOfALoadedJobIsGoneFromTheSavedJob()
        {
            string name = "gui_" + Guid.NewGuid().ToString("N");
            var manager = new JobManager();
            Job job = EditedJob(name);
            job.PositionManager.AddPositionCounter("meter1:kWh", "2024-01-01");
            job.PositionManager.AddPositionCounter("meter2:kWh", "2024-01-02");
            Job.SaveJob(JobApi.GetJobXmlFileFullPath(name), job);
            try
            {
                var editor = new JobEditor { CurrentJob = (Job)Call(manager, "TryToLoadJob", name) };
                var positions = Field<PositionManagerEditor>(editor, "positionManagerEditor");
                // Adding the editor's child control to a throwaway form moves it there, since a
                // control has one parent. Disposing the form also disposes the control.
                using (var form = new Form { Controls = { positions } })
                {
                    var grid = Field<DataGridView>(positions, "_grid");
                    // Reading Handle creates the grid's window, which row selection needs, and the
                    // assert checks that creation worked.
                    Assert.NotEqual(IntPtr.Zero, grid.Handle);
                    // Clears any selection the grid made when it was created, so that only row 0
                    // is selected. Row 0 holds meter1, which is why only meter2 is expected after
                    // the save.
                    grid.ClearSelection();
                    grid.Rows[0].Selected = true;
                    Call(positions, "DeleteSelected");
                }
                // Saved and reloaded through the manager, so the check sees the persisted job and
                // not just the object in memory.
                Job.SaveJob(JobApi.GetJobXmlFileFullPath(name), editor.CurrentJob);
                Job reloaded = (Job)Call(manager, "TryToLoadJob", name);
                Assert.Equal(new[] { "meter2:kWh" }, reloaded.PositionManager.PositionCounters.Select(counter => counter.Key));
            }
            finally
            {
                File.Delete(JobApi.GetJobXmlFileFullPath(name));
            }
        }

        [Fact]
        public void EditDialogStaysOpenWithTheInputAfterARefusalAndClosesOnAnAcceptedInput()
        {
            var dialog = new TimezoneChangeDialog(null);
            var result = DialogResult.None;
            bool openAfterWarning = false;

            // The first step clicks OK with no zone chosen, which the dialog refuses with a
            // warning form. The second step closes that warning. The third checks that the dialog
            // is on top again and visible, then picks the first zone and accepts. ShowDialog's
            // result is kept for the asserts.
            WhileModal(() => result = dialog.ShowDialog(),
                shown => ((Button)shown.AcceptButton).PerformClick(),
                warning => warning.Close(),
                shown =>
                {
                    openAfterWarning = shown == dialog && dialog.Visible;
                    Field<ComboBox>(dialog, "_timeZones").SelectedIndex = 0;
                    ((Button)dialog.AcceptButton).PerformClick();
                });

            Assert.True(openAfterWarning);
            Assert.Equal(DialogResult.OK, result);
            Assert.NotNull(dialog.TimeZone);
        }

        [Theory]
        [InlineData(typeof(string), "ETL Admin Error - No category information for Task being Added.")]
        [InlineData(typeof(DelimitedFileLoadTaskV2), "Delimited File Load - V2 cannot be added more than once.")]
        public void TaskListRefusesATaskItCannotTakeWithItsMessage(Type type, string expected)
        {
            // The list already holds a V2 load task, so a second one is refused as a duplicate.
            // The string type has no category, so it is refused with the other message.
            var editor = new TaskListEditor { Tasks = new List<Task> { new DelimitedFileLoadTaskV2() } };
            // The second slot receives the method's out message.
            var args = new object[] { type, null };

            Assert.False((bool)Call(editor, "CanTaskBeAdded", args));
            Assert.Equal(expected, args[1]);
        }

        [Fact]
        public void TaskListAddsMovesAndRemovesTasks()
        {
            var tasks = new List<Task>();
            var editor = new TaskListEditor { Tasks = tasks };
            // Mono's ListView keeps a selection only once its window exists.
            Assert.NotEqual(IntPtr.Zero, editor.Handle);
            var changes = new List<OnTaskListChangedEventArgs>();
            // Each change event's arguments are appended to changes.
            editor.OnTaskListChanged += changes.Add;

            // Add takes the type chosen in the first category's list: the only Extract type found.
            Call(editor, "btnAdd_Click", null, EventArgs.Empty);
            Task added = Assert.IsType<JaldeMex.ETL.PseProviderExtractTask.PairGroupPseProviderExtractTask>(Assert.Single(tasks));
            Assert.True(changes.Last().IsExtractTaskPresent);
            Assert.False(changes.Last().IsLoadTaskPresent);

            // Added to the same list the editor holds, then reassigned so the ListView is rebuilt.
            // The moves below then show up in tasks.
            Task second = new DelimitedFileLoadTaskV2();
            tasks.Add(second);
            editor.Tasks = tasks;
            ListView list = Field<ListView>(editor, "lvTasks");
            // Selects only the second item, the load task, so the first move-up swaps the two. The
            // second move-up, with the item already first, changes nothing. Move-down puts it
            // back.
            list.Items[0].Selected = false;
            list.Items[1].Selected = true;
            Call(editor, "btnMoveUp_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { second, added }, tasks);
            Call(editor, "btnMoveUp_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { second, added }, tasks);
            Call(editor, "btnMoveDown_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { added, second }, tasks);

            // The selection followed the moved task to index 1, so second is removed and the
            // remaining item becomes the selection. Its Task property is read by reflection
            // because the item is only seen here as a ListViewItem.
            Call(editor, "btnRemove_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { added }, editor.Tasks);
            ListViewItem selected = list.SelectedItems[0];
            Assert.Same(added, selected.GetType().GetProperty("Task").GetValue(selected));
        }

        /// <summary>
        /// An identity mapper whose only state is IsExclusive, the one thing the chooser looks at.
        /// </summary>
        private class Mapper : ISourceNameMapper
        {
            public Mapper(bool exclusive)
            {
                IsExclusive = exclusive;
            }

            public bool IsExclusive { get; set; }

            public void MapSourceName(string startSourceName, DataResource startSourceInfo, out string endSourceName)
            {
                endSourceName = startSourceName;
            }
        }

        /// <summary>
        /// Worked cases: both exclusive gives load; only extract exclusive gives extract; neither
        /// exclusive gives load. A missing load mapper gives extract even when extract is not
        /// exclusive, and a missing extract gives load.
        /// </summary>
        [Theory]
        [InlineData(true, false, "extract")]
        [InlineData(true, true, "load")]
        [InlineData(false, false, "load")]
        [InlineData(false, null, "extract")]
        [InlineData(true, null, "extract")]
        [InlineData(null, false, "load")]
        public void ResourceMappingHelperPrefersExclusiveLoadThenExclusiveExtractThenLoadMapper(bool? extractExclusive, bool? loadExclusive, string expected)
        {
            var extract = extractExclusive.HasValue ? new Mapper(extractExclusive.Value) : null;
            var load = loadExclusive.HasValue ? new Mapper(loadExclusive.Value) : null;

            ISourceNameMapper chosen = ResourceMappingHelper.ChooseOneSourceNameMapper(extract, load);

            Assert.Same(expected == "extract" ? extract : load, chosen);
        }
    }
}
