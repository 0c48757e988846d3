namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory
{
    /// <summary>
    /// What is done with a file once it has been processed.
    /// </summary>
    public enum FileProcessingOperations
    {
        /// <summary>The file stays where it is.</summary>
        None,
        /// <summary>The file is moved to the destination directory.</summary>
        Move,
        /// <summary>The file is moved to the destination directory, where files older than the lifespan are deleted.</summary>
        MoveNewFilesAndDeleteOldFiles,
        /// <summary>The file is deleted.</summary>
        Delete
    }
}
