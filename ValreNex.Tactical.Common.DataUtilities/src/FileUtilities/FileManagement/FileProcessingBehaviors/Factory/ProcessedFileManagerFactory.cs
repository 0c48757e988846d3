using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory
{
    /// <summary>
    /// Builds the processed file manager for a <see cref="FileProcessingOperations"/> value.
    /// </summary>
    public class ProcessedFileManagerFactory
    {
        /// <summary>
        /// Gets the manager that carries out the operation. Move uses the
        /// <see cref="DestinationDirectoryParameter"/>; MoveNewFilesAndDeleteOldFiles also uses the
        /// <see cref="OldFileLifespanParameter"/> and <see cref="OldFileExtensionParameter"/>
        /// (a missing lifespan means zero, missing extensions mean no file is old); Delete needs none.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="constructorParameters">The settings of the manager, in any order.</param>
        /// <returns>The manager, or null for None (nothing is to be done with the files).</returns>
        public IProcessedFileManager GetInstance(FileProcessingOperations operation, IConstructorParameter[] constructorParameters)
        {
            IEnumerable<IConstructorParameter> parameters = constructorParameters ?? new IConstructorParameter[0];
            DestinationDirectoryParameter directory = parameters.OfType<DestinationDirectoryParameter>().FirstOrDefault();
            string destinationDirectory = (directory != null) ? directory.DestinationDirectory : null;

            switch (operation)
            {
                case FileProcessingOperations.None:
                    return null;
                case FileProcessingOperations.Move:
                    return new ProcessedFileManager(new FileMover(destinationDirectory));
                case FileProcessingOperations.MoveNewFilesAndDeleteOldFiles:
                    OldFileLifespanParameter lifespan = parameters.OfType<OldFileLifespanParameter>().FirstOrDefault();
                    OldFileExtensionParameter extensions = parameters.OfType<OldFileExtensionParameter>().FirstOrDefault();
                    return new ProcessedFileManager(new FileMover(destinationDirectory), destinationDirectory,
                                                    (lifespan != null) ? lifespan.Lifespan : TimeSpan.Zero,
                                                    (extensions != null) ? extensions.Extensions : null);
                case FileProcessingOperations.Delete:
                    return new ProcessedFileManager(new FileDeleter());
                default:
                    throw new ArgumentOutOfRangeException("operation");
            }
        }
    }
}
