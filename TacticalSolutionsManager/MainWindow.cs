using System;
using System.Windows.Forms;
using JaldeMex.ETL.AdminGUI;
using ValreNex.Tactical.AdminTool;

namespace TacticalSolutionsManager
{
    /// <summary>
    /// The admin tool's main window: hosts the Job Manager and shows its status text and
    /// progress in the status bar and its messages in a message box.
    /// </summary>
    public class MainWindow : Form
    {
        private readonly ToolStripStatusLabel _status = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly ToolStripProgressBar _progress = new ToolStripProgressBar { Minimum = 0, Maximum = 100 };

        /// <summary>
        /// Creates the window with the Job Manager filling it.
        /// </summary>
        public MainWindow()
        {
            Text = "Tactical Solutions Manager - Job Manager";
            ClientSize = new System.Drawing.Size(920, 760);
            StartPosition = FormStartPosition.CenterScreen;

            var jobManager = new JobManager { Dock = DockStyle.Fill };
            jobManager.StatusBarUpdate += (sender, e) => OnUiThread(() => _status.Text = e.Message);
            jobManager.ProgressBarUpdate += (sender, e) => OnUiThread(() => _progress.Value = Math.Max(0, Math.Min(100, e.PercentageComplete)));
            jobManager.InfoMessageRequired += (sender, e) => OnUiThread(() => MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information));

            var statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { _status, _progress });
            Controls.Add(jobManager);
            Controls.Add(statusStrip);
        }

        /// <summary>
        /// Runs <paramref name="action"/> on the window's thread; the screens may report from
        /// worker threads.
        /// </summary>
        private void OnUiThread(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }
    }
}
