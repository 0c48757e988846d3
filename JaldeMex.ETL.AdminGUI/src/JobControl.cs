/*
 * Lets a user manage the Windows service and runs of one ETL job, chosen by setting
 * CurrentJobName. Setting the name calls UpdateFormFromJob, which finds the job's service through
 * GetJobService, reads its startup type through WMI and enables the buttons to match. Register,
 * Unregister and Run Once each record an operation type and launch the engine executable in a
 * GenericTask. Its standard output goes into a static buffer shared by all instances, which is
 * shown in a completion dialog and then cleared. The start, pause and stop buttons call
 * ServiceController directly and poll the status while the control is disabled.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using ValreNex.Tactical.AdminTool;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
    public partial class JobControl : UserControlBase
    {
        /// <summary>
        /// Job name used both to match the service name and as the value after -job; it stays empty
        /// until CurrentJobName is set.
        /// </summary>
        private string currentJobName = string.Empty;
        /// <summary>
        /// Static, so every JobControl instance shares one buffer. ReadStandardOutput appends to it
        /// under a lock on the builder, and ETLProcessTask_TaskComplete reads it and then empties
        /// it.
        /// </summary>
        private static readonly StringBuilder ETLProcessOutputString = new StringBuilder();
        /// <summary>
        /// Command line for the next engine launch. ExecuteETLProcess stores it before the task
        /// starts, and ETLProcessTask_DoWork reads it.
        /// </summary>
        private string ETLProcessArguments;
        /// <summary>
        /// Records which button launched the current engine run. ETLProcessTask_TaskComplete reads
        /// it to pick the dialog title, the heading and the status color, so it must be set before
        /// ExecuteETLProcess is called.
        /// </summary>
        private JobControlOperationType _jobOperationType;
        // Longer than the minute the engine's service waits in OnStop for a running job.
        private static readonly TimeSpan ServiceStopTimeout = TimeSpan.FromMinutes(2);

        #region ctor
        public JobControl()
        {
            InitializeComponent();
        }
        #endregion

        #region properties
        public string CurrentJobName
        {
            // The getter is private, so the name can only be read back inside this control, where
            // it is passed to the completion dialog.
            private get
            {
                return currentJobName;
            }
            set
            {
                currentJobName = value;
                // Passing true makes a Disabled or undeterminable startup type pop up a warning.
                // This happens only when the job changes, not after each button action.
                UpdateFormFromJob(true);
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns true only when a service for the current job exists and reports Running. It
        /// returns false when no service matches, including when services cannot be listed.
        /// </summary>
        public bool IsJobServiceRunning()
        {
            ServiceController service = GetJobService();

            if (service != null)
            {
                if (service.Status == ServiceControllerStatus.Running)
                    return true;
            }

            return false;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// With no service, only Register and Run Once are usable. With a service, Register is off
        /// and the panel is on, and the startup type decides the rest. Example: a Manual service
        /// that is Paused enables Start and disables Pause, Stop, Unregister and Run Once.
        /// </summary>
        private void UpdateFormFromJob(bool displayDisabledJobWarningMessage = false)
        {
            ServiceController service = GetJobService();

            if (service == null)
            {
                btnUnregister.Enabled = false;
                btnRegister.Enabled = true;
                pnlServiceControl.Enabled = false;
                btnRun.Enabled = true;
            }
            else
            {
                pnlServiceControl.Enabled = true;
                btnRegister.Enabled = false;

                var startupType = GetServiceStartupType(service.ServiceName);

                switch (startupType)
                {
                    case ServiceStartupType.Automatic:
                    case ServiceStartupType.Manual:
                        // Start is enabled for Paused as well as Stopped, because its click
                        // handler continues a paused service.
                        btnStartService.Enabled = (service.Status == ServiceControllerStatus.Stopped) || (service.Status == ServiceControllerStatus.Paused);
                        btnPauseService.Enabled = (service.Status == ServiceControllerStatus.Running);
                        btnStopService.Enabled = (service.Status == ServiceControllerStatus.Running);
                        // Unregister and Run Once are offered only while the service is fully
                        // Stopped; any pending or paused state disables both.
                        btnUnregister.Enabled = (service.Status == ServiceControllerStatus.Stopped);
                        btnRun.Enabled = (service.Status == ServiceControllerStatus.Stopped);
                        break;

                    case ServiceStartupType.Disabled:
                        btnStartService.Enabled = false;
                        btnPauseService.Enabled = false;
                        btnStopService.Enabled = false;
                        btnUnregister.Enabled = false;
                        // A disabled service still allows a single run, but no service control or
                        // unregistering.
                        btnRun.Enabled = true;

                        if (displayDisabledJobWarningMessage)
                        {
                            MessageBox.Show(this,
                                "The Startup Type for this job's service set to \"Disabled\". This may be a temporary state if you recently unregistered the service.",
                                "Service is disabled",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }

                        break;

                    // Reached for Unknown, which covers WMI failures and unrecognized start modes.
                    // Every button is disabled; the panel itself stays enabled, but its buttons
                    // are off.
                    default:
                        btnStartService.Enabled = false;
                        btnPauseService.Enabled = false;
                        btnStopService.Enabled = false;
                        btnUnregister.Enabled = false;
                        btnRun.Enabled = false;

                        if (displayDisabledJobWarningMessage)
                        {
                            MessageBox.Show(this,
                                "The Startup Type for this job's service could not be determined. This may be a temporary issue or you may not have permissions to access Windows services.",
                                "Startup Type Unknown",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }

                        break;
                }
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            _jobOperationType = JobControlOperationType.SingleRun;

            // Example: job Daily produces the arguments "-singlerun -job Daily".
            ExecuteETLProcess(string.Format("{0} {1} {2}","-singlerun", "-job", currentJobName));
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            _jobOperationType = JobControlOperationType.RegisterService;

            // Example: job Daily produces "-service -job Daily", which the engine uses to register
            // its service.
            ExecuteETLProcess(string.Format("{0} {1} {2}", "-service", "-job", currentJobName));
        }

        private void btnUnregister_Click(object sender, EventArgs e)
        {
            _jobOperationType = JobControlOperationType.UnregisterService;

            // Same pattern with -unregservice; the form is refreshed from the service list only
            // after the process finishes.
            ExecuteETLProcess(string.Format("{0} {1} {2}", "-unregservice", "-job", currentJobName));
        }

        private void btnStartService_Click(object sender, EventArgs e)
        {
            // The service is looked up again. If it has vanished since the form was drawn, the
            // form is refreshed instead of issuing a command.
            ServiceController service = GetJobService();
            if (service == null)
            {
                UpdateFormFromJob();
                return;
            }

            try
            {
                // Disables the control and shows the wait cursor; the finally block undoes this
                // even when Start or Continue throws.
                SetFormToWaitState(true);

                // Any other status, such as StartPending, issues no command, and the loop below
                // simply waits for Running or Stopped.
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    service.Start();
                    this.OnStatusBarUpdate(sender, new StatusArgs("Starting service..."));
                }
                else if (service.Status == ServiceControllerStatus.Paused)
                {
                    service.Continue();
                    this.OnStatusBarUpdate(sender, new StatusArgs("Continuing service..."));
                }

                // The status is re-read through GetJobService on each pass because the held
                // controller caches its status; DoEvents keeps the UI painting meanwhile. The loop
                // also ends if the service falls back to Stopped; otherwise it has no timeout.
                ServiceControllerStatus startStatus;
                while ((startStatus = GetJobService().Status) != ServiceControllerStatus.Running &&
                       startStatus != ServiceControllerStatus.Stopped)
                {
                    Application.DoEvents();
                }

                // startStatus holds the last status read by the loop, so a service that fell back
                // to Stopped is reported as a failure.
                this.OnStatusBarUpdate(sender, new StatusArgs(startStatus == ServiceControllerStatus.Running ? "Service started." : "Service failed to start."));
            }
            catch (InvalidOperationException ex)
            {
                // the exception is thrown if sc.Start() is called while the service is already running, 
                // but the state may have changed since the last check. either way, we don't want to annoy the
                // user, so let's just grab the status and update the form and statusbar accordingly
                if (GetJobService().Status == ServiceControllerStatus.Running)
                {
                    this.OnStatusBarUpdate(sender, new StatusArgs("Service running."));
                }
                else
                {
                    this.OnStatusBarUpdate(sender, new StatusArgs("Error starting service: " + ex.Message));
                }
            }
            finally
            {
                SetFormToWaitState(false);
            }

            // Placed after the finally block, so the buttons reflect the status left by whichever
            // path ran.
            UpdateFormFromJob();
        }

        private void btnPauseService_Click(object sender, EventArgs e)
        {
            ServiceController service = GetJobService();
            if (service == null)
            {
                UpdateFormFromJob();
                return;
            }

            try
            {
                SetFormToWaitState(true);

                this.OnStatusBarUpdate(sender, new StatusArgs("Pausing service..."));
                // Unlike start, the status bar is updated before the command is sent.
                service.Pause();

                // This loop exits only once Paused is read; it has no timeout and no other exit
                // status.
                while (GetJobService().Status != ServiceControllerStatus.Paused)
                {
                    Application.DoEvents();
                }

                this.OnStatusBarUpdate(sender, new StatusArgs("Service paused."));
            }
            catch (InvalidOperationException ex)
            {
                // the exception is thrown if sc.Pause() is called while the service is not running, 
                // but the state may have changed since the last check. either way, we don't want to annoy the
                // user, so let's just grab the status and update the form and statusbar accordingly
                if (GetJobService().Status == ServiceControllerStatus.Paused)
                {
                    this.OnStatusBarUpdate(sender, new StatusArgs("Service paused."));
                }
                else
                {
                    this.OnStatusBarUpdate(sender, new StatusArgs("Error pausing service: " + ex.Message));
                }
            }
            finally
            {
                SetFormToWaitState(false);
            }

            UpdateFormFromJob();
        }

        private void btnStopService_Click(object sender, EventArgs e)
        {
            ServiceController service = GetJobService();
            if (service == null)
            {
                UpdateFormFromJob();
                return;
            }

            try
            {
                SetFormToWaitState(true);

                this.OnStatusBarUpdate(sender, new StatusArgs("Stopping service..."));
                service.Stop();

                // Same polling as for start: a fresh lookup each pass. The loop also ends if the
                // service falls back to Running or has not stopped within ServiceStopTimeout.
                ServiceControllerStatus stopStatus;
                // Wall-clock deadline: a stop clicked at 10:00:00 stops polling at 10:02:00 and
                // reports failure if the service has not stopped by then.
                DateTime stopDeadline = DateTime.Now + ServiceStopTimeout;
                while ((stopStatus = GetJobService().Status) != ServiceControllerStatus.Stopped &&
                       stopStatus != ServiceControllerStatus.Running && DateTime.Now < stopDeadline)
                {
                    Application.DoEvents();
                }

                // Any final status other than Stopped counts as a failure, whether the deadline
                // passed or the service returned to Running.
                this.OnStatusBarUpdate(sender, new StatusArgs(stopStatus == ServiceControllerStatus.Stopped ? "Service stopped." : "Service failed to stop."));
            }
            catch (InvalidOperationException ex)
            {
                // the exception is thrown if sc.Stop() is called while the service is already stopped, 
                // but the state may have changed since the last check. either way, we don't want to annoy the
                // user, so let's just grab the status and update the form and statusbar accordingly
                if (GetJobService().Status == ServiceControllerStatus.Stopped)
                {
                    this.OnStatusBarUpdate(sender, new StatusArgs("Service stopped."));
                }
                else
                {
                    this.OnStatusBarUpdate(sender, new StatusArgs("Error stopping service: " + ex.Message));
                }
            }
            finally
            {
                SetFormToWaitState(false);
            }

            UpdateFormFromJob();
        }

        /// <summary>
        /// Returns the first listed service whose name contains both "ETL_Engine" and the job name
        /// in square brackets. Example: job Daily needs "[Daily]" in the name. The match is an
        /// ordinal, case-sensitive substring test, and null means no match.
        /// </summary>
        private ServiceController GetJobService()
        {
            ServiceController[] servicesArray;
            try
            {
                // Each call takes a fresh snapshot of all services, which is why the polling loops
                // call this method on every pass.
                servicesArray = ServiceController.GetServices();
            }
            catch (NotImplementedException)
            {
                // Mono's ServiceController can't list the services; that counts as no service
                // registered for the job.
                return null;
            }
            foreach (var service in servicesArray)
            {
                if (service.ServiceName.Contains("ETL_Engine"))
                {
                    if (service.ServiceName.Contains("[" + currentJobName + "]"))
                    {
                        return service;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The arguments must be stored before StartTask, because the worker reads the field. The
        /// wait state set here is cleared in ETLProcessTask_TaskComplete.
        /// </summary>
        private void ExecuteETLProcess(string arguments)
        {
            ETLProcessArguments = arguments;

            this.OnStatusBarUpdate(null, new StatusArgs("Executing ETL Process..."));

            GenericTask ExecuteETLProcessTask = new GenericTask(ETLProcessTask_DoWork);
            ExecuteETLProcessTask.ProgressChanged += ETLProcessTask_ProgressChanged;
            ExecuteETLProcessTask.TaskComplete += ETLProcessTask_TaskComplete;
            ExecuteETLProcessTask.StartTask();

            SetFormToWaitState(true);
        }

        /// <summary>
        /// Shows at most the first 1000 characters of the collected output. Example: 2500
        /// characters of output display characters 0 to 999, and no output shows the default "check
        /// logs" text.
        /// </summary>
        private void ETLProcessTask_TaskComplete(object sender, EventArgs e)
        {
            SetFormToWaitState(false);
            this.OnStatusBarUpdate(null, new StatusArgs(string.Empty));

            var outputText = (ETLProcessOutputString.Length > 0) ? 
                (ETLProcessOutputString.Length > 1000 ? ETLProcessOutputString.ToString(0, 1000) : ETLProcessOutputString.ToString()) : 
                "Job run completed.  Check logs for details.";
           
            var isSingleRun = _jobOperationType.Equals(JobControlOperationType.SingleRun);
            var isRegisterService = _jobOperationType.Equals(JobControlOperationType.RegisterService);
            var isUnregisterService = _jobOperationType.Equals(JobControlOperationType.UnregisterService);
            // Red status color is used only for single runs; registration and unregistration use
            // the other color.
            var isStatusColorRed = isSingleRun; 

            var jobOperationDialogTitle = GetJobOperationCompleteDialogTitle(isSingleRun, isRegisterService, isUnregisterService);
            var jobOperationGeneralHeading = GetGeneralHeadingText(isSingleRun, isRegisterService, isUnregisterService);

            var jobOperationDialogParameters = new JobControlOperationCompleteDialogParameters(jobOperationDialogTitle, jobOperationGeneralHeading,
                CurrentJobName, outputText, "Finished", isStatusColorRed);

            var jobOperationCompleteDialog = new JobOperationCompleteDialog(jobOperationDialogParameters);
            // ShowDialog blocks until the user closes the dialog, and the buffer is cleared only
            // afterward.
            jobOperationCompleteDialog.ShowDialog();

            // Emptying the shared buffer keeps this run's output out of the next run's dialog.
            if (ETLProcessOutputString.Length > 0)
                ETLProcessOutputString.Length = 0;

            // Refreshes the buttons without the startup-type warning, so a newly registered or
            // removed service is reflected.
            UpdateFormFromJob();
        }
        /// <summary>
        /// Flags are checked in order: single run, then register, then unregister. With none set,
        /// the generic "Status" title is returned.
        /// </summary>
        private static string GetJobOperationCompleteDialogTitle(bool isSingleRun, bool isRegisterService, bool isUnregisterService)
        {
            if (isSingleRun)
                return "Job Execution Complete";

            if (isRegisterService)
                return "Service Registration Complete";

            if (isUnregisterService)
                return "Service Unregister Operation Complete";

            return "Status";
        }

        /// <summary>
        /// Uses the same flag order as the title helper; with no flag set it returns an empty
        /// heading.
        /// </summary>
        private static string GetGeneralHeadingText(bool isSingleRun, bool isRegisterService, bool isUnregisterService)
        {
            if (isSingleRun)
                return "Job execution completed with the following messages:";

            if (isRegisterService)
                return "Service registration completed with the following messages:";

            if (isUnregisterService)
                return "Service unregister operation completed with the following messages";

            return string.Empty;
        }

        /// <summary>
        /// Passes the task's percentage unchanged to the host's progress bar through the base class
        /// event.
        /// </summary>
        private void ETLProcessTask_ProgressChanged(object sender, ProgressArgs e)
        {
            this.OnProgressBarUpdate(sender, new ProgressArgs(e.PercentageComplete));
        }

        /// <summary>
        /// Static handler for OutputDataReceived. Null or empty lines, including the null that
        /// marks the end of the stream, are not stored.
        /// </summary>
        static void ReadStandardOutput(Object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Collect the process' output.
            if (string.IsNullOrEmpty(outLine.Data))
                return;
               
            // Add the text to the collected output.
            lock(ETLProcessOutputString)
            {
                ETLProcessOutputString.AppendLine(outLine.Data);
            }
        }

        /// <summary>
        /// Runs the engine with no window and reads its standard output asynchronously. The
        /// parameterless WaitForExit also waits for redirected output to drain, so the buffer is
        /// complete before the task finishes.
        /// </summary>
        private void ETLProcessTask_DoWork()
        {
            string sBinaryName = ETLProcessUtilities.GetETLEngineExecutableName(true, "TacticalSolutionsManager_x86");

            Process ETLProcess = new Process();
            // The executable is expected beside this application, since its name is appended
            // directly to the base directory.
            ETLProcess.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + sBinaryName;
            ETLProcess.StartInfo.Arguments = ETLProcessArguments;
            ETLProcess.StartInfo.UseShellExecute = false;
            ETLProcess.StartInfo.RedirectStandardOutput = true;
            ETLProcess.StartInfo.RedirectStandardInput = true;
            ETLProcess.StartInfo.RedirectStandardError = true;
            ETLProcess.StartInfo.CreateNoWindow = true;
            ETLProcess.OutputDataReceived += new DataReceivedEventHandler(ReadStandardOutput);
            ETLProcess.Start();
            ETLProcess.BeginOutputReadLine();
            ETLProcess.WaitForExit();
        }

        /// <summary>
        /// Queries WMI Win32_Service for the exact name and maps the StartMode AUTO, MANUAL or
        /// DISABLED without regard to case. No row, an unrecognized or null mode, or any exception
        /// yields Unknown; if several rows match, the last one wins.
        /// </summary>
        private static ServiceStartupType GetServiceStartupType(string serviceName)
        {
            var state = ServiceStartupType.Unknown;

            try
            {
                var pSet = new System.Security.PermissionSet(System.Security.Permissions.PermissionState.Unrestricted);
                // Demand throws when full trust is not granted; the catch below turns that into
                // Unknown.
                pSet.Demand();

                // this relies on the System.Management .NET assembly. if for some reason it's not present this whole app goes belly-up
                SelectQuery query = new SelectQuery("Win32_Service", "Name='" + serviceName.Replace("'", "\\'") + "'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                foreach (ManagementObject service in searcher.Get())
                {
                    var objStartMode = service["StartMode"];
	                string startMode = objStartMode != null ? (string)objStartMode : string.Empty;
                    switch (startMode.ToUpperInvariant())
                    {
                        case "AUTO":
                            state = ServiceStartupType.Automatic;
                            break;

                        case "MANUAL":
                            state = ServiceStartupType.Manual;
                            break;

                        case "DISABLED":
                            state = ServiceStartupType.Disabled;
                            break;

                        default:
                            state = ServiceStartupType.Unknown;
                            break;
                    }
                }

                return state;
            }
            catch (Exception)
            {
                return ServiceStartupType.Unknown;
            }
        }

        /// <summary>
        /// Disabling the control also disables every child control. The wait cursor is set on the
        /// control and its parent; passing false reverses both.
        /// </summary>
        private void SetFormToWaitState(bool disableForm)
        {
            this.Enabled = !disableForm;
            this.UseWaitCursor = disableForm;

            if (this.Parent != null)
                this.Parent.UseWaitCursor = disableForm;
        }
        #endregion    
    }
}
