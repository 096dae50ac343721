using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Threading;
using AlriTra.Common;
using AtcDataContracts;
using AtcSystemService;
using DranoRio;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 007 AtcSystemService: the licence manager over a licence folder, which e-mails and texts a
    /// device event sends, and the event-log rules that run before the database is reached. No
    /// SQL Server is on these machines, so the parts that need one are built without it: the
    /// notification cache is filled by the test and mail goes to a local pickup folder.
    /// </summary>
    public class ServiceTests
    {
        private static string NewFolder(string prefix)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void WriteLicence(string dir, string fileName, string serial, DateTime expires, string transferredFrom = null)
        {
            // The key is deliberately not one the licence code would accept: no valid key is made.
            File.WriteAllText(Path.Combine(dir, fileName),
                "<Level5Licensing><Features><Feature Name=\"TestFeature\"><ActiveDevices>" +
                "<Device SerialNumber=\"" + serial + "\"><Issued>2020-01-01T00:00:00Z</Issued>" +
                "<Expires>" + expires.ToString("yyyy-MM-ddTHH:mm:ssZ") + "</Expires>" +
                (transferredFrom == null ? "" : "<Transferred>" + transferredFrom + "</Transferred>") +
                "<Key>bm90LWEta2V5</Key></Device></ActiveDevices></Feature></Features></Level5Licensing>");
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>Answers every call on interface T through one function of the method name and arguments.</summary>
        private sealed class StandIn<T> : RealProxy
        {
            private readonly Func<string, object[], object> mAnswer;

            public StandIn(Func<string, object[], object> answer) : base(typeof(T))
            {
                mAnswer = answer;
            }

            public T Object { get { return (T)GetTransparentProxy(); } }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(mAnswer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void LicenseUpload_OneBadFileDeletesEveryUploadedFile()
        {
            var dir = NewFolder("lic007_");
            try
            {
                WriteLicence(dir, "good.xml", "SN1", DateTime.UtcNow.AddYears(1));
                File.WriteAllText(Path.Combine(dir, "bad.xml"), "not a licence");
                var manager = new LicenseManager(new DirectoryInfo(dir));

                Assert.False(manager.ValidateFiles(new List<string> { "good.xml", "bad.xml" }));

                Assert.Empty(Directory.GetFiles(dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LicenseFolder_ExpiredLicenceIsNotInForceButStillBelongsToItsDevices()
        {
            var dir = NewFolder("lic007_");
            try
            {
                WriteLicence(dir, "old.xml", "SN1", DateTime.UtcNow.AddDays(-1));
                WriteLicence(dir, "moved.xml", "SN2", DateTime.UtcNow.AddYears(1), "SN1");
                var manager = new LicenseManager(new DirectoryInfo(dir));

                manager.RefreshInBackground();
                for (int i = 0; i < 100 && manager.mLicenses.Features.Length == 0; i++)
                {
                    Thread.Sleep(100);
                }
                lock (manager.mLicenses)
                {
                    var device = manager.mLicenses.Features.Single().AllDevices.Single(d => d.SerialNumber == "SN1");
                    Assert.True(device.IsExpired(DateTime.UtcNow));
                    Assert.False(manager.mLicenses.Features.Single().IsLicensed("SN1"));
                }

                // Both files go to SN1: its own (expired) one and the one transferred from it.
                var files = manager.GetAssociatedFileNames("sn1").Select(f => f.Name).OrderBy(n => n).ToList();
                Assert.Equal(new[] { "moved.xml", "old.xml" }, files);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ReportScheduler_TurnsItselfOnWithTheBuildOutputBesideIt()
        {
            // The service runs from its own folder, where VerifyReportDlls looks for the report libraries
            // (LoadLibrary(@".\name"), here the kernel32 stand-in); the build output is that folder.
            var mediator = (AtcSystemService.Mediator)FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator));
            SetField(mediator, "mPreferences", new AtcAdminDatabase.Preferences { DatabaseServer = "127.0.0.1", DatabaseName = "ATC" });
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                Type type = typeof(EmailSupport).Assembly.GetType("AtcSystemService.ReportScheduler");
                var scheduler = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { mediator }, null);
                Assert.False((bool)type.GetField("mNoReportDlls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scheduler));
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void SystemError_MailsAndTextsOnlySubscribersWhoMaySeeTheDevice()
        {
            var pickup = NewFolder("mail007_");
            try
            {
                var email = new EmailSupport(new WcfSmtpParameters { SmtpHost = "127.0.0.1", SmtpPort = 25, SmtpSsl = false, SmtpFromAddress = "atc@example.com", SmtpFromName = "ATC" }, null);
                var smtp = (SmtpClient)typeof(EmailSupport).GetField("mSmtp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(email);
                smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                smtp.PickupDirectoryLocation = pickup;

                // Notifications is built without its constructor (that one reads the database);
                // its cache is filled here as CacheRefresh would fill it, and is fresh.
                var type = typeof(EmailSupport).Assembly.GetType("AtcSystemService.Notifications");
                var notifications = FormatterServices.GetUninitializedObject(type);
                SetField(notifications, "mLockObject", new object());
                SetField(notifications, "mCacheLockObject", new object());
                SetField(notifications, "mEmailSupport", email);
                SetField(notifications, "mNotificationsRefresh", false);
                SetField(notifications, "mCacheLastSync", DateTime.UtcNow);
                var systemError = new[] { NotificationEvents.SystemError };
                SetField(notifications, "mNotifications", new List<WcfNotification>
                {
                    new WcfNotification(systemError, new NotificationEvents[0], 1, null, null, null),
                    new WcfNotification(new NotificationEvents[0], systemError, 2, null, "SN1", null),
                    new WcfNotification(systemError, systemError, 3, null, null, null),
                    new WcfNotification(systemError, new NotificationEvents[0], 4, null, "SN2", null),
                });
                var viewer = new WcfEmployee { EmployeeId = 1, AdminProfileId = 10, Email = "viewer@example.com" };
                var texter = new WcfEmployee { EmployeeId = 2, AdminProfileId = 20, CellPhone = "5551234", Carrier = 2 };
                var blind = new WcfEmployee { EmployeeId = 3, AdminProfileId = 20, Email = "blind@example.com", CellPhone = "5559999", Carrier = 1 };
                var other = new WcfEmployee { EmployeeId = 4, AdminProfileId = 10, Email = "other@example.com" };
                SetField(notifications, "mEmployeesWithEmail", new List<WcfEmployee> { viewer, blind, other });
                SetField(notifications, "mEmployeesWithText", new List<WcfEmployee> { texter, blind });
                SetField(notifications, "mAdminProfileIdsWithViewAllPermission", new List<int> { 10 });
                SetField(notifications, "mDevices", new List<WcfDevice> { new WcfDevice(null, "SN1", "Bay 1", "B1", null, null, null, null, DeviceHardwareTypes.Toolbox, null, null, false) });
                SetField(notifications, "mGroupDevicesAssociations", new List<WcfGroupDeviceAssociation>().ToLookup(a => a.SerialNumber, StringComparer.OrdinalIgnoreCase));
                SetField(notifications, "mEmployeeGroupAssociations", new List<int>().ToLookup(i => i, i => i));
                SetField(notifications, "mEmployeeGroupAssociationsWithViewPermission", new List<int>().ToLookup(i => i, i => i));
                // Employee 2 may see SN1 through a direct device grant; employee 3 may see nothing.
                SetField(notifications, "mEmployeeDeviceAssociationsWithViewPermission", new List<WcfEmployeeBoxes> { new WcfEmployeeBoxes { EmployeeId = 2, SerialNumber = "SN1" } }.ToLookup(a => a.SerialNumber, StringComparer.OrdinalIgnoreCase));

                // Who is told: the e-mail of the employee who sees every device and the text
                // gateway address of the one granted SN1; not the one who may not see SN1, nor
                // the one who subscribed for another device.
                var addresses = (List<string>)type.GetMethod("GetAddressesForNotificationEvent", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(notifications, new object[] { NotificationEvents.SystemError, "SN1" });
                Assert.Equal(new[] { "5551234@vtext.com", "viewer@example.com" }, addresses.OrderBy(a => a).ToArray());

                // The device's system error goes out as one message (addresses are Bcc, which the
                // pickup file does not list) naming the device.
                type.GetMethod("ProcessEventLog").Invoke(notifications, new object[] { new WcfEventLog { ActionId = (int)LogActions.SystemError, SerialNumber = "SN1" } });

                string[] mails = new string[0];
                for (int i = 0; i < 100 && mails.Length == 0; i++)
                {
                    Thread.Sleep(100);
                    mails = Directory.GetFiles(pickup);
                }
                Thread.Sleep(200);
                var text = File.ReadAllText(Assert.Single(Directory.GetFiles(pickup))).ToLowerInvariant();
                Assert.Contains("b1/bay 1", text);
            }
            finally
            {
                Directory.Delete(pickup, true);
            }
        }

        [Fact]
        public void EventLog_IsCleanedBeforeTheDatabaseIsAsked()
        {
            // A mediator with no database behind it: HandleEventLogEvent applies its own rules to
            // the entry, then the database call fails and the failure reaches the caller.
            var mediator = FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator));
            var handle = typeof(AtcSystemService.Mediator).GetMethod("HandleEventLogEvent", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(WcfEventLog) }, null);

            var nullError = Assert.Throws<TargetInvocationException>(() => handle.Invoke(mediator, new object[] { null }));
            Assert.IsType<ArgumentNullException>(nullError.InnerException);

            var issue = new WcfEventLog { ActionId = (int)LogActions.ToolIssued, ToolId = 5, SerialNumber = "SN1", EmployeeId = -1, AffectedEmployeeId = -3, Data = new string('x', 600) };
            Assert.Throws<TargetInvocationException>(() => handle.Invoke(mediator, new object[] { issue }));
            Assert.Null(issue.EmployeeId);
            Assert.Null(issue.AffectedEmployeeId);
            Assert.Equal(550, issue.Data.Length);
        }

        [Fact]
        public void DeviceFile_IsKeptWhereTheDownloadCheckLetsTheAdminPullIt()
        {
            // A device's requested zip (PushFile) is kept as "<index>.<name>"; the admin then pulls it
            // under that name as DeviceFiles, which only passes the download check in transfertemp.
            // (The pull itself opens "transfertemp\\<name>" after File.Exists, which Mono answers
            // false for backslash paths even with MONO_IOMAP, so the check is asked directly.)
            var mediator = (AtcSystemService.Mediator)FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator));
            SetField(mediator, "mPreferences", new AtcAdminDatabase.Preferences { FileServerPath = NewFolder("fs007_") });
            SetField(mediator, "mAdminConnections", new List<AtcSystemService.AtcSystemService>());
            string name = "4.SN1" + DateTime.UtcNow.Ticks + ".zip";
            try
            {
                mediator.PushFile(new MemoryStream(new byte[] { 1, 2, 3 }), new WcfFileTransferInfo { Type = FileTypes.LogFile, Index = 4, Filename = name.Substring(2), DeviceSerialNumber = "SN1" });

                var check = typeof(AtcSystemService.Mediator).GetMethod("IsValidDownloadDir", BindingFlags.Static | BindingFlags.NonPublic);
                var args = new object[] { mediator.GetFilePath(FileTypes.DeviceFiles, name), null };
                Assert.True((bool)check.Invoke(null, args));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.GetFullPath((string)args[1])));
            }
            finally
            {
                File.Delete(Path.Combine("transfertemp", name));
                Directory.Delete(mediator.Preferences.FileServerPath, true);
            }
        }

        [Fact]
        public void SoftwareUpdate_UploadedReleaseLandsWhereDownloadsAndTheHostLookForIt()
        {
            // A release as the admin uploads it: the three inner zips, each AES-encrypted under the
            // password the service derives from the release name (Mediator.DataGetAndPushFile.cs ExtractUpdateFilesFromStream).
            const string release = "8.10.3.0";
            var mediator = (AtcSystemService.Mediator)FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator));
            SetField(mediator, "mPreferences", new AtcAdminDatabase.Preferences { FileServerPath = NewFolder("fs007_"), DatabaseUser = "atc", DatabasePassword = "-" });
            var upload = new MemoryStream();
            using (var zip = new Ionic.Zip.ZipFile { Password = Common.Encryption.DesEncrypt(release + "UPDATE_PASSWORD_SALT"), Encryption = Ionic.Zip.EncryptionAlgorithm.WinZipAes256 })
            {
                foreach (var name in new[] { "service", "admin", "box" })
                {
                    var inner = new MemoryStream();
                    using (var part = new Ionic.Zip.ZipFile())
                    {
                        part.AddEntry(name + ".txt", name);
                        part.Save(inner);
                    }
                    zip.AddEntry(name + ".zip", inner.ToArray());
                }
                zip.Save(upload);
            }
            upload.Position = 0;
            try
            {
                // the release is unpacked, then logging the update fails: no database (its password does not even open)
                Assert.ThrowsAny<Exception>(() => mediator.PushFile(upload, new WcfFileTransferInfo { Type = FileTypes.ApplicationUpdate, Filename = release, Index = 1 }));

                // DownloadUpdate hands out Updates\<version>\admin.zip and box.zip; the host unpacks service.zip from there
                foreach (var name in new[] { "service", "admin", "box" })
                {
                    using (var zip = Ionic.Zip.ZipFile.Read(Path.Combine(AtcSystemService.Mediator.GetUpdateFolder(release), name + ".zip")))
                    {
                        Assert.Equal(name + ".txt", zip.Entries.Single().FileName);
                    }
                }
            }
            finally
            {
                Directory.Delete(AtcSystemService.Mediator.GetUpdateFolder(release), true);
                Directory.Delete(mediator.Preferences.FileServerPath, true);
            }
        }

        [Fact]
        public void WebServiceEmployee_SentBackAsFetchedKeepsItsPassword()
        {
            // GetEmployee hands the client the stored (encrypted) password; the client sends the
            // employee back with only the title changed.
            string stored = Common.Encryption.DesEncrypt("secret1");
            var employee = new AtcAdminDatabase.Employee { EmployeeId = 7, EmployeeNumber = "E7", LastName = "Smith", UserName = "smith", Password = stored };
            WcfEmployee saved = null;
            var dal = new StandIn<AtcAdminDatabase.IReadOnlyDal>((name, args) => name == "IsEmployeeIdActive" ? (object)true : employee).Object;
            var web = (AtcCommunicationService)FormatterServices.GetUninitializedObject(typeof(AtcCommunicationService));
            SetField(web, "mServiceProxy", new StandIn<IAdminCommunicationService>((name, args) => { saved = (WcfEmployee)args[0]; return 0; }).Object);

            Assert.True(web.BaseUpdateEmployee(new AtcEmployee(7, "E7", "smith", stored, false, null, "Lead", null, null, "Smith", false, null, null), 1, dal));
            Assert.Equal("Lead", saved.Title);
            Assert.Equal(stored, saved.Password);
        }

        [Fact]
        public void ProfileRemove_AFailedRemovalReachesTheCaller()
        {
            // No database answers at 127.0.0.1, so nothing is removed and the admin must not be told it was.
            var mediator = (AtcSystemService.Mediator)FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator));
            SetField(mediator, "mPreferences", new AtcAdminDatabase.Preferences { DatabaseServer = "127.0.0.1", DatabaseName = "ATC" });
            Assert.ThrowsAny<Exception>(() => mediator.ProfileRemove(new WcfProfileData { Id = 5, Name = "Old" }, new WcfProfileData { Id = 6, Name = "New" }, 1));
        }

        [Fact]
        public void DeviceSystemFiles_ListTheSoundFilesOfEachLanguage()
        {
            var mediator = (AtcSystemService.Mediator)FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator));
            SetField(mediator, "mDeviceConnections", new Dictionary<string, AtcSystemService.AtcSystemService> { { "SN1", null } });
            var device = (AtcSystemService.AtcSystemService)FormatterServices.GetUninitializedObject(typeof(AtcSystemService.AtcSystemService));
            SetField(device, "mMySerialNumber", "SN1");
            var oldMediator = AtcSystemService.AtcSystemService.mMediator;
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = NewFolder("wav007_");
            try
            {
                AtcSystemService.AtcSystemService.mMediator = mediator;
                string wavs = Path.Combine("wavs", Languages.English.ToCultureString());
                Directory.CreateDirectory(wavs);
                File.WriteAllBytes(Path.Combine(wavs, SoundFiles.ATCFragmentScanToInitiate + ".wav"), new byte[1]);

                var sound = Assert.Single(device.GetDeviceSystemFileList());
                Assert.Equal(Languages.English.ToSoundFileType(), sound.Type);
                Assert.Equal((int)SoundFiles.ATCFragmentScanToInitiate, sound.Index);
            }
            finally
            {
                AtcSystemService.AtcSystemService.mMediator = oldMediator;
                string temp = Environment.CurrentDirectory;
                Environment.CurrentDirectory = folder;
                Directory.Delete(temp, true);
            }
        }

        [Fact]
        public void PastDueNotifications_TimerRunsAgainAfterAFailedPass()
        {
            // The pass fails at once (a mediator with no database); the 90-second timer must still tick on.
            var type = typeof(EmailSupport).Assembly.GetType("AtcSystemService.Notifications");
            var notifications = FormatterServices.GetUninitializedObject(type);
            SetField(notifications, "mCacheLockObject", new object());
            SetField(notifications, "mMediator", FormatterServices.GetUninitializedObject(typeof(AtcSystemService.Mediator)));
            using (var timer = new System.Timers.Timer(90000))
            {
                SetField(notifications, "mPastDueIssuedToolTimer", timer);
                type.GetMethod("OnPastDueIssuedToolTimerElapsed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(notifications, new object[] { null, null });
                Assert.True(timer.Enabled);
            }
        }
    }
}
