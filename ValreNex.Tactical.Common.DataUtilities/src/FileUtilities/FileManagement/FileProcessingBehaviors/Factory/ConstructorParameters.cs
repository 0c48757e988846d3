using System;
using System.Collections.Generic;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory
{
    /// <summary>
    /// One setting handed to <see cref="ProcessedFileManagerFactory"/>; the factory picks each
    /// setting by its type.
    /// </summary>
    public interface IConstructorParameter
    {
    }

    /// <summary>
    /// The directory processed files are moved to.
    /// </summary>
    public class DestinationDirectoryParameter : IConstructorParameter
    {
        public DestinationDirectoryParameter(string destinationDirectory)
        {
            DestinationDirectory = destinationDirectory;
        }

        public string DestinationDirectory { get; private set; }
    }

    /// <summary>
    /// How long files stay in the destination directory before they are old and deleted.
    /// </summary>
    public class OldFileLifespanParameter : IConstructorParameter
    {
        public OldFileLifespanParameter(TimeSpan lifespan)
        {
            Lifespan = lifespan;
        }

        public TimeSpan Lifespan { get; private set; }
    }

    /// <summary>
    /// The extensions of the old files that may be deleted.
    /// </summary>
    public class OldFileExtensionParameter : IConstructorParameter
    {
        public OldFileExtensionParameter(List<string> extensions)
        {
            Extensions = extensions;
        }

        public List<string> Extensions { get; private set; }
    }
}
