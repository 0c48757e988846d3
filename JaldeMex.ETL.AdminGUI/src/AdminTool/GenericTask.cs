using System;
using System.ComponentModel;

namespace ValreNex.Tactical.AdminTool
{
    /// <summary>
    /// Runs a piece of work on a worker thread. <see cref="ProgressChanged"/> (0 when the work
    /// starts, 100 when it ends) and <see cref="TaskComplete"/> are raised on the thread that
    /// called <see cref="StartTask"/>, so their handlers may touch that thread's controls.
    /// </summary>
    public class GenericTask
    {
        private readonly Action _work;
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true };

        /// <summary>
        /// Creates a task for <paramref name="work"/>; nothing runs before <see cref="StartTask"/>.
        /// </summary>
        public GenericTask(Action work)
        {
            _work = work;
            _worker.DoWork += (sender, e) =>
            {
                _worker.ReportProgress(0);
                _work();
                _worker.ReportProgress(100);
            };
            _worker.ProgressChanged += (sender, e) => ProgressChanged?.Invoke(this, new ProgressArgs(e.ProgressPercentage));
            _worker.RunWorkerCompleted += (sender, e) => TaskComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the work starts and when it has ended.
        /// </summary>
        public event ProgressBarUpdateHandler ProgressChanged;

        /// <summary>
        /// Raised once the work has ended, also when it failed.
        /// </summary>
        public event EventHandler TaskComplete;

        /// <summary>
        /// Starts the work on a worker thread.
        /// </summary>
        public void StartTask()
        {
            _worker.RunWorkerAsync();
        }
    }
}
