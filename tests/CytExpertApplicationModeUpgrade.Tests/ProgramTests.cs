using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CommonDefinition;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CytExpertApplicationModeUpgrade.Tests
{
    /// <summary>
    /// Runs Program.Main on temporary folders against the real (Mono) registry; the registry value
    /// is saved before and restored after each test.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        readonly object _savedMode = Registry.LocalMachine.OpenSubKey(AppUtility.ApplicationModeKeyPath)?.GetValue("ApplicationMode");
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public ProgramTests()
        {
            // A failure waits on ReadLine; give it input so a test never hangs.
            Console.SetIn(new StringReader(new string('\n', 100)));
        }

        public void Dispose()
        {
            SetRegistryMode(_savedMode);
            foreach (var file in Directory.GetFiles(_dir, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(_dir, true);
        }

        static void SetRegistryMode(object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(AppUtility.ApplicationModeKeyPath))
            {
                if (value == null)
                {
                    key.DeleteValue("ApplicationMode", false);
                }
                else
                {
                    key.SetValue("ApplicationMode", value, RegistryValueKind.DWord);
                }
            }
        }

        static object RegistryMode()
        {
            return Registry.LocalMachine.OpenSubKey(AppUtility.ApplicationModeKeyPath)?.GetValue("ApplicationMode");
        }

        static string ReadLog(string name)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        string[] Markers()
        {
            return Directory.GetFiles(_dir).Select(Path.GetFileName).Where(n => n.All(char.IsDigit)).ToArray();
        }

        void Prepare(string oldProductFlag)
        {
            Program.Main(new[] { "/Upgrade", "/InstallPreparer", _dir, Path.Combine(_dir, "salt"), Path.Combine(_dir, "db"), ".tmp", oldProductFlag });
        }

        [Fact]
        public void CleanRunAppendsTimestampedEntry()
        {
            var before = ReadLog("CytGeniusCleaningUpgrader");

            Program.Main(new string[0]);

            var added = ReadLog("CytGeniusCleaningUpgrader").Substring(before.Length);
            Assert.Contains(" Clean ", added);
            Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \d{3}\r?$", RegexOptions.Multiline), added);
        }

        [Fact]
        public void PreparationClearsReadOnlyWritesRegistryMarkerAndRestoresTempFiles()
        {
            SetRegistryMode(2);
            var sub = Directory.CreateDirectory(Path.Combine(_dir, "sub")).FullName;
            var locked = Path.Combine(sub, "locked");
            File.WriteAllText(locked, "");
            File.SetAttributes(locked, FileAttributes.ReadOnly);
            File.WriteAllText(Path.Combine(_dir, "0"), "");
            File.WriteAllText(Path.Combine(_dir, "1"), "");
            File.WriteAllText(Path.Combine(_dir, "salt.tmp"), "salt");
            File.WriteAllText(Path.Combine(_dir, "db"), "real");
            File.WriteAllText(Path.Combine(_dir, "db.tmp"), "temp");

            Prepare("");

            Assert.False(new FileInfo(locked).IsReadOnly);
            Assert.Equal(new[] { "2" }, Markers());
            Assert.Equal("salt", File.ReadAllText(Path.Combine(_dir, "salt")));
            Assert.False(File.Exists(Path.Combine(_dir, "salt.tmp")));
            Assert.Equal("real", File.ReadAllText(Path.Combine(_dir, "db")));
            Assert.True(File.Exists(Path.Combine(_dir, "db.tmp")));
        }

        [Theory]
        [InlineData(null, "old", new[] { "0" })]
        [InlineData(null, " ", new string[0])]
        [InlineData(7, "", new string[0])]
        public void PreparationWithoutRegistryModeFallsBackToOldProductFlag(object registryMode, string oldProductFlag, string[] markers)
        {
            SetRegistryMode(registryMode);

            Prepare(oldProductFlag);

            Assert.Equal(markers, Markers());
        }

        [Fact]
        public void InstallPreparerWithoutSixArgumentsGoesToUpgrader()
        {
            File.WriteAllText(Path.Combine(_dir, "1"), "");
            var before = ReadLog("ApplicationModeUpgrader");

            Program.Main(new[] { "/Upgrade", "/InstallPreparer", _dir });

            Assert.Contains("Arguments: /InstallPreparer " + _dir, ReadLog("ApplicationModeUpgrader").Substring(before.Length));
            Assert.Equal(new[] { "1" }, Markers());
        }

        [Fact]
        public void UpgradeWritesMarkerModeToRegistry()
        {
            SetRegistryMode(0);
            File.WriteAllText(Path.Combine(_dir, "1"), "");

            Program.Main(new[] { "/Upgrade", _dir });

            Assert.Equal(1, RegistryMode());
        }

        [Theory]
        [InlineData(true, "No mode marker")]
        [InlineData(false, "nothing to do")]
        public void UpgradeWithoutMarkerLeavesRegistry(bool withFolder, string logged)
        {
            SetRegistryMode(2);
            var before = ReadLog("ApplicationModeUpgrader");

            Program.Main(withFolder ? new[] { "/Upgrade", _dir } : new[] { "/Upgrade" });

            Assert.Equal(2, RegistryMode());
            Assert.Contains(logged, ReadLog("ApplicationModeUpgrader").Substring(before.Length));
        }
    }
}
