/*
 * Updates the lock board in two phases: PrepareForProgramming copies the update package onto a
 * network share on the board, then StartProgramming sends a short self-update command over the
 * data link, and the next QueryBootStatus is taken as the board coming back updated. PrebootCheck
 * opens an SSH session first; if uwfmgr reports the write filter off, it switches it on, restarts
 * the board and calls the recovery callback, and otherwise it sets the board's clock and calls the
 * all-good callback. Static helpers decide whether a reported version stays as it is and which
 * package file fits it.
 */
using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using AlriTra.Common;
using Renci.SshNet;

namespace Mediator
{
    public class BootloaderLockboardPi : AbstractBootloader
    {
        /// <summary>
        /// Set by StartProgramming and cleared by the next QueryBootStatus, which then finishes the
        /// download with Success instead of querying; while it is set, CanStartProgramming is
        /// false.
        /// </summary>
        private bool mSelfUpdateInProcess;

        /// <summary>
        /// One address and account serve both the file share in CopyFileToPi and the SSH sessions.
        /// </summary>
        private const string IP_ADDRESS = "172.17.2.1";
        private const string USERNAME = "administrator";
        private const string PASSWORD = "PASSWORD_PLACEHOLDER";

        private const ushort LOCKBOARD_PI_MIN_VERSION = 0x9000;
        private const ushort LOCKBOARD_PI_OLD_CERT_LAST_VERSION = 0x9006;
        private const ushort LOCKBOARD_PI_NEW_CERT_VERSION = 0x9007;
        private const ushort LOCKBOARD_PI_NEW_CERT_PRODID_VERSION = 0x9008;
        /// <summary>
        /// True only while PrebootCheck is re-enabling the write filter and waiting for the
        /// restart; it also keeps CanStartProgramming false.
        /// </summary>
        public bool UwfEnableAttemptActive = false;

        public BootloaderLockboardPi(string owner, BootloaderDataToSendDelegate dataToSend, BootloaderFinishedDelegate finished)
            : base(owner, dataToSend, finished)
        {
        }

        /// <summary>
        /// The package always lands under the same fixed file name, whatever the source is called;
        /// a false return follows a failure already reported through mFinished.
        /// </summary>
        protected override bool PrepareForProgramming(string sourcePath)
        {
            AlriTra.Common.Log.Write(mOwner + ": Copying update file");
            return CopyFileToPi(sourcePath, "ToolBoxLockBoard_arm_Debug.appxbundle");
        }

        private bool CopyFileToPi(string sourcePath, string destFileName)
        {
            try
            {
                var sharePath = @"\\" + IP_ADDRESS + @"\c$\temp";

                Common.NetworkShare.DisconnectFromShare(sharePath, true);
                Common.NetworkShare.ConnectToShare(sharePath, string.Format(@"{0}\{1}", IP_ADDRESS, USERNAME), PASSWORD);

                var destFullPath = Path.Combine(sharePath, destFileName);
                try
                {
                    // Clears a read-only flag so the overwriting copy below can replace the old
                    // package; a failure is only logged, which also covers a first run when no old
                    // file exists yet.
                    File.SetAttributes(destFullPath, FileAttributes.Normal);
                }
                catch (Exception ex)
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, string.Format("Failed to set file ({0}) attributes to normal (not read only): {1}", destFullPath, ex));
                }

                Thread.Sleep(1000);
                File.Copy(sourcePath, destFullPath, true);

                Common.NetworkShare.DisconnectFromShare(sharePath, false);
                return true;
            }
            catch (FileNotFoundException fnfe)
            {
                AlriTra.Common.Log.Write(fnfe);
                // A missing file reports FileOpenError and any other failure
                // HardwareNotResponding, and both paths return false; the FileNotFoundException
                // catch must stay ahead of the general one, since C# rejects a catch already
                // covered by an earlier one.
                mFinished?.Invoke(BootloaderTaskCompleteCode.FileOpenError);
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(ex);
                mFinished?.Invoke(BootloaderTaskCompleteCode.HardwareNotResponding);
            }
            return false;
        }

        protected override bool CanStartProgramming => !mSelfUpdateInProcess && !UwfEnableAttemptActive;
        protected override void StartProgramming(BootStatusResponse status)
        {
            //Trigger the self update here
            mSelfUpdateInProcess = true;
            // The flag is set before the command goes out, so the QueryBootStatus that follows the
            // board's reconnection ends the update instead of running a normal query.
            SendSelfUpdateCommand();
            mBusy = false;
        }

        private void SendSelfUpdateCommand()
        {
            // Seven bytes: a 16-bit value from BitConverter in the host's byte order (low byte
            // first on little-endian machines), then fixed bytes; with no sender the download ends
            // with BuildImageError.
            byte[] payloadSize = BitConverter.GetBytes((ushort)0x5d);
            byte[] data = new byte[7];
            data[0] = payloadSize[0];
            data[1] = payloadSize[1];
            data[2] = 0x1;
            data[3] = 0x0; data[4] = 0x0; data[5] = 0x0;
            data[6] = 0xa2;

            if (mDataToSend != null)
            {
                mDataToSend(data);
            }
            else
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Warning, mOwner + " bootloader had no target");
                FinishDownload(BootloaderTaskCompleteCode.BuildImageError); // Just holding to the evidence here
            }
        }

        public override void QueryBootStatus()
        {
            if (mSelfUpdateInProcess)
            {
                AlriTra.Common.Log.Write(mOwner + " bootloader finished programming (assumming that a request for boot status means the lock board has updated and reconnected)");
                mSelfUpdateInProcess = false;
                FinishDownload(BootloaderTaskCompleteCode.Success);
            }
            else
            {
                base.QueryBootStatus();
            }
        }

        protected override void FinishDownloadCleanup()
        {
            // Intentionally left blank
        }


        /// <summary>
        /// The tests run in order, so a version above the expected one and at least 0x9000 is
        /// logged as a downgrade even when it is a legacy version. With expected 0x9008, a reported
        /// 0x9009 gives true by the first test, 0x9006 gives true by the second, and 0x9003 gives
        /// false, so the update goes ahead.
        /// </summary>
        public static bool IsLockboardPiUpdateFrozen(BootStatusResponse status, ushort expectedVersion)
        {
            /*
                For the lockboard Pi, there is no downgrade. All new updates must be certificate versions.
                If the version is higher than the expected version and the version is ge than the 
                minimum Pi version, we simply ignore the change and don't notify the user.

                    ToolBoxLockBoard_arm_9006.appxbundle is the last OLD certificate

                Version 9007 and 9008 mean that we have new certs and eventually will be flipping. We do not
                put out any updates to these versions.
                    ToolBoxLockBoard_arm_9007.appxbundle is the FIRST NEW Cert version
                    ToolBoxLockBoard_arm_9008.appxbundle is the ProductId newcert versionx
             */

            if (status.Version > expectedVersion && status.Version >= LOCKBOARD_PI_MIN_VERSION)
            {
                AlriTra.Common.Log.Write(
                    string.Format("Remaining at firmware version ({0:X}) to avoid downgrade", status.Version));
                return true;
            }
            if (status.Version == LOCKBOARD_PI_OLD_CERT_LAST_VERSION || status.Version == LOCKBOARD_PI_NEW_CERT_VERSION)
            {
                AlriTra.Common.Log.Write(
                    string.Format("Remaining at legacy firmware version ({0:X}) to avoid special update", status.Version));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Versions up to 0x9006 get the 0x9006 package, formatted in hex as
        /// ToolBoxLockBoard_arm_9006.appxbundle; 0x9008 and above get the package named by
        /// defaultVersion as given; 0x9007 falls between them and gets 9007_UpdateNotSupported.
        /// </summary>
        public static string GetFirmwareFilename(BootStatusResponse status, string defaultVersion)
        {
            if (status.Version <= LOCKBOARD_PI_OLD_CERT_LAST_VERSION)
            {
                return string.Format("ToolBoxLockBoard_arm_{0:X}.appxbundle", LOCKBOARD_PI_OLD_CERT_LAST_VERSION);
            }
            else if(status.Version >= LOCKBOARD_PI_NEW_CERT_PRODID_VERSION)
            {
                return string.Format("ToolBoxLockBoard_arm_{0}.appxbundle", defaultVersion);
            }
            else
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Warning, string.Format("Firmware update not supported for version {0:X}", status.Version));
                return string.Format("{0:X}_UpdateNotSupported", status.Version);
            }
        }

        public void PrebootCheck(Action allGoodCallback, Action recoveryCallback)
        {
            // Nine retries mean up to ten connection attempts ten seconds apart, about 90 seconds
            // of waiting, before the last failure is thrown out of PrebootCheck and neither
            // callback runs.
            ExecuteLockboardCommand(9, client =>
            {
                SendStatusMessage("Verifying UWF (~30 sec)");
                if (!IsUwfFilterEnabled(client))
                {
                    // Both flags stay set for the whole re-enable; the finally clears them even
                    // when an SSH command throws, and in that case the exception leaves
                    // PrebootCheck without recoveryCallback being called.
                    mBusy = true;
                    UwfEnableAttemptActive = true;
                    try
                    {
                        SendStatusMessage("Enabling UWF");
                        AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, "UWF unexpectedly diabled ... attempting to reenable");
                        SendAndLogSshCommand(client, "uwfmgr filter enable");
                        SendAndLogSshCommand(client, "shutdown /r /t 5");

                        SendStatusMessage("Enabling UWF - Waiting for OS (~60 sec)");
                        Thread.Sleep(35000); // 10 seconds for shutdown then 30 seconds as a minimum to wait for OS to boot
                    }
                    finally
                    {
                        mBusy = false;
                        UwfEnableAttemptActive = false;
                    }
                    recoveryCallback.Invoke();
                    return;
                }
                try //First, just try, then console log failures
                {
                    // A failure here is only logged and allGoodCallback runs either way; date and
                    // time come from the PC's UTC clock, sent to the minute, so 14:05:59 UTC goes
                    // out as 14:05.
                    SendStatusMessage("Setting OS Date and Time");
                    SendAndLogSshCommand(client, "tzutil /s \"GMT Standard Time\"");
                    SendAndLogSshCommand(client, "date " + DateTime.UtcNow.Date.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture));
                    SendAndLogSshCommand(client, "time " + DateTime.UtcNow.ToString("HH:mm", CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, string.Format("Failed to set date time ... not critical to operation ... move along: {0}", ex));
                }


                allGoodCallback.Invoke();
            });
        }

        public void LogInstalledApplicationInfo()
        {
            try // Loggging this information ... nice to know, but not critical to operation
            {
                SendStatusMessage("Verifying installed app (~60 sec.)");
                // No retries: a single failed connection attempt or command ends in the catch
                // below and is logged as a warning.
                ExecuteLockboardCommand(0, client =>
                {
                    SendStatusMessage("Verifying installed app - startup app\r\n" +
                      "Expected Product IDs\r\n" +
                      "    0x9007 (and lower) - ba5c1d28-6be0-42b2-aa7a-9408e9d00a4e\r\n" +
                      "    0x9008 (and higher) - Dortatro.ToolBoxLockBoardPi.CertV2");
                    SendAndLogSshCommand(client, "iotstartup list headed");
                });
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Warning, string.Format("Failed to communicate with OS ... allow timeout: {0}", ex));

            }
        }

        private void SendStatusMessage(string message)
        {
            AlriTra.Common.Log.Write(message);
        }

        private bool IsUwfFilterEnabled(SshClient client, bool nextSessionOnly = false)
        {
            // The ASCII round trip turns any non-ASCII character into '?', and the Where drops NUL
            // characters. With nextSessionOnly, only the text after the last Next Session Settings
            // marker is checked. Every line holding Filter state: must end in ON after its last
            // colon, so lines reading ON and OFF together give false; output with no such line
            // gives true, as All over an empty sequence is true.
            var cmdString = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(SendAndLogSshCommand(client, "uwfmgr get-config")).Where(c => c > 0).ToArray());
            if (nextSessionOnly)
            {
                cmdString = cmdString.Split(new[] {"Next Session Settings"}, StringSplitOptions.None).Last();
            }
            return cmdString.Split('\n').Where(fs => fs.Contains("Filter state:")).Select(fs => fs.Split(':').Last().Trim()).All(fs => fs == "ON");
        }

        private string SendAndLogSshCommand(SshClient client, string command)
        {
            try
            {
                // Logs the command with its output, or with the exception, which is then rethrown
                // unchanged so each caller decides whether the failure matters.
                var result = client.CreateCommand(command).Execute();
                AlriTra.Common.Log.Write("SSH COMMAND - "+ command + Environment.NewLine + result);
                return result;
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(string.Format("SSH COMMAND - {0}{1}{2}", command, Environment.NewLine, ex));
                throw;
            }
        }

        private void ExecuteLockboardCommand(uint nConnectionRetries, Action<SshClient> command)
        {
            // The client is disposed when command returns or throws; connect failures are retried
            // after 10 seconds until the count reaches 0, after which the last one is rethrown.
            using (var client = new SshClient(IP_ADDRESS, USERNAME, PASSWORD))
            {
                while (true)
                {
                    try
                    {
                        client.Connect();
                        break; //We're good here ... we're connected
                    }
                    catch
                    {
                        if (nConnectionRetries <= 0)
                        {
                            throw; // quit trying and actually throw the exception;
                        }
                        nConnectionRetries--;
                        Thread.Sleep(10*1000);

                    }
                }
                command(client);
            }
        }
    }
}
