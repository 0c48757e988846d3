using System.Windows.Forms;

namespace ValreNex.Tactical.AdminTool
{
    /// <summary>
    /// Base of the admin tool's screens: a user control that reports status text, progress and
    /// messages for the user through events, so the hosting window decides how to show them.
    /// </summary>
    public class UserControlBase : UserControl
    {
        /// <summary>
        /// Raised when the control has status text for the host's status bar.
        /// </summary>
        public event StatusBarUpdateHandler StatusBarUpdate;

        /// <summary>
        /// Raised when the control has progress for the host's progress bar.
        /// </summary>
        public event ProgressBarUpdateHandler ProgressBarUpdate;

        /// <summary>
        /// Raised when the control has a message the host must show to the user.
        /// </summary>
        public event InfoMessageHandler InfoMessageRequired;

        /// <summary>
        /// Raises <see cref="StatusBarUpdate"/>. Also serves as a handler, so a parent passes on
        /// the status of its child controls.
        /// </summary>
        protected virtual void OnStatusBarUpdate(object sender, StatusArgs e)
        {
            StatusBarUpdate?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises <see cref="ProgressBarUpdate"/>; also serves as a handler for child controls.
        /// </summary>
        protected virtual void OnProgressBarUpdate(object sender, ProgressArgs e)
        {
            ProgressBarUpdate?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises <see cref="InfoMessageRequired"/>; also serves as a handler for child controls.
        /// </summary>
        protected virtual void OnInfoMessageRequired(object sender, StatusArgs e)
        {
            InfoMessageRequired?.Invoke(sender, e);
        }
    }
}
