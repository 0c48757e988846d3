/*
 * Reads the command-line switches and then prints usage, registers or removes a per-job Windows
 * service through sc.exe, runs a job once, or runs it over and over as a service. Main checks the
 * switches and takes out the job name, and every action except help is tied to that name. RunJob
 * loads the job file, adds console output to the job's log repository, executes the job and saves
 * the file only on success. ETLEngineService calls RunJob in a loop, gated by two events: _running
 * blocks the loop while paused and _stop ends it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using JaldeMex.ETL.Core;
using JaldeMex.ETL.Core.JobManagement;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace JaldeMex.ETLEngine
{
    /// <summary>
    /// The ETL engine: runs one job from the command line, or as the job's Windows service.
    /// </summary>
    public class ETLEngineApp
    {
        public static int Main(string[] args)
        {
            // Any argument starting with "-" that is not in CL_SWITCHS (compared lowercased) is
            // rejected before help is checked, so a job name starting with "-" also counts as an
            // unknown switch.
            string unknown = args.FirstOrDefault(a => a.StartsWith("-") && !StringResources.CL_SWITCHS.Contains(a.ToLowerInvariant()));
            if (unknown != null)
            {
                return Usage("Unknown switch: " + unknown);
            }

            bool Has(string s) => args.Any(a => string.Equals(a, s, StringComparison.OrdinalIgnoreCase));
            int jobIndex = Array.FindIndex(args, a => string.Equals(a, StringResources.CL_SWITCH_JOBNAME, StringComparison.OrdinalIgnoreCase));
            // The job name is the argument right after the job-name switch, e.g. [switch,
            // "Nightly"] gives index 0 and the name "Nightly"; it is null when the switch is
            // missing, is the last argument, or is followed by another switch.
            string jobName = (jobIndex >= 0 && jobIndex + 1 < args.Length && !args[jobIndex + 1].StartsWith("-")) ? args[jobIndex + 1] : null;

            // Help is handled before the job-name check, so help needs no job name.
            if (args.Length == 0 || Has(StringResources.CL_SWITCH_HELP1) || Has(StringResources.CL_SWITCH_HELP2))
            {
                return Usage(null);
            }

            if (jobName == null)
            {
                return Usage("A job name is required: " + StringResources.CL_SWITCH_JOBNAME + " NAME");
            }

            // The job name in brackets gives each job its own service, so registering, removing
            // and running as a service must all be given the same job name.
            string serviceName = StringResources.ENGINE_SERVICENAME + " [" + jobName + "]";
            if (Has(StringResources.CL_SWITCH_REGISTERSERVICE))
            {
                string exe = Path.Combine(StringResources.ApplicationFolder, StringResources.ENGINE_EXECUTABLENAME);
                // The registered command line has the run-as-service and job-name switches but no
                // single-run switch, so the service takes the ServiceBase.Run path. The escaped
                // quotes keep spaces in the path and job name intact. Because success yields null,
                // the description step runs only if create succeeded, and the first nonzero sc.exe
                // exit code becomes the exit code.
                return RunServiceControl(string.Format("create \"{0}\" binPath= \"\\\"{1}\\\" {2} {3} \\\"{4}\\\"\" start= demand DisplayName= \"{5} [{4}]\"",
                           serviceName, exe, StringResources.CL_SWITCH_RUNASSERVICE, StringResources.CL_SWITCH_JOBNAME, jobName, StringResources.ENGINE_SERVICEDISPLAYNAME))
                       ?? RunServiceControl(string.Format("description \"{0}\" \"{1}\"", serviceName, StringResources.ENGINE_SERVICEDDESCRIPTION))
                       ?? 0;
            }

            if (Has(StringResources.CL_SWITCH_UNREGISTERSERVICE))
            {
                return RunServiceControl(string.Format("delete \"{0}\"", serviceName)) ?? 0;
            }

            // Both single-run switches lead to the same behaviour here.
            bool singleRun = Has(StringResources.CL_SWITCH_SINGLERUN) || Has(StringResources.CL_SWITCH_WAITSINGLERUN);
            if (Has(StringResources.CL_SWITCH_RUNASSERVICE))
            {
                var service = new ETLEngineService(jobName) { ServiceName = serviceName };
                if (!singleRun)
                {
                    // The registered service's command line: started by the service control manager.
                    ServiceBase.Run(service);
                    return 0;
                }

                // Runs the service loop on this console thread; nothing sets _stop here, so it
                // repeats until the process ends.
                service.RunLoop();
                return 0;
            }

            if (singleRun)
            {
                return RunJob(jobName) ? 0 : 1;
            }

            return Usage("Nothing to do for the given switches.");
        }

        /// <summary>
        /// Loads the job file and runs the job once, printing what the job logs to standard output.
        /// </summary>
        public static bool RunJob(string jobName)
        {
            // Checking first gives a message rather than an exception for a missing job.
            string jobFile = JobApi.GetJobXmlFileFullPath(jobName);
            if (!File.Exists(jobFile))
            {
                Console.WriteLine("The job '{0}' does not exist ({1}).", jobName, jobFile);
                return false;
            }

            try
            {
                Job job = Job.LoadJob(jobFile);
                job.LogInfo.SetupLogging(job.Name);
                var console = new ConsoleAppender { Layout = new PatternLayout("%date [%level] %message%newline%exception") };
                console.ActivateOptions();
                ((Hierarchy)LogManager.GetRepository(job.Name)).Root.AddAppender(console);

                Console.WriteLine("Running job '{0}'.", job.Name);
                bool ok = job.Execute();
                if (ok)
                {
                    // The job file keeps the position counters, so the next run starts after this one.
                    Job.SaveJob(jobFile, job);
                }

                Console.WriteLine(ok ? "The job '{0}' completed successfully." : "The job '{0}' failed.", job.Name);
                return ok;
            }
            catch (Exception e)
            {
                Console.WriteLine("The job '{0}' could not be run: {1}", jobName, e);
                return false;
            }
        }

        private static int? RunServiceControl(string arguments)
        {
            try
            {
                var startInfo = new ProcessStartInfo("sc.exe", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
                using (var process = Process.Start(startInfo))
                {
                    Console.WriteLine(process.StandardOutput.ReadToEnd());
                    process.WaitForExit();
                    // Null on success lets Main chain calls with ??; any nonzero exit code is
                    // passed through.
                    return process.ExitCode == 0 ? (int?)null : process.ExitCode;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The Windows service control manager could not be reached: " + e.Message);
                // If sc.exe cannot be started, this counts as exit code 1.
                return 1;
            }
        }

        private static int Usage(string reason)
        {
            if (reason != null)
            {
                Console.WriteLine(reason);
            }

            Console.WriteLine("Usage: {0} {1} | {2} {3} NAME [{4}]", StringResources.ENGINE_EXECUTABLENAME, string.Join(" | ", StringResources.CL_SWITCH_HELP1, StringResources.CL_SWITCH_HELP2),
                string.Join(" | ", StringResources.CL_SWITCH_SINGLERUN, StringResources.CL_SWITCH_WAITSINGLERUN, StringResources.CL_SWITCH_REGISTERSERVICE, StringResources.CL_SWITCH_UNREGISTERSERVICE),
                StringResources.CL_SWITCH_JOBNAME, StringResources.CL_SWITCH_RUNASSERVICE);
            Console.WriteLine("  {0} / {1}: run the job once; {2} / {3}: register / remove the job's Windows service;", StringResources.CL_SWITCH_SINGLERUN,
                StringResources.CL_SWITCH_WAITSINGLERUN, StringResources.CL_SWITCH_REGISTERSERVICE, StringResources.CL_SWITCH_UNREGISTERSERVICE);
            Console.WriteLine("  {0} with {1}: run the job as the service does, again after each sleep time.", StringResources.CL_SWITCH_RUNASSERVICE, StringResources.CL_SWITCH_SINGLERUN);
            // Usage returns 1 even when help was asked for.
            return 1;
        }
    }

    /// <summary>
    /// The job's Windows service: runs the job, sleeps the job's sleep time (seconds), and again.
    /// </summary>
    public class ETLEngineService : ServiceBase
    {
        private readonly string _jobName;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        /// <summary>
        /// Starts set (not paused); OnPause resets it, but a job already running finishes first.
        /// </summary>
        private readonly ManualResetEvent _running = new ManualResetEvent(true);
        private Thread _worker;

        public ETLEngineService(string jobName)
        {
            _jobName = jobName;
            CanPauseAndContinue = true;
        }

        public void RunLoop()
        {
            // WaitOne on _running blocks while paused; WaitOne(0) on _stop only polls.
            while (_running.WaitOne() && !_stop.WaitOne(0))
            {
                ETLEngineApp.RunJob(_jobName);
                // The sleep time is reread after each run, so a changed job file applies from the
                // next cycle; 60 seconds is used when the file is missing.
                uint sleepSeconds = File.Exists(JobApi.GetJobXmlFileFullPath(_jobName)) ? Job.LoadJob(JobApi.GetJobXmlFileFullPath(_jobName)).SleepTime : 60;
                // Waiting on _stop instead of sleeping lets OnStop cut the wait short.
                _stop.WaitOne(TimeSpan.FromSeconds(sleepSeconds));
            }
        }

        protected override void OnStart(string[] args)
        {
            // The loop runs on a background thread so OnStart returns at once and the thread does
            // not keep the process alive.
            _worker = new Thread(RunLoop) { IsBackground = true };
            _worker.Start();
        }

        protected override void OnPause() => _running.Reset();

        protected override void OnContinue() => _running.Set();

        protected override void OnStop()
        {
            _stop.Set();
            // Wakes a paused loop so it can see _stop and leave.
            _running.Set();
            // Waits at most a minute; ?. covers a stop that came before any start.
            _worker?.Join(TimeSpan.FromMinutes(1));
        }
    }
}
