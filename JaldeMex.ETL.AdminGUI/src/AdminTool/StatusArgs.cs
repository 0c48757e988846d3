using System;

namespace ValreNex.Tactical.AdminTool
{
    /// <summary>
    /// Status text for the host's status bar. A status may belong to an operation (its id), which
    /// says when it has completed.
    /// </summary>
    public class StatusArgs : EventArgs
    {
        /// <summary>
        /// Creates a status that belongs to no operation.
        /// </summary>
        public StatusArgs(string message)
            : this(Guid.Empty, message, false)
        {
        }

        /// <summary>
        /// Creates a status of the operation <paramref name="statusId"/>.
        /// </summary>
        public StatusArgs(Guid statusId, string message, bool completed)
        {
            StatusId = statusId;
            Message = message;
            Completed = completed;
        }

        /// <summary>
        /// Gets the id of the operation the status belongs to; empty for none.
        /// </summary>
        public Guid StatusId { get; }

        /// <summary>
        /// Gets the status text; empty clears the status bar.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets whether the operation has completed.
        /// </summary>
        public bool Completed { get; }
    }
}
