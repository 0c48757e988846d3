/*
 * A Windows Forms control that edits one Job across six tabs: Job, Tasks, Mappings, Positions,
 * Logging and Advanced. Assigning CurrentJob copies the job's values into the controls and child
 * editors. Reading CurrentJob copies them back into the same Job object, so a read also changes
 * the job. The Mappings tab's resource mapper editor is rebuilt each time that tab is selected,
 * using the extract and load tasks then in the task editor. The Clear buttons replace the job's
 * state managers with new instances, and two paired handlers keep pipeline size and max groups per
 * job run equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.Data.Interfaces;
using ValreNex.Tactical.AdminTool;

namespace JaldeMex.ETL.AdminGUI
{
   public class JobEditor : UserControlBase
   {
      /// <summary>
      /// Null until the Mappings tab is first shown or ResetResourceMapperEditor runs. While it is
      /// null, UpdateJobFromForm leaves the job's ResourceMapper as it is.
      /// </summary>
      private IResourceMapperEditor _resourceMapperEditor;
      /// <summary>
      /// The tab and Clear-button handlers use this without a null check, so CurrentJob must be
      /// assigned before those handlers run.
      /// </summary>
      private Job _currentJob;
      private TextBox txtName;
      private Label lblJobNameLabel;
      private TabControl tcJobTabs;
      private TabPage tpTasks;
      private TabPage tpJobLogging;
      private TaskListEditor taskEditor;
      private LoggingEditor loggingEditor;
      private TabPage tpMappings;
      private TabPage tpPositionCounters;
      private PositionManagerEditor positionManagerEditor;
      private NumericUpDown nudSleepTime;
      private Label lblJobSleepTime;
      private ErrorProvider epJobProperties;
      private Label lblSleepExtra;
      private TabPage tpAdvancedSettings;
      private GroupBox gbJobState;
      private Label lblPositionCounterDetails;
      private Button btnClearPositionCounters;
      private Label lblPositionCounters;
      private Button btnClearIntervalLengths;
      private Label lblIntervalLengths;
      private Button btnClearShoulderData;
      private Label lblShoulderData;
      private NumericUpDown nudThreadPoolSize;
      private Label lblThreadPoolSize;
      private NumericUpDown nudPiplineSize;
      private Label lblPipeLineSize;
      private GroupBox gbPairGroupingOptions;
      private CheckBox cbEnableMultiRunGroupingFeature;
      private Label lblMaxPairsPerGroup;
      private NumericUpDown nudMaxPairsPerGroup;
      private Label lblMaxGroupsPerJobRun;
      private NumericUpDown nudMaxGroupsPerJobRun;

      /// <summary>
      /// The getter writes pending form edits into the job before returning it, so callers always
      /// receive the edited values rather than the loaded ones.
      /// </summary>
      public Job CurrentJob
      {
         get
         {
            if (_currentJob != null)
            {
               UpdateJobFromForm();
            }

            return _currentJob;
         }
         set
         {
            _currentJob = value;
            // Assigning null leaves the controls showing the previous job's values.
            if (_currentJob != null)
            {
               UpdateFormFromJob();
            }
         }
      }

      public JobEditor()
      {
         InitializeComponent();
         taskEditor.OnTaskListChanged += taskEditor_OnTaskListChanged;
      }

      /// <summary>
      /// Changing SelectedIndex raises SelectedIndexChanged only when the index actually differs.
      /// </summary>
      public void ResetEditor()
      {
         tcJobTabs.SelectedIndex = 0;
      }

      private void UpdateFormFromJob()
      {
         txtName.Text = _currentJob.Name;

         // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum and Maximum.
         // Pipeline size must be 1–50, and thread pool size must be 1 up to the default maximum of
         // 100. Setting nudPiplineSize also fires its ValueChanged handler: a PipelineSize of 8
         // sets max groups per job run to 8, whose own handler then sees 8 already and stops.
         nudSleepTime.Value = _currentJob.SleepTime;
         nudPiplineSize.Value = _currentJob.PipelineSize;

         // Only support this feature if the extract supports the set of constraints defined in "DoesJobSupportPairGroupingFeature"
         gbPairGroupingOptions.Visible = DoesJobSupportPairGroupingFeature;

         // If there is no position manager or no group info, the control shows
         // GroupPositionTracker's default instead.
         nudMaxPairsPerGroup.Value = _currentJob.PositionManager != null &&
                                     _currentJob.PositionManager.GroupPositionCounterInfo != null ? _currentJob.PositionManager.GroupPositionCounterInfo.MaxNumberOfPairsPerGroup : GroupPositionTracker.DefaultMaxNumberOfPairsPerGroup;
         // Setting Checked fires CheckedChanged, which writes the same value straight back to the
         // job.
         cbEnableMultiRunGroupingFeature.Checked = _currentJob.IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled;

         nudThreadPoolSize.Value = _currentJob.ThreadPoolSize;

         taskEditor.Tasks = _currentJob.Tasks;
         loggingEditor.LoggerInfo = _currentJob.LogInfo;
         loggingEditor.LogDataTrace = _currentJob.DoDataTrace;

         positionManagerEditor.PositionManager = _currentJob.PositionManager;
         positionManagerEditor.ResourceMapper = _currentJob.ResourceMapper;

         // UpdateJobData dereferences PositionManager, ShoulderManager and IntervalLengthManager,
         // so all three must be non-null here.
         UpdateJobData();

         // Advanced is the last tab page, so Count - 1 keeps it selected. This matters when the
         // position-counter Clear button reloads the form from that tab; any other tab falls back
         // to the Job tab.
         if (tcJobTabs.SelectedTab == tpAdvancedSettings)
            tcJobTabs.SelectedIndex = tcJobTabs.TabPages.Count - 1;
         else
            tcJobTabs.SelectedIndex = 0;
      }

      private void UpdateJobFromForm()
      {
         _currentJob.Name = txtName.Text.Trim();

         // These decimal-to-uint casts cannot go negative, because every one of these controls has
         // a Minimum of at least zero.
         _currentJob.SleepTime = (uint)nudSleepTime.Value;
         _currentJob.PipelineSize = (uint)nudPiplineSize.Value;
         _currentJob.ThreadPoolSize = (uint)nudThreadPoolSize.Value;

         // When the job has no group info, the max-pairs value on the form is dropped. Max groups
         // per job run is never stored separately; it only mirrors PipelineSize.
         if (_currentJob.PositionManager != null && _currentJob.PositionManager.GroupPositionCounterInfo != null && nudMaxPairsPerGroup != null)
         {
            _currentJob.PositionManager.GroupPositionCounterInfo.MaxNumberOfPairsPerGroup = Convert.ToInt32(nudMaxPairsPerGroup.Value);
         }

         _currentJob.Tasks = taskEditor.Tasks;
         _currentJob.LogInfo = loggingEditor.LoggerInfo;
         _currentJob.DoDataTrace = loggingEditor.LogDataTrace;

         if (_resourceMapperEditor != null)
         {
            _currentJob.ResourceMapper = _resourceMapperEditor.Mapper;
         }

         _currentJob.PositionManager = positionManagerEditor.PositionManager;
      }

      private void UpdateJobData()
      {
         // Each Clear button is enabled only while its collection holds at least one entry.
         btnClearPositionCounters.Enabled = _currentJob.PositionManager.PositionCounters.Count > 0;
         btnClearShoulderData.Enabled = _currentJob.ShoulderManager.ShoulderDataList.Count > 0;
         btnClearIntervalLengths.Enabled = _currentJob.IntervalLengthManager.IntervalLengths.Count > 0;

         cbEnableMultiRunGroupingFeature.Checked = _currentJob.IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled;
      }

      /// <summary>
      /// The new editor is not placed on the Mappings tab. However, the next UpdateJobFromForm
      /// writes its new StaticResourceMapper into the job.
      /// </summary>
      public void ResetResourceMapperEditor()
      {
         _resourceMapperEditor = new ResourceMapperEditor();
         _resourceMapperEditor.Mapper = new StaticResourceMapper();
         _resourceMapperEditor.PositionCounterManager = new PositionManager();
      }

      /// <summary>
      /// This runs after focus leaves the box and does not block it. A non-empty message shows the
      /// error icon, and String.Empty clears it.
      /// </summary>
      private void txtName_Validated(object sender, EventArgs e)
      {
         string errorMessage;

         if (!Job.ValidateJobName(txtName.Text, out errorMessage))
         {
            epJobProperties.SetError(txtName, errorMessage);
         }
         else
         {
            epJobProperties.SetError(txtName, String.Empty);
         }
      }

      private void tcJobTabs_SelectedIndexChanged(Object sender, EventArgs e)
      {
         if (tcJobTabs.SelectedTab == tpMappings)
         {
            // The task list is taken from the task editor first, so the scan below sees unsaved
            // task edits.
            _currentJob.Tasks = taskEditor.Tasks;
            ISourceQuantityTask extractTask = null;
            ISourceQuantityTask loadTask = null;
            // If several extract or load tasks exist, the last of each kind wins. Tasks that are
            // not ISourceQuantityTask are skipped. For example, with [Extract A, Load B, Extract
            // C] the extract task is C and the load task is B.
            foreach (Task task in _currentJob.Tasks)
            {
               var sourceQuantityTask = task as ISourceQuantityTask;
               if (sourceQuantityTask == null)
               {
                  continue;
               }
               else if (sourceQuantityTask is ExtractTask)
               {
                  extractTask = sourceQuantityTask;
               }
               else if (sourceQuantityTask is LoadTask)
               {
                  loadTask = sourceQuantityTask;
               }
            }

            // Unhooks the previous mapper editor's events before removing it, so the discarded
            // editor no longer raises status, progress or info messages into this control.
            foreach (Control control in tpMappings.Controls)
            {
               var resourceMapperEditor = control as IResourceMapperEditor;
               if (resourceMapperEditor != null)
               {
                  resourceMapperEditor.InfoMessageRequired -= OnInfoMessageRequired;
                  resourceMapperEditor.StatusBarUpdate -= OnStatusBarUpdate;
                  resourceMapperEditor.ProgressBarUpdate -= OnProgressBarUpdate;
                  tpMappings.Controls.Remove(control);
               }
            }

            // The single-grid editor is used only when the extract task opts in through
            // UseSingleGridMappingTab. A null or non-opting extract task gets the standard
            // ResourceMapperEditor.
            var mappingOptions = extractTask as IMappingConfigurationCoreOptions;
            if (mappingOptions != null && mappingOptions.UseSingleGridMappingTab)
            {
               var tagToPairEditor = new TagToPairResourceMapperEditor();
               tagToPairEditor.MappingOptions = extractTask as IMappingConfigurationVisibleFieldOptions;
               _resourceMapperEditor = tagToPairEditor;
            }
            else
            {
               _resourceMapperEditor = new ResourceMapperEditor { PositionCounterKeyProviderExtractTask = extractTask as IPositionCounterExtractTask };
            }

            // Either task may be null here when the task list lacks that kind of task.
            _resourceMapperEditor.ExtractTask = extractTask;
            _resourceMapperEditor.LoadTask = loadTask;
            _resourceMapperEditor.SetLoadTaskAsConnectionInfoProvider(loadTask as ICategorizedConnectionInformationProvider);
            _resourceMapperEditor.PositionCounterManager = _currentJob.PositionManager;
            _resourceMapperEditor.Mapper = _currentJob.ResourceMapper;

            _resourceMapperEditor.Dock = DockStyle.Fill;
            _resourceMapperEditor.Name = "resourceMapperEditor";
            _resourceMapperEditor.TabIndex = 0;
            _resourceMapperEditor.InfoMessageRequired += OnInfoMessageRequired;
            _resourceMapperEditor.StatusBarUpdate += OnStatusBarUpdate;
            _resourceMapperEditor.ProgressBarUpdate += OnProgressBarUpdate;
            tpMappings.Controls.Add(_resourceMapperEditor as Control);
            // Called after the editor joins the tab and receives its tasks, mapper and position
            // manager.
            _resourceMapperEditor.UpdateDisplay();
         }
         else if (tcJobTabs.SelectedTab == tpPositionCounters)
         {
            // The last task implementing IPositionCounterInitializer is used. If no task
            // implements it, the editor is given null.
            _currentJob.Tasks = taskEditor.Tasks;
            positionManagerEditor.ExtractTask = null;
            foreach (Task task in _currentJob.Tasks)
            {
               if (task is IPositionCounterInitializer)
               {
                  positionManagerEditor.ExtractTask = (IPositionCounterInitializer)task;
               }
            }
            positionManagerEditor.UpdateDisplay();
         }
      }

      private void btnClearShoulderData_Click(object sender, EventArgs e)
      {
         // UpdateJobData then refreshes the Clear-button states from the new manager.
         _currentJob.ShoulderManager = new ShoulderManager();
         UpdateJobData();
      }

      private void btnClearPositionCounters_Click(object sender, EventArgs e)
      {
         _currentJob.PositionManager = new PositionManager();
         // A full reload is used here so the positions editor and the max-pairs control pick up
         // the new manager. If it has no GroupPositionCounterInfo, max pairs shows the default.
         UpdateFormFromJob();
      }

      private void btnClearIntervalLengths_Click(object sender, EventArgs e)
      {
         _currentJob.IntervalLengthManager = new IntervalLengthManager();
         UpdateJobData();
      }

      private void taskEditor_OnTaskListChanged(OnTaskListChangedEventArgs eventArgs)
      {
         if (eventArgs == null)
            return;

         // This reads the event's extract task. UpdateFormFromJob instead uses
         // DoesJobSupportPairGroupingFeature, which looks only at Tasks[0].
         if (eventArgs.IsExtractTaskPresent &&
             eventArgs.ExtractTask != null &&
             eventArgs.ExtractTask.DoesTaskSupportMultiJobRunPairGroupingFeature)
         {
            SetPairGroupFeatureControlsVisibility(true);
         }
         else
         {
            SetPairGroupFeatureControlsVisibility(false);
         }
      }

      private void SetPairGroupFeatureControlsVisibility(bool visible)
      {
         // When called off the UI thread, Invoke marshals the change onto the control's thread and
         // waits until it finishes.
         if (this.InvokeRequired)
         {
            if (visible)
            {
               Action action = SetPairGroupFeatureControlsVisible;
               this.Invoke(action);
            }
            else
            {
               Action action = SetPairGroupFeatureControlsHidden;
               this.Invoke(action);
            }
         }
         else
         {
            if (visible)
            {
               SetPairGroupFeatureControlsVisible();
            }
            else
            {
               SetPairGroupFeatureControlsHidden();
            }
         }
      }

      private void SetPairGroupFeatureControlsVisible()
      {
         gbPairGroupingOptions.Visible = true;
      }

      private void SetPairGroupFeatureControlsHidden()
      {
         gbPairGroupingOptions.Visible = false;
      }

      public void NotifyJobSaved()
      {
         // Does nothing until a mapper editor exists.
         if (_resourceMapperEditor != null)
         {
            _resourceMapperEditor.ClearNewStatus();
         }
      }

      private void cbEnableMultiRunGroupingFeature_CheckedChanged(object sender, EventArgs e)
      {
         if (_currentJob != null)
         {
            // The checkbox writes straight to the job rather than waiting for UpdateJobFromForm.
            _currentJob.IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled = cbEnableMultiRunGroupingFeature.Checked;
         }
      }

      private void nudPiplineSize_ValueChanged(object sender, EventArgs e)
      {
         // Groups per job run must specify a value greater than or equal to the
         // pipeline size.  Ensure they are in sync
         if (nudMaxGroupsPerJobRun != null)
         {
            decimal newValue = nudPiplineSize.Value;
            // The equality check ends the ping-pong between this handler and
            // nudMaxGroupsPerJobRun_ValueChanged. Both controls range 1–50, so the copied value is
            // always in range.
            if (!nudMaxGroupsPerJobRun.Value.Equals(newValue))
            {
               nudMaxGroupsPerJobRun.Value = newValue;
            }
         }
      }

      private void nudMaxGroupsPerJobRun_ValueChanged(object sender, EventArgs e)
      {
         if (nudPiplineSize != null)
         {
            decimal newValue = nudMaxGroupsPerJobRun.Value;
            // This mirrors nudPiplineSize_ValueChanged, so editing either control moves the other.
            if (!nudPiplineSize.Value.Equals(newValue))
            {
               nudPiplineSize.Value = newValue;
            }
         }
      }

      private bool DoesJobSupportPairGroupingFeature
      {
         get
         {
            // The result is false for a null job, null or empty tasks, or any first task that is
            // not an ExtractTask supporting the feature.
            return (_currentJob != null &&
                   _currentJob.Tasks != null &&
                   _currentJob.Tasks.Count > 0 &&
                   _currentJob.Tasks[0] != null &&
                   _currentJob.Tasks[0] is ExtractTask &&
                   (_currentJob.Tasks[0] as ExtractTask).DoesTaskSupportMultiJobRunPairGroupingFeature);
         }
      }

      #region Component Designer generated code

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // Disposes the designer container, which owns the ErrorProvider created with it.
         if (disposing && (components != null))
         {
            components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// This method is required for Windows Forms designer support.
      /// Do not change the method contents inside the source code editor. The Forms designer might
      /// not be able to load this method if it was changed manually.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         TabPage tpJobSettings = new TabPage();
         this.lblSleepExtra = new Label();
         this.nudSleepTime = new NumericUpDown();
         this.lblJobSleepTime = new Label();
         this.txtName = new TextBox();
         this.lblJobNameLabel = new Label();
         this.tcJobTabs = new TabControl();
         this.tpTasks = new TabPage();
         this.taskEditor = new TaskListEditor();
         this.tpMappings = new TabPage();
         this.tpPositionCounters = new TabPage();
         this.positionManagerEditor = new PositionManagerEditor();
         this.tpJobLogging = new TabPage();
         this.loggingEditor = new LoggingEditor();
         this.tpAdvancedSettings = new TabPage();
         this.gbPairGroupingOptions = new System.Windows.Forms.GroupBox();
         this.nudMaxGroupsPerJobRun = new System.Windows.Forms.NumericUpDown();
         this.lblMaxGroupsPerJobRun = new System.Windows.Forms.Label();
         this.lblMaxPairsPerGroup = new System.Windows.Forms.Label();
         this.nudMaxPairsPerGroup = new System.Windows.Forms.NumericUpDown();
         this.cbEnableMultiRunGroupingFeature = new System.Windows.Forms.CheckBox();
         this.gbJobState = new System.Windows.Forms.GroupBox();
         this.lblPositionCounterDetails = new System.Windows.Forms.Label();
         this.btnClearPositionCounters = new System.Windows.Forms.Button();
         this.lblPositionCounters = new System.Windows.Forms.Label();
         this.btnClearIntervalLengths = new System.Windows.Forms.Button();
         this.lblIntervalLengths = new System.Windows.Forms.Label();
         this.btnClearShoulderData = new System.Windows.Forms.Button();
         this.lblShoulderData = new System.Windows.Forms.Label();
         this.nudThreadPoolSize = new System.Windows.Forms.NumericUpDown();
         this.lblThreadPoolSize = new System.Windows.Forms.Label();
         this.nudPiplineSize = new System.Windows.Forms.NumericUpDown();
         this.lblPipeLineSize = new System.Windows.Forms.Label();
         this.epJobProperties = new ErrorProvider(this.components);
         tpJobSettings.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.nudSleepTime)).BeginInit();
         this.tcJobTabs.SuspendLayout();
         this.tpTasks.SuspendLayout();
         this.tpPositionCounters.SuspendLayout();
         this.tpJobLogging.SuspendLayout();
         this.tpAdvancedSettings.SuspendLayout();
         this.gbPairGroupingOptions.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.nudMaxGroupsPerJobRun)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.nudMaxPairsPerGroup)).BeginInit();
         this.gbJobState.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.nudThreadPoolSize)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.nudPiplineSize)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.epJobProperties)).BeginInit();
         this.SuspendLayout();
         // 
         // tpJobSettings
         // 
         tpJobSettings.Controls.Add(this.lblSleepExtra);
         tpJobSettings.Controls.Add(this.nudSleepTime);
         tpJobSettings.Controls.Add(this.lblJobSleepTime);
         tpJobSettings.Controls.Add(this.txtName);
         tpJobSettings.Controls.Add(this.lblJobNameLabel);
         tpJobSettings.Location = new System.Drawing.Point(4, 22);
         tpJobSettings.Name = "tpJobSettings";
         tpJobSettings.Padding = new Padding(3);
         tpJobSettings.Size = new System.Drawing.Size(765, 582);
         tpJobSettings.TabIndex = 4;
         tpJobSettings.Text = "Job";
         tpJobSettings.UseVisualStyleBackColor = true;
         // 
         // lblSleepExtra
         // 
         this.lblSleepExtra.AutoSize = true;
         this.lblSleepExtra.Location = new System.Drawing.Point(301, 48);
         this.lblSleepExtra.Name = "lblSleepExtra";
         this.lblSleepExtra.Size = new System.Drawing.Size(191, 13);
         this.lblSleepExtra.TabIndex = 8;
         this.lblSleepExtra.Text = "(in seconds when running as a service)";
         // 
         // nudSleepTime
         // 
         this.nudSleepTime.Location = new System.Drawing.Point(173, 46);
         this.nudSleepTime.Maximum = new decimal(new int[] {
            2000000000,
            0,
            0,
            0});
         this.nudSleepTime.Name = "nudSleepTime";
         this.nudSleepTime.Size = new System.Drawing.Size(122, 20);
         this.nudSleepTime.TabIndex = 3;
         // 
         // lblJobSleepTime
         // 
         this.lblJobSleepTime.AutoSize = true;
         this.lblJobSleepTime.Location = new System.Drawing.Point(9, 48);
         this.lblJobSleepTime.Name = "lblJobSleepTime";
         this.lblJobSleepTime.Size = new System.Drawing.Size(158, 13);
         this.lblJobSleepTime.TabIndex = 2;
         this.lblJobSleepTime.Text = "Sleep Time Between Execution:";
         // 
         // txtName
         // 
         this.txtName.Location = new System.Drawing.Point(173, 12);
         this.txtName.Name = "txtName";
         this.txtName.Size = new System.Drawing.Size(275, 20);
         this.txtName.TabIndex = 0;
         this.txtName.Validated += new EventHandler(this.txtName_Validated);
         // 
         // lblJobNameLabel
         // 
         this.lblJobNameLabel.AutoSize = true;
         this.lblJobNameLabel.Location = new System.Drawing.Point(129, 15);
         this.lblJobNameLabel.Name = "lblJobNameLabel";
         this.lblJobNameLabel.Size = new System.Drawing.Size(38, 13);
         this.lblJobNameLabel.TabIndex = 1;
         this.lblJobNameLabel.Text = "Name:";
         // 
         // tcJobTabs
         // 
         this.tcJobTabs.Controls.Add(tpJobSettings);
         this.tcJobTabs.Controls.Add(this.tpTasks);
         this.tcJobTabs.Controls.Add(this.tpMappings);
         this.tcJobTabs.Controls.Add(this.tpPositionCounters);
         this.tcJobTabs.Controls.Add(this.tpJobLogging);
         this.tcJobTabs.Controls.Add(this.tpAdvancedSettings);
         this.tcJobTabs.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tcJobTabs.Location = new System.Drawing.Point(0, 0);
         this.tcJobTabs.Name = "tcJobTabs";
         this.tcJobTabs.SelectedIndex = 0;
         this.tcJobTabs.Size = new System.Drawing.Size(773, 608);
         this.tcJobTabs.TabIndex = 2;
         this.tcJobTabs.SelectedIndexChanged += new EventHandler(this.tcJobTabs_SelectedIndexChanged);
         // 
         // tpTasks
         // 
         this.tpTasks.Controls.Add(this.taskEditor);
         this.tpTasks.Location = new System.Drawing.Point(4, 22);
         this.tpTasks.Name = "tpTasks";
         this.tpTasks.Padding = new System.Windows.Forms.Padding(3);
         this.tpTasks.Size = new System.Drawing.Size(765, 582);
         this.tpTasks.TabIndex = 0;
         this.tpTasks.Text = "Tasks";
         this.tpTasks.UseVisualStyleBackColor = true;
         // 
         // taskEditor
         // 
         this.taskEditor.Dock = System.Windows.Forms.DockStyle.Fill;
         this.taskEditor.Location = new System.Drawing.Point(3, 3);
         this.taskEditor.Name = "taskEditor";
         this.taskEditor.Size = new System.Drawing.Size(759, 576);
         this.taskEditor.TabIndex = 0;
         this.taskEditor.Tasks = null;
         // 
         // tpMappings
         // 
         this.tpMappings.Location = new System.Drawing.Point(4, 22);
         this.tpMappings.Name = "tpMappings";
         this.tpMappings.Size = new System.Drawing.Size(765, 582);
         this.tpMappings.TabIndex = 5;
         this.tpMappings.Text = "Mappings";
         this.tpMappings.UseVisualStyleBackColor = true;
         // 
         // tpPositionCounters
         // 
         this.tpPositionCounters.Controls.Add(this.positionManagerEditor);
         this.tpPositionCounters.Location = new System.Drawing.Point(4, 22);
         this.tpPositionCounters.Name = "tpPositionCounters";
         this.tpPositionCounters.Size = new System.Drawing.Size(765, 582);
         this.tpPositionCounters.TabIndex = 6;
         this.tpPositionCounters.Text = "Positions";
         this.tpPositionCounters.UseVisualStyleBackColor = true;
         // 
         // positionManagerEditor
         // 
         this.positionManagerEditor.Dock = System.Windows.Forms.DockStyle.Fill;
         this.positionManagerEditor.Location = new System.Drawing.Point(0, 0);
         this.positionManagerEditor.Name = "positionManagerEditor";
         this.positionManagerEditor.PositionManager = null;
         this.positionManagerEditor.Size = new System.Drawing.Size(765, 582);
         this.positionManagerEditor.TabIndex = 0;
         // 
         // tpJobLogging
         // 
         this.tpJobLogging.Controls.Add(this.loggingEditor);
         this.tpJobLogging.Location = new System.Drawing.Point(4, 22);
         this.tpJobLogging.Name = "tpJobLogging";
         this.tpJobLogging.Padding = new System.Windows.Forms.Padding(3);
         this.tpJobLogging.Size = new System.Drawing.Size(765, 582);
         this.tpJobLogging.TabIndex = 2;
         this.tpJobLogging.Text = "Logging";
         this.tpJobLogging.UseVisualStyleBackColor = true;
         // 
         // loggingEditor
         // 
         this.loggingEditor.AutoScroll = true;
         this.loggingEditor.Dock = System.Windows.Forms.DockStyle.Fill;
         this.loggingEditor.Location = new System.Drawing.Point(3, 3);
         this.loggingEditor.LogDataTrace = false;
         this.loggingEditor.LoggerInfo = null;
         this.loggingEditor.Name = "loggingEditor";
         this.loggingEditor.Size = new System.Drawing.Size(759, 576);
         this.loggingEditor.TabIndex = 0;
         // 
         // tpAdvancedSettings
         // 
         this.tpAdvancedSettings.Controls.Add(this.gbPairGroupingOptions);
         this.tpAdvancedSettings.Controls.Add(this.gbJobState);
         this.tpAdvancedSettings.Controls.Add(this.nudThreadPoolSize);
         this.tpAdvancedSettings.Controls.Add(this.lblThreadPoolSize);
         this.tpAdvancedSettings.Controls.Add(this.nudPiplineSize);
         this.tpAdvancedSettings.Controls.Add(this.lblPipeLineSize);
         this.tpAdvancedSettings.Location = new System.Drawing.Point(4, 22);
         this.tpAdvancedSettings.Name = "tpAdvancedSettings";
         this.tpAdvancedSettings.Size = new System.Drawing.Size(765, 582);
         this.tpAdvancedSettings.TabIndex = 7;
         this.tpAdvancedSettings.Text = "Advanced";
         this.tpAdvancedSettings.UseVisualStyleBackColor = true;
         // 
         // gbPairGroupingOptions
         // 
         this.gbPairGroupingOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.gbPairGroupingOptions.Controls.Add(this.nudMaxGroupsPerJobRun);
         this.gbPairGroupingOptions.Controls.Add(this.lblMaxGroupsPerJobRun);
         this.gbPairGroupingOptions.Controls.Add(this.lblMaxPairsPerGroup);
         this.gbPairGroupingOptions.Controls.Add(this.nudMaxPairsPerGroup);
         this.gbPairGroupingOptions.Controls.Add(this.cbEnableMultiRunGroupingFeature);
         this.gbPairGroupingOptions.Location = new System.Drawing.Point(15, 237);
         this.gbPairGroupingOptions.Name = "gbPairGroupingOptions";
         this.gbPairGroupingOptions.Size = new System.Drawing.Size(734, 118);
         this.gbPairGroupingOptions.TabIndex = 15;
         this.gbPairGroupingOptions.TabStop = false;
         this.gbPairGroupingOptions.Text = "Grouping Options";
         // 
         // nudMaxGroupsPerJobRun
         // 
         this.nudMaxGroupsPerJobRun.Location = new System.Drawing.Point(161, 82);
         this.nudMaxGroupsPerJobRun.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
         this.nudMaxGroupsPerJobRun.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.nudMaxGroupsPerJobRun.Name = "nudMaxGroupsPerJobRun";
         this.nudMaxGroupsPerJobRun.Size = new System.Drawing.Size(122, 20);
         this.nudMaxGroupsPerJobRun.TabIndex = 4;
         this.nudMaxGroupsPerJobRun.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.nudMaxGroupsPerJobRun.ValueChanged += new System.EventHandler(this.nudMaxGroupsPerJobRun_ValueChanged);
         // 
         // lblMaxGroupsPerJobRun
         // 
         this.lblMaxGroupsPerJobRun.AutoSize = true;
         this.lblMaxGroupsPerJobRun.Location = new System.Drawing.Point(6, 84);
         this.lblMaxGroupsPerJobRun.Name = "lblMaxGroupsPerJobRun";
         this.lblMaxGroupsPerJobRun.Size = new System.Drawing.Size(129, 13);
         this.lblMaxGroupsPerJobRun.TabIndex = 3;
         this.lblMaxGroupsPerJobRun.Text = "Max Groups Per Job Run:";
         // 
         // lblMaxPairsPerGroup
         // 
         this.lblMaxPairsPerGroup.AutoSize = true;
         this.lblMaxPairsPerGroup.Location = new System.Drawing.Point(6, 56);
         this.lblMaxPairsPerGroup.Name = "lblMaxPairsPerGroup";
         this.lblMaxPairsPerGroup.Size = new System.Drawing.Size(107, 13);
         this.lblMaxPairsPerGroup.TabIndex = 2;
         this.lblMaxPairsPerGroup.Text = "Max Items Per Group:";
         // 
         // nudMaxPairsPerGroup
         // 
         this.nudMaxPairsPerGroup.Location = new System.Drawing.Point(161, 54);
         this.nudMaxPairsPerGroup.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
         this.nudMaxPairsPerGroup.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.nudMaxPairsPerGroup.Name = "nudMaxPairsPerGroup";
         this.nudMaxPairsPerGroup.Size = new System.Drawing.Size(122, 20);
         this.nudMaxPairsPerGroup.TabIndex = 1;
         this.nudMaxPairsPerGroup.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
         // 
         // cbEnableMultiRunGroupingFeature
         // 
         this.cbEnableMultiRunGroupingFeature.AutoSize = true;
         this.cbEnableMultiRunGroupingFeature.Location = new System.Drawing.Point(7, 27);
         this.cbEnableMultiRunGroupingFeature.Name = "cbEnableMultiRunGroupingFeature";
         this.cbEnableMultiRunGroupingFeature.Size = new System.Drawing.Size(356, 17);
         this.cbEnableMultiRunGroupingFeature.TabIndex = 0;
         this.cbEnableMultiRunGroupingFeature.Text = "Process item groups across multiple job runs";
         this.cbEnableMultiRunGroupingFeature.UseVisualStyleBackColor = true;
         this.cbEnableMultiRunGroupingFeature.CheckedChanged += new System.EventHandler(this.cbEnableMultiRunGroupingFeature_CheckedChanged);
         // 
         // gbJobState
         // 
         this.gbJobState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.gbJobState.Controls.Add(this.lblPositionCounterDetails);
         this.gbJobState.Controls.Add(this.btnClearPositionCounters);
         this.gbJobState.Controls.Add(this.lblPositionCounters);
         this.gbJobState.Controls.Add(this.btnClearIntervalLengths);
         this.gbJobState.Controls.Add(this.lblIntervalLengths);
         this.gbJobState.Controls.Add(this.btnClearShoulderData);
         this.gbJobState.Controls.Add(this.lblShoulderData);
         this.gbJobState.Location = new System.Drawing.Point(15, 105);
         this.gbJobState.Name = "gbJobState";
         this.gbJobState.Size = new System.Drawing.Size(734, 118);
         this.gbJobState.TabIndex = 14;
         this.gbJobState.TabStop = false;
         this.gbJobState.Text = "Job Data";
         // 
         // lblPositionCounterDetails
         // 
         this.lblPositionCounterDetails.AutoSize = true;
         this.lblPositionCounterDetails.Location = new System.Drawing.Point(258, 27);
         this.lblPositionCounterDetails.Name = "lblPositionCounterDetails";
         this.lblPositionCounterDetails.Size = new System.Drawing.Size(156, 13);
         this.lblPositionCounterDetails.TabIndex = 14;
         this.lblPositionCounterDetails.Text = "(view details on \"Positions\" tab)";
         // 
         // btnClearPositionCounters
         // 
         this.btnClearPositionCounters.Location = new System.Drawing.Point(161, 22);
         this.btnClearPositionCounters.Name = "btnClearPositionCounters";
         this.btnClearPositionCounters.Size = new System.Drawing.Size(80, 23);
         this.btnClearPositionCounters.TabIndex = 13;
         this.btnClearPositionCounters.Text = "Clear";
         this.btnClearPositionCounters.UseVisualStyleBackColor = true;
         this.btnClearPositionCounters.Click += new System.EventHandler(this.btnClearPositionCounters_Click);
         // 
         // lblPositionCounters
         // 
         this.lblPositionCounters.AutoSize = true;
         this.lblPositionCounters.Location = new System.Drawing.Point(63, 27);
         this.lblPositionCounters.Name = "lblPositionCounters";
         this.lblPositionCounters.Size = new System.Drawing.Size(92, 13);
         this.lblPositionCounters.TabIndex = 12;
         this.lblPositionCounters.Text = "Position Counters:";
         // 
         // btnClearIntervalLengths
         // 
         this.btnClearIntervalLengths.Location = new System.Drawing.Point(161, 80);
         this.btnClearIntervalLengths.Name = "btnClearIntervalLengths";
         this.btnClearIntervalLengths.Size = new System.Drawing.Size(80, 23);
         this.btnClearIntervalLengths.TabIndex = 11;
         this.btnClearIntervalLengths.Text = "Clear";
         this.btnClearIntervalLengths.UseVisualStyleBackColor = true;
         this.btnClearIntervalLengths.Click += new System.EventHandler(this.btnClearIntervalLengths_Click);
         // 
         // lblIntervalLengths
         // 
         this.lblIntervalLengths.AutoSize = true;
         this.lblIntervalLengths.Location = new System.Drawing.Point(13, 85);
         this.lblIntervalLengths.Name = "lblIntervalLengths";
         this.lblIntervalLengths.Size = new System.Drawing.Size(143, 13);
         this.lblIntervalLengths.TabIndex = 10;
         this.lblIntervalLengths.Text = "Discovered Interval Lengths:";
         // 
         // btnClearShoulderData
         // 
         this.btnClearShoulderData.Location = new System.Drawing.Point(161, 51);
         this.btnClearShoulderData.Name = "btnClearShoulderData";
         this.btnClearShoulderData.Size = new System.Drawing.Size(80, 23);
         this.btnClearShoulderData.TabIndex = 1;
         this.btnClearShoulderData.Text = "Clear";
         this.btnClearShoulderData.UseVisualStyleBackColor = true;
         this.btnClearShoulderData.Click += new System.EventHandler(this.btnClearShoulderData_Click);
         // 
         // lblShoulderData
         // 
         this.lblShoulderData.AutoSize = true;
         this.lblShoulderData.Location = new System.Drawing.Point(77, 56);
         this.lblShoulderData.Name = "lblShoulderData";
         this.lblShoulderData.Size = new System.Drawing.Size(78, 13);
         this.lblShoulderData.TabIndex = 0;
         this.lblShoulderData.Text = "Shoulder Data:";
         // 
         // nudThreadPoolSize
         // 
         this.nudThreadPoolSize.Location = new System.Drawing.Point(176, 62);
         this.nudThreadPoolSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.nudThreadPoolSize.Name = "nudThreadPoolSize";
         this.nudThreadPoolSize.Size = new System.Drawing.Size(122, 20);
         this.nudThreadPoolSize.TabIndex = 13;
         this.nudThreadPoolSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
         // 
         // lblThreadPoolSize
         // 
         this.lblThreadPoolSize.AutoSize = true;
         this.lblThreadPoolSize.Location = new System.Drawing.Point(17, 64);
         this.lblThreadPoolSize.Name = "lblThreadPoolSize";
         this.lblThreadPoolSize.Size = new System.Drawing.Size(91, 13);
         this.lblThreadPoolSize.TabIndex = 12;
         this.lblThreadPoolSize.Text = "Thread Pool Size:";
         // 
         // nudPiplineSize
         // 
         this.nudPiplineSize.Location = new System.Drawing.Point(176, 27);
         this.nudPiplineSize.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
         this.nudPiplineSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.nudPiplineSize.Name = "nudPiplineSize";
         this.nudPiplineSize.Size = new System.Drawing.Size(122, 20);
         this.nudPiplineSize.TabIndex = 11;
         this.nudPiplineSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.nudPiplineSize.ValueChanged += new System.EventHandler(this.nudPiplineSize_ValueChanged);
         // 
         // lblPipeLineSize
         // 
         this.lblPipeLineSize.AutoSize = true;
         this.lblPipeLineSize.Location = new System.Drawing.Point(17, 29);
         this.lblPipeLineSize.Name = "lblPipeLineSize";
         this.lblPipeLineSize.Size = new System.Drawing.Size(96, 13);
         this.lblPipeLineSize.TabIndex = 10;
         this.lblPipeLineSize.Text = "Data Pipeline Size:";
         // 
         // epJobProperties
         // 
         this.epJobProperties.ContainerControl = this;
         // 
         // JobEditor
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.tcJobTabs);
         this.Name = "JobEditor";
         this.Size = new System.Drawing.Size(773, 608);
         tpJobSettings.ResumeLayout(false);
         tpJobSettings.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.nudSleepTime)).EndInit();
         this.tcJobTabs.ResumeLayout(false);
         this.tpTasks.ResumeLayout(false);
         this.tpPositionCounters.ResumeLayout(false);
         this.tpJobLogging.ResumeLayout(false);
         this.tpAdvancedSettings.ResumeLayout(false);
         this.tpAdvancedSettings.PerformLayout();
         this.gbPairGroupingOptions.ResumeLayout(false);
         this.gbPairGroupingOptions.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.nudMaxGroupsPerJobRun)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.nudMaxPairsPerGroup)).EndInit();
         this.gbJobState.ResumeLayout(false);
         this.gbJobState.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.nudThreadPoolSize)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.nudPiplineSize)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.epJobProperties)).EndInit();
         this.ResumeLayout(false);

      }
      #endregion
   }
}
