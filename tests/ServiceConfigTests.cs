using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;
using AlriTra.Common;
using AtcAdminDatabase;
using ServiceConfig;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 015 ServiceConfig: its jobs live in the WPF window, which does not start here; these tests go through
    /// what the window's jobs rest on without touching a WPF type.
    /// </summary>
    public class ServiceConfigTests
    {
        [Fact]
        public void SavedSettingsLoadBackAsTheServiceReadsThem()
        {
            string file = Path.Combine(Path.GetTempPath(), "AtcPreferences-" + Guid.NewGuid() + ".xml");
            try
            {
                // the fields SaveButtonClick sets, written with its serializer
                var saved = new Preferences
                {
                    WindowsServiceName = "ATC System Service",
                    ServiceName = "ATC",
                    DatabaseServer = "127.0.0.1",
                    DatabaseName = "ATC-Administrator",
                    FileServerPath = @"\\files\atc",
                    IsWebServiceEnabled = true,
                    AtcServicePort = 8000,
                    AtcServiceStreamingPort = 8001,
                    AtcServiceMetaDataPort = 8002,
                    AtcWebServicePort = 8003,
                    AtcWebServiceMetaDataPort = 8004,
                    UseServiceForDbCalls = true,
                    ModifiedConfig = true,
                };
                var ser = new XmlSerializer(typeof(Preferences));
                var tw = new StreamWriter(file);
                ser.Serialize(tw, saved);
                tw.Close();

                Preferences loaded = Preferences.LoadFromXml(file);
                Assert.Equal("ATC System Service", loaded.WindowsServiceName);
                Assert.Equal(@"\\files\atc", loaded.FileServerPath);
                Assert.True(loaded.IsWebServiceEnabled);
                Assert.Equal(new[] { 8000, 8001, 8002, 8003, 8004 },
                    new[] { loaded.AtcServicePort, loaded.AtcServiceStreamingPort, loaded.AtcServiceMetaDataPort, loaded.AtcWebServicePort, loaded.AtcWebServiceMetaDataPort });
                Assert.True(loaded.UseServiceForDbCalls);
                Assert.True(loaded.ModifiedConfig);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StorageLocationTestAsLocalSystemWritesAsTheCaller()
        {
            // OnTestFileStorageLocation's body: Local System cannot be logged on to, so no logon is tried
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            using (new Impersonator("Local System", "NT AUTHORITY", ""))
            {
                var testFilePath = Path.Combine(folder, "test.txt");
                using (var outputFile = File.CreateText(testFilePath))
                {
                    outputFile.WriteLine("This is a test.  This is only a test.");
                }
                File.Delete(testFilePath);
            }
            Directory.Delete(folder);
        }

        [Theory]
        [InlineData("ATC-8.10.3.0.atcu", true)]
        [InlineData("ATC-8.0.0.1.atcu", true)]
        [InlineData("ATC-9.0.0.0.atcu", false)]
        [InlineData("ATC-7.12.0.0.atcu", false)]
        public void UpdatePackageVersionIsCheckedAgainstTheRunningSystem(string fileName, bool accepted)
        {
            // as UpdateSoftwareClick reads the version out of the package's name and checks it
            Assert.True(fileName.StartsWith("ATC-") && fileName.EndsWith(".atcu"));
            var updateVersion = new AlriTra.Common.AtcSoftwareVersion(fileName.Substring("ATC-".Length, fileName.Length - ".atcu".Length - "ATC-".Length));
            var currentVersion = new AlriTra.Common.AtcSoftwareVersion("8.10.2.0");

            Assert.Equal(accepted, currentVersion.CanUpdateTo(updateVersion));
            if (accepted)
            {
                Assert.Empty(currentVersion.UnsupportedHardware(updateVersion));
            }
        }

        [Fact]
        public void UpdatePackageWithoutAVersionInItsNameIsRefused()
        {
            string fileName = "ATC-latest.atcu";
            Assert.ThrowsAny<Exception>(() => new AlriTra.Common.AtcSoftwareVersion(fileName.Substring("ATC-".Length, fileName.Length - ".atcu".Length - "ATC-".Length)));
        }

        [Fact]
        public void BlankDatabaseScriptsAreTheResourcesCreateDatabaseReads()
        {
            // ExecuteSqlScript opens pack://application:,,,/ServiceConfig;component/Resources/<name>, which WPF serves
            // from the assembly's g.resources under the lower-cased relative path
            var assembly = typeof(EfDbOperator).Assembly;
            Assert.Equal("ServiceConfig", assembly.GetName().Name);
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("ServiceConfig.g.resources")))
            {
                var entries = reader.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => (Stream)e.Value);
                for (int part = 1; part <= 4; part++)
                {
                    string key = Uri.EscapeUriString($"resources/ATC Create SQL dB ({part} of 4).sql".ToLowerInvariant());
                    Assert.True(entries.ContainsKey(key), key);
                    string script = new StreamReader(entries[key]).ReadToEnd();
                    var sqlCommands = script.Split(new[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                    // one batch per separator line: no "GO" inside a statement cuts it
                    int separators = script.Split('\n').Count(line => line.Trim() == "GO");
                    Assert.Equal(separators, sqlCommands.Count(c => !string.IsNullOrWhiteSpace(c)));
                }
            }
        }

        [Fact]
        public void ImagePurgeReadsTheTimeDevicesPutInArchiveImageNames()
        {
            // an image the service saved (UploadArchiveImage) lies under the root the purge walks
            string server = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string name = "Dwr03Normal20240102030405T00A10234.jpg";
            File.WriteAllText(ServiceFilePaths.GetFilePath(FileTypes.ArchiveImageNormal, server, name), "");
            string root = ArchiveImagePath.GetArchiveImageRootPath(server);
            Assert.EndsWith(@"ArchiveImages\", root);
            Assert.Equal(name, Path.GetFileName(Assert.Single(Directory.GetFiles(root, "*.*", SearchOption.AllDirectories))));
            Directory.Delete(server, true);

            // named as the device's ImageArchiver names it: Dwr + drawer + type + yyyyMMddHHmmss + serial
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), ArchiveImagePath.GetDateFromArchiveImageFileName("Dwr03Normal20240102030405ATC1234.jpg"));
            Assert.Equal(new DateTime(2023, 12, 31, 23, 59, 59), ArchiveImagePath.GetDateFromArchiveImageFileName("Dwr12AUDIT20231231235959123.jpg"));
            Assert.Null(ArchiveImagePath.GetDateFromArchiveImageFileName("Thumbs.db"));
        }
    }
}
