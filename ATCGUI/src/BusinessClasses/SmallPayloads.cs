using System;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// A drawer closed before its scan was complete (published on MediatorIncompleteDrawerScan).
    /// </summary>
    public class BadDrawerScanPayload
    {
        public ReturnValue Value;
        public string Description;
        public int Drawer;
        public bool TrainingMode;
    }

    /// <summary>
    /// A calibration image from one camera, packaged as the middleware sends it.
    /// </summary>
    public class CalImage
    {
        public int CamIndex;
        public byte[] Image;
    }

    /// <summary>
    /// A charger reply: the command it answers and its payload bytes.
    /// </summary>
    public struct ChargerResponse
    {
        public int command;
        public byte[] payload;
    }

    /// <summary>
    /// Charger command codes as they come back in ChargerResponse.command (the PCB's
    /// POWER_SET_BATTERY_EJECT_MODE command, 0x67).
    /// </summary>
    public enum MessageType : byte
    {
        ChargerBatteryEjectSet = 0x67,
    }

    /// <summary>
    /// Payload values of charger replies: the eject-mode reply echoes the mode set, so Activate
    /// confirms eject mode.
    /// </summary>
    public enum ChargerConstants : byte
    {
        BatteryEjectConfirm = (byte)BatteryEjectModeCommand.Activate,
    }

    /// <summary>
    /// Single: one person audits; Dual: a second employee confirms by badge.
    /// </summary>
    public enum AuditType
    {
        Single,
        Dual,
    }
}
