using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlriTra
{
    /// <summary>
    /// Command ids of the frames exchanged with the PCB and the cameras. Every frame is a 2-byte
    /// little-endian command id, a 4-byte little-endian payload length, then the payload. Camera
    /// command ids fit in one byte.
    /// </summary>
    public enum ATC_HardwareCommands : ushort
    {
        // camera commands
        C_cmd_Response = 1,
        C_cmd_Start_Single_Frame = 2,
        C_cmd_Image_Transfer = 3,
        C_cmd_Take_Image = 4,
        C_cmd_Send_Archive_Image = 5,
        C_cmd_Execute_getHistogram = 6,
        C_cmd_Send_Jpeg_Image = 7,
        C_cmd_Get_Camera_Health = 8,
        C_cmd_Image_Transfer_complete = 9,
        C_cmd_testCalPhase4 = 10,
        C_cmd_Train_ROI = 11,
        C_cmd_Send_test4Data = 12,
        C_cmd_Set_Cut_In_Values = 13,
        C_cmd_Upload_Data = 14,
        C_cmd_Set_One_Camera_Config = 15,
        C_cmd_Set_Camera_Id = 16,
        C_cmd_Set_Drawer_CalData = 17,
        C_cmd_Set_CanvasOffsets = 18,
        C_cmd_Define_Window = 19,
        C_cmd_Set_Audit_Image_Options = 20,
        C_cmd_Set_Operational_Options = 21,
        C_cmd_Set_Debug_Options = 22,
        C_cmd_tagCode_upload = 53,

        // camera bootloader
        BL_QUERY_RESPONSE = 0x40,
        BL_ERASE_RESPONSE = 0x41,
        BL_PROGRAM_RESPONSE = 0x42,
        BL_DATA_RESPONSE = 0x43,
        BL_COMMAND = 0x44,

        // PCB reports
        SET_DRAWER_OPEN = 0x51,
        SET_DRAWER_CLOSE = 0x52,
        SEND_HEALTH_DATA = 0x53,
        SEND_CAMERA_HEALTH_DATA = 0x54,
        SET_PITCH_CHANGED = 0x55,
        CHARGER_STATUS = 0x56,
        FRONT_BUTTON_PRESSED = 0x57,
        REPORT_ERROR_STATE = 0x58,
        COMMAND_RESPONSE = 0x59,
        COMMAND_ACCEPTED = 0x5A,

        // PCB bootloader
        BOOT_COMMAND = 0x5D,
        BOOT_FATAL_ERROR = 0x5E,
        BOOT_HAS_SREC = 0x5F,
        BOOT_ICMD_STATUS = 0x60,
        BOOT_BAD_APP_FW = 0x61,

        // PCB commands
        LOCK_BOX = 0x62,
        SET_SYSTEM_MODE = 0x63,
        CAMERA_SET_POWER = 0x64,
        CALIBRATION_QUERY_LOCK = 0x65,
        SET_LOCK_DELAY = 0x66,
        POWER_SET_BATTERY_EJECT_MODE = 0x67,
        POWER_OFF_SYSTEM = 0x68,

        // maintenance commands (SendMaintCommand)
        CMD_L0_IMAGE_SETTINGS = 0x70,
        CMD_OPERATIONAL_SETTINGS = 0x71,
        CMD_DEBUG_OPTIONS = 0x72,
        SET_IMAGE_STORAGE_OPTION = CMD_L0_IMAGE_SETTINGS
    }

    /// <summary>
    /// Result code in byte 1 of a COMMAND_RESPONSE (PCB) or C_cmd_Response (camera) payload. Several
    /// parts name the same codes differently; those names are aliases of one value.
    /// </summary>
    public enum ResponseErrorTypes : byte
    {
        success = 0,
        badArguments,
        unlockCouldNotUnlock,
        busy,
        calibrationUnlocked,
        calibrationLocked,
        cameraNotOnline,
        lockSpontaneouslyUnlocked,
        lockSpontaneouslyLocked,
        badMemAddr,
        badDataLen,
        badCRC,
        badJump,
        badBlank1,
        badBlank2,
        recordTypeError,
        eraseFailure,
        fieldUpdateNotArmed,
        programFailure,
        corruptFile,
        notSupported,
        badState,
        timeout,
        unknownError,

        NoError = success,
        None = success,
        Success = success,
        PC_RESPONSE_OK = success,
        FAIL_TO_LOCK = badArguments,
        FAIL_TO_UNLOCK = unlockCouldNotUnlock,
        FAIL_UNEXPECTED_UNLOCK = lockSpontaneouslyUnlocked,
        SpontaneousUnlock = lockSpontaneouslyUnlocked,
        FAIL_UNEXPECTED_LOCK = lockSpontaneouslyLocked,
        CameraFault = cameraNotOnline,
        FAIL_CORRUPT_ROI_DATA = corruptFile
    }

    /// <summary>
    /// Payload byte of a PCB LOCK_BOX command.
    /// </summary>
    public enum LockCommand : byte
    {
        Lock,
        Unlock,
        UnlockMaintenance
    }

    /// <summary>
    /// Camera power requests the PCB turns into CAMERA_SET_POWER. The configurator's names are the
    /// PCB's codes: ExitAll is the all-camera code 1 (Sleep), Listen the per-camera code 2 (Low),
    /// Operate the per-camera code 3 (PowerDownFirmware, which Full sends to all cameras).
    /// </summary>
    public enum PowerState
    {
        Full,
        Low,
        Sleep,
        PowerDownFirmware,
        PowerDownFinal,
        ExitAll = Sleep,
        Listen = Low,
        Operate = PowerDownFirmware
    }

    /// <summary>
    /// Second payload byte of a camera C_cmd_Train_ROI command.
    /// </summary>
    public enum TrainMode : byte
    {
        IDLE,
        DONE
    }

    /// <summary>
    /// Lock state changes the PCB reports to the mediator.
    /// </summary>
    public enum LockStateEvent
    {
        LOCKED,
        UNLOCKED,
        LOCK_FAILURE,
        UNLOCK_FAILURE,
        SPONTANEOUS_LOCK,
        SPONTANEOUS_UNLOCK
    }

    /// <summary>
    /// Byte 0 of a PCB REPORT_ERROR_STATE payload.
    /// </summary>
    public enum ReportErrorStateErrors : byte
    {
        Other,
        CameraFailure,
        LockFailure,
        SpontaneousLock,
        SpontaneousUnlock
    }

    /// <summary>
    /// Which cameras a maintenance command goes to.
    /// </summary>
    public enum CameraID
    {
        All
    }

    public class SoftwareVersion
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Fixed-point transform from a camera's frame to the master camera's frame.
    /// </summary>
    public struct FixedAffine
    {
        public int cos;
        public int sin;
        public int sdx;
        public int sdy;
    }

    /// <summary>
    /// Drawer calibration sent to one camera.
    /// </summary>
    public class CameraDrawerCalData
    {
        public int drawer;
        public int dotToDotSpacing;
        public int edgeToCenterOffset;
        public FixedAffine camToMaster;
    }

    /// <summary>
    /// A colour tag code a camera read in a region and how many times it read it.
    /// </summary>
    public class TagCandidate
    {
        public int Code;
        public int Count;
    }

    /// <summary>
    /// The colour tag candidates one camera reported for one region (CameraId).
    /// </summary>
    public class CameraTagData
    {
        public int Camera;
        public int CameraId;
        public List<TagCandidate> TagCandidates = new List<TagCandidate>();

        /// <summary>
        /// The code read most often, when it was read more than 50 times and more than twice as often
        /// as any other; otherwise null.
        /// </summary>
        public int? ValidTagCode
        {
            get
            {
                var sorted = TagCandidates.Where(t => t.Count > 0).OrderByDescending(t => t.Count).ToList();
                if (sorted.Count == 0 || sorted[0].Count <= 50)
                    return null;
                if (sorted.Count > 1 && sorted[0].Count <= sorted[1].Count * 2)
                    return null;
                return sorted[0].Code;
            }
        }

        public string LogInfo()
        {
            var sb = new StringBuilder(string.Format("Camera {0} region {1}:", Camera, CameraId));
            foreach (var tc in TagCandidates.Where(t => t.Count > 0))
            {
                sb.Append(string.Format(" {0}x{1}", tc.Code, tc.Count));
            }
            return sb.ToString();
        }

        public string LogInfoHex()
        {
            return string.Join(" ", TagCandidates.Where(t => t.Count > 0).Select(t => string.Format("{0:X}x{1}", t.Code, t.Count)));
        }
    }

    /// <summary>
    /// Match scores (0 to 100) of one region against its empty-pocket signature and its three present
    /// signatures. absentGuess is set when no empty-pocket signature was stored and the generic one
    /// was used.
    /// </summary>
    public class DetectionScores
    {
        public int absent;
        public int[] present = new int[3];
        public bool absentGuess;
    }

    /// <summary>
    /// A pair of colours (index into signature A and B) that match with the given factor.
    /// </summary>
    class ColorMatches
    {
        public int indexA;
        public int indexB;
        public double maxMatchFactor;
    }

    /// <summary>
    /// One camera's view of a drawer in drawer pixels: its limits, centre, and the cut line between it
    /// and the next camera.
    /// </summary>
    struct CameraViewData
    {
        public int leftLimit;
        public int rightLimit;
        public int center;
        public int cutLine;
    }

    /// <summary>
    /// A hole item of a foam file.
    /// </summary>
    class Hole : AlriTra.Common.RoiData
    {
        public string holeName;
    }
}
