using System;

namespace ValreNex.Tactical.AdminTool
{
    /// <summary>
    /// Progress for the host's progress bar.
    /// </summary>
    public class ProgressArgs : EventArgs
    {
        /// <summary>
        /// Creates progress of <paramref name="percentageComplete"/> percent.
        /// </summary>
        public ProgressArgs(int percentageComplete)
        {
            PercentageComplete = percentageComplete;
        }

        /// <summary>
        /// Gets the percentage complete, 0 to 100.
        /// </summary>
        public int PercentageComplete { get; }
    }
}
