using System;

namespace ValreNex.Tactical.Common.FileUtilities
{
    /// <summary>
    /// Thrown when a file that a task reads or writes is not valid for the operation. Screens catch
    /// it apart from other errors to show its message in the status bar.
    /// </summary>
    public class InvalidFileApplicationException : ApplicationException
    {
        public InvalidFileApplicationException(string message) : base(message)
        {
        }
    }
}
