/*
 * Checks PackageManager on a temporary directory that serves as both of its directories. Install
 * history must round-trip through the history file, keeping only installed versions.
 * EvaluateRemotePackageList must keep only package files newer than what is installed, and
 * malformed package names must make SearchPackageFiles throw ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calletia.Aux;
using Xunit;

namespace Libraries.Tests
{
    public class PackageManagerTests : IDisposable
    {
        /// <summary>
        /// The directory is created when the instance is built and deleted recursively in Dispose,
        /// so every test starts with an empty directory.
        /// </summary>
        readonly DirectoryInfo _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

        public void Dispose()
        {
            _dir.Delete(true);
        }

        FileInfo Package(string name)
        {
            // Wraps a name such as "04_01_0004_i" in the manager's own prefix and suffix, so that
            // only the middle part varies between tests.
            return new FileInfo(Path.Combine(_dir.FullName, PackageManager.InstallPackage_FilePrefix + name + PackageManager.InstallPackage_FileSuffix));
        }

        static InstallVersion Version(InstallSoftware s, int id, bool installed)
        {
            // The version id doubles as the day of the month, so each version gets a distinct,
            // checkable timestamp. This limits ids to valid days in May.
            return new InstallVersion { Id = id, Parent = s, isInstalled = installed, Versiontype = InstallVersion.Versiontypes.full,
                Datetime = new DateTime(2024, 5, id, 10, 0, 0) };
        }

        [Fact]
        public void HistoryKeepsInstalledVersionsAndOnlyNewerFilesAreNeeded()
        {
            var pm = new PackageManager(new RecordingLogger(), _dir, _dir);
            // Every test reads the history from the still-empty directory before using the
            // manager.
            pm.ReadHistoryFile();
            var p = new InstallPackage(4);
            var s = new InstallSoftware(1, p);
            // Versions 1 and 3 are installed and version 5 is not.
            s.Versions.AddRange(new[] { Version(s, 1, true), Version(s, 3, true), Version(s, 5, false) });
            p.Softwares.Add(s);
            pm.PackageHistory = new List<InstallPackage> { p };
            pm.WriteHistoryFile();

            pm.ReadHistoryFile();
            var read = pm.PackageHistory.Single().Softwares.Single().Versions;
            // Only installed versions survive the write and read cycle, so id 5 is gone.
            Assert.Equal(new[] { 1, 3 }, read.Select(v => v.Id));
            Assert.Equal(new DateTime(2024, 5, 3, 10, 0, 0), read[1].Datetime);

            // The files name package 04, software 01, and versions 4, 2 and 3. Against installed
            // versions 1 and 3, only version 4 is newer, so only that file is expected back.
            var files = new List<FileInfo> { Package("04_01_0004_i"), Package("04_01_0002_i"), Package("04_01_0003") };
            var needed = pm.EvaluateRemotePackageList(files, pm.InstallerHistoryFile);

            Assert.Equal(new[] { Package("04_01_0004_i").Name }, needed.Select(f => f.Name));
        }

        [Theory]
        [InlineData("04_01")]
        [InlineData("04_01_0002_x")]
        public void CorruptPackageNameThrows(string name)
        {
            var pm = new PackageManager(new RecordingLogger(), _dir, _dir);
            pm.ReadHistoryFile();
            Assert.Throws<ApplicationException>(() => pm.SearchPackageFiles(new[] { Package(name) }));
        }
    }
}
