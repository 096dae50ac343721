using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AlriTra.Common
{
    /// <summary>
    /// How a bootloader task (a firmware download) ended. The PCB and the camera code name the same
    /// outcomes differently; those names are aliases of one value.
    /// </summary>
    public enum BootloaderTaskCompleteCode
    {
        TASK_SUCCESS,
        BL_CANT_OPEN_FILE,
        BL_FILE_INVALID,
        BL_FIELD_UPDATE_NOT_ARMED,
        USER_ABORTED,
        BL_TASK_FAIL,
        LOCKBOARD_WATCHDOG_RESET,
        HardwareNotResponding,
        BuildImageError,

        Success = TASK_SUCCESS,
        FileNotFound = BL_CANT_OPEN_FILE,
        FileOpenError = BL_CANT_OPEN_FILE,
        ImageCorrupted = BL_FILE_INVALID,
        VerifyFailed = BL_FIELD_UPDATE_NOT_ARMED,
        Cancelled = USER_ABORTED,
        FatalError = BL_TASK_FAIL
    }

    /// <summary>
    /// Frame command ids with which a target's bootloader answers (the same ids as the
    /// hardware command list): BL_* from a camera, BOOT_* from the PCB.
    /// </summary>
    public enum BootloaderResponseCodes
    {
        BL_QUERY_RESPONSE = 0x40,
        BL_ERASE_RESPONSE = 0x41,
        BL_PROGRAM_RESPONSE = 0x42,
        BL_DATA_RESPONSE = 0x43,
        BOOT_FATAL_ERROR = 0x5E,
        BOOT_HAS_SREC = 0x5F,
        BOOT_ICMD_STATUS = 0x60,
        BOOT_BAD_APP_FW = 0x61
    }

    /// <summary>
    /// A target's answer to a boot status query: BootModeStatus 1 means it sits in its bootloader,
    /// anything else that it runs its application; Version and the two checksums are those of the
    /// application firmware it holds.
    /// </summary>
    public class BootStatusResponse
    {
        public byte BootModeStatus;
        public ushort Version;
        public ushort CalculateChecksum;
        public ushort StoredChecksum;
    }

    /// <summary>
    /// Firmware versions of charger assets that later behaviour depends on.
    /// </summary>
    public static class ChargerAssets
    {
        /// <summary>
        /// Lock board firmware from which the board can be started without a reset.
        /// </summary>
        public const ushort LockboardNoReset = 0x9007;
    }

    public delegate void BootloaderDataToSendDelegate(byte[] eeCommand);

    public delegate void BootloaderFinishedDelegate(BootloaderTaskCompleteCode result);

    public delegate void BootStatusDelegate(BootStatusResponse status);

    /// <summary>
    /// Talks to a target's bootloader through frames handed to dataToSend (a 2-byte command id
    /// BOOT_COMMAND, a 4-byte length, then an instruction byte and its data) and the target's answers
    /// passed to ProcessBootloaderResponse. A download: StartDownload prepares the file, asks for the
    /// boot status and, once the target answers, starts programming; its end is reported to finished.
    /// </summary>
    public abstract class AbstractBootloader
    {
        public const ushort BOOT_COMMAND = 0x5D;
        public const byte INSTR_QUERY_STATUS = 0xA0;
        public const byte INSTR_BOOT = 0xA1;
        public const byte INSTR_SELF_UPDATE = 0xA2;
        public const byte INSTR_ERASE = 0xA3;
        public const byte INSTR_PROGRAM = 0xA4;
        public const byte INSTR_VERIFY = 0xA5;

        protected readonly string mOwner;
        protected readonly BootloaderDataToSendDelegate mDataToSend;
        protected readonly BootloaderFinishedDelegate mFinished;
        protected bool mBusy;
        private BootStatusResponse mLastStatus;

        public event BootStatusDelegate BootloaderStatusAvailable;

        protected AbstractBootloader(string owner, BootloaderDataToSendDelegate dataToSend, BootloaderFinishedDelegate finished)
        {
            mOwner = owner;
            mDataToSend = dataToSend;
            mFinished = finished;
        }

        /// <summary>
        /// True from StartDownload until the download finishes.
        /// </summary>
        public bool Downloading { get; private set; }

        public virtual void QueryBootStatus()
        {
            SendInstruction(INSTR_QUERY_STATUS, null);
        }

        /// <summary>
        /// Tells the target to leave its current mode (bootloader to application or back).
        /// </summary>
        public void BootTarget()
        {
            Log.Write("{0}: bootloader telling target to boot", mOwner);
            SendInstruction(INSTR_BOOT, null);
        }

        public void StartDownload(string sourcePath)
        {
            if (Downloading || mBusy)
            {
                Log.Write(Log.Type.WARN, "{0}: download requested while one is in progress", mOwner);
                return;
            }
            Log.Write("{0}: starting firmware download of {1}", mOwner, sourcePath);
            Downloading = true;
            if (!PrepareForProgramming(sourcePath))
            {
                // PrepareForProgramming has reported why
                Downloading = false;
                mBusy = false;
                return;
            }
            QueryBootStatus();
        }

        public void CancelDownload()
        {
            if (Downloading)
            {
                FinishDownload(BootloaderTaskCompleteCode.USER_ABORTED);
            }
        }

        /// <summary>
        /// True when the target last reported an application firmware version above version.
        /// </summary>
        public bool IsChargerNewerThanVersion(ushort version)
        {
            return mLastStatus != null && mLastStatus.Version > version;
        }

        public void ProcessBootloaderResponse(BootloaderResponseCodes code, byte[] data)
        {
            switch (code)
            {
                case BootloaderResponseCodes.BOOT_ICMD_STATUS:
                case BootloaderResponseCodes.BL_QUERY_RESPONSE:
                    if (data.Length < 7)
                    {
                        Log.Write(Log.Type.ERROR, "{0}: short boot status ({1} bytes)", mOwner, data.Length);
                        return;
                    }
                    var status = new BootStatusResponse
                    {
                        BootModeStatus = data[0],
                        Version = BitConverter.ToUInt16(data, 1),
                        CalculateChecksum = BitConverter.ToUInt16(data, 3),
                        StoredChecksum = BitConverter.ToUInt16(data, 5)
                    };
                    OnBootStatus(status);
                    break;

                case BootloaderResponseCodes.BOOT_BAD_APP_FW:
                    // the target has no usable application: report it as a bootloader with no firmware
                    OnBootStatus(new BootStatusResponse { BootModeStatus = 1 });
                    break;

                case BootloaderResponseCodes.BOOT_FATAL_ERROR:
                    Log.Write(Log.Type.ERROR, "{0}: bootloader reported a fatal error", mOwner);
                    if (Downloading)
                        FinishDownload(BootloaderTaskCompleteCode.BL_TASK_FAIL);
                    break;

                case BootloaderResponseCodes.BOOT_HAS_SREC:
                case BootloaderResponseCodes.BL_ERASE_RESPONSE:
                case BootloaderResponseCodes.BL_PROGRAM_RESPONSE:
                case BootloaderResponseCodes.BL_DATA_RESPONSE:
                    if (Downloading)
                        ProgrammingStepAcknowledged(data.Length > 0 ? data[0] : (byte)0);
                    break;
            }
        }

        private void OnBootStatus(BootStatusResponse status)
        {
            mLastStatus = status;
            if (Downloading && !mBusy && CanStartProgramming)
            {
                mBusy = true;
                StartProgramming(status);
            }
            BootloaderStatusAvailable?.Invoke(status);
        }

        protected void SendInstruction(byte instruction, byte[] data)
        {
            int len = 1 + (data == null ? 0 : data.Length);
            byte[] frame = new byte[6 + len];
            BitConverter.GetBytes(BOOT_COMMAND).CopyTo(frame, 0);
            BitConverter.GetBytes((uint)len).CopyTo(frame, 2);
            frame[6] = instruction;
            if (data != null)
                data.CopyTo(frame, 7);
            if (mDataToSend != null)
                mDataToSend(frame);
            else
                Log.Write(Log.Type.WARN, "{0} bootloader had no target", mOwner);
        }

        protected void FinishDownload(BootloaderTaskCompleteCode result)
        {
            Downloading = false;
            mBusy = false;
            FinishDownloadCleanup();
            Log.Write("{0}: download finished: {1}", mOwner, result);
            mFinished?.Invoke(result);
        }

        /// <summary>
        /// Gets the file ready; returns false (after reporting the failure) when it cannot be used.
        /// </summary>
        protected abstract bool PrepareForProgramming(string sourcePath);

        protected virtual bool CanStartProgramming => true;

        protected abstract void StartProgramming(BootStatusResponse status);

        /// <summary>
        /// The target acknowledged the last programming step with result (0 = success).
        /// </summary>
        protected virtual void ProgrammingStepAcknowledged(byte result)
        {
        }

        protected abstract void FinishDownloadCleanup();
    }

    /// <summary>
    /// Programs a target that takes a Motorola S-record file: the target is told to erase, then gets
    /// one record per instruction, each sent once the previous one is acknowledged, then is told to
    /// verify what it holds.
    /// </summary>
    public class BootloaderFlash : AbstractBootloader
    {
        private List<byte[]> mRecords;
        private int mNextRecord;
        private bool mVerifying;

        public BootloaderFlash(string owner, BootloaderDataToSendDelegate dataToSend, BootloaderFinishedDelegate finished)
            : base(owner, dataToSend, finished)
        {
        }

        protected override bool PrepareForProgramming(string sourcePath)
        {
            if (!File.Exists(sourcePath))
            {
                Log.Write(Log.Type.ERROR, "{0}: firmware file {1} not found", mOwner, sourcePath);
                FinishDownload(BootloaderTaskCompleteCode.BL_CANT_OPEN_FILE);
                return false;
            }
            var records = new List<byte[]>();
            foreach (string rawLine in File.ReadAllLines(sourcePath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                    continue;
                byte[] record = ParseRecord(line);
                if (record == null)
                {
                    Log.Write(Log.Type.ERROR, "{0}: firmware file {1} has a bad record: {2}", mOwner, sourcePath, line);
                    FinishDownload(BootloaderTaskCompleteCode.BL_FILE_INVALID);
                    return false;
                }
                records.Add(record);
            }
            if (records.Count == 0)
            {
                FinishDownload(BootloaderTaskCompleteCode.BL_FILE_INVALID);
                return false;
            }
            mRecords = records;
            return true;
        }

        /// <summary>
        /// Checks one S-record ("S" type, hex count, address, data, checksum) and returns its type
        /// digit followed by its bytes, or null when it is malformed or its checksum is wrong.
        /// </summary>
        private static byte[] ParseRecord(string line)
        {
            if (line.Length < 4 || line[0] != 'S' || !char.IsDigit(line[1]) || (line.Length - 2) % 2 != 0)
                return null;
            int count = (line.Length - 2) / 2;
            byte[] result = new byte[count + 1];
            result[0] = (byte)(line[1] - '0');
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                byte b;
                if (!byte.TryParse(line.Substring(2 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                    return null;
                result[i + 1] = b;
                if (i < count - 1)
                    sum += b;
            }
            if (result[1] != count - 1)
                return null;
            if ((byte)(~sum & 0xFF) != result[count])
                return null;
            return result;
        }

        protected override void StartProgramming(BootStatusResponse status)
        {
            mNextRecord = 0;
            mVerifying = false;
            SendInstruction(INSTR_ERASE, null);
        }

        protected override void ProgrammingStepAcknowledged(byte result)
        {
            if (result != 0)
            {
                FinishDownload(result == 17 ? BootloaderTaskCompleteCode.BL_FIELD_UPDATE_NOT_ARMED : BootloaderTaskCompleteCode.BL_TASK_FAIL);
                return;
            }
            if (mVerifying)
            {
                FinishDownload(BootloaderTaskCompleteCode.TASK_SUCCESS);
            }
            else if (mNextRecord < mRecords.Count)
            {
                SendInstruction(INSTR_PROGRAM, mRecords[mNextRecord++]);
            }
            else
            {
                mVerifying = true;
                SendInstruction(INSTR_VERIFY, null);
            }
        }

        protected override void FinishDownloadCleanup()
        {
            mRecords = null;
            mNextRecord = 0;
            mVerifying = false;
        }
    }
}
