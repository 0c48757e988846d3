/*
 * Tests how files are handled after a file extract job has read them. Managers come from
 * ProcessedFileManagerFactory with a destination directory, an old-file lifespan and ".txt" as the
 * only old-file extension. DefaultProcessedFileCleanupRoutine sorts files into outcome groups and
 * hands them to a manager for valid files or one for invalid files. A directory deleter is tested
 * as well. Each test instance works under its own temp root with Input created up front, and
 * Dispose deletes the whole tree. NewFile backdates files so their age can be compared against the
 * lifespan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValreNex.Tactical.Common.FileUtilities.FileManagement;
using ValreNex.Tactical.Common.FileUtilities.FileManagement.FileProcessingBehaviors.Factory;
using ValreNex.Tactical.Common.FileUtilities.FileManagement.PostProcessingBehaviors;
using ValreNex.Tactical.Common.FileUtilities.FileManagement.ProcessedFileCleanupRoutines;
using Xunit;

namespace JaldeMexETL.Tests
{
    /// <summary>
    /// The post-processing of the files a file extract job has read: the managers are built the way
    /// ProcessedFileCleanupTaskHelper builds them (destination, lifespan, extensions).
    /// </summary>
    public class FileUtilitiesTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps parallel tests from sharing or deleting each other's
        /// directories.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "FileUtilitiesTests_" + Guid.NewGuid().ToString("N"));
        private string Input { get { return Path.Combine(m_Root, "Input"); } }
        private string Valid { get { return Path.Combine(m_Root, "Valid"); } }
        private string Invalid { get { return Path.Combine(m_Root, "Invalid"); } }

        public FileUtilitiesTests()
        {
            Directory.CreateDirectory(Input);
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }

        /// <summary>
        /// The file's own name is written as its content. Its last write time is set to now minus
        /// age, so the default zero age gives a file that counts as new for any lifespan.
        /// </summary>
        private FileInfo NewFile(string directory, string name, TimeSpan age = default(TimeSpan))
        {
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, name);
            File.WriteAllText(path, name);
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow - age);
            return new FileInfo(path);
        }

        /// <summary>
        /// Only ".txt" is given as an old-file extension, which is why old files with other
        /// extensions survive the clean-up.
        /// </summary>
        private static IProcessedFileManager Manager(FileProcessingOperations operation, string directory, TimeSpan lifespan)
        {
            return new ProcessedFileManagerFactory().GetInstance(operation, new IConstructorParameter[]
            {
                new DestinationDirectoryParameter(directory), new OldFileLifespanParameter(lifespan),
                new OldFileExtensionParameter(new List<string> { ".txt" })
            });
        }

        /// <summary>
        /// Values are left null because only the keys are used. Each FileInfo instance is its own
        /// key, so two instances for one path would be two entries.
        /// </summary>
        private static Dictionary<FileInfo, object> Dict(params FileInfo[] files)
        {
            var dict = new Dictionary<FileInfo, object>();
            foreach (var f in files) { dict.Add(f, null); }
            return dict;
        }

        [Theory]
        [InlineData(FileProcessingOperations.None, true, false)]
        [InlineData(FileProcessingOperations.Move, false, true)]
        [InlineData(FileProcessingOperations.Delete, false, false)]
        public void ValidFile_IsLeftMovedOrDeletedAsConfigured(FileProcessingOperations operation, bool staysInInput, bool inValidDirectory)
        {
            FileInfo file = NewFile(Input, "data.txt");
            // No manager is given for invalid files; only the success group is used in this test.
            var routine = new DefaultProcessedFileCleanupRoutine(Manager(operation, Valid, TimeSpan.FromDays(2)), null, true, true);

            // The arguments are, in order, the success group, the failure group, the partial list
            // and the duplicate list; the error text is used as the assert message.
            Assert.True(routine.DoPostProcessing(Dict(file), Dict(), new List<FileInfo>(), new List<FileInfo>(), out string error, false), error);
            Assert.Equal(staysInInput, File.Exists(file.FullName));
            Assert.Equal(inValidDirectory, File.Exists(Path.Combine(Valid, "data.txt")));
        }

        [Fact]
        public void MoveNewFilesAndDeleteOldFiles_DeletesOnlyOldFilesOfTheExtensionAndRenamesOnNameClash()
        {
            // With a lifespan of two days, the three-day-old files are old and the one-hour-old
            // files are young; old.csv is old but has the wrong extension.
            NewFile(Valid, "old.txt", TimeSpan.FromDays(3));
            NewFile(Valid, "old.csv", TimeSpan.FromDays(3));
            NewFile(Valid, "young.txt", TimeSpan.FromHours(1));
            NewFile(Valid, "data.txt", TimeSpan.FromHours(1));
            // An old incoming file is not deleted in the run that moves it.
            FileInfo incoming = NewFile(Input, "data.txt", TimeSpan.FromDays(5));

            IProcessedFileManager manager = Manager(FileProcessingOperations.MoveNewFilesAndDeleteOldFiles, Valid, TimeSpan.FromDays(2));
            Assert.True(manager.ProcessFiles(new List<FileInfo> { incoming }, out string error), error);

            Assert.False(File.Exists(Path.Combine(Valid, "old.txt")));
            Assert.True(File.Exists(Path.Combine(Valid, "old.csv")));
            Assert.True(File.Exists(Path.Combine(Valid, "young.txt")));
            Assert.True(File.Exists(Path.Combine(Valid, "data.txt")));
            // data.txt already exists in Valid, so the moved incoming file is renamed to
            // data_1.txt instead of overwriting it.
            Assert.True(File.Exists(Path.Combine(Valid, "data_1.txt")));
            Assert.False(File.Exists(incoming.FullName));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Routine_SendsFilesToValidOrInvalidDirectoryByOutcome(bool enableInvalid)
        {
            FileInfo ok = NewFile(Input, "ok.txt"), failed = NewFile(Input, "failed.txt"), partial = NewFile(Input, "partial.txt"),
                     duplicate = NewFile(Input, "duplicate.txt"), mixed = NewFile(Input, "mixed.txt");
            // Both managers only move files, and a zero lifespan is passed since nothing is aged
            // in this test.
            var routine = new DefaultProcessedFileCleanupRoutine(Manager(FileProcessingOperations.Move, Valid, TimeSpan.Zero),
                                                                 Manager(FileProcessingOperations.Move, Invalid, TimeSpan.Zero), true, enableInvalid);

            // "mixed" was first successful, then failed: it stands in the success and in the partial group.
            Assert.True(routine.DoPostProcessing(Dict(ok, mixed), Dict(failed), new List<FileInfo> { partial, mixed, new FileInfo(mixed.FullName) },
                                                 new List<FileInfo> { duplicate }, out string error, false), error);

            Assert.True(File.Exists(Path.Combine(Valid, "ok.txt")));
            // Files reported as duplicates go to the valid directory like successful ones.
            Assert.True(File.Exists(Path.Combine(Valid, "duplicate.txt")));
            foreach (string name in new[] { "failed.txt", "partial.txt", "mixed.txt" })
            {
                // When invalid handling is disabled, failed, partial and mixed files stay in
                // Input. They never reach Valid either way.
                Assert.Equal(enableInvalid, File.Exists(Path.Combine(Invalid, name)));
                Assert.Equal(!enableInvalid, File.Exists(Path.Combine(Input, name)));
                Assert.False(File.Exists(Path.Combine(Valid, name)));
            }
        }

        [Fact]
        public void FailuresAreReportedAndDoNotStopTheOtherFiles()
        {
            // This file is never created, so moving it fails.
            FileInfo missing = new FileInfo(Path.Combine(Input, "missing.txt"));
            FileInfo ok = NewFile(Input, "ok.txt"), failed = NewFile(Input, "failed.txt");
            var routine = new DefaultProcessedFileCleanupRoutine(Manager(FileProcessingOperations.Move, Valid, TimeSpan.Zero),
                                                                 Manager(FileProcessingOperations.Move, "", TimeSpan.Zero), true, true);

            // The call reports failure overall, yet ok.txt is still moved although missing.txt
            // came first in the same group. The error text collects every failing file.
            Assert.False(routine.DoPostProcessing(Dict(missing, ok), Dict(failed), new List<FileInfo>(), new List<FileInfo>(), out string error, false));

            Assert.True(File.Exists(Path.Combine(Valid, "ok.txt")));
            Assert.True(File.Exists(failed.FullName));
            Assert.Contains("missing.txt", error);
            Assert.Contains("failed.txt", error);
            Assert.Contains("no destination directory", error);
        }

        [Fact]
        public void DirectoryDeleter_RemovesDirectoryTreesAndToleratesMissingOnes()
        {
            NewFile(Path.Combine(m_Root, "Unzipped", "Sub"), "a.txt");
            var manager = new ProcessedDirectoryManager(new DirectoryDeleter());

            // The nonexistent Gone directory is not an error; the whole Unzipped tree, including
            // its subdirectory and file, is removed.
            Assert.True(manager.ProcessDirectories(new List<DirectoryInfo> { new DirectoryInfo(Path.Combine(m_Root, "Unzipped")), new DirectoryInfo(Path.Combine(m_Root, "Gone")) }, out string error), error);
            Assert.False(Directory.Exists(Path.Combine(m_Root, "Unzipped")));
        }
    }
}
