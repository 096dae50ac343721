using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using AlriTra.Common;
using Common;
using Common.FoamFile;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 009 AlriTra.Common: foam item pocket fixing, grouping and trimming, licence file loading and
    /// enum display text, each on input the test makes.
    /// </summary>
    public class AlriTraCommonTests
    {
        private static FoamItemRoi Item(FoamObject type, int x, int y, int width, int height, int position)
        {
            var item = new FoamItemRoi { type = type, ulc = new XY { x = x, y = y }, width = width, height = height, position = position, id = "P" + position };
            for (int row = 0; row < height; row++)
            {
                item.runCodes.Add(new List<Strip> { new Strip { offset = 0, length = width } });
            }
            return item;
        }

        [Fact]
        public void FixPersistedPocketData_GoneToolHandsItsPocketBack()
        {
            // Tool 1 sat in pocket 2 and tool 2 in pocket 1; tool 1 is not in the new foam file.
            var tool1 = new PersistedToolData { ToolId = 1, PocketId = 2 };
            var tool2 = new PersistedToolData { ToolId = 2, PocketId = 1 };
            var tool3 = new PersistedToolData { ToolId = 3, PocketId = 3 };

            PocketFixer.FixPersistedPocketData(new List<PersistedToolData> { tool1, tool2, tool3 }, new List<int> { 2, 3 });

            Assert.Equal(1, tool1.PocketId);
            Assert.Equal(2, tool2.PocketId);
            Assert.Equal(3, tool3.PocketId);
        }

        [Fact]
        public void CreateGroups_NeighboursWithinReachShareAGroup()
        {
            var a = Item(FoamObject.Dimension, 0, 0, 3, 3, 1);
            var b = Item(FoamObject.Notch, 4, 0, 3, 3, 2);       // one column away from a
            var c = Item(FoamObject.Channel, 20, 20, 2, 2, 3);   // far from both
            var silhouette = Item(FoamObject.Silhouette, 1, 1, 2, 2, 4); // never grouped

            var groups = Grouper.CreateGroups(new List<FoamItemRoi> { a, silhouette, b, c }, 2);

            Assert.Equal(2, groups.Count);
            Assert.Equal(new[] { a, b }, groups[0]);
            Assert.Equal(new[] { c }, groups[1]);
        }

        [Fact]
        public void TrimRoiListForCameras_TrimsAtBackLineAndDropsEmptyItems()
        {
            var partly = Item(FoamObject.Dimension, 0, 10, 5, 4, 1);  // rows 10..13
            var behind = Item(FoamObject.Notch, 0, 0, 5, 5, 2);       // rows 0..4, all behind the line
            var items = new List<FoamItemRoi> { partly, behind };

            Trimmer.TrimRoiListForCameras(items, 12);

            Assert.Equal(new[] { partly }, items);
            Assert.Equal(12, partly.ulc.y);
            Assert.Equal(2, partly.height);
            Assert.Equal(2, partly.runCodes.Count);
        }

        [Fact]
        public void TrimRoiListForCameras_EmptyHoleIsReportedNotDropped()
        {
            var hole = Item(FoamObject.Hole, 0, 0, 5, 5, 7);
            var items = new List<FoamItemRoi> { hole };

            var ex = Assert.Throws<AlignerException>(() => Trimmer.TrimRoiListForCameras(items, 12));

            Assert.Equal(new[] { hole }, ex.Items);
            Assert.False(string.IsNullOrEmpty(ex.UserMessage));
            Assert.Single(items);
        }

        [Fact]
        public void SilDataToImage_PlacesStripsAtTheirOffsetWhateverTheVerticalOffset()
        {
            // One row, 6 wide, with pixels 1 and 2 set; only the vertical offset is non-zero.
            var tool = new FoamFileData();
            tool.toolData.width = 6;
            tool.toolData.height = 1;
            tool.toolData.roiRows = new[] { new Row { stripCount = 1, rowStrips = new[] { new PixelStrip { offset = 1, length = 2 } } } };

            new SilImage().SilDataToImage(tool, 1.0, 0, 2);

            Assert.Equal(new byte[] { 0, 0xFF, 0xFF, 0, 0, 0 }, tool.toolData.roiImage.Data);
        }

        private static FileInfo WriteLicence(string dir, string serial, DateTime issued, DateTime expires)
        {
            // The key is deliberately not the one the licence code would derive.
            var path = Path.Combine(dir, serial + ".xml");
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Level5Licensing>\n" +
                "  <Features>\n" +
                "    <Feature Name=\"TestFeature\">\n" +
                "      <ActiveDevices>\n" +
                "        <Device SerialNumber=\"" + serial + "\">\n" +
                "          <Issued>" + issued.ToString("yyyy-MM-ddTHH:mm:ss") + "</Issued>\n" +
                "          <Expires>" + expires.ToString("yyyy-MM-ddTHH:mm:ss") + "</Expires>\n" +
                "          <Key>not-a-valid-key</Key>\n" +
                "        </Device>\n" +
                "      </ActiveDevices>\n" +
                "    </Feature>\n" +
                "  </Features>\n" +
                "</Level5Licensing>\n");
            return new FileInfo(path);
        }

        [Fact]
        public void Level5License_WrongKeyIsRefused()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "l5lic_" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                WriteLicence(dir, "SN100", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
                var license = new Level5License();

                license.LoadFromFilePath(new DirectoryInfo(dir));

                var feature = Assert.Single(license.Features);
                Assert.Null(feature.ActiveDevices);
                Assert.Equal("SN100", Assert.Single(feature.InvalidKeyDevices).SerialNumber);
                Assert.False(feature.IsLicensed("SN100"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Level5License_ExpiredDeviceIsNotLicensed()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "l5lic_" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var file = WriteLicence(dir, "SN200", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddDays(-1));
                var license = new Level5License();

                license.LoadFromFile(new DirectoryInfo(file.FullName));

                var feature = Assert.Single(license.Features);
                var device = feature.AllDevices.Single();
                Assert.True(device.IsExpired(DateTime.UtcNow));
                Assert.Null(feature.ActiveDevices);
                Assert.False(feature.IsLicensed("SN200"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LogFile_KeepsWritingWhenARolloverFails()
        {
            // A directory in the first backup's place stops the live file from moving on.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "log009_" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string name = Path.Combine(dir, "proc");
                Directory.CreateDirectory(name + ".1.log");
                var type = typeof(Log).GetNestedType("LogFile", System.Reflection.BindingFlags.NonPublic);
                var logFile = Activator.CreateInstance(type, name, 1L, 2, 0, 0);
                var demographics = (LogDemographics)Activator.CreateInstance(typeof(LogDemographics), true);
                var write = type.GetMethod("Write");

                write.Invoke(logFile, new object[] { new Log.Message(DateTime.UtcNow, Log.Type.Information, 1, "", "proc", "", demographics, "first") });
                write.Invoke(logFile, new object[] { new Log.Message(DateTime.UtcNow, Log.Type.Information, 1, "", "proc", "", demographics, "second") });

                var text = File.ReadAllText(name + ".log");
                Assert.Contains("first", text);
                Assert.Contains("second", text);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LocalizedEnumConverter_ShowsResourceTextAndReadsItBack()
        {
            Assert.Equal("RFID toolbox", DeviceHardware.ConvertToLocalizedString(DeviceHardwareTypes.RFID_Toolbox));

            var converter = TypeDescriptor.GetConverter(typeof(BoxAuditConfirmOptions));
            var text = converter.ConvertToString(null, CultureInfo.InvariantCulture, BoxAuditConfirmOptions.DrawerOpenOnly);
            Assert.Equal("Drawer open only", text);
            Assert.Equal(BoxAuditConfirmOptions.DrawerOpenOnly, converter.ConvertFrom(null, CultureInfo.InvariantCulture, text));
        }
    }
}
