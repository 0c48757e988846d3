using ValreNex.Tactical.Common.DataUtilities;
using ValreNex.Tactical.Common.DataUtilities.Applications;
using JaldeMex.ETL.Core.Data;
using JaldeMex.ETL.Core.Data.Exceptions;
using JaldeMex.ETL.Core.Interfaces;
using JaldeMex.ETL.Core.JobManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Defines a job which is a collection of Task instances. The associated tasks are executed in sequential order.
    /// The first task must be an extract task and the last must be a load task.
    /// 
    /// * Pipeline Execution Algorithm *
    /// 1. Get new data for extraction
    /// 2. Pass new data to TaskDataQueue - id: ExtractTask.OutQueue
    /// 3. Assign the extract task's output queue as the next task's input queue -> TaskDataQueue.InQueue.   ... so on for any additional tasks after extraction...
    /// 4. Load destination, id:loadTask.OutQueue = nulls ::   loadTask.OutQueue = null;
    /// </summary>
    /// levelID=15.1003 PROJECT=SRC COMPONENT=ETL_CORE
    public class Job
    {
        #region Constants
        private const string loc_ExceptionMsg_PostProcessingRoutineFailed = "The post-processing routine did not complete succesfully. ";
        private const string loc_ExceptionMsgFormat_LowPriorityInvalidFiles = "An exception occurred while processing 'low priority' invalid files.";
        /// <summary>
        /// Passed as the second constructor argument of every TaskDataQueue and
        /// CoreProcessingTaskDataQueue built in this class; 86400 is 24 × 60 × 60.
        /// </summary>
        private const int c_SecondsIn24Hours = 86400;
        /// <summary>
        /// Suffix appended to the job file name by SaveJob, DeleteJob, GetJobBackupFilename and the
        /// fallback in LoadJob; a job saved as jobs.job is backed up as jobs.job.backup.
        /// </summary>
        private const string c_BackupExtention = ".backup";
        /// <summary>
        /// SaveJob serializes into the file name plus this suffix and renames the result into place
        /// only after serialization has completed, so an exception during serialization leaves the
        /// current job file as it was.
        /// </summary>
        private const string c_TempFileExtension = ".tmp";
        #endregion

        #region Local Variables
        /// <summary>
        /// Number of TaskData containers a pass may enqueue, and the first argument given to each
        /// queue; the override, bin and file paths reset values below 1 to 1 before dividing work,
        /// while the default path simply enqueues nothing at 0.
        /// </summary>
        private uint m_pipelineSize = 1;
        /// <summary>
        /// Serialized as SleepTime; no code in this class reads it.
        /// </summary>
        private uint m_sleepTime = 3600;
        /// <summary>
        /// Copied into MaxThreads of each enqueued container through Convert.ToInt32, which throws
        /// OverflowException for values above int.MaxValue.
        /// </summary>
        private uint m_threadPoolSize = 25;
        /// <summary>
        /// Selects the bin behaviors that spread pairs or pair groups over several job runs and,
        /// together with debug logging, enables DoPairLogging. Its property has no XmlElement
        /// attribute, but as a public read/write property it is still serialized by XmlSerializer
        /// under the property name.
        /// </summary>
        private bool m_isProcessPairGroupsAcrossMultipleJobRunsEnabled = false;
        #endregion

        #region Data Members
        /// <summary>
        /// Used as the log repository of every task, as JobName on each manager, in the starting
        /// and stopping messages and as the tag of every Log call.
        /// </summary>
        protected string m_name = "Job";
        /// <summary>
        /// Order matters: index 0 is the extract task, the last index the load task, and each task
        /// in between reads the output queue of the task before it.
        /// </summary>
        protected List<Task> m_tasks;
        protected LoggerInfo m_loggerInfo;
        /// <summary>
        /// Managers shared by the tasks: PositionManager and ShoulderManager go to the extract
        /// task, ShoulderManager to each TransformTask, and all of them except PositionManager go
        /// to the core processing output queue of the extract task.
        /// </summary>
        protected ResourceMapper m_resourceMapper;
        protected PositionManager m_positionManager;
        protected TimeManager m_timeManager;
        protected ShoulderManager m_shoulderManager;
        protected IntervalLengthManager m_intervalLengthManager;
        /// <summary>
        /// Passed to every queue created during a pass.
        /// </summary>
        private bool m_doDataTrace;
        /// <summary>
        /// Read only after post-processing in Execute; when true, a failed post-processing routine
        /// makes Execute return false and ends the run-again loop. Nothing in this class assigns
        /// it, so it is false unless a derived class sets it.
        /// </summary>
        protected bool m_DoesPostProcessingFailureCauseJobFailure;
        #endregion

        #region Properties
        //
        //  =========================== Persistable Properties ===========================
        //  These values represent the public properties of job members that get serialized to and from the .job file.
        //        
        [XmlElement("Name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlElement("ResourceMapper")]
        public ResourceMapper ResourceMapper
        {
            get { return m_resourceMapper; }
            set { m_resourceMapper = value; }
        }

        [XmlElement("PositionManager")]
        public PositionManager PositionManager
        {
            get { return m_positionManager; }
            set { m_positionManager = value; }
        }

        [XmlElement("TimeManager")]
        public TimeManager TimeManager
        {
            get { return m_timeManager; }
            set { m_timeManager = value; }
        }

        [XmlElement("ShoulderManager")]
        public ShoulderManager ShoulderManager
        {
            get { return m_shoulderManager; }
            set { m_shoulderManager = value; }
        }

        [XmlElement("IntervalLengthManager")]
        public IntervalLengthManager IntervalLengthManager
        {
            get { return m_intervalLengthManager; }
            set { m_intervalLengthManager = value; }
        }

        /// <summary>
        /// Concrete task subclasses can only be read or written if their types are among the extra
        /// types GetXmlSerializer registers with the shared serializer.
        /// </summary>
        [XmlArray("Tasks")]
        public List<Task> Tasks
        {
            get { return m_tasks; }
            set { m_tasks = value; }
        }

        [XmlElement("LogInfo")]
        public LoggerInfo LogInfo
        {
            get { return m_loggerInfo; }
            set { m_loggerInfo = value; }
        }

        [XmlElement("PipelineSize")]
        public uint PipelineSize
        {
            get { return m_pipelineSize; }
            set { m_pipelineSize = value; }
        }

        [XmlElement("SleepTime")]
        public uint SleepTime
        {
            get { return m_sleepTime; }
            set { m_sleepTime = value; }
        }

        [XmlElement("DoDataTrace")]
        public bool DoDataTrace
        {
            get { return m_doDataTrace; }
            set { m_doDataTrace = value; }
        }

        [XmlElement("ThreadPoolSize")]
        public uint ThreadPoolSize
        {
            get { return m_threadPoolSize; }
            set { m_threadPoolSize = value; }
        }

        /// <summary>
        /// true if the feature is enabled, false if not.
        /// </summary>
        public bool IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled
        {
            get { return m_isProcessPairGroupsAcrossMultipleJobRunsEnabled; }
            set { m_isProcessPairGroupsAcrossMultipleJobRunsEnabled = value; }
        }


        /// <summary>
        /// get - Returns the data output directory being used by the final load task in this job run.
        /// </summary>
        [XmlIgnore]
        public DirectoryInfo LoadedDataDirectory
        {
            // Returns null when Tasks is null or empty, when the last task is null, or when it
            // does not implement IDataOutputDirectoryProvider; otherwise it forwards that task's
            // DataOutputDirectory, which may itself be null.
            get
            {
                DirectoryInfo directoryInfo = null;
                if (Tasks != null)
                {
                    var lastTaskIndex = (Tasks).Count - 1;
                    if (Tasks.Count > 0 && Tasks[lastTaskIndex] != null)
                    {
                        var dataOutputDirectoryProvider = Tasks[lastTaskIndex] as IDataOutputDirectoryProvider;
                        if (dataOutputDirectoryProvider != null)
                        {
                            directoryInfo = dataOutputDirectoryProvider.DataOutputDirectory;
                        }
                    }
                }
                return directoryInfo;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the Job class.
        /// Sets up the instance with default properties.
        /// </summary>
        public Job()
        {
            // XmlSerializer calls this constructor before applying the file's elements, so these
            // instances are the defaults for any element the job file omits; StaticResourceMapper
            // is the default mapper, which GetExtractTimeZoneFromMapperPairs needs to supply a
            // default time zone.
            Tasks = new List<Task>();
            LogInfo = new LoggerInfo();
            ResourceMapper = new StaticResourceMapper();
            PositionManager = new PositionManager();
            TimeManager = new TimeManager();
            ShoulderManager = new ShoulderManager();
            IntervalLengthManager = new IntervalLengthManager();
        }
        #endregion

       

        #region Methods

        /// <summary>
        /// Determines whether the specified task is a member of this job.
        /// </summary>
        /// <param name="taskType">Search for this task type</param>
        /// <returns>True if the task type was found in this job, otherwise False.</returns>
        public bool ContainsTaskType(Type taskType)
        {
            // Compares exact runtime types, so a task whose class derives from taskType does not
            // match; throws if Tasks has been set to null.
            foreach (Task task in Tasks)
            {
                if (task.GetType() == taskType)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Logs an event or exception assigned to the current job.
        /// </summary>
        /// <param name="level">The logging level of the event.</param>
        /// <param name="message">The log message.</param>
        /// <param name="e">The exception.</param>
        public void Log(SystemLog.LoggingLevel level, string message, Exception e)
        {
            // Both Log overloads end here, tagging the entry with the job Name rather than a task
            // name.
            SystemLog.Log(Name, level, message, e);
        }


        /// <summary>
        /// Logs an event assigned to the current job.
        /// </summary>
        /// <param name="level">The logging level of the event.</param>
        /// <param name="message">The log message.</param>
        public void Log(SystemLog.LoggingLevel level, string message)
        {
            Log(level, message, null);
        }


        /// <summary>
        /// Starts the job running through the defined tasks.
        /// levelID=15.1004 PROJECT=SRC COMPONENT=ETL_CORE
        /// </summary>
        public bool Execute()
        {
            // Set up loggers
            LogInfo.SetupLogging(Name);

            // Stays true unless a post-processing failure counts as a job failure; a task failure
            // instead surfaces as an exception caught below, which returns false.
            bool okFlag = true;
            // Make sure that there are at least 2 tasks
            if (Tasks.Count <= 1)
            {
                // A job needs an extract and a load task, so zero or one task is rejected before
                // any manager or task is touched.
                Log(SystemLog.LoggingLevel.Error, "There are not enough tasks to run. There must be at least 2 tasks.");
                return false;
            }

            // Make sure that the first task is an extract task and the last task is a load task
            if (!(Tasks[0] is ExtractTask) || !(Tasks[Tasks.Count - 1] is LoadTask))
            {
                Log(SystemLog.LoggingLevel.Error, "You have not defined both an extract and load task.  Job cannot run.");
                return false;
            }

            // Any exception from here on, including the rethrown task failure, is logged and
            // turned into a false result instead of reaching the caller.
            try
            {
                // Setup each of the tasks
                ResourceMapper.JobName = Name;
                PositionManager.JobName = Name;
                TimeManager.JobName = Name;
                ShoulderManager.JobName = Name;
                IntervalLengthManager.JobName = Name;

                #region Optional Loop - based on Feature - EnableRunAgain
                //levelID=15.1005 REQ_ID=3.51 DOORS_ID=508724 PROJECT=FWEA COMPONENT=ETL COMPONENT_TYPE=External_Interface
                foreach (Task task in Tasks)
                {
                    // Since the etl.log can hold logs from multiple jobs running at the same time,
                    // this will allow us to view the log messages specific to the job that was actually run.
                    task.LoggerRepository = Name;
                }
                

                // Set the in and out queues so we know where to go. Set the position manager for the extraction task.
                var extractTask = (ExtractTask)Tasks[0];
                // The type check above guarantees both casts succeed; the same two instances are
                // reused on every pass of the loop.
                var loadTask = (LoadTask)Tasks[Tasks.Count - 1];
                // Null when the load task does not implement
                // IDataResourcePropertyDependendantTask, since as yields null for a failed cast.
                ResourceMapper.DataResourcePropertyDependendantTask = loadTask as IDataResourcePropertyDependendantTask;

                bool fRunLoaderAgain = true;                            // controls the loop
                bool okForLoopFlag = true;                              // consolidation flag that is AND'd with results retrieved from any extraction loop iteration
                int numberOfIterationsInLastRun = 0;
                // Counts iterations, not passes: each pass adds numberOfIterationsInLastRun, which
                // can exceed 1 when the extract task reports it.
                var loopCounter = 0;                                    // used to ensure that job does not hang/run indefinitely
                // Defaults to 1, which makes the loop below run exactly one pass unless the
                // extract task enables both run-again and its iteration override.
                var maximumNumberOfRuns = GetMaximumNumberOfRuns(extractTask);

                // Worked example: with a maximum of 10 and an extract task that asks to run again
                // each time while reporting 3 iterations, loopCounter goes 3, 6, 9, 12, so four
                // passes run. A maximum of 0 skips the body entirely and Execute returns true
                // without initializing any task.
                while (fRunLoaderAgain && okForLoopFlag && loopCounter < maximumNumberOfRuns)
                {
                    // Reassigned on each pass, together with the mapper IDs and lookup settings
                    // below, before Init runs, so every pass starts the extract task from the
                    // job's shared managers.
                    extractTask.PositionManager = PositionManager;
                    extractTask.ShoulderDataReader = ShoulderManager;

                    // Map pair of ids of load and extract tasks of any integrated components (if both present in job file) 
                    SetMapperIDs(extractTask, loadTask);
                    // Runs before Init so that the extract task already holds the load-side
                    // settings, lookup manager, JobApi and default time zone when it initializes.
                    GatherLoadPairLokupSettings(extractTask, loadTask);

                    // Initialize the tasks.  This will allow the components to obtain any necessary information they need to run.
                    // Initialization must be done each time since the position marker may be updated by the ExtractTask.Init() call. 
                    for (int taskIndex = 0; taskIndex < Tasks.Count; taskIndex++)
                    {
                        Tasks[taskIndex].Init();
                    }

                    // When this returns false no queues or threads are created for the pass, but
                    // the run-again check below still runs.
                    if (extractTask.CheckForNewData())
                    {
                        // Created before the type-specific setup because every setup path enqueues
                        // its containers into this queue before any thread starts.
                        extractTask.InQueue = new TaskDataQueue(PipelineSize, c_SecondsIn24Hours, Name, DoDataTrace, "PairsForImport");

                        //Configure IntervalLengthManager for components that discover interval length through metadata
                        var timestampProvider = extractTask as ITimestampExtractTask;
                        // Only extract tasks implementing ITimestampExtractTask set the default
                        // interval; otherwise IntervalLengthManager keeps whatever value it
                        // already had.
                        if (timestampProvider != null && IntervalLengthManager != null)
                        {
                            IntervalLengthManager.DefaultIntervalMinutes = timestampProvider.DefaultIntervalLengthMinutes;
                        }

                        #region File and SQ Dependent Logic
                        TaskData invalidFileTaskData = null;
                        // invalidFileTaskData is filled only for file-based extract tasks; for
                        // other task kinds RunPostProcessingRoutine receives a null container and
                        // the two empty dictionaries created here.
                        IFileSQExtractTask currentFileSQExtractTask = extractTask as IFileSQExtractTask;
                        
                        var dictionaryOfInvalidFiles = new Dictionary<FileInfo, object>();
                        var dictionaryOfUnsupportedFiles = new Dictionary<FileInfo, object>();
                        if (currentFileSQExtractTask != null)
                        {
                          invalidFileTaskData = SetupFileSQExtractTask(extractTask, out dictionaryOfInvalidFiles, out dictionaryOfUnsupportedFiles);                            
                        }
                        else
                        {
                            // The branches are tested in order and exactly one applies.
                            // SQListThreadExtractTask converts implicitly to
                            // ISourceQuantityExtractTask, as SetupSourceQuantityListExtractTask
                            // shows, so it is tested before the general source-quantity branch,
                            // which would otherwise take it.
                            var sqListTask = extractTask as SQListThreadExtractTask;
                            if (sqListTask != null)
                            {
                                SetupSourceQuantityListExtractTask(sqListTask, loadTask);
                            }
                            else
                            {
                                var sourceQuantityExtractTask = extractTask as ISourceQuantityExtractTask;
                                if (sourceQuantityExtractTask != null)
                                {
                                    SetupSourceQuantityExtractTask(extractTask, loadTask);
                                }
                                else
                                {
                                    // Extract tasks without any of the recognized interfaces get a
                                    // plain output queue, and nothing is enqueued into their input
                                    // queue here.
                                    extractTask.OutQueue = new TaskDataQueue(PipelineSize, c_SecondsIn24Hours, Name, DoDataTrace, extractTask.Name);
                                }
                            }
                        }


                        #endregion

                        // Setup each of the intermediate transform tasks
                        // Any number of intermediate transform tasks between loadTask and extractTask are allowed.
                        for (int taskIndex = 1; taskIndex < Tasks.Count - 1; taskIndex++)
                        {
                            // Only TransformTask instances receive the ShoulderManager; other
                            // intermediate tasks are still chained into the queue sequence.
                            var transformTask = Tasks[taskIndex] as TransformTask;
                            if (transformTask != null)
                            {
                                transformTask.ShoulderManager = ShoulderManager;
                            }

                            // The next intermediate transform task will use the previous tasks output queue as its input queue.
                            Tasks[taskIndex].InQueue = Tasks[taskIndex - 1].OutQueue;
                            // Example with tasks [extract, transform A, transform B, load]: A
                            // reads the extract output queue, B reads A's new output queue, and
                            // the load task, set below, reads B's. With only two tasks this loop
                            // does not run and the load task reads the extract output queue
                            // directly.
                            Tasks[taskIndex].OutQueue = new TaskDataQueue(PipelineSize, c_SecondsIn24Hours, Name, DoDataTrace, Tasks[taskIndex].Name);
                        }


                        // Setup the load task
                        loadTask.InQueue = Tasks[Tasks.Count - 2].OutQueue;
                        // The load task ends the chain, so it gets no output queue.
                        loadTask.OutQueue = null;


                        //before they get pipelized in extractTask
                        DoPairLogging(extractTask, this.IsTraceLogEnabled);

                        #region Run thread execution
                        // Execute the tasks
                        List<Thread> taskThreads = new List<Thread>(Tasks.Count);

                        // One thread per task, created in task order so that thread index and task
                        // index stay aligned for the FatalError and RuntimeException lookups in
                        // the monitor loop.
                        for (int taskIndex = 0; taskIndex < Tasks.Count; taskIndex++)
                        {
                            taskThreads.Add(new Thread(Tasks[taskIndex].Execute));
                        }

                        try
                        {
                            SystemLog.LogCustomerMessage(Name, "Job \"" + Name + "\" starting.");

                            for (int taskIndex = 0; taskIndex < taskThreads.Count; taskIndex++)
                            {
                                // All threads are started before monitoring begins; the tasks
                                // interact only through the queues set up above.
                                taskThreads[taskIndex].Start();
                            }

                            // Monitor the threads to see when they are all finished
                            bool threadsRunning = true;
                            // Once set, killThreads stays true, so on each later poll every thread
                            // is aborted until none is alive.
                            bool killThreads = false;
                            Exception executionException = null;

                            while (threadsRunning)
                            {
                                // Polls every 100 ms; the loop ends only on a poll where no thread
                                // is alive.
                                Thread.Sleep(100);
                                threadsRunning = false;

                                for (int taskIndex = 0; taskIndex < taskThreads.Count; taskIndex++)
                                {
                                    // Aborting happens at the top of each iteration, so threads
                                    // with a lower index than the failing task are aborted on the
                                    // next poll, while threads with a higher index may be aborted
                                    // in the same poll.
                                    if (killThreads)
                                        taskThreads[taskIndex].Abort();

                                    if (!taskThreads[taskIndex].IsAlive)
                                    {
                                        // A stopped thread whose task flagged FatalError triggers
                                        // the abort. If several tasks fail, executionException
                                        // ends up holding the exception of the highest-indexed
                                        // failed task seen on the last poll.
                                        if (Tasks[taskIndex].FatalError)
                                        {
                                            killThreads = true;
                                            executionException = Tasks[taskIndex].RuntimeException;
                                        }
                                    }
                                    else
                                    {
                                        threadsRunning = true;
                                    }
                                }
                            }

                            // taskFailed depends on RuntimeException being non-null; a task that
                            // sets FatalError without a RuntimeException still aborts the others
                            // but is not treated as failed here.
                            bool taskFailed = (executionException != null);


                            // Call finish for all of the tasks
                            for (int taskIndex = 0; taskIndex < Tasks.Count; taskIndex++)
                            {
                                // The parameterless Finish runs first, then Finish with the
                                // failure flag; both run for every task, also after a failure,
                                // before post-processing and before the exception below is thrown.
                                Tasks[taskIndex].Finish();

                                /// levelID=181.1002 REQ_ID=50.0002 PROJECT=SRC COMPONENT=ETL_CORE
                                /// task finished with or without fatal exception
                                Tasks[taskIndex].Finish(taskFailed);
                            }


                            // Now that all of the tasks have finished, run the post processing routine if desired.
                            if (!RunPostProcessingRoutine(extractTask, invalidFileTaskData, dictionaryOfInvalidFiles, dictionaryOfUnsupportedFiles, executionException))
                            {
                                // A failed post-processing routine is only logged unless
                                // m_DoesPostProcessingFailureCauseJobFailure is set.
                                if (m_DoesPostProcessingFailureCauseJobFailure)
                                {
                                    okFlag = false;
                                }
                            }

                            // now throw the exception that originally prompted the loop to cancel as soon as we can.
                            if (taskFailed)
                            {
                                // Thrown after post-processing so file cleanup still runs; the
                                // finally block logs the stopping message, and the outer catch
                                // logs this exception and returns false, which also ends the
                                // run-again loop.
                                throw new ApplicationException("Task Execution Failed", executionException);
                            }
                        }
                        finally
                        {
                            SystemLog.LogCustomerMessage(Name, "Job \"" + Name + "\" stopping.");
                        }
                        #endregion
                    }
                    else
                    {
                        Log(SystemLog.LoggingLevel.Info, "Extract task reported that there is no new data to extract");
                    }

                    // Reset to 1 on each pass so that a pass without new data, or a failed one,
                    // still advances loopCounter.
                    numberOfIterationsInLastRun = 1;
                    if (!okFlag)
                    {
                        fRunLoaderAgain = false;
                    }
                    else
                    {
                        // test to determine whether more data needs to be processed and go back to the top. 
                        fRunLoaderAgain = GetRunAgainFlag(extractTask, out numberOfIterationsInLastRun);
                    }
                    // The number of iterations counted for a run can never be less than 1.
                    if (numberOfIterationsInLastRun < 1)
                    {
                        // A count of 0 or less would leave loopCounter unchanged, and the loop
                        // could then run without bound.
                        numberOfIterationsInLastRun = 1;
                    }

                    loopCounter = loopCounter + numberOfIterationsInLastRun;
                }

                #endregion

                // Reaching here means every pass finished without a task exception; the result
                // reflects only post-processing failures that count as job failures.
                return okFlag;
            }
            catch (Exception e)
            {
                // Catches validation failures from the setup helpers, such as a null pair list or
                // an unknown mapping mode, as well as the task failure rethrown above.
                Log(SystemLog.LoggingLevel.Error, "An exception occurred while executing the job.", e);
                return false;
            }
        }

       
        #endregion

        /// <summary>
        ///  Returns true if tracing should be enabled ~ when Log4Net is set to DEBUG via a Command, Xml Configuration or Property File
        /// </summary>
        private bool IsTraceLogEnabled
        {
            get
            {
                // False when LogInfo is null; otherwise reports LoggerInfo.IsDebugLogEnabled.
                return (LogInfo != null && LogInfo.IsDebugLogEnabled);
            }
        }

        /// <summary>
        /// Returns 1 unless the extract task implements IRunAgainFlagProvider with both the
        /// run-again feature and the iteration override enabled and a non-negative maximum, in
        /// which case that maximum is used. A negative maximum falls back to 1; 0 is accepted.
        /// </summary>
        private static int GetMaximumNumberOfRuns(ExtractTask extractTask)
        {
            var maximumNumberOfRuns = 1;
            var extractTaskAsRunAgainFlagProvider = extractTask as IRunAgainFlagProvider;
            if (extractTaskAsRunAgainFlagProvider != null
                && extractTaskAsRunAgainFlagProvider.IsRunAgainFeatureEnabled
                && extractTaskAsRunAgainFlagProvider.IsMaximumIterationsOverrideEnabled
                && !(extractTaskAsRunAgainFlagProvider.MaximumNumberOfIterations < 0))
            {
                maximumNumberOfRuns = extractTaskAsRunAgainFlagProvider.MaximumNumberOfIterations;
            }
            return maximumNumberOfRuns;
        }


        private static bool GetRunAgainFlag(ExtractTask extractTask, out int numberOfIterationsInLastRun)
        {
            // Defaults reported when the extract task does not take part in run-again: no further
            // pass and one iteration counted.
            numberOfIterationsInLastRun = 1;
            var runAgainBehavior = false;
            var extractTaskAsRunAgainFlagProvider = extractTask as IRunAgainFlagProvider;
            if (extractTaskAsRunAgainFlagProvider != null && extractTaskAsRunAgainFlagProvider.IsRunAgainFeatureEnabled)
            {
                // test to determine whether more data needs to be processed and go back to the top.
                runAgainBehavior = extractTaskAsRunAgainFlagProvider.GetRunAgainFlag();
                var numberOfIterations = extractTaskAsRunAgainFlagProvider.NumberOfIterationsDuringJobRun;

                // The task's iteration count is used only when it asks to run again, counting is
                // enabled and the count is positive. Example: a count of 5 with run-again true
                // makes this pass add 5 to loopCounter; the same count with run-again false adds
                // 1.
                if (runAgainBehavior && extractTaskAsRunAgainFlagProvider.IsNumberOfIterationsDuringJobRunEnabled
                    && numberOfIterations > 0)
                {
                    numberOfIterationsInLastRun = numberOfIterations;
                }
            }
            return runAgainBehavior;
        }

        /// <summary>
        /// Prepares a source-quantity extract task: finds the sources to import, fills the extract
        /// task's input queue with pair containers using one of three batching strategies, then
        /// gives it a CoreProcessingTaskDataQueue as its output queue. The multi-run bin feature
        /// takes precedence over the task's pipeline override, which takes precedence over the
        /// default strategy.
        /// </summary>
        private void SetupSourceQuantityExtractTask(ExtractTask extractTask, LoadTask loadTask)
        {
            var sourceQuantityExtractTask = extractTask as ISourceQuantityExtractTask;
            List<DataResource> sourcesToImport = GetSourcesToImport(sourceQuantityExtractTask);

            if (IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled)
            {
                EnqueueTaskDataWithMultiJobRunBinsBehavior(extractTask, loadTask, sourcesToImport);
            }
            else if (sourceQuantityExtractTask.IsPipelineOverrideEnabled)
            {
                // The behavior here is different.  See the user guide or release notes for more information about this enhancement. 
                EnqueueTaskDataWithPipelineOverrideBehavior(extractTask, loadTask, sourcesToImport);
            }
            else
            {
                // Original behavior based purely on pipeline size.
                EnqueueTaskDataWithDefaultPipelineBehavior(extractTask, loadTask, sourcesToImport);
            }

            // The negated flags are passed as computed; for example a task that reports HasUTCTime
            // true passes false in that position.
            extractTask.OutQueue = new CoreProcessingTaskDataQueue(PipelineSize, c_SecondsIn24Hours, Name, DoDataTrace, extractTask.Name,
                ResourceMapper, TimeManager, ShoulderManager, IntervalLengthManager,
                !sourceQuantityExtractTask.HasSourceTimeZoneInformation,
                !sourceQuantityExtractTask.TimestampIgnoresDST,
                !sourceQuantityExtractTask.HasUTCTime,
                sourceQuantityExtractTask.HasAdditionalTimestampsForConversion,
                sourceQuantityExtractTask.EnableIntervalLengthDiscovery);
        }

        /// <summary>
        /// Enqueues PipelineSize containers, each holding the result of its own GetPairsToImport
        /// call rather than a share of one list; with PipelineSize 3 the pairs are looked up three
        /// times and only the third container has IsLast set. PipelineSize 0 enqueues nothing.
        /// </summary>
        private void EnqueueTaskDataWithDefaultPipelineBehavior(ExtractTask extractTask, LoadTask loadTask, List<DataResource> sourcesToImport)
        {
            // Send out the data for the pipeline size number of times.
            for (int pipelineIndex = 0; pipelineIndex < PipelineSize; pipelineIndex++)
            {
                List<SQData> pairsToImport = GetPairsToImport(extractTask, loadTask, sourcesToImport);

                var isLastTaskDataContainer = (pipelineIndex == (PipelineSize - 1));
                EnqueueTaskData(extractTask, pairsToImport, isLastTaskDataContainer);
            }
        }

        /// <summary>
        /// Splits a single pair list into at most PipelineSize slices. With 5 pairs and a pipeline
        /// size of 4, each group holds ceil(5/4) = 2 and four containers are sent, with pairs 0-1,
        /// 2-3, then the third slice cut to pair 4, and the last container goes out empty.
        /// </summary>
        private void EnqueueTaskDataWithPipelineOverrideBehavior(ExtractTask extractTask, LoadTask loadTask, List<DataResource> sourcesToImport)
        {
            // Note: This is new as of 2011-02-03 instead of sending the same amount of data, potentially more than once,
            // the job file setting of how many groups are allowed will determine how many batches are allowed to be
            // sent out.

            List<SQData> pairsToImport = GetPairsToImport(extractTask, loadTask, sourcesToImport);

            // A null list is treated as a lookup failure and aborts the pass through the catch in
            // Execute.
            var listOfPairsIsValid = pairsToImport != null;
            if (!listOfPairsIsValid)
            {
                throw new ApplicationException("Error retrieving the list of pairs to import. A null list was returned by the lookup routine.");
            }

            // Then, if valid, use the pipelineSize to divvy up the list.
            // If pipeline size of just 1 is selected, the behavior will then default back to the original behavior.
            // Some of the data batches may just be empty.

            var pipelineOverrideErrorMessage = "The list of pairs was retrieved successfully, but the pipeline size was set to zero, which is invalid. Assuming a pipeline size of one. ";
            // Corrects PipelineSize itself, so the value 1 stays in effect for later passes and is
            // written out if the job is saved afterward.
            if (PipelineSize < 1)
            {
                Log(SystemLog.LoggingLevel.Warn, pipelineOverrideErrorMessage);
                PipelineSize = 1;
            }

            var pipelineSize = Convert.ToInt32(PipelineSize);
            var listCount = pairsToImport.Count;
            // Ceiling division: 6 pairs over 3 containers gives 2 each, 7 pairs gives 3 each. An
            // empty list gives 0, which skips all enqueuing below, so no container at all is sent
            // in that case.
            var maximumItemsPerGroup = (int)Math.Ceiling((double)listCount / pipelineSize);

            // Lets check to see if the loop will go on for the pipeline size number of times or the number of pairs, whichever is less.
            var numberOfTimesPatternWillBeRepeated = Math.Min(pipelineSize, pairsToImport.Count);

            // Example with 2 pairs and PipelineSize 4: each group holds 1 and only min(4, 2) = 2
            // containers are sent, one pair each, the second marked IsLast. With 7 pairs and
            // PipelineSize 3 the containers hold pairs 0-2, 3-5 and 6.
            if (maximumItemsPerGroup > 0)
            {
                // set aside these many to divvy up
                var countOfItemsToDistribute = listCount % maximumItemsPerGroup;
                if (countOfItemsToDistribute >= 0)
                {
                    /* The algorithm that inserts TaskData containers into the pipeline works off of two main calculations - 1) the maximum number of pair items
                     * pertTaskData, and 2) getting the starting and ending index of the list as we slice it up.
                 */

                    for (var container = 0; container < numberOfTimesPatternWillBeRepeated; container++)
                    {
                        var pairsForImport = new List<SQData>();

                        // condition is important for the load to end
                        var isLastTaskDataContainer = container >= (numberOfTimesPatternWillBeRepeated - 1);

                        // the remainder is only used on the last container
                        int numberOfPairItemsPerTaskData = (isLastTaskDataContainer && (countOfItemsToDistribute != 0))
                            ? countOfItemsToDistribute
                            : maximumItemsPerGroup;

                        // Start index of this container's slice; container 2 with groups of 3
                        // starts at pair 6.
                        var pairItemsInSlice = container * maximumItemsPerGroup;
                        // Clamped to the pairs left and to 0 once the start is past the end; with
                        // 7 pairs and groups of 3, container 2 gets min(1, 7 − 6) = 1.
                        var pairItemRange = Math.Min(numberOfPairItemsPerTaskData, Math.Max(0, pairsToImport.Count - pairItemsInSlice));

                        // A slice that would run past the end of the list is cut to the pairs that
                        // remain. A slice starting past the end is skipped, and its container is
                        // still enqueued with no pairs.
                        if (pairsToImport.Count >= (pairItemsInSlice + pairItemRange))
                        {
                            // GetRange throws when the start lies past Count even for a zero
                            // count, which the check above rules out for empty trailing slices.
                            var sliceForImport = pairsToImport.GetRange(pairItemsInSlice, pairItemRange);
                            pairsForImport.AddRange(sliceForImport);
                        }

                        // send out num of items per group as advanced
                        EnqueueTaskData(extractTask, pairsForImport, isLastTaskDataContainer);
                    }
                }
            }
        }


        /// <summary>
        /// Bin behavior for plain pairs: all pairs are distributed into indexed groups by
        /// GroupPositionTrackerHelper, and this call sends only the groups from the stored starting
        /// position onward, then stores the index after the last group sent as the starting
        /// position in PositionManager.GroupPositionCounterInfo.
        /// </summary>
        private void EnqueueTaskDataWithMultiJobRunBinsBehavior(ExtractTask extractTask, LoadTask loadTask, List<DataResource> sourcesToImport)
        {
            // Note: This will allow the number of sets to exceed the Max Groups Per Run setting on the advanced tab.


            #region Discover all pairs not filtered by data range configured by job

            List<SQData> pairsToImport = GetPairsToImport(extractTask, loadTask, sourcesToImport);
            var listOfPairsIsValid = pairsToImport != null;
            if (!listOfPairsIsValid)
            {
                throw new ApplicationException("Error retrieving the list of pairs to import. A null list was returned by the lookup routine.");
            }
            #endregion

            #region Validation checks

            var pipelineOverrideErrorMessage = "The list of pairs was retrieved successfully, but the pipeline size was set to zero, which is invalid. Assuming a pipeline size of one. ";
            // Clamps a zero PipelineSize before it is converted and passed to
            // GetNumberOfGroupsToProcessThisRun.
            if (PipelineSize < 1)
            {
                Log(SystemLog.LoggingLevel.Warn, pipelineOverrideErrorMessage);
                PipelineSize = 1;
            }

            var pipelineSize = Convert.ToInt32(PipelineSize); 
            var listCount = pairsToImport.Count;

            // A missing tracker aborts the pass with an exception that carries no message.
            var groupPositionTracker = GroupPositionTrackerHelper.GetGroupPositionCounterInfo(this);
            if (groupPositionTracker == null)
            {
                // Group position count info is expected to always be available.
                throw new ApplicationException();
            }

            #endregion



            #region Determine the number of sets that would be used if there are no additional sets from prior job runs

            var totalNumberOfGroupsRequired = GroupPositionTrackerHelper.GetTotalNumberOfGroupsRequiredAcrossAllRuns(listCount, groupPositionTracker);

            // This handles the case of the number of sets exceeding the configurable Max Sets Per Job Run setting.  In that case, the loop below
            // would 'overflow' the dictionary of indexes since we increment the value without regard for wrapping back to index zero.
            if (groupPositionTracker.GroupIndexStartingPosition >= totalNumberOfGroupsRequired)
            {
                // Wraps the stored start back to group 0 once it reaches the total, so a run after
                // the final group starts over instead of indexing past the last group. Example:
                // with 5 groups in total and a stored start of 5, this run starts at 0.
                groupPositionTracker.GroupIndexStartingPosition = 0;
            }
            #endregion






            #region Group items into batches and then get starting and ending indices values
            var groupsOfItemsIndexedDictionary = GroupPositionTrackerHelper.DistributePairsIntoGroups(pairsToImport, groupPositionTracker);

            // endingIndexPosition is exclusive: a start of 2 with 3 groups this run sends indices
            // 2, 3 and 4 and stores 5.
            var numberOfGroupsToProcessThisRun = GroupPositionTrackerHelper.GetNumberOfGroupsToProcessThisRun(pipelineSize, groupPositionTracker.GroupIndexStartingPosition, totalNumberOfGroupsRequired);
            var endingIndexPosition = groupPositionTracker.GroupIndexStartingPosition + numberOfGroupsToProcessThisRun;
            #endregion



            #region Send items to issue off to downstream tasks
            // Send out the data for the pipeline size number of times.
            for (var pipelineIndex = groupPositionTracker.GroupIndexStartingPosition; pipelineIndex < endingIndexPosition; pipelineIndex++)
            {
                // The distribution has to supply a key for every index in the range; the
                // dictionary indexer throws KeyNotFoundException for a missing one.
                var pairsToImportForTheCurrentBatch = groupsOfItemsIndexedDictionary[pipelineIndex];

                // Only the container at the last index of this run's range is marked IsLast; a
                // null batch is skipped without enqueuing anything.
                var isLastTaskDataContainer = (pipelineIndex >= (endingIndexPosition - 1));
                if (pairsToImportForTheCurrentBatch != null)
                {
                    EnqueueTaskData(extractTask, pairsToImportForTheCurrentBatch, isLastTaskDataContainer);
                }
            }
            #endregion

            #region Persist the current group index to the job file

            // Stores the exclusive end index as the next starting position; it becomes part of the
            // job file when the PositionManager is serialized.
            PositionManager.GroupPositionCounterInfo.GroupIndexStartingPosition = endingIndexPosition;

            #endregion
        }

        /// <summary>
        /// Pair-group variant of the bin behavior for SQListThreadExtractTask: the extract task
        /// splits the pairs into named groups, the groups are distributed into indexed bins, and
        /// this call sends one PairGroupTaskData per bin from the stored starting position, limited
        /// by the pipeline size and the number of bins, then stores the next starting position.
        /// </summary>
        private void EnqueuePairGroupTaskDataWithMultiJobRunBinsBehavior(SQListThreadExtractTask extractTask, LoadTask loadTask, List<DataResource> sourcesToImport)
        {
            // Note: This will allow the number of sets to exceed the Max Groups Per Run setting on the advanced tab.

            #region Discover all pairs not filtered by data range configured by job

            List<SQData> pairsToImport = GetPairsToImport(extractTask, loadTask, sourcesToImport);
            // Splitting happens before the null checks below, so it receives the lookup result as
            // is, null included.
            Dictionary<string, SQPairsGroup> pairGroups = extractTask.SplitPairsIntoGroups(pairsToImport);

            var listOfPairsIsValid = pairsToImport != null;
            var listOfGroupsIsValid = pairGroups != null;
            if (!listOfPairsIsValid || !listOfGroupsIsValid)
            {
                throw new ApplicationException("Error retrieving the list of pair groups to import. A null list was returned by the lookup routine.");
            }
            #endregion

            #region Validation checks

            var pipelineOverrideErrorMessage = "The list of pairs was retrieved successfully, but the pipeline size was set to zero, which is invalid. Assuming a pipeline size of one. ";
            if (PipelineSize < 1)
            {
                Log(SystemLog.LoggingLevel.Warn, pipelineOverrideErrorMessage);
                PipelineSize = 1;
            }

            var pipelineSize = Convert.ToInt32(PipelineSize);
            // Counts pair groups, not pairs, so the total number of bins is derived from the
            // number of groups.
            var listCount = pairGroups.Count;

            var groupPositionTracker = GroupPositionTrackerHelper.GetGroupPositionCounterInfo(this);
            if (groupPositionTracker == null)
            {
                // Group position count info is expected to always be available.
                throw new GeneralApplicationException("No position tracking information could be found for the pair binning behavior.");
            }

            #endregion



            #region Determine the number of sets that would be used if there are no additional sets from prior job runs

            var totalNumberOfGroupsRequired = GroupPositionTrackerHelper.GetTotalNumberOfGroupsRequiredAcrossAllRuns(listCount, groupPositionTracker);

            // This handles the case of the number of sets exceeding the configurable Max Sets Per Job Run setting.  In that case, the loop below
            // would 'overflow' the dictionary of indexes since we increment the value without regard for wrapping back to index zero.
            if (groupPositionTracker.GroupIndexStartingPosition >= totalNumberOfGroupsRequired)
            {
                groupPositionTracker.GroupIndexStartingPosition = 0;
            }
            #endregion


            #region Group items into batches and then get starting and ending indices values
            var groupsOfItemsIndexedDictionary = GroupPositionTrackerHelper.DistributePairGroupItemsIntoBins(pairGroups, groupPositionTracker);

            // Throws only when both conditions hold: no bins came back and the pair list is empty.
            if ((groupsOfItemsIndexedDictionary == null || groupsOfItemsIndexedDictionary.Count <= 0)
                && pairsToImport.Count == 0)
            {
                throw new GeneralApplicationException("Invalid grouping results");
            }

            // Example: 7 bins with PipelineSize 4 gives 4; 2 bins with PipelineSize 4 gives 2.
            // This count, not the raw pipeline size, is passed to
            // GetNumberOfGroupsToProcessThisRun.
            var numberOfGroupsToProcess = Math.Min(groupsOfItemsIndexedDictionary.Count, pipelineSize);
            var numberOfGroupsToProcessThisRun = GroupPositionTrackerHelper.GetNumberOfGroupsToProcessThisRun(
                numberOfGroupsToProcess, groupPositionTracker.GroupIndexStartingPosition, totalNumberOfGroupsRequired);

            var lastIndex = groupPositionTracker.GroupIndexStartingPosition + numberOfGroupsToProcessThisRun;

            // Read only for the debug message below.
            var maxGroups = groupPositionTracker.MaxNumberOfPairsPerGroup;

            var verbBe = groupsOfItemsIndexedDictionary.Count > 1 ? "collections" : "collection";
            var noun = numberOfGroupsToProcess > 1 ? "groups" : "group";
            // verbBe and noun only choose singular or plural wording for this message.
            var logMessage = string.Format("The extract task returned {0} {1} of items to process. Based on job configuration settings, there are {2} {3} of {4} collections allowed per single job run.  " +
                                           "See the 'Max Items Per Group' and 'Max Groups Per Job Run' settings on the Advanced tab.",
                                           groupsOfItemsIndexedDictionary.Count, verbBe, numberOfGroupsToProcess, noun, maxGroups);
            Log(SystemLog.LoggingLevel.Debug, logMessage);

            #endregion

            #region Send items to issue off to downstream tasks
            // Send out the data for the pipeline size number of times.
            for (var pipelineIndex = groupPositionTracker.GroupIndexStartingPosition; pipelineIndex < lastIndex; pipelineIndex++)
            {
                var pairGroupBatch = groupsOfItemsIndexedDictionary[pipelineIndex];

                var isLastTaskDataContainer = (pipelineIndex >= (lastIndex - 1));

                if (pairGroups != null)
                {
                    // Each bin becomes one PairGroupTaskData carrying that bin's groups, IsLast
                    // for the final index of the range, and the job's thread limit.
                    var taskData = new PairGroupTaskData();
                    taskData.PairGroups = pairGroupBatch;
                    taskData.IsLast = isLastTaskDataContainer;
                    taskData.MaxThreads = Convert.ToInt32(ThreadPoolSize);
                    IntervalLengthManager.RetrieveProcessedIntervalLengths(taskData.Pairs);

                    extractTask.InQueue.Enqueue(taskData);
                }
            }
            #endregion

            #region Persist the current group index to the job file

            PositionManager.GroupPositionCounterInfo.GroupIndexStartingPosition = lastIndex;

            #endregion
        }

        /// <summary>
        /// Wraps one pair list into a TaskData and enqueues it on the task's input queue, which
        /// Execute creates before any setup path calls this; the IntervalLengthManager sees the
        /// pairs before they are queued.
        /// </summary>
        private void EnqueueTaskData(Task extractTask, List<SQData> pairsToImport, bool isLast)
        {
            TaskData taskData = new TaskData();
            taskData.Pairs = pairsToImport;
            taskData.IsLast = isLast;
            taskData.MaxThreads = Convert.ToInt32(ThreadPoolSize);
            IntervalLengthManager.RetrieveProcessedIntervalLengths(taskData.Pairs);

            extractTask.InQueue.Enqueue(taskData);
        }
        
        /// <summary>
        /// Clears both cross-identifiers first so a value from an earlier pass does not survive,
        /// then links the two tasks only when both report a non-empty mapper identifier: the
        /// extract task learns the load identifier and the load task learns the extract identifier.
        /// If either is null or empty, both stay empty.
        /// </summary>
        public static void SetMapperIDs(ExtractTask extractTask, LoadTask loadTask)
        {
            extractTask.LoadMapperIdentifier = string.Empty;
            loadTask.ExtractionMapperIdentifier = string.Empty;

            var mapperId = extractTask.ExtractionMapperIdentifier;
            var loadMapperId = loadTask.LoadMapperIdentifier;

            if (!string.IsNullOrEmpty(mapperId) && !string.IsNullOrEmpty(loadMapperId))
            {
                extractTask.LoadMapperIdentifier = loadMapperId;
                loadTask.ExtractionMapperIdentifier = mapperId;
            }
        }

      
        /// <summary>
        /// Passes the load task's pair lookup settings, the job management API and the default timezone on to the extract task.
        /// </summary>
        /// <param name="extractTask"></param>
        /// <param name="loadTask"></param>
        public void GatherLoadPairLokupSettings(ExtractTask extractTask, LoadTask loadTask)
        {
            // The lookup manager acts only as a gate here: load settings are copied to the extract
            // task when the load task exposes a non-null manager and implements
            // IBrowsableSettingsTask; otherwise LoadTaskSettings keeps its previous value.
            var lookupProvider = loadTask as ILoadPairLookupProvider;
            ILoadPairLookup lookupManager = lookupProvider != null && lookupProvider.LoadPairLookupManager != null ? lookupProvider.LoadPairLookupManager : null;

            if (lookupManager != null)
            {
                // Setup load settings
                var browsableLoadTask = loadTask as IBrowsableSettingsTask;
                if (browsableLoadTask != null)
                {
                    var loadPairsProperty = browsableLoadTask.GetBrowsableTaskSettings();
                    extractTask.LoadTaskSettings = loadPairsProperty; 
                    
                }
            }

            #region Inject integration provider into tasks as required

            var extractTaskAsLoadPairLookupExtractTask = extractTask as ILoadPairLookupExtractTask;
            var loadTaskAsLoadPairLookupProvider = loadTask as ILoadPairLookupProvider;

            // This assignment does not depend on the gate above, so a null manager from the load
            // task is passed on as null.
            if (extractTaskAsLoadPairLookupExtractTask != null && loadTaskAsLoadPairLookupProvider != null)
            {
                extractTaskAsLoadPairLookupExtractTask.LoadPairLookupProvider.LoadPairLookupManager = loadTaskAsLoadPairLookupProvider.LoadPairLookupManager;
            }
            #endregion

            #region DataMinerService Specific Code

            // If the tasks properties implement this interface, then inject the job management API into the tasks so that it have access to the port and location 
            // of the ETL.Core job manager API.  This is only used during runtime while the DMService is running.  
            //
            var extractTaskAsResourceMapperEditingTask = extractTask as IResourceMapperEditingTask;
            if (extractTaskAsResourceMapperEditingTask != null)
            {
                // A new JobApi wrapping this job is created on every pass.
                extractTaskAsResourceMapperEditingTask.JobManagementApi = new JobApi(this);
            }
            #endregion 

            var integrationTask = extractTask as IDefaultTimezoneTask;
            string timezone;
            // The extract task's DefaultTimeZoneName changes only when the resource mapper is a
            // StaticResourceMapper with a non-null DefaultTimezone.
            if (integrationTask != null && GetExtractTimeZoneFromMapperPairs(out timezone))
            {
                integrationTask.DefaultTimeZoneName = timezone;
            }

        }


        /// <summary>
        /// Reports a time zone as found for any non-null DefaultTimezone, an empty string included;
        /// mappers of other types yield false and an empty name.
        /// </summary>
        private bool GetExtractTimeZoneFromMapperPairs(out string timezoneName)
        {
            var timeZoneNameWasFound = false;
            timezoneName = string.Empty;

            var staticResourceMapper = ResourceMapper as StaticResourceMapper;
            if (staticResourceMapper != null && staticResourceMapper.DefaultTimezone != null)
            {
                timezoneName = staticResourceMapper.DefaultTimezone;
                timeZoneNameWasFound = true;
            }

            return timeZoneNameWasFound;
        }

        /// <summary>
        /// Manual mapping returns null, because GetPairsToImport then does not use the sources;
        /// auto pair discovery returns an empty list; auto source discovery asks the task. A null
        /// result from the task and any exception it throws both become the same outer
        /// ApplicationException, with the original as inner exception, because the null check sits
        /// inside the try.
        /// </summary>
        private List<DataResource> GetSourcesToImport(ISourceTask extractTask)
        {
            List<DataResource> sourcesToImport = null;
            switch (ResourceMapper.ResourceMappingMode)
            {
                case ResourceMappingMode.Manual:
                    break;
                case ResourceMappingMode.AutoSourceDiscovery:
                    try
                    {
                        sourcesToImport = extractTask.GetSources();
                        if (sourcesToImport == null)
                        {
                            throw new ApplicationException("The extract task returned NULL instead of a list of sources.");
                        }
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("This task failed to perform automatic source discovery.", e);
                    }
                    break;
                case ResourceMappingMode.AutoPairDiscovery:
                    sourcesToImport = new List<DataResource>(0);
                    break;
                default:
                    throw new ApplicationException("Unknown ResourceMappingMode: " + ResourceMapper.ResourceMappingMode);
            }
            return sourcesToImport;
        }

        /// <summary>
        /// Names resolve in two stages: the extract task's own mapping replaces the resource name
        /// if the task implements ISourceAndQuantityMapperExtractTask, then the load-side source
        /// name mapper, if any, maps that result. Without either, the source's ResourceName is
        /// returned unchanged.
        /// </summary>
        private string GetSourceEndName(ISourceQuantityTask extractTask, DataResource source, ISourceNameMapper sourceNameMapper)
        {
            string mappedDataResourceName = source.ResourceName;

            var sourceAndQuantityMapperExtractTask = extractTask as ISourceAndQuantityMapperExtractTask;
            if (sourceAndQuantityMapperExtractTask != null)
            {
                sourceAndQuantityMapperExtractTask.GetEndSourceName(source, out mappedDataResourceName);
            }

            if (sourceNameMapper != null)
            {
                sourceNameMapper.MapSourceName(mappedDataResourceName, source, out mappedDataResourceName);
            }

            return mappedDataResourceName;
        }

        /// <summary>
        /// Resolves a quantity's end name and scaling factor. The extract task's mapping goes
        /// first; a quantity name mapper, or failing that the extended one, then overwrites the
        /// name. The task's factor wins over the mapper's whenever the task supplies one, and a
        /// missing or zero factor leaves 1.0. Example: no task factor and a mapper factor of 1000
        /// gives 1000; a task factor of 0 keeps 1.0 even if the mapper returns 1000.
        /// </summary>
        private bool GetQuantityEndName(ISourceQuantityTask extractTask, DataResource quantity, IQuantityNameMapper quantityNameMapper,
            IQuantityNameMapperExtended quantityNameMapperExtended, DataResource source, out string quantityEndName, out double scalingFactor)
        {
            quantityEndName = quantity.ResourceName;
            scalingFactor = 1.0;
            double? superScalingFactor = default(double?);
            var sourceAndQuantityMapperExtractTask = extractTask as ISourceAndQuantityMapperExtractTask;
            if (sourceAndQuantityMapperExtractTask != null)
            {
                sourceAndQuantityMapperExtractTask.GetEndQuantityName(quantity, out quantityEndName, out superScalingFactor);
            }

            // If we can't successfully map the quantity (which implements MapQuantityName to return false if a mapping fails),
            // then we don't want to overwrite the endname of the quantity
            bool wasQuantityNameSuccessfullyMapped = true;
            if (quantityNameMapper != null)
            {
                double mapperScalingFactor = 1.0;
                // The mapper's name replaces any name the extract task produced whether or not the
                // mapping succeeded, since an out parameter is always assigned; the return value
                // is true when no mapper is given.
                wasQuantityNameSuccessfullyMapped = quantityNameMapper.MapQuantityName(quantity, out quantityEndName, out mapperScalingFactor);
                if (!superScalingFactor.HasValue)
                {
                    superScalingFactor = mapperScalingFactor;
                }
            }
            else if (quantityNameMapperExtended != null)
            {
                double mapperScalingFactor = 1.0;
                wasQuantityNameSuccessfullyMapped = quantityNameMapperExtended.MapQuantityName(quantity, source, out quantityEndName, out mapperScalingFactor);
                if (!superScalingFactor.HasValue)
                {
                    superScalingFactor = mapperScalingFactor;
                }
            }


            if (superScalingFactor.HasValue && superScalingFactor != 0.0)
            {
                scalingFactor = superScalingFactor.Value;
            }

            return wasQuantityNameSuccessfullyMapped;
        }

        /// <summary>
        /// Looks up pairs according to the mapping mode, then renames them in place: if the extract
        /// task maps both sources and quantities, that mapping is applied, and only when it is not
        /// applied does source-only mapping run, so the two never both run on one list.
        /// </summary>
        private List<SQData> GetPairsToImport(ExtractTask extractTask, LoadTask loadTask, List<DataResource> sourcesToImport)
        {
            List<SQData> pairsToImport;
            switch (ResourceMapper.ResourceMappingMode)
            {
                case ResourceMappingMode.Manual:
                    pairsToImport = ResourceMapper.GetSourceQuantityPairsForImport();
                    break;
                case ResourceMappingMode.AutoSourceDiscovery:
                    pairsToImport = ResourceMapper.GetSourceQuantityPairsForImport(sourcesToImport);
                    break;
                case ResourceMappingMode.AutoPairDiscovery:
                    pairsToImport = RunAutoRecoPairsRoutine(extractTask, loadTask);
                    break;
                default:
                    throw new ApplicationException("Unknown ResourceMappingMode: " + ResourceMapper.ResourceMappingMode);
            }

            var wasSourceAndQuantityMappingSkipped = !CheckForSourceAndQuantityMapperExtractTask(extractTask, pairsToImport);
            if (wasSourceAndQuantityMappingSkipped)
            {
                CheckForSourceMapperExtractTask(extractTask, pairsToImport);
            }
            return pairsToImport;
        }

        /// <summary>
        /// Used for auto pair discovery: the extract task must implement IPairRecommender and have
        /// the feature available, otherwise the pass aborts. The recommended pairs receive end-name
        /// candidates from the load task's name mappers; a null list is returned as is.
        /// </summary>
        private List<SQData> RunAutoRecoPairsRoutine(ExtractTask extractTask, LoadTask loadTask)
        {
            List<SQData> pairsToImport;
            var pairRecommender = extractTask as IPairRecommender;
            if (pairRecommender == null)
            {
                throw new ApplicationException("The extract task does not support Auto Pair Discovery.");
            }
            if (!pairRecommender.IsRecommendPairsFeatureAvailable)
            {
                throw new ApplicationException("The Auto Pair Discovery feature is explicitly disabled on the extract task.");
            }

            pairsToImport = pairRecommender.GetRecommendedPairs();

            // Now map any ids to new names if the extract task has such a capability.
            var wasListOfPairsRetrieved = pairsToImport != null;
            if (wasListOfPairsRetrieved)
            {
                Task task = extractTask;
                ISourceNameMapper sourceNameMapper = null;
                // Mappers are requested from the load task by the extract task's Name.
                var sourceNameMapperProvider = loadTask as ISourceNameMapperProvider;
                if (sourceNameMapperProvider != null && task != null)
                {
                    sourceNameMapper = sourceNameMapperProvider.GetSourceNameMapper(task.Name);
                }

                IQuantityNameMapper quantityNameMapper = null;
                var quantityNameMapperProvider = loadTask as IQuantityNameMapperProvider;

                IQuantityNameMapperExtended quantityNameMapperExtended = null;
                var quantityNameMapperProviderExtended = loadTask as IQuantityNameMapperProviderExtended;

                // A standard quantity name mapper provider takes precedence; the extended provider
                // is asked only when the load task does not implement IQuantityNameMapperProvider.
                if (quantityNameMapperProvider != null && task != null)
                {
                    quantityNameMapper = quantityNameMapperProvider.GetQuantityNameMapper(task.Name);
                }
                else if (quantityNameMapperProviderExtended != null && task != null)
                {
                    quantityNameMapperExtended = quantityNameMapperProviderExtended.GetQuantityNameMapper(task.Name);
                }

                var quantityNameMapperConfiguration = loadTask as IQuantityNameMapperConfiguration;

                bool mappingWasSuccessful;
                string quantityEndName;
                string sourceEndName;

                // When exclusion is on, a pair whose quantity failed to map keeps both names
                // unchanged but is not removed from the returned list.
                var excludeUnsuccesfullyMappedQuantities = (quantityNameMapperConfiguration != null) && quantityNameMapperConfiguration.ExcludeUnsuccesfullyMappedQuantities;

                foreach (SQData sqPair in pairsToImport)
                {
                    // Pairs missing a source, a quantity or a resource name are left untouched and
                    // stay in the list.
                    if (sqPair == null || sqPair.Source == null || sqPair.Source.ResourceName == null ||
                        sqPair.Quantity == null || sqPair.Quantity.ResourceName == null)
                    {
                        continue;
                    }

                    double scalingFactor = 1.0;
                    mappingWasSuccessful = GetQuantityEndName(extractTask as ISourceQuantityTask, sqPair.Quantity, quantityNameMapper,
                        quantityNameMapperExtended, sqPair.Source, out quantityEndName, out scalingFactor);

                    // Rename quantity and mark as dirty
                    if (mappingWasSuccessful || !excludeUnsuccesfullyMappedQuantities)
                    {
                        // The source end name is computed only for pairs whose quantity is
                        // renamed, so source and quantity candidates are set together or not at
                        // all.
                        sqPair.Quantity.SetEndNameCandidate(quantityEndName);
                        sourceEndName = GetSourceEndName(extractTask as ISourceQuantityTask, sqPair.Source, sourceNameMapper);
                        sqPair.Source.SetEndNameCandidate(sourceEndName);

                    }
                }

            }
            return pairsToImport;
        }

        /// <summary>
        /// Prepares a pair-group extract task. With the multi-run bin feature on it defers to the
        /// bin behavior; otherwise it enqueues PipelineSize containers, each holding the groups
        /// split from a separate GetPairsToImport call, with the last index marked IsLast. A null
        /// split result enqueues nothing for that index. The output queue is created last, as on
        /// the other source-quantity paths.
        /// </summary>
        private void SetupSourceQuantityListExtractTask(SQListThreadExtractTask extractTask, LoadTask loadTask)
        {
            ISourceQuantityExtractTask sourceQuantityExtractTask = extractTask;
            List<DataResource> sourcesToImport = GetSourcesToImport(sourceQuantityExtractTask);

            // Send out the data for the pipeline size number of times.
            // If this special pair collection job is enabled, then we're going to break up the total pair collection into smaller groups (N = maxGroupsPerJobRun).
            if (IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled)
            {
                EnqueuePairGroupTaskDataWithMultiJobRunBinsBehavior(extractTask, loadTask, sourcesToImport);
            }
            else
            {
                for (var pipelineIndex = 0; pipelineIndex < PipelineSize; pipelineIndex++)
                {
                    var pairsToImport = GetPairsToImport(extractTask, loadTask, sourcesToImport);

                    var pairGroups = extractTask.SplitPairsIntoGroups(pairsToImport);
                    if (pairGroups != null)
                    {
                        var taskData = new PairGroupTaskData();
                        taskData.PairGroups = pairGroups;
                        taskData.IsLast = (pipelineIndex == (PipelineSize - 1));
                        taskData.MaxThreads = Convert.ToInt32(ThreadPoolSize);
                        IntervalLengthManager.RetrieveProcessedIntervalLengths(taskData.Pairs);

                        extractTask.InQueue.Enqueue(taskData);
                    }
                }
            }

            extractTask.OutQueue = new CoreProcessingTaskDataQueue(PipelineSize, c_SecondsIn24Hours, Name, DoDataTrace, extractTask.Name,
                ResourceMapper, TimeManager, ShoulderManager, IntervalLengthManager,
                !extractTask.HasSourceTimeZoneInformation, !extractTask.TimestampIgnoresDST, !extractTask.HasUTCTime, extractTask.HasAdditionalTimestampsForConversion,
                extractTask.EnableIntervalLengthDiscovery);
        }

        /// <summary>
        /// Prepares a file-based extract task: the task lists files, along with invalid,
        /// unsupported and secondary run-log files, from the position counters; unwanted files are
        /// filtered out and the rest are spread over PipelineSize FileSQTaskData containers. The
        /// returned container accumulates every file enqueued and is what RunPostProcessingRoutine
        /// later sorts into outcome lists. When GetFiles returns null, nothing is enqueued and the
        /// fresh container is returned.
        /// </summary>
        private TaskData SetupFileSQExtractTask(ExtractTask extractTask,
                                                out Dictionary<FileInfo, object> invalidFiles,
                                                out Dictionary<FileInfo, object> unsupportedFiles)
        {
            var taskData = new FileSQTaskData();
            // These empty dictionaries are replaced by the ones GetFiles returns when the task is
            // file-based.
            invalidFiles = new Dictionary<FileInfo, object>();
            unsupportedFiles = new Dictionary<FileInfo, object>(); ;
            Dictionary<int, Dictionary<string, List<FileSQData>>> dictionaryOfSecondaryRunLogFiles = new Dictionary<int, Dictionary<string, List<FileSQData>>>();

            var fileSQExtractTask = extractTask as IFileSQExtractTask;
            if (fileSQExtractTask != null)
            {
                // A pipeline-aware task learns the pipeline size before it lists files.
                var pipelineAwareTask = fileSQExtractTask as IPipelineAwareTask;
                if (pipelineAwareTask != null)
                {
                    pipelineAwareTask.PipelizeSize = this.PipelineSize;
                }
                var filesToImport = fileSQExtractTask.GetFiles(this.PositionManager.PositionCounterDictionary,
                                                                            out invalidFiles,
                                                                            out unsupportedFiles,
                                                                            out dictionaryOfSecondaryRunLogFiles);

                if (filesToImport != null)
                {
                    // Runs before counting so that the group sizes reflect the files left after
                    // filtering, including any linked clones it adds.
                    RemoveUnwantedFileSQPairs(extractTask, fileSQExtractTask, filesToImport, dictionaryOfSecondaryRunLogFiles);

                    //Ensuring preconditions for code that uses this information.
                    RunPipelineSizeSanityCheck();

                    var filesToImportCount = filesToImport.Count;

                    if (filesToImportCount > 0)
                    {
                        //set the pipelining size
                        int pipelineSize = Convert.ToInt32(PipelineSize);
                        // Example: 10 files with PipelineSize 4 gives sizes 3, 3, 2, 2; 2 files
                        // with PipelineSize 4 gives 1, 1, 0, 0, so the last two containers are
                        // empty but still sent, the final one marked IsLast.
                        int[] groupSizes = GetGroupSizes(filesToImportCount, pipelineSize);

                        // When secondary run-log files exist, the split changes: container 0
                        // receives every primary file and container k receives the files of
                        // secondary group k − 1, or nothing when there is no such group. The equal
                        // group sizes are used only without secondary files.
                        bool dictionaryOfSecondaryRunLogFilesIsValid = (dictionaryOfSecondaryRunLogFiles != null && dictionaryOfSecondaryRunLogFiles.Count > 0);
                        var primaryFilesIndex = 0;

                        // Containers are enqueued in order from 0, so the extract task receives
                        // the primary files before any secondary group.
                        for (int container = 0; container < pipelineSize; container++)
                        {
                            List<FileSQData> listOfFilePairsToImport = new List<FileSQData>();

                            if (!dictionaryOfSecondaryRunLogFilesIsValid)
                            {
                                // The key list is rebuilt for every container, and
                                // primaryFilesIndex walks through it across containers, so slicing
                                // relies on the keys coming out in the same order each time.
                                var mainFileArray = new List<FileSQData>(filesToImport.Keys);
                                var fSQDataGroup = mainFileArray.GetRange(primaryFilesIndex, groupSizes[container]);
                                listOfFilePairsToImport.AddRange(fSQDataGroup);

                                primaryFilesIndex += groupSizes[container];
                            }
                            else
                            {
                                // Add all files from the original data structure to the beginning of the list.
                                // Note: Because the container lists need to be distinct from one another, only add the files to the first container.
                                // Adding the full list of keys to every pipeline container would have resulted in none of the post-processing tasks/transforms ever running 
                                if (container == 0)
                                {
                                    var fileList = new List<FileSQData>(filesToImport.Keys);
                                    listOfFilePairsToImport.AddRange(fileList);
                                }
                                else
                                {
                                    // Secondary group indices start at 0 for container 1. Example:
                                    // with PipelineSize 3 and two secondary groups, container 1
                                    // gets group 0 and container 2 gets group 1; a third group
                                    // would have no container.
                                    int appropriateSecondaryPipelineSize = container - 1;

                                    if (dictionaryOfSecondaryRunLogFilesIsValid && (dictionaryOfSecondaryRunLogFiles.Count > appropriateSecondaryPipelineSize))
                                    {
                                        listOfFilePairsToImport = new List<FileSQData>();

                                        // Files from every mapper identifier within the group are
                                        // merged into one list.
                                        foreach (var kVP in dictionaryOfSecondaryRunLogFiles[appropriateSecondaryPipelineSize])
                                        {
                                            listOfFilePairsToImport.AddRange(kVP.Value);
                                        }
                                    }
                                    else
                                    {
                                        listOfFilePairsToImport = new List<FileSQData>();
                                    }
                                }
                            }


                            FileSQTaskData taskDataContainer = new FileSQTaskData();
                            taskDataContainer.Pairs = listOfFilePairsToImport;
                            taskDataContainer.MaxThreads = Convert.ToInt32(ThreadPoolSize);
                            // All pipelineSize containers are sent in this branch, so the IsLast
                            // flag lands on the final one even when it is empty.
                            taskDataContainer.IsLast = (container == pipelineSize - 1);

                            TaskData auditTaskContainer = taskDataContainer;

                            // FileSQTaskData.Pairs hides TaskData.Pairs, so auditTaskContainer.Pairs
                            // is the container's other, still empty list, which the extract task
                            // reads. The files go into it and into taskData.Pairs, which is later
                            // used for post-processing.
                            if (auditTaskContainer.Pairs != null && taskDataContainer.Pairs != null
                                && auditTaskContainer.Pairs.Count == 0)
                            {
                                foreach (FileSQData fSQData in taskDataContainer.Pairs)
                                {
                                    auditTaskContainer.Pairs.Add(fSQData);
                                    taskData.Pairs.Add(fSQData);
                                }
                            }

                            extractTask.InQueue.Enqueue(auditTaskContainer);
                        }
                    }
                    else
                    {
                        // No files to import, send a single empty container so the pipeline can finish.
                        var emptyTaskDataContainer = new FileSQTaskData();
                        emptyTaskDataContainer.Pairs = new List<FileSQData>();
                        emptyTaskDataContainer.MaxThreads = Convert.ToInt32(ThreadPoolSize);
                        emptyTaskDataContainer.IsLast = true;
                        // The returned container is the empty one here, so post-processing finds
                        // no default files for this pass.
                        taskData = emptyTaskDataContainer;
                        extractTask.InQueue.Enqueue(taskData);
                    }
                }

                // Created whether or not any files were listed, so Execute can chain the next task
                // to it.
                extractTask.OutQueue = new CoreProcessingTaskDataQueue(PipelineSize, c_SecondsIn24Hours, Name, DoDataTrace, extractTask.Name,
                    ResourceMapper, TimeManager, ShoulderManager, IntervalLengthManager,
                    !fileSQExtractTask.HasSourceTimeZoneInformation, !fileSQExtractTask.TimestampIgnoresDST, !fileSQExtractTask.HasUTCTime,
                    fileSQExtractTask.HasAdditionalTimestampsForConversion, fileSQExtractTask.EnableIntervalLengthDiscovery);
            }

            return taskData;
        }

        /// <summary>
        /// Splits itemCount into numberOfGroups sizes that differ by at most one, giving the
        /// remainder to the leading groups: 10 items in 4 groups yield quotient 2 and remainder 2,
        /// hence 3, 3, 2, 2. Zero items yield all zeros, and the sizes always add up to itemCount.
        /// </summary>
        private static int[] GetGroupSizes(int itemCount, int numberOfGroups)
        {
            if (numberOfGroups < 1)
            {
                throw new ArgumentOutOfRangeException("numberOfGroups", "Value must be greater than zero.");
            }
            if (itemCount < 0)
            {
                throw new ArgumentOutOfRangeException("itemCount", "Value must be greater or equal to zero.");
            }
            
            int remainder;
            var quotient = Math.DivRem(itemCount, numberOfGroups, out remainder);
            var groupSizes = new int[numberOfGroups];

            // try to create uniformly distributed groups
            for (int i = 0; i < numberOfGroups; i++)
            {   
                groupSizes[i] = i < remainder ? quotient + 1 : quotient;
            }

            return groupSizes;
        }

        /// <summary>
        /// Just ensure that we are never going to try and cycle through some for loop, for instance, 0 times.
        /// </summary>
        private void RunPipelineSizeSanityCheck()
        {
            var pipelineOverrideErrorMessage = "The list of pairs was retrieved successfully, but the pipeline size was set to zero, which is invalid. Assuming a pipeline size of one. ";
            // Runs before GetGroupSizes, which throws for fewer than one group; here the stored
            // PipelineSize is reset instead, so the file path continues with one container.
            if (PipelineSize < 1)
            {
                Log(SystemLog.LoggingLevel.Warn, pipelineOverrideErrorMessage);
                PipelineSize = 1;
            }
        }

        /// <summary>
        /// Builds a message describing a failure to deserialize a job file, including all inner exception messages.
        /// </summary>
        /// <param name="jobFileName"></param>
        /// <param name="originalException"></param>
        /// <returns></returns>
        public static string CreateJobXmlDeserializationFailureMessage(string jobFileName, Exception originalException)
        {
            // Every occurrence of XML in the top-level message is replaced with the job file's
            // name without its directory; inner messages are then appended unchanged, each on a
            // new line in brackets. Example: "Error in XML" with one inner "Bad value" becomes
            // "Error in jobs.job" followed by a line "[Bad value]".
            string originalMessage = originalException.Message.Replace("XML", new FileInfo(jobFileName).Name);
            string messageToReturnToCaller = string.Format("{0}", originalMessage);
            Exception innerException = originalException.InnerException;
            while (innerException != null)
            {
                messageToReturnToCaller = string.Format("{0}\n[{1}]", messageToReturnToCaller, innerException.Message);
                innerException = innerException.InnerException;
            }

            return messageToReturnToCaller;
        }

        /// <summary>
        /// Filters the files listed by a file-based extract task against the pairs the job would
        /// import, when the task allows it. A primary file marked as a removal candidate is dropped
        /// unless its source and quantity names are among those pairs; a kept file whose source is
        /// linked is also added again as a clone flagged linked. Unmatched secondary run-log files
        /// are removed from their lists in secondaryFiles. Changes are collected first and applied
        /// after the loops, because a dictionary cannot be modified while it is being enumerated.
        /// </summary>
        private void RemoveUnwantedFileSQPairs(ExtractTask extractTask, IFileSQExtractTask fileSQExtractTask,
                                               IDictionary<FileSQData, object> filesToImport,
                                               Dictionary<int, Dictionary<string, List<FileSQData>>> secondaryFiles)
        {
            if (fileSQExtractTask != null && fileSQExtractTask.IsCallerAllowedToFilterGetFilesResult)
            {
                IDictionary<string, bool> sourceIsLinkedLookupTable = null;
                // loadTask is passed as null to the lookup, so in auto pair discovery no load-side
                // name mappers are applied to the names used for matching.
                var listOfSourcesToImport = GetSourcesToImport(fileSQExtractTask);
                Dictionary<string, Dictionary<string, object>> pairsToImport = GetSourceAndQuantityNamesFromPairsToImport(extractTask, null,
                    listOfSourcesToImport, out sourceIsLinkedLookupTable);

                List<FileSQData> fSQDataFilesToBeRemoved = new List<FileSQData>();
                List<FileSQData> newListsOfPrimaryIsLinkedFileSQDataObjects = new List<FileSQData>();
                foreach (var file in filesToImport.Keys)
                {
                    #region Logic to keep from removing files that should be there or adding files that shouldn't be there

                    // Files the task has not marked as removal candidates are kept without any
                    // lookup.
                    if (!file.IsCandidateForRemovalPriorToExtract)
                    {
                        continue;
                    }

                    var fileFound = false;
                    var fileSQDataSourceName = file.Source.ResourceName;

                    // A match needs both the source name and that source's quantity name; a known
                    // source with a different quantity is still removed.
                    if (pairsToImport.ContainsKey(fileSQDataSourceName))
                    {
                        Dictionary<string, object> quantityDictionary = pairsToImport[fileSQDataSourceName];
                        if (quantityDictionary != null && quantityDictionary.ContainsKey(file.Quantity.ResourceName))
                        {
                            fileFound = true;
                        }
                    }

                    // sourceIsLinkedLookupTable holds entries only for linked sources, so
                    // ContainsKey alone means linked.
                    if (fileFound && sourceIsLinkedLookupTable.ContainsKey(fileSQDataSourceName))
                    {
                        FileSQData newFileSQData = CloneFileSQData(file);
                        newListsOfPrimaryIsLinkedFileSQDataObjects.Add(newFileSQData);
                    }

                    if (!fileFound)
                    {
                        fSQDataFilesToBeRemoved.Add(file);
                    }
                    #endregion
                } //end of foreach (FileSQData file in filesToImport.Keys)


                //If we need to add pairs that reference the same files
                Dictionary<int, Dictionary<string, List<FileSQData>>> secondaryFilesToAdd = new Dictionary<int, Dictionary<string, List<FileSQData>>>();
                Dictionary<int, List<FileSQData>> pairsAlignedWithSecondaryFiles = new Dictionary<int, List<FileSQData>>();

                //if the list of secondary files is not null...
                if (secondaryFiles != null)
                {
                    // Counts the entries of secondaryFiles in enumeration order, advancing once
                    // per entry that is processed; entries with a null value are skipped without
                    // advancing it. The removal pass below uses this counter as a key into
                    // secondaryFiles.
                    int currentFSQOvertimeIndex = 0;
                    foreach (var fileObjectID in secondaryFiles)
                    {
                        var fileObject = fileObjectID.Value;
                        //if fileobject is null or has no values...
                        if ((fileObject == null) || (fileObject.Values == null))
                        {
                            continue;
                        }

                        foreach (var areaLogDictionary in fileObject)
                        {
                            var extractionMapperIdentifier = areaLogDictionary.Key;
                            foreach (FileSQData secondaryFSQ in areaLogDictionary.Value)
                            {
                                #region Logic to keep from removing files that should be there or adding files that shouldn't be there

                                if (secondaryFSQ == null)
                                {
                                    continue;
                                }

                                var fileFound = false;
                                var secondaryFileSQDataSourceName = secondaryFSQ.Source.ResourceName;

                                if (pairsToImport.ContainsKey(secondaryFileSQDataSourceName))
                                {
                                    Dictionary<string, object> quantityDictionary = pairsToImport[secondaryFileSQDataSourceName];
                                    if (quantityDictionary != null && quantityDictionary.ContainsKey(secondaryFSQ.Quantity.ResourceName))
                                    {
                                        fileFound = true;
                                    }
                                }

                                if (fileFound && sourceIsLinkedLookupTable.ContainsKey(secondaryFileSQDataSourceName))
                                {
                                    CloneFSQAndAddToSecondaryGroup(secondaryFSQ, pairsAlignedWithSecondaryFiles, currentFSQOvertimeIndex);
                                }

                                if (!fileFound)
                                {
                                    #region THE BIG ONE ~ IF FILE NOT FOUND GENERATE data for the inner dictionaries - indexed by file sq id ~

                                    // Records the unmatched file under its group index and
                                    // extraction mapper identifier, creating whichever dictionary
                                    // level or list is still missing, so the removal pass can find
                                    // it at the same place in secondaryFiles.
                                    if (!secondaryFilesToAdd.ContainsKey(currentFSQOvertimeIndex))
                                    {
                                        var listOfFileObjects = new List<FileSQData>();
                                        listOfFileObjects.Add(secondaryFSQ);

                                        var extensionMapperIDToListOfFileObjects = new Dictionary<string, List<FileSQData>>();
                                        extensionMapperIDToListOfFileObjects.Add(extractionMapperIdentifier, listOfFileObjects);

                                        secondaryFilesToAdd.Add(currentFSQOvertimeIndex, extensionMapperIDToListOfFileObjects);
                                    }
                                    else if (secondaryFilesToAdd[currentFSQOvertimeIndex] == null)
                                    {
                                        secondaryFilesToAdd[currentFSQOvertimeIndex] = new Dictionary<string, List<FileSQData>>();
                                        var listOfFileObjects = new List<FileSQData>();
                                        listOfFileObjects.Add(secondaryFSQ);
                                        secondaryFilesToAdd[currentFSQOvertimeIndex].Add(extractionMapperIdentifier, listOfFileObjects);
                                    }
                                    else if (!secondaryFilesToAdd[currentFSQOvertimeIndex].ContainsKey(extractionMapperIdentifier))
                                    {
                                        var listOfFileObjects = new List<FileSQData>();
                                        listOfFileObjects.Add(secondaryFSQ);
                                        secondaryFilesToAdd[currentFSQOvertimeIndex].Add(extractionMapperIdentifier, listOfFileObjects);
                                    }
                                    else
                                    {
                                        if (secondaryFilesToAdd[currentFSQOvertimeIndex][extractionMapperIdentifier] == null)
                                        {
                                            secondaryFilesToAdd[currentFSQOvertimeIndex][extractionMapperIdentifier] = new List<FileSQData>();
                                        }
                                        secondaryFilesToAdd[currentFSQOvertimeIndex][extractionMapperIdentifier].Add(secondaryFSQ);
                                    }

                                    #endregion
                                } // end of if (!fileFound) region...

                                #endregion
                            }
                        }

                        ++currentFSQOvertimeIndex;
                    }   //END OF foreach (var secondaryFilesAndIds in secondaryFiles)...
                }



                #region IEC CIS & Tibco ETL Edge Case ~ Remove and add (with cloned instances) things from our source lists...

                //Remove the files not found in the task data for the current RunLog file
                foreach (FileSQData file in fSQDataFilesToBeRemoved)
                {
                    // Removals and additions happen only now, after enumeration of filesToImport
                    // has ended.
                    filesToImport.Remove(file);
                }

                // Add any pairs that need to be duplicated based, with cloned FSQData objects
                foreach (var newFileSQData in newListsOfPrimaryIsLinkedFileSQDataObjects)
                {
                    // Clones are added as new keys, so both the linked copy and the kept original
                    // reach the extract task.
                    filesToImport.Add(newFileSQData, null);
                }

                //Remove the previously added secondary files
                if (secondaryFiles != null)
                {
                    foreach (var kVPFilesToAdd in secondaryFilesToAdd)
                    {
                        // Only groups and mapper identifiers that still exist with non-null values
                        // in secondaryFiles are touched; anything else is skipped silently.
                        if ((!secondaryFiles.ContainsKey(kVPFilesToAdd.Key)) ||
                            (kVPFilesToAdd.Value == null) ||
                            (kVPFilesToAdd.Value.Values == null))
                        {
                            continue;
                        }

                        foreach (var kVPAreaLogDictionaryFileSQDataAdd in kVPFilesToAdd.Value)
                        {
                            if (kVPAreaLogDictionaryFileSQDataAdd.Value == null)
                            {
                                continue;
                            }

                            foreach (var fileSQDataAdd in kVPAreaLogDictionaryFileSQDataAdd.Value)
                            {
                                if (fileSQDataAdd == null ||
                                    (secondaryFiles[kVPFilesToAdd.Key] == null) ||
                                    (!secondaryFiles[kVPFilesToAdd.Key].ContainsKey(kVPAreaLogDictionaryFileSQDataAdd.Key)) ||
                                    (secondaryFiles[kVPFilesToAdd.Key][kVPAreaLogDictionaryFileSQDataAdd.Key] == null))
                                {
                                    continue;
                                }

                                // List.Remove drops the first element equal to the recorded file,
                                // and the recorded object came from this same list.
                                secondaryFiles[kVPFilesToAdd.Key][kVPAreaLogDictionaryFileSQDataAdd.Key].Remove(fileSQDataAdd);
                            }
                        }
                    }
                }

                #endregion
            }
        }

        #region Secondary filesToAdd cloning methods

        /// <summary>
        /// Stores a linked clone under the given group index, creating the list when the index is
        /// new.
        /// </summary>
        private void CloneFSQAndAddToSecondaryGroup(FileSQData secondaryFSQ,
                                                    Dictionary<int, List<FileSQData>> secondaryFilePairsToDuplicate,
                                                    int secondaryGroupIndex)
        {
            FileSQData newFileSQData = CloneFileSQData(secondaryFSQ); // clone the entire object - just in case

            if (secondaryFilePairsToDuplicate.ContainsKey(secondaryGroupIndex))
            {
                if (secondaryFilePairsToDuplicate[secondaryGroupIndex] == null)
                {
                    secondaryFilePairsToDuplicate[secondaryGroupIndex] = new List<FileSQData>();
                }
                else
                {
                    secondaryFilePairsToDuplicate[secondaryGroupIndex].Add(newFileSQData);
                }
            }
            else
            {
                secondaryFilePairsToDuplicate.Add(secondaryGroupIndex, new List<FileSQData>(new FileSQData[] { newFileSQData }));
            }
        }

        /// <summary>
        /// Clone(true) is used for both primary and secondary files, and the clone's Source is then
        /// flagged as linked.
        /// </summary>
        private FileSQData CloneFileSQData(FileSQData file)
        {
            FileSQData newFileSQData = file.Clone(true);
            newFileSQData.Source.SetIsLinkedFlag(true);
            return newFileSQData;
        }

        #endregion

        /// <summary>
        /// Builds a lookup from source name to the set of its quantity names, using the pairs from
        /// a single GetPairsToImport call. Sources flagged linked in their metadata are listed in
        /// sourceIsLinkedLookupTable with the value true. Pairs with a null source or quantity are
        /// ignored.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> GetSourceAndQuantityNamesFromPairsToImport(
                                                                    ExtractTask extractTask, LoadTask loadTask,
                                                                    List<DataResource> sourcesToImport, out IDictionary<string, bool> sourceIsLinkedLookupTable)
        {
            Dictionary<string, Dictionary<string, object>> uniquePairedNames = new Dictionary<string, Dictionary<string, object>>();
            sourceIsLinkedLookupTable = new Dictionary<string, bool>();

            // Ensuring that we make the decision on all files at once.
            List<SQData> pairsToImport = GetPairsToImport(extractTask, loadTask, sourcesToImport);

            foreach (SQData sqData in pairsToImport)
            {
                if (sqData != null && sqData.Source != null && sqData.Quantity != null)
                {
                    string resourceName = sqData.Source.ResourceName;
                    string resourceQuantityName = sqData.Quantity.ResourceName;

                    // The IsLinked metadata value is unboxed as bool, so a value of another type
                    // throws InvalidCastException.
                    var sourceIsLinked = (sqData.Source.ResourceMetaDataDictionary != null &&
                                             sqData.Source.ResourceMetaDataDictionary.ContainsKey("IsLinked") &&
                                              ((bool)sqData.Source.ResourceMetaDataDictionary["IsLinked"]) == true);

                    if (sourceIsLinked && !sourceIsLinkedLookupTable.ContainsKey(resourceName))
                    {
                        sourceIsLinkedLookupTable[resourceName] = sourceIsLinked;
                    }

                    // The inner dictionary serves as a set; a repeated quantity name is recorded
                    // once.
                    if (uniquePairedNames.ContainsKey(resourceName))
                    {
                        Dictionary<string, object> quantityDictionary = uniquePairedNames[resourceName];
                        if (quantityDictionary != null && !quantityDictionary.ContainsKey(resourceQuantityName))
                        {
                            quantityDictionary.Add(resourceQuantityName, null);
                        }
                    }
                    else
                    {
                        Dictionary<string, object> quantityDictionary = new Dictionary<string, object>();
                        quantityDictionary.Add(resourceQuantityName, null);
                        uniquePairedNames.Add(resourceName, quantityDictionary);
                    }
                }
            }

            return uniquePairedNames;
        }


        /// <summary>
        /// Runs the post-processing routine of the extract task on the processed files, if the task supports it.
        /// </summary>
        /// <param name="extractTask"></param>
        /// <param name="originalDataContainerPassedToExtractTask"></param>
        /// <param name="invalidFiles"></param>
        /// <param name="unsupportedFiles"></param>
        /// <param name="runtimeException"></param>
        /// <returns>true if the routine was successful or not enabled, false if the routine failed or threw an exception</returns>
        /// level 91.1011
        private bool RunPostProcessingRoutine(ExtractTask extractTask, TaskData originalDataContainerPassedToExtractTask,
                                              IDictionary<FileInfo, object> invalidFiles, IDictionary<FileInfo, object> unsupportedFiles, Exception runtimeException)
        {
            // Returns true when the extract task does not clean up processed files, when it
            // declines post-processing after a fatal error, or when the routine succeeds; false
            // when DoPostProcessing reports failure or anything here throws, with the error logged
            // in both cases.
            bool successFlag = true;
            try
            {
                var fileCleanupTask = extractTask as IProcessedFileCleanupTask;

                if (fileCleanupTask != null)
                {
                    if (runtimeException != null)
                    {
                        if (!fileCleanupTask.IsPostProcessingEnabledOnFatalError(runtimeException))
                        {
                            return true; // Exit!  We don't want to run the post processing due to the fatal error.
                        }
                    }

                    // These start empty so that, without candidate lists, the count check below
                    // finds nothing and DoPostProcessing is skipped.
                    var successfullyProcessedFiles = new Dictionary<FileInfo, object>();
                    var unsuccessfullyProcessedFiles = new Dictionary<FileInfo, object>();
                    var partiallySuccessfulFiles = new List<FileInfo>();
                    var duplicateFiles = new List<FileInfo>();

                    // level91.1012
                    var listOfFSQLists = GetFilesToProcess(fileCleanupTask, originalDataContainerPassedToExtractTask);
                    // The invalid and unsupported dictionaries are passed as new lists of their
                    // keys.
                    if (listOfFSQLists != null)
                    {
                        //Do pre check on lists to guarantee actual processed state (formerly known as SDKRecoveryMode)
                        BuildPostProcessingFileLists(listOfFSQLists,
                                                     new List<FileInfo>(invalidFiles.Keys),
                                                     new List<FileInfo>(unsupportedFiles.Keys),
                                                     out successfullyProcessedFiles,
                                                     out unsuccessfullyProcessedFiles,
                                                     out partiallySuccessfulFiles,
                                                     out duplicateFiles,
                                                     fileCleanupTask.EnablePreCheckForPartiallySuccessfulFiles,
                                                     fileCleanupTask.TreatmentOfPartiallySuccessfulFiles);
                    }


                    // Call the post processing routine if there is going to be something to process (failed, success or partial lists not empty):
                    if ((successfullyProcessedFiles.Count > 0 || unsuccessfullyProcessedFiles.Count > 0 || partiallySuccessfulFiles.Count > 0))
                    {
                        string errorMessage;
                        // Duplicates alone do not trigger this call; they are passed along only
                        // when at least one of the other three lists has entries.
                        if (!fileCleanupTask.DoPostProcessing(successfullyProcessedFiles, unsuccessfullyProcessedFiles,
                                                              partiallySuccessfulFiles, duplicateFiles, out errorMessage))
                        {
                            LogErrorForUnsuccesfulPostProcessingRoutine(errorMessage);
                            successFlag = false;
                        }
                    }

                    // Do not do success checking on this.
                    fileCleanupTask.DoAdditionalPostProcessing();
                }
            }
            catch (Exception e)
            {
                // The result of DoAdditionalPostProcessing is ignored, but an exception from it or
                // from any step above lands here and marks the routine failed.
                LogErrorForUnsuccesfulPostProcessingRoutine(e.Message);
                successFlag = false;
            }

            return successFlag;
        }


        /// <summary>
        /// Combines the default list from the original container, when the task asks for it, with
        /// the task's own override lists, skipping null ones; the result is never null and may be
        /// empty.
        /// </summary>
        private static List<List<FileSQData>> GetFilesToProcess(IProcessedFileCleanupTask fileCleanupTask, TaskData originalDataContainerPassedToExtractTask)
        {          
            List<List<FileSQData>> postProcessingCandidateLists = new List<List<FileSQData>>();
            if (fileCleanupTask.ProcessTheDefaultFileList)
            {
                AddDefaultFilesToList(originalDataContainerPassedToExtractTask, postProcessingCandidateLists);
            }
            if (fileCleanupTask.ProcessTheOverridenFileLists && fileCleanupTask.OverrideListsForPostProcessing != null)
            {
                foreach (var list in fileCleanupTask.OverrideListsForPostProcessing)
                {
                    if (list != null)
                    {
                        postProcessingCandidateLists.Add(list);
                    }
                }
            }
            return postProcessingCandidateLists;
        }

        /// <summary>
        /// Adds the primary FileSQData list of the container, then each pair's list of linked
        /// FileSQData objects as a separate list, so linked files are judged alongside the
        /// primaries. Containers other than FileSQTaskData add nothing.
        /// </summary>
        private static void AddDefaultFilesToList(TaskData originalDataContainerPassedToExtractTask, List<List<FileSQData>> list)
        {
            if (originalDataContainerPassedToExtractTask != null && originalDataContainerPassedToExtractTask.Pairs != null)
            {
                var taskDataSQFile = originalDataContainerPassedToExtractTask as FileSQTaskData;
                if (taskDataSQFile != null && taskDataSQFile.Pairs != null)
                {
                    list.Add(taskDataSQFile.Pairs);
                    foreach (var sQData in taskDataSQFile.Pairs)
                    {
                        if (sQData != null && sQData.LinkedFileSQDataObjects != null)
                        {
                            list.Add(sQData.LinkedFileSQDataObjects);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts every FileSQData in the candidate lists into outcome lists by file path. Several
        /// items can refer to one file, so names are tracked in separate collections to count each
        /// file once per list; the FileInfo keys are new objects and would not deduplicate by path.
        /// A file with any item not marked as a post-processing candidate is left out of every
        /// list. Invalid and unsupported files are finally added as failures.
        /// </summary>
        protected void BuildPostProcessingFileLists(List<List<FileSQData>> postProcessingCandidateLists, List<FileInfo> invalidFiles, List<FileInfo> unsupportedFiles,
            out Dictionary<FileInfo, object> successfullyProcessedFiles, out Dictionary<FileInfo, object> unsuccessfullyProcessedFiles,
            out List<FileInfo> partiallySuccessfulProcessedFiles, out List<FileInfo> duplicateFileList,
            bool enablePreCheckForPartiallySuccessfulFiles, PostProcessingFileTreatment treatmentOfPartiallySuccessfulFiles)
        {
            var fullySuccessfulFileNames = new Dictionary<string, object>();
            var failedFileNames = new List<string>();
            var partiallySuccessfulFileNames = new List<string>();
            var duplicateFileNames = new List<string>();

            var successfullyProcessedCandidateFileStatuses = new Dictionary<string, List<DataExtractionStatus>>();

            successfullyProcessedFiles = new Dictionary<FileInfo, object>();
            unsuccessfullyProcessedFiles = new Dictionary<FileInfo, object>();
            partiallySuccessfulProcessedFiles = new List<FileInfo>();
            duplicateFileList = new List<FileInfo>();

            if (postProcessingCandidateLists != null)
            {
                // Names of files held back from post-processing in this run; both passes below
                // skip them.
                Dictionary<string, int> fileNamesIndicatedVeryLast = new Dictionary<string, int>();
                //Collect the files that are not candidates for post processing
                foreach (var list in postProcessingCandidateLists)
                {
                    if (list == null) { continue; }
                    foreach (var item in list)
                    {
                        if (item == null || item.File == null) { continue; }

                        var fileName = item.File.FullName;
                        if (!item.IsCandidateForPostProcessing)
                        {
                            if (!fileNamesIndicatedVeryLast.ContainsKey(fileName))
                            {
                                fileNamesIndicatedVeryLast.Add(fileName, 0);
                            }
                        }
                    }
                }

                // The pre-check records the distinct statuses seen per file before any file is
                // sorted; a file reaching two distinct statuses is marked partially successful.
                // Example: items Successful and Unsuccessful for a.dat give two statuses, so a.dat
                // is handled by treatmentOfPartiallySuccessfulFiles.
                if (enablePreCheckForPartiallySuccessfulFiles) // "Pre-Check" - pseudo (formerly SDKRecoveryMode)
                {
                    foreach (var list in postProcessingCandidateLists)
                    {
                        if (list == null) { continue; }

                        foreach (var item in list)
                        {
                            if (item == null || item.File == null) { continue; }

                            var fileName = item.File.FullName;
                            if (fileNamesIndicatedVeryLast.ContainsKey(fileName))
                            {
                                partiallySuccessfulFileNames.Remove(fileName);
                                successfullyProcessedCandidateFileStatuses.Remove(fileName);
                            }
                            else if (successfullyProcessedCandidateFileStatuses.ContainsKey(fileName))
                            {
                                // Only need to add the status if it is unique.
                                if (!successfullyProcessedCandidateFileStatuses[fileName].Contains(item.DataExtractionStatus))
                                {
                                    successfullyProcessedCandidateFileStatuses[fileName].Add(item.DataExtractionStatus);
                                }

                                // A file with two distinct statuses is a candidate for partial success.
                                if ((successfullyProcessedCandidateFileStatuses[fileName].Count == 2) &&
                                    (!partiallySuccessfulFileNames.Contains(fileName)))
                                {
                                    // A third distinct status does not add the file again, since
                                    // the name is already listed.
                                    partiallySuccessfulFileNames.Add(fileName);
                                }
                            }
                            else
                            {
                                List<DataExtractionStatus> listOfFileStatuses = new List<DataExtractionStatus>();
                                listOfFileStatuses.Add(item.DataExtractionStatus);
                                successfullyProcessedCandidateFileStatuses.Add(fileName, listOfFileStatuses);
                            }
                        }
                    }
                }


                // Main pass in list order; without the pre-check, partial success is detected from
                // the order in which items arrive.
                foreach (var list in postProcessingCandidateLists)
                {
                    if (list == null) { continue; }

                    foreach (var item in list)
                    {
                        if (item == null || item.File == null) { continue; }

                        var fileName = item.File.FullName;
                        if (fileNamesIndicatedVeryLast.ContainsKey(fileName))
                        {
                            continue;
                        }

                        //check for partially successful files
                        if (partiallySuccessfulFileNames.Contains(fileName))
                        {
                            // break leaves only the switch, so for every treatment except
                            // TreatAsPartiallySuccessful the item also goes through the per-status
                            // rules below. For TreatAsSuccessful and TreatAsUnsuccessful those
                            // rules add nothing more, except that a Duplicate item also lists the
                            // file as duplicate; for TreatAsDuplicate the file also lands in the
                            // successful or failed list according to its first Successful or
                            // Unsuccessful item.
                            switch (treatmentOfPartiallySuccessfulFiles)
                            {
                                case PostProcessingFileTreatment.TreatAsSuccessful:
                                    if (!fullySuccessfulFileNames.ContainsKey(fileName))
                                    {
                                        fullySuccessfulFileNames.Add(fileName, null);
                                        successfullyProcessedFiles.Add(new FileInfo(fileName), null);
                                    }
                                    break;
                                case PostProcessingFileTreatment.TreatAsUnsuccessful:
                                    if (!failedFileNames.Contains(fileName))
                                    {
                                        failedFileNames.Add(fileName);
                                        unsuccessfullyProcessedFiles.Add(new FileInfo(fileName), null);
                                    }
                                    break;
                                case PostProcessingFileTreatment.TreatAsPartiallySuccessful:
                                    partiallySuccessfulProcessedFiles.Add(new FileInfo(fileName));
                                    // continue skips the per-status rules, and an entry is added
                                    // per item, so a file with three items in the lists appears
                                    // three times in partiallySuccessfulProcessedFiles.
                                    continue;
                                case PostProcessingFileTreatment.TreatAsDuplicate:
                                    if (!duplicateFileNames.Contains(fileName))
                                    {
                                        duplicateFileNames.Add(fileName);
                                        duplicateFileList.Add(new FileInfo(fileName));
                                    }
                                    break;
                                default:
                                    // Should never be hit.
                                    throw new ArgumentOutOfRangeException("treatmentOfPartiallySuccessfulFiles");
                            }
                        }


                        // Without a pre-check, the outcome depends on item order. Example: for
                        // a.dat, Successful then Unsuccessful puts it in the successful list and
                        // then the partial list; Unsuccessful then Successful puts it in the
                        // failed list and then the partial list. In both cases it stays in the
                        // first list as well.
                        if (item.DataExtractionStatus == DataExtractionStatus.Successful)
                        {
                            if (!fullySuccessfulFileNames.ContainsKey(fileName))
                            {
                                if (failedFileNames.Contains(fileName))      // mixed file data some successful some and fails (failedFileNames (list), fullySuccessfulFileNames (dictionary))
                                {
                                    if (!partiallySuccessfulFileNames.Contains(fileName))
                                    {
                                        partiallySuccessfulFileNames.Add(fileName);
                                        partiallySuccessfulProcessedFiles.Add(new FileInfo(fileName));
                                    }
                                }
                                else
                                {
                                    fullySuccessfulFileNames.Add(fileName, null);   // Fill dictionary
                                    successfullyProcessedFiles.Add(new FileInfo(fileName), null);
                                }
                            }
                        }
                        else if (item.DataExtractionStatus == DataExtractionStatus.Unsuccessful)
                        {
                            if (!failedFileNames.Contains(fileName))  // mixed file data some successful some and fails
                            {
                                //add to file partial list if file has both success and failure
                                if (fullySuccessfulFileNames.ContainsKey(fileName))
                                {
                                    if (!partiallySuccessfulFileNames.Contains(fileName))
                                    {
                                        partiallySuccessfulFileNames.Add(fileName);
                                        partiallySuccessfulProcessedFiles.Add(new FileInfo(fileName));
                                    }
                                }
                                else
                                {
                                    failedFileNames.Add(fileName);
                                    unsuccessfullyProcessedFiles.Add(new FileInfo(fileName), null);
                                }
                            }
                        }
                        else if (item.DataExtractionStatus == DataExtractionStatus.Duplicate)
                        {
                            if (!duplicateFileNames.Contains(fileName))
                            {
                                duplicateFileNames.Add(fileName);
                                duplicateFileList.Add(new FileInfo(fileName));
                            }
                        }

                    }//end of  foreach (var item in list)...
                }//end of foreach (List<FileSQData> list in postProcessingCandidateLists)...

                //Add the invalid files to the unsuccessfullyProcessedFiles - low priority (just in case)
                try
                {
                    // Invalid and unsupported files join the failed list unless a file of that
                    // name is already there; a file already in the successful list can still be
                    // added as failed.
                    AddFilesToCollection(failedFileNames, unsuccessfullyProcessedFiles, invalidFiles);
                    AddFilesToCollection(failedFileNames, unsuccessfullyProcessedFiles, unsupportedFiles);
                }
                catch (Exception e)
                {
                    // A failure here is logged as a warning and leaves the lists built so far in
                    // place.
                    Log(SystemLog.LoggingLevel.Warn, loc_ExceptionMsgFormat_LowPriorityInvalidFiles, e);
                }
            } //end of if (postProcessingCandidateLists != null)
        }//endof private void BuildPostProcessingFileLists(...)...

        /// <summary>
        /// Used to add low priority files (invalid and unsupported) to the lists of successful/unsuccessful at the very end.
        /// </summary>
        /// <param name="unsuccessfullyProcessedFileNames"></param>
        /// <param name="unsuccessfullyProcessedFiles"></param>
        /// <param name="filesToAdd"></param>
        private static void AddFilesToCollection(List<string> unsuccessfullyProcessedFileNames, Dictionary<FileInfo, object> unsuccessfullyProcessedFiles, List<FileInfo> filesToAdd)
        {
            // The name list prevents adding one path twice and is updated along with the
            // dictionary, so the second call sees the names added by the first; a null list of
            // files adds nothing.
            if (filesToAdd != null)
            {
                foreach (FileInfo file in filesToAdd)
                {
                    string fileName = file.FullName;
                    if (!unsuccessfullyProcessedFileNames.Contains(fileName))
                    {
                        unsuccessfullyProcessedFileNames.Add(fileName);
                        unsuccessfullyProcessedFiles.Add(new FileInfo(fileName), null);
                    }
                }
            }
        }

        /// <summary>
        /// Used as appropriate to relay that a post processing routine was not successful.
        /// </summary>
        /// <param name="errorMessage"></param>
        private void LogErrorForUnsuccesfulPostProcessingRoutine(string errorMessage)
        {
            // Example: an error message "disk full" produces the constant followed by " [ disk
            // full ]."; a null or empty message logs the constant alone.
            var postProcessingFailedMessageToLog = (!string.IsNullOrEmpty(errorMessage)) ?
                String.Format("{0}{1}{2}{3}", loc_ExceptionMsg_PostProcessingRoutineFailed, " [ ", errorMessage, " ].") :
                loc_ExceptionMsg_PostProcessingRoutineFailed;

            Log(SystemLog.LoggingLevel.Error, postProcessingFailedMessageToLog);
        }

        private void DoPairLogging(ExtractTask extractTask, bool isTraceLogEnabled)
        {
            //If pair group feature is enabled and DEBUG is enabled, log out each item in
            //the InQueue before they are 'pipelized'.
            var loggingPreconditionsMet = isTraceLogEnabled && IsProcessPairGroupsAcrossMultipleJobRunsFeatureEnabled && extractTask != null && extractTask.InQueue != null;
            // Logs only with debug logging on, the multi-run pair group feature enabled and an
            // input queue present; Execute calls this after the queues are filled and before the
            // threads start.
            if (!loggingPreconditionsMet)
            {
                return;
            }

            // Only PairGroupTaskData containers are described; other TaskData kinds and null
            // entries in the array are skipped.
            var arrayOfTaskDataContainers = extractTask.InQueue.ConvertToArray();
            if (arrayOfTaskDataContainers == null)
            {
                return;
            }

            var listOfPairStrings = new List<string>();
            foreach (var taskDataContainerAsObject in arrayOfTaskDataContainers)
            {
                if (taskDataContainerAsObject == null)
                {
                    continue;
                }

                var taskDataContainer = taskDataContainerAsObject as PairGroupTaskData;
                if (taskDataContainer == null)
                {
                    continue;
                }

                listOfPairStrings.Add(PairLoggingHelper.ConvertToString(taskDataContainer));
            }

            if (listOfPairStrings != null && listOfPairStrings.Count > 0)
            {
                // All containers go into one debug entry, separated by " === ".
                var pairDebugMessage = "Queue Items: " + string.Join(" === ", listOfPairStrings);
                Log(SystemLog.LoggingLevel.Debug, pairDebugMessage);
            }
        }

        protected bool CheckForSourceMapperExtractTask(ExtractTask extractTask, List<SQData> pairsToImport)
        {
            // Returns true as soon as source mapping is enabled on the task, even for an empty
            // list, which tells GetPairsToImport that mapping was applied; false for a null list
            // or a task without the capability. Each non-null source is renamed to the end name
            // the task returns for its resource name.
            var mappingWasApplied = false;
            if (pairsToImport != null)
            {
                var sourceMapperExtractTask = extractTask as ISourceMapperExtractTask;
                if (sourceMapperExtractTask != null && sourceMapperExtractTask.IsTaskSourceMappingEnabled)
                {
                    mappingWasApplied = true;
                    foreach (SQData sqPair in pairsToImport)
                    {
                        if (sqPair != null && sqPair.Source != null)
                        {
                            string sourceEndName = sourceMapperExtractTask.GetEndSourceName(sqPair.Source.ResourceName);
                            sqPair.Source.MapToNewResourceName(sourceEndName);
                        }
                    }
                }
            }
            return mappingWasApplied;
        }

        protected bool CheckForSourceAndQuantityMapperExtractTask(ExtractTask extractTask, List<SQData> pairsToImport)
        {
            // Returns true whenever the task's source-and-quantity mapping is enabled, which makes
            // GetPairsToImport skip source-only mapping. Sources and quantities are renamed
            // independently, each only when the task reports a successful mapping; the scaling
            // factor the task returns is discarded here, unlike in GetQuantityEndName.
            var mappingWasApplied = false;
            if (pairsToImport != null)
            {
                var sourceAndQuantityMapperExtractTask = extractTask as ISourceAndQuantityMapperExtractTask;
                if (sourceAndQuantityMapperExtractTask != null && sourceAndQuantityMapperExtractTask.IsTaskSourceAndQuantityMappingEnabled)
                {
                    mappingWasApplied = true;
                    foreach (SQData sqPair in pairsToImport)
                    {
                        if (sqPair == null)
                        {
                            continue;
                        }

                        bool sourceWasMapped = false;
                        string quantityEndName = string.Empty;
                        bool quantityWasMapped = false;
                        string sourceEndName = string.Empty;

                        if (sqPair.Source != null)
                        {
                            sourceWasMapped = sourceAndQuantityMapperExtractTask.GetEndSourceName(sqPair.Source, out sourceEndName);
                        }

                        if (sqPair.Quantity != null)
                        {
                            double? scalingFactor;
                            quantityWasMapped = sourceAndQuantityMapperExtractTask.GetEndQuantityName(sqPair.Quantity, out quantityEndName, out scalingFactor);
                        }

                        if (sourceWasMapped)
                        {
                            sqPair.Source.MapToNewResourceName(sourceEndName);
                        }

                        if (quantityWasMapped)
                        {
                            sqPair.Quantity.MapToNewResourceName(quantityEndName);
                        }
                    }
                }
            }
            return mappingWasApplied;
        }

        #region Static Methods

        /// <summary>
        /// Returns false with a message for a blank name, a name containing a character the
        /// platform rejects in file names, or a name containing any entry of
        /// StringResources.CL_SWITCHS; on success the message is the fixed valid text. A null name
        /// throws.
        /// </summary>
        public static bool ValidateJobName(string name, out string message)
        {
            message = "Job name is valid!";

            // Trim makes a name of only whitespace count as empty.
            if (name.Trim().Length <= 0)
            {
                message = "Job Name cannot be empty.";
                return false;
            }

            var invalidNameCharacters = Path.GetInvalidFileNameChars();
            var indexOfFirstSystemRecognizedInvalidCharacter = name.IndexOfAny(invalidNameCharacters);
            if (indexOfFirstSystemRecognizedInvalidCharacter >= 0)
            {
                // The message lists a fixed set of characters, while the check uses the platform's
                // full invalid file name set, which also includes control characters.
                message = string.Format("Job name cannot include the following characters \"<>|:*?\\/");
                return false;
            }

            foreach (string jobSwitch in StringResources.CL_SWITCHS)
            {
                // The name is lowercased but each entry is compared as stored, so only lowercase
                // entries can match; a match anywhere in the name, not only as a whole word,
                // rejects it.
                if (name.ToLower().Contains(jobSwitch))
                {
                    message = string.Format("Job name cannot contain {0}.", jobSwitch);
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Guards the lazy creation of the shared serializer used by LoadJob and SaveJob, so
        /// concurrent first calls build only one instance.
        /// </summary>
        private static readonly object s_XmlSerializerLock = new object();
        private static XmlSerializer s_XmlSerializer;

        // LOAD A JOB
        public static Job LoadJob(string filename)
        {
            // A missing file is reported without trying the backup; only deserialization failures
            // fall back to it.
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("The job file was not found or permission was denied.", filename);
            }

            Job job = null;
            try
            {
                // Job files are read with Encoding.Unicode, matching the writer in SaveJob.
                using (TextReader reader = new StreamReader(filename, Encoding.Unicode))
                {
                    var xmlSerializer = GetXmlSerializer();
                    job = (Job)xmlSerializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException e)
            {
                // #REQUIREMENT levelID=15.1006 REQ_ID=3.110 DOORS_ID=516971 PROJECT=FWEA COMPONENT=ETL COMPONENT_TYPE=External_Interface
                // Automated fail over from the current job file to the backup job file.

                try
                {
                    // XmlSerializer reports malformed or unreadable XML as
                    // InvalidOperationException, so only that type reaches this fallback; other
                    // exceptions, such as I/O errors, go to the caller unchanged.
                    var warningMessage = (string.Format("Failed to load the job file ({0}); attempting to use the backup job file (if it exists).", filename));
                    SystemLog.Log(SystemLog.LoggingLevel.Warn, warningMessage);

                    // If no backup exists, job stays null and the exception below is thrown.
                    string backupFilename = GetJobBackupFilename(filename);
                    if (File.Exists(backupFilename))
                    {
                        using (TextReader reader = new StreamReader(backupFilename, Encoding.Unicode))
                        {
                            var xmlSerializer = GetXmlSerializer();
                            job = (Job)xmlSerializer.Deserialize(reader);
                        }

                        // File is good, let's rename the currently in existence job file name so it can be saved off to the side for analysis/re-migration.
                        var corruptJobFilename = GetJobCorruptFilename(filename);
                        // The corrupt file is moved aside only after the backup deserialized, so a
                        // bad backup leaves both files where they were.
                        File.Move(filename, corruptJobFilename);

                        // rename the well formed backup to be the new job file reference
                        try
                        {
                            // Moving the backup into place consumes the backup copy; if this move
                            // fails, the corrupt file is moved back so the job file path is not
                            // left empty, and the job read from the backup is still returned.
                            File.Move(backupFilename, filename);
                        }
                        catch (Exception)
                        {
                            File.Move(corruptJobFilename, filename);
                        }


                        var infoMessage = (string.Format("The backup job file was successfully loaded and will be used. The corrupt file has been moved to {0}.", corruptJobFilename));
                        SystemLog.Log(SystemLog.LoggingLevel.Info, infoMessage);
                    }
                }
                catch (Exception)
                {
                    // Any failure during the fallback, including a failed move after the backup
                    // loaded, discards the loaded job so the caller gets the exception below.
                    job = null;
                }

                // The inner exception carries the message of the original deserialization error,
                // with its inner messages, not of any fallback error.
                if (job == null)
                {
                    throw new ApplicationException("The job file (and the backup file, if it exists) could not be loaded.",
                                                   new ApplicationException(Job.CreateJobXmlDeserializationFailureMessage(filename, e)));
                }
            }

            return job;
        }

        private static XmlSerializer GetXmlSerializer()
        {
            lock (s_XmlSerializerLock)
            {
                // Built once per process: plugins are scanned from the application base directory
                // only on the first call, so types added later are unknown to the serializer.
                // Constructing an XmlSerializer with extra types is expensive, and this cache does
                // it once.
                if (s_XmlSerializer == null)
                {
                    var typeProvider = new PluginManager(typeof(Plugin));
                    typeProvider.Load(AppDomain.CurrentDomain.BaseDirectory);

                    var extraTypes = new List<Type>();
                    extraTypes.AddRange(typeProvider.GetTypes());
                    // Registering the plugin types lets XmlSerializer read and write derived types
                    // that appear in the job, such as concrete tasks, as long as they are among
                    // these types.
                    s_XmlSerializer = new XmlSerializer(typeof(Job), extraTypes.ToArray());
                }
                
                return s_XmlSerializer;
            }
        }

        // #REQUIREMENT levelID=15.1001 REQ_ID=3.3 DOORS_ID=277894 PROJECT=FWEA COMPONENT=ETL COMPONENT_TYPE=External_Interface
        public static void SaveJob(string filename, Job job)
        {
            // Example: for jobs.job the new content goes to jobs.job.tmp, the previous jobs.job
            // becomes jobs.job.backup, and the temp file is then renamed to jobs.job. Only one
            // earlier version is kept.
            var jobTempFileName = filename + c_TempFileExtension;
            var jobBackupFileName = filename + c_BackupExtention;

            var xmlSerializer = GetXmlSerializer();
            // If serialization throws, the exception leaves before the rename steps, so the
            // existing job and backup files are untouched.
            var jobFileStream = new FileStream(jobTempFileName, FileMode.Create);
            TextWriter sw = new StreamWriter(jobFileStream, Encoding.Unicode);
            xmlSerializer.Serialize(sw, job);
            sw.Close();

            try
            {
                // delete the old backup first.
                if (File.Exists(jobBackupFileName))
                {
                    // File.Move does not overwrite an existing target, so the old backup is
                    // deleted first.
                    File.Delete(jobBackupFileName);
                }

                // Now, backup the current file since it will be decommissioned.
                if (File.Exists(filename))
                {
                    // If the final rename fails after this move, the finally block deletes the new
                    // temp file, the previous content survives only as the backup, and LoadJob
                    // then reports the job file as missing.
                    File.Move(filename, jobBackupFileName);
                }

                // Rename the newly saved .tmp file to be the .job file
                File.Move(jobTempFileName, filename);
            }
            finally
            {
                // Make sure the temp file does not remain.
                File.Delete(jobTempFileName);
            }
        }

        // #REQUIREMENT levelID=15.1002 REQ_ID=3.5 DOORS_ID=277897 PROJECT=FWEA COMPONENT=ETL COMPONENT_TYPE=External_Interface
        public static void DeleteJob(string filename)
        {
            // File.Delete does not throw for a missing file, so a job without a backup is still
            // deleted.
            File.Delete(filename + c_BackupExtention);
            File.Delete(filename);
        }

        public static string GetJobTempFilename(string filename)
        {
            // Same name SaveJob writes to before renaming.
            return filename + c_TempFileExtension;
        }

        public static string GetJobBackupFilename(string filename)
        {
            return filename + c_BackupExtention;
        }

        public static string GetJobCorruptFilename(string filename)
        {
            // The name follows the pattern filename.yyyy-MM-dd-HH-mm-ss.Corrupt, using local time
            // to the second.
            var corruptJobFileName = string.Format("{0}.{1}.Corrupt", filename, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            if (File.Exists(corruptJobFileName))
            {
                // If a file with that name exists, waits one second and builds the name again,
                // repeating until it finds an unused name.
                Thread.Sleep(1000);
                corruptJobFileName = GetJobCorruptFilename(filename);
            }

            return corruptJobFileName;
        }
        #endregion //Static Methods
    }
}
