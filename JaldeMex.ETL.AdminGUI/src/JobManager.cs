/*
 * Lists the job files found in the job folder in a combo box and lets the user create, edit,
 * delete or control the selected job, with a details panel that shows either the editor or the
 * control view. Two flags, isEditingJob and isControllingJob, hold the current mode, and
 * RefreshDisplay rebuilds the list and sets every button's state from them after most actions.
 * Loading and saving go through GenericTask: the click handler disables the control and starts the
 * task, DoWork stores its result in a shared field (jobToEdit or jobSaveSuccess), and the
 * TaskComplete handler reads that field, updates the mode and re-enables the control.
 * previousJobName holds the name the job had when it was loaded or last applied, which lets saving
 * tell a rename apart from an overwrite of the same job.
 */
using System;
using System.Windows.Forms;
using JaldeMex.ETL.Core;
using System.IO;
using ValreNex.Tactical.AdminTool;



namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// This control encapsulates all the job management functionality of the tactical admin GUI.
    /// </summary>
    public partial class JobManager : UserControlBase
    {
        #region Private Fields

        /// <summary>
        /// Mode flags read by RefreshDisplay; the buttons that start either mode are disabled while
        /// one is active, so in normal use at most one is true.
        /// </summary>
        private bool isEditingJob;
        private bool isControllingJob;

        private readonly string jobFolderPath;
        /// <summary>
        /// Empty for a new job. TryToSaveJob only checks for an existing file when the job's name
        /// differs from this value, so re-saving an unchanged name overwrites its own file.
        /// </summary>
        private string previousJobName;

        /// <summary>
        /// Hand-off fields written by the task DoWork methods and read by the TaskComplete
        /// handlers; jobToEdit is null when the file is missing or failed to load.
        /// </summary>
        private JaldeMex.ETL.Core.Job jobToEdit;
        private bool jobSaveSuccess;

        /// <summary>
        /// Captured from the combo box before the load task starts, so DoWork reads this field
        /// rather than the UI control.
        /// </summary>
        private string m_SelectedJob;
        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Set by a successful load or by New; cleared by a successful OK save or by Cancel.
        /// </summary>
        public bool IsEditingJob { get { return isEditingJob; } }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="JobManager"/> class.
        /// </summary>
        public JobManager()
        {
            previousJobName = string.Empty;
			
			// The folder is created before RefreshDisplay runs, because GetJobs calls
			// Directory.GetFiles, which throws on a missing directory.
			jobFolderPath = JaldeMex.ETL.Core.JobManagement.JobApi.GetJobFolder();
            if (!Directory.Exists(jobFolderPath))
            {
                Directory.CreateDirectory(jobFolderPath);
            }
            InitializeComponent();

            // Messages, status and progress raised by both child views are forwarded to the same
            // handlers this control uses for its own status and progress.
            jobEditor.InfoMessageRequired += OnInfoMessageRequired;
            jobEditor.StatusBarUpdate += OnStatusBarUpdate;
            jobEditor.ProgressBarUpdate += OnProgressBarUpdate;

            jobControl.InfoMessageRequired += OnInfoMessageRequired;
            jobControl.StatusBarUpdate += OnStatusBarUpdate;
            jobControl.ProgressBarUpdate += OnProgressBarUpdate;

            // Both flags are false here, so only the list buttons can be enabled.
            RefreshDisplay();
		}

        #endregion Constructor

        #region UIEvents

        private void btnEdit_Click(object sender, EventArgs e)
        {
            // The name is handed to jobControl first because IsJobServiceRunning checks the job it
            // currently names; a job running as a service cannot be edited.
            jobControl.CurrentJobName = cbJobs.SelectedItem.ToString();
            if (jobControl.IsJobServiceRunning())
            {
                DialogResult result = MessageBox.Show("This job is currently running as a service.  Use the Control option to first stop the service and then Edit the job.",
                    "Job Running", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            OnStatusBarUpdate(sender, new StatusArgs("Loading Job From File..."));
            // Disabling the whole control blocks further clicks, including combo changes, until
            // TaskComplete re-enables it.
            Enabled = false;

			GenericTask jobLoadWorkerTask = new GenericTask(jobLoadWorkerTask_DoWork);
			jobLoadWorkerTask.ProgressChanged += jobLoadWorkerTask_ProgressChanged;
			jobLoadWorkerTask.TaskComplete += jobLoadWorkerTask_TaskComplete;
			m_SelectedJob = cbJobs.SelectedItem.ToString();
			jobLoadWorkerTask.StartTask();//Start Task

        }



		void jobLoadWorkerTask_TaskComplete(object sender, EventArgs e)
		{
			// A null job means the file was missing or failed to load (TryToLoadJob has already
			// reported the failure), so the mode stays unchanged; re-enabling and clearing the
			// status happen either way.
			if (jobToEdit != null)
			{
				// The combo box was disabled during the load, so it still shows the job that was
				// loaded.
				previousJobName = cbJobs.SelectedItem.ToString();
				jobEditor.CurrentJob = jobToEdit;
				isEditingJob = true;
				RefreshDisplay();
			}
			Enabled = true;
			OnStatusBarUpdate(sender, new StatusArgs(string.Empty));
		}

		void jobLoadWorkerTask_ProgressChanged(object sender, ProgressArgs e)
		{//Update Progress Here
			OnProgressBarUpdate(sender, new ProgressArgs(e.PercentageComplete));
		}//End  jobLoadWorkerTask_ProgressChanged


		void jobLoadWorkerTask_DoWork()
		{
			jobToEdit = TryToLoadJob(m_SelectedJob);
		}//End  jobLoadWorkerTask_DoWork


        private void btnOK_Click(object sender, EventArgs e)
        {
            // In edit mode the save task decides whether edit mode ends; in control mode OK simply
            // closes the control view.
            if (isEditingJob)
            {
                OnStatusBarUpdate(sender, new StatusArgs("Saving Job To File..."));
                Enabled = false;

                GenericTask jobSaveWorkerTask = new GenericTask(saveJobWorkerTask_DoWork);
                jobSaveWorkerTask.ProgressChanged += saveJobWorkerTask_ProgressChanged;
                jobSaveWorkerTask.TaskComplete += saveJobOKWorkerTask_TaskComplete;
                jobSaveWorkerTask.StartTask();
            }
            else if (isControllingJob)
            {
                isControllingJob = false;
                RefreshDisplay();
            }
        }


        /// <summary>
        /// Saves like OK but stays in edit mode.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (isEditingJob)
            {
                OnStatusBarUpdate(sender, new StatusArgs("Saving Job To File..."));
                Enabled = false;
                GenericTask jobSaveWorkerTask = new GenericTask(saveJobWorkerTask_DoWork);
                jobSaveWorkerTask.ProgressChanged += saveJobWorkerTask_ProgressChanged;
                jobSaveWorkerTask.TaskComplete += saveJobApplyWorkerTask_TaskComplete;
                jobSaveWorkerTask.StartTask();//Start Task

            }
        }

        void saveJobOKWorkerTask_TaskComplete(object sender, EventArgs e)
        {
            // On a failed save the editor stays open with the user's changes so they can be
            // corrected and saved again.
            if (jobSaveSuccess)
            {
                isEditingJob = false;
            }
            OnStatusBarUpdate(sender, new StatusArgs(string.Empty));
            RefreshDisplay();
            Enabled = true;
        }


        void saveJobApplyWorkerTask_TaskComplete(object sender, EventArgs e)
        {
            if (jobSaveSuccess)
            {
                MessageBox.Show("Job saved.", "Success",MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Records the saved name so a later save under the same name overwrites this job
                // instead of being rejected as a duplicate.
                previousJobName = jobEditor.CurrentJob.Name;
            }
            OnStatusBarUpdate(sender, new StatusArgs(string.Empty));
            RefreshDisplay();
            Enabled = true;
        }


		void saveJobWorkerTask_ProgressChanged(object sender, ProgressArgs e)
		{//Update Progress Here
                OnProgressBarUpdate(sender, new ProgressArgs(e.PercentageComplete));
		}//End  saveJobWorkerTask_ProgressChanged


		void saveJobWorkerTask_DoWork()
		{
			// TryToSaveJob shows its own message on failure; the editor is notified only after a
			// successful write.
			jobSaveSuccess = TryToSaveJob(jobEditor.CurrentJob);
            if (jobSaveSuccess)
            {
                jobEditor.NotifyJobSaved();
            }
		}//End  saveJobWorkerTask_DoWork


        private void btnNew_Click(object sender, EventArgs e)
        {
            // With an empty previous name, any name whose file already exists is rejected on save.
            previousJobName = string.Empty;
            jobEditor.ResetEditor();
            jobEditor.CurrentJob = new Job();
            isEditingJob = true;
            RefreshDisplayNewJob();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (isEditingJob)
            {
                isEditingJob = false;
            }
            else if (isControllingJob)
            {
                isControllingJob = false;
            }
            RefreshDisplay();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Are you sure you want to delete job \"" + cbJobs.SelectedItem + "\"?", "Are You Sure?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                // The return value is not used; RefreshDisplay rereads the folder, so the list
                // shows whatever remains on disk.
                DeleteJob(cbJobs.SelectedItem.ToString());
                RefreshDisplay();
            }
        }

        private void btnControl_Click(object sender, EventArgs e)
        {
            jobControl.CurrentJobName = cbJobs.SelectedItem.ToString();
            isControllingJob = true;
            RefreshDisplay();
        }

        #endregion UIEvents

        #region UIMethods

        private void RefreshDisplayNewJob()
        {
            RefreshDisplay();
            cbJobs.DataSource = null;

            if (jobEditor != null)
            {
                jobEditor.ResetResourceMapperEditor();
            }
        }

        private void RefreshDisplay()
        {
            string[] jobs = GetJobs();
            string jobBeingEdited = string.Empty;
            if (isEditingJob)
            {
                // For a new job the combo box has no selection, so the name comes from the job in
                // the editor.
                jobBeingEdited = (cbJobs.SelectedItem == null) ? jobEditor.CurrentJob.Name : cbJobs.SelectedItem.ToString();
            }
            // Change combobox data
            if (jobs.Length > 0)
            {
                // Captured before rebinding, because assigning DataSource resets the selection.
                int iSelectedIndex = cbJobs.SelectedIndex;

                cbJobs.DataSource = jobs;

                // Set the current value of the combobox
                if (isEditingJob)
                {
                    cbJobs.SelectedItem = jobBeingEdited;
                }
                else
                {
                    //if less jobs are found we may have an issue with the selected item..here we check 
                    //if the index has been reset and if so reselect
                    if (iSelectedIndex >= 0 && iSelectedIndex < cbJobs.Items.Count)
                    {
                        cbJobs.SelectedIndex = iSelectedIndex;
                    }
                    else
                    {
                        // For example, with five jobs and the last one (index 4) selected, a
                        // deletion leaves four items; index 4 is then out of range and the first
                        // job is selected.
                        cbJobs.SelectedIndex = 0;
                    }
                }
            }
            else
            {
                cbJobs.DataSource = null;
                // Placeholder entry; Delete, Edit and Control are disabled below because
                // jobs.Length is 0, so it is never used as a job name.
                cbJobs.Items.Add("No jobs defined");
                cbJobs.SelectedIndex = 0;
            }


            // Change controls
            cbJobs.Enabled = !isEditingJob && !isControllingJob;
            // New and the combo box work only outside both modes; Delete, Edit and Control also
            // need at least one job; Apply and Cancel work only while editing; OK works in either
            // mode.
            btnNew.Enabled = !isEditingJob && !isControllingJob;
            btnDelete.Enabled = (jobs.Length > 0 && !isEditingJob && !isControllingJob);
            btnEdit.Enabled = (jobs.Length > 0 && !isEditingJob && !isControllingJob);
            btnControl.Enabled = (jobs.Length > 0 && !isEditingJob && !isControllingJob);
            gbJobDetails.Visible = (isEditingJob || isControllingJob);
            jobEditor.Visible = isEditingJob;
            jobControl.Visible = isControllingJob;
            btnOK.Enabled = isEditingJob || isControllingJob;
            btnApply.Enabled = isEditingJob;
            btnCancel.Enabled = isEditingJob;
        }


        #endregion UIMethods

        #region Helper Methods

        private string[] GetJobs()
        {
            // Names come from the files in the job folder that match the JobApi search pattern, in
            // the order Directory.GetFiles returns them.
            string[] fullPathJobs = Directory.GetFiles(jobFolderPath, JaldeMex.ETL.Core.JobManagement.JobApi.GetJobFileSearchPattern());
            string[] jobs = new string[fullPathJobs.Length];
            for (int i = 0; i < fullPathJobs.Length; i++)
            {
                jobs[i] = JaldeMex.ETL.Core.JobManagement.JobApi.GetJobNameFromFileName(fullPathJobs[i]);
            }

            return jobs;
        }


        private JaldeMex.ETL.Core.Job TryToLoadJob(string jobName)
        {
            JaldeMex.ETL.Core.Job job = null;
            // A missing file returns null without any message; a load exception shows an error and
            // also returns null.
            string jobPath = JaldeMex.ETL.Core.JobManagement.JobApi.GetJobXmlFileFullPath(jobName);
            if (File.Exists(jobPath))
            {
                try
                {
                    job = Job.LoadJob(jobPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not open job. " + "System Exception: " + ex.Message + " Inner Exception:" + (ex.InnerException == null ? "none" : ex.InnerException.Message),
                        "Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return job;	
		}


        private bool TryToSaveJob(JaldeMex.ETL.Core.Job job)
        {


            string msg;
            // Checks run in order (valid name, then duplicate name, then write); each failure
            // shows a message and returns false without writing.
            if (!Job.ValidateJobName(job.Name, out msg))
            {
                MessageBox.Show(msg + "\n\nJob Not Saved.", "Job Name Not Valid", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string jobPath = JaldeMex.ETL.Core.JobManagement.JobApi.GetJobXmlFileFullPath(job);
            // For example, job "A" loaded and renamed to "B" is rejected if B's file exists, while
            // saving it still named "A" overwrites A's own file.
            if (previousJobName != job.Name)
            {
                if (File.Exists(jobPath))
                {
                    MessageBox.Show("A job with that name already exists please choose another.\n\nJob Not Saved.",
                        "Job name already exists", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            try
            {
                Job.SaveJob(jobPath, job);
            }
            catch (Exception ex)
            {
                string exception = string.Format("Could not save job. System exception: {0}. Inner Exception: {1}.", ex.Message,
                    ex.InnerException == null ? "none" : ex.InnerException.Message);
                MessageBox.Show(exception, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private bool DeleteJob(string jobName)
        {
            string jobPath = JaldeMex.ETL.Core.JobManagement.JobApi.GetJobXmlFileFullPath(jobName);
            try
            {
                // On failure the user may retry, which calls this method again; this repeats until
                // the delete succeeds or the user cancels, which returns false.
                Job.DeleteJob(jobPath);
                return true;
            }
            catch (Exception ex)
            {
                DialogResult result = MessageBox.Show("Failed to delete the job file. " +  ex.Message, "Could not delete job.", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                switch(result)
                {
                    case DialogResult.Retry:
                        return DeleteJob(jobName);
                }
                return false;
            }
        }

        #endregion Helper Methods

    }
}
