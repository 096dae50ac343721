using System;
using System.Collections.Generic;
using System.Drawing;
using Common.FoamFile;

namespace AlriTra.Common
{
    /// <summary>
    /// State of the tool box as the PCB and the mediator report it. The drawer values are the drawer
    /// numbers (1 to 14) the PCB sends when a drawer opens; DrawersClosed (0) means every drawer is shut.
    /// ALL is the PCB's report of the state of all drawers at start-up.
    /// </summary>
    public enum BoxState
    {
        DrawersClosed = 0,
        Drawer1, Drawer2, Drawer3, Drawer4, Drawer5, Drawer6, Drawer7,
        Drawer8, Drawer9, Drawer10, Drawer11, Drawer12, Drawer13, Drawer14,
        BoxErrorDrawerClosed,
        NONE,
        ALL = 0xFF,
        // Other names the GUI reads for the all-drawers-closed report.
        Closed = DrawersClosed,
        Opened = DrawersClosed,
        Present = DrawersClosed,
        InterfaceClosed = DrawersClosed
    }

    /// <summary>
    /// How a drawer was seen to close. NOT_MEASURED is a normal close (no pitch measured), which is
    /// the good close training waits for.
    /// </summary>
    public enum DrawerClosedStatus
    {
        DEFAULT,
        NOT_MEASURED,
        SECURE,
        DRIFTED,
        Good = NOT_MEASURED
    }

    /// <summary>
    /// What tool detection decided for a pocket.
    /// </summary>
    public enum DetectedState
    {
        StateNotInstalled,
        StateCorrect,
        StateMissing,
        StateAbnormal,
        Present,
        Correct_Unsecured,
        Correct_No_Source_Detected,
        MissingToolOrCover,
        Angle_Sensor_Error
    }

    /// <summary>
    /// Detection result of one pocket: its state and, when a colour tag was read, the tag's code.
    /// </summary>
    public class PocketDetectionData
    {
        public int PocketId { get; set; }
        public int? ColorTag { get; set; }
        public DetectedState State { get; set; }

        public string LogInfo()
        {
            return string.Format("Pocket {0}: {1}{2}", PocketId, State,
                ColorTag.HasValue ? string.Format(" tag {0:X}", ColorTag.Value) : string.Empty);
        }
    }

    public enum ToleranceType
    {
        Drawer
    }

    public enum CalMessageType
    {
        Full,
        StartDewarpCalibration,
        StartHorzCalibration,
        WhiteBalanceCalibration,
        UpdateSelectedDrawers,
        DebugDataMode,
        ConfigStatus,
        ConfigComplete,
        ConfigFail,
        ErrorMessage,
        SuccessMessage,
        LOCK,
        UNLOCK,
        CAL_LOCK = LOCK,
        CAL_UNLOCK = UNLOCK
    }

    /// <summary>
    /// A calibration or configuration status message passed between the GUI and the middleware.
    /// </summary>
    public class CalMessage
    {
        public CalMessageType Type { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The camera system layout sent to each camera: number of cameras and drawers, and each drawer's
    /// position (one byte each).
    /// </summary>
    public class CameraSystemConfig
    {
        public int cameraCount;
        public int drawerCount;
        public byte[] drawerPositions;
    }

    /// <summary>
    /// Calibration a camera holds for one drawer.
    /// </summary>
    public class DrawerCalData
    {
        public double fidSpacingInPixels;
        public byte imageResolution;
        /// <summary>
        /// Left offset of each camera's canvas in the drawer's coordinates, indexed by camera.
        /// </summary>
        public int[] offsets = new int[0];
        public int canvasWidth;
    }

    /// <summary>
    /// Settings held on a camera's chip.
    /// </summary>
    public class CameraChipData
    {
        public ImageStorageOptions auditOptions;
        /// <summary>
        /// The image brightness the camera aims for (recorded at calibration, -1 when unknown).
        /// </summary>
        public int targetIntensity = -1;
        /// <summary>
        /// First column of the camera's window (null until the horizontal calibration set it) and the rows
        /// the window falls across its width.
        /// </summary>
        public int? windowColumn;
        public int windowSkew;
    }

    /// <summary>
    /// Calibration data of one camera: its chip settings and per-drawer calibration.
    /// </summary>
    public class CameraCalData
    {
        public int nDrawers;
        public CameraChipData camChipData = new CameraChipData();
        public DrawerCalData[] drawerCalData = new DrawerCalData[0];
    }

    public enum ImageType
    {
        Normal,
        AUDIT,
        SilhouetteTune
    }

    /// <summary>
    /// Foam items that could not be aligned to the drawer image during training, for the GUI to show.
    /// </summary>
    public class TrainingAlignmentError
    {
        public bool DebugImagesAvailable { get; set; }
        public string Message { get; set; }
        public Rectangle RoiErrorWindow { get; set; }
        public List<FoamItemRoi> Items { get; set; }
    }

    /// <summary>
    /// Lock board switch delays in milliseconds.
    /// </summary>
    public class LockDelayInfo
    {
        public int UnlockDelay { get; set; }
        public int LockDelay { get; set; }
    }

    /// <summary>
    /// Which charger parts the box has.
    /// </summary>
    [Flags]
    public enum ChargerConfig
    {
        None = 0,
        InternalBattery = 1,
        ExternalBatteries = 2,
        ChargerPi = 4,
        Lockboard = 8,
        Locker = 16
    }

    public enum BatteryEjectModeCommand
    {
        Release,
        Activate
    }
}
