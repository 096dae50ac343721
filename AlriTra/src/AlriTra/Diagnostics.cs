/*
 * Turns health telemetry packets from the PCB and from a camera into readable log text, scaling
 * ADC counts to volts with a separate factor for each source. Both parsers read 3-byte records: a
 * code byte followed by a 16-bit little-endian value. The PCB parser writes one HEALTH log entry
 * per record. The camera parser collects lines in a StringBuilder and logs them once at the end.
 * The camera parser also reports some findings back through the mediator: CameraReady errors for
 * configuration, init, communication and sync problems, untrained drawers, and the option flag
 * word.
 */
using System;
using System.Linq;
using System.Text;
using Common.Resources;
using AlriTra.Common;
using System.Xml.Linq;
using System.Collections.Concurrent;


namespace AlriTra
{
    public class Diagnostics
    {

        private string mName;

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Volts per count for a 10-bit range spanning 3.3 V, about 0.00322 V per count.
        /// </summary>
        private readonly double PCB_ADC_COUNTS_TO_VOLTS = 3.3 / Math.Pow(2, 10);
        /// <summary>
        /// Volts per count for a 16-bit range spanning 2.0 V, about 0.0000305 V per count.
        /// </summary>
        private readonly double CAM_ADC_COUNTS_TO_VOLTS = 2.0 / Math.Pow(2, 16);

        /// <summary>
        /// Used only by the camera parser, to report faults and store option flags.
        /// </summary>
        private IMediator mediator;

        public Diagnostics(string name, IMediator mediator)
        {
            Name = name;
            this.mediator = mediator;
        }

        /// <summary>
        /// Reads records from the first byte to the end, three bytes per record, and logs each one
        /// as it is decoded.
        /// </summary>
        public void ProcessPCBHealthData(byte[] data)
        {
            int spotCheck = 0;
            while (spotCheck < data.Length)
            {
                byte code = data[spotCheck++];
                // Low byte first, read as a signed short: bytes 0x00, 0x02 give 512, and bytes
                // 0xFF, 0xFF give -1.
                short val = (short)((data[spotCheck++]) | ((data[spotCheck++]) << 8));
                switch ((PCBHealthCodes)code)
                {
                    case PCBHealthCodes.Reserved:
                        Log.Write(Log.Type.HEALTH, "PCB: Reserved health code reported: {0}", val);
                        break;
                    case PCBHealthCodes.IlluminationCurrent:
                        Log.Write(Log.Type.HEALTH, "PCB: Illumination Current: {0}", val);
                        break;
                    case PCBHealthCodes.EthernetMonitor:
                        // The same times-3 scale is used for the four voltage monitors; a raw 512
                        // gives 512 * 3 * 3.3 / 1024 = 4.95.
                        Log.Write(Log.Type.HEALTH, "PCB: Ethernet 2.1V Monitor: {0}", val * 3 * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.CmosVoltageMonitor:
                        Log.Write(Log.Type.HEALTH, "PCB: 3.3V Monitor: {0}", val * 3 * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.Camera5VMonitor:
                        Log.Write(Log.Type.HEALTH, "PCB: Camera 5.0V Monitor: {0}", val * 3 * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.Lock5VMonitor:
                        Log.Write(Log.Type.HEALTH, "PCB: Lock 5.0V Monitor: {0}", val * 3 * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.LockCurrentMonitor:
                        // Uses 3.75 instead of the 3 used by the voltage monitors; a raw 512 gives
                        // 512 * 3.75 * 3.3 / 1024 = 6.1875.
                        Log.Write(Log.Type.HEALTH, "PCB: Lock Current Monitor: {0}", val * 3.75 * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.AccelerometerX:
                        // The accelerometer axes are logged as plain converter volts, with no
                        // extra multiplier.
                        Log.Write(Log.Type.HEALTH, "PCB: Accelerometer X: {0}", val * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.AccelerometerY:
                        Log.Write(Log.Type.HEALTH, "PCB: Accelerometer Y: {0}", val * PCB_ADC_COUNTS_TO_VOLTS);
                        break;
                    case PCBHealthCodes.Temperature:
                        // Integer division drops the low byte as a fraction: 0x1A80 (6784) logs as
                        // 26.
                        Log.Write(Log.Type.HEALTH, "PCB: Temperature: {0}", val / 256);
                        break;
                    case PCBHealthCodes.IlluminationStatus:
                        Log.Write(Log.Type.HEALTH, "PCB: Illumination Status: {0}", val);
                        break;
                    case PCBHealthCodes.FirmwareVersion:
                        // The firmware version record is consumed and not logged.
                        break;
                    default:
                        // Unknown codes do not stop parsing; the raw code and value are logged as
                        // a warning and the next record is read.
                        Log.Write(Log.Type.WARNING, "PCB: Unknown health status: code={0}, value={1}", code, val);
                        break;
                }
            }
        }
        /// <summary>
        /// data[0] is the camera index used in the heading and in every mediator call, and records
        /// start at byte 1; all text is logged as one entry at the end.
        /// </summary>
        public void ProcessCameraHealthData(byte[] data)
        {
            byte idx = data[0];
            // Filled by two records: the LSB record sets it and the MSB record ORs in the high
            // half and logs it, so the LSB must come first.
            int serialNumber = 0x00;
            int spotCheck = 1;
            StringBuilder cameraStateBuilder = new StringBuilder(String.Format("Camera {0} Health:", idx));
            while (spotCheck < data.Length)
            {
                byte code = data[spotCheck++];
                // Read unsigned, unlike the PCB values, so bytes 0xFF, 0xFF give 65535.
                ushort val = ((ushort)(data[spotCheck++] | (data[spotCheck++] << 8)));
                switch ((CameraHealthCodes)code)
                {
                    case CameraHealthCodes.Reserved:
                        cameraStateBuilder.Append(String.Format("\n    Reserved health code reported: {0}", val));
                        break;
                    case CameraHealthCodes.SerialNumberLSB:
                        serialNumber = val;
                        break;
                    case CameraHealthCodes.SerialNumberMSB:
                        // With LSB 0x0001 followed by MSB 0x0002 this gives 0x20001, logged as
                        // 131073.
                        serialNumber |= val << 16;
                        cameraStateBuilder.Append(String.Format("\n    Serial number: {0}", serialNumber));
                        break;
                    case CameraHealthCodes.BoardVersion:
                        cameraStateBuilder.Append(String.Format("\n    Board Version: {0}", val));
                        break;
                    case CameraHealthCodes.C3_3VMonitor:
                        // Monitors with a times-2 factor use it on top of the 2 V scale: a raw
                        // 32768 gives 32768 * 2 * 2.0 / 65536 = 2.0, and one without gives 1.0.
                        cameraStateBuilder.Append(String.Format("\n    3.3V monitor: {0}", val * 2 * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.C1_8VMonitor:
                        cameraStateBuilder.Append(String.Format("\n    1.8V Monitor: {0}", val * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.C1_2VMonitor:
                        cameraStateBuilder.Append(String.Format("\n    1.2V Monitor: {0}", val * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.CameraVDDMonitor:
                        cameraStateBuilder.Append(String.Format("\n    VDD 1.8V Monitor: {0}", val * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.CameraVAAMonitor:
                        cameraStateBuilder.Append(String.Format("\n    VAA 2.8V Monitor: {0}", val * 2 * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.CameraVCCTOMonitor:
                        cameraStateBuilder.Append(String.Format("\n    VCC 2.8V TO Monitor: {0}", val * 2 * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.C3_3VCurrentMonitorHigh:
                        cameraStateBuilder.Append(String.Format("\n    3.3V Current Monitor High Side Voltage: {0}", val * 2 * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.C1_2VDSPMonitor:
                        cameraStateBuilder.Append(String.Format("\n    1.2V DSP Monitor: {0}", val * CAM_ADC_COUNTS_TO_VOLTS));
                        break;
                    case CameraHealthCodes.Temperature:
                        // Integer division as in the PCB parser: 0x1A80 gives 26.
                        cameraStateBuilder.Append(String.Format("\n    Temperature: {0}", val / 256));
                        break;
                    case CameraHealthCodes.CameraStatusLow:
                        ushort status = val;
                        // Bits 0x01 and 0x02 each add a line, but they produce a single
                        // CameraReady configuration-required error even when both are set.
                        if ((status & 0x03) != 0)
                        {
                            if ((status & 0x01) != 0)
                                cameraStateBuilder.Append(String.Format("\n    camera ID not defined."));
                            if ((status & 0x02) != 0)
                                cameraStateBuilder.Append(String.Format("\n    system configuration not defined."));
                            mediator.CameraReady((int)idx, new Error(ReturnValue.CANBUS_ERROR_CONFIG_REQUIRED, GUIStrings.ConfigurationRequired));
                        }
                        // 0x081C is the union of the four bits tested inside (0x0004, 0x0008,
                        // 0x0010, 0x0800); these are only logged, with no mediator call.
                        if ((status & 0x081C) != 0)
                        {
                            if ((status & 0x0004) != 0)
                                cameraStateBuilder.Append(String.Format("\n    Window/Gain/Exposure not defined."));
                            if ((status & 0x0008) != 0)
                                cameraStateBuilder.Append(String.Format("\n    dewarp look up table not defined."));
                            if ((status & 0x0010) != 0)
                                cameraStateBuilder.Append(String.Format("\n    drawer constants not defined."));
                            if ((status & 0x0800) != 0)
                                cameraStateBuilder.Append(String.Format("\n    canvas offsets not defined."));
                        }
                        // A separate CameraReady failure, so a status with 0x01 and 0x40 set
                        // produces two CameraReady calls for one record.
                        if ((status & 0x0040) != 0)
                        {
                            cameraStateBuilder.Append(String.Format("\n    failed to initialize."));
                            mediator.CameraReady((int)idx, new Error(ReturnValue.FAILED, GUIStrings.CameraInitFailed));
                        }
                        // The remaining status bits only add log lines.
                        if ((status & 0x0080) != 0)
                            cameraStateBuilder.Append(String.Format("\n    failed to make Ethernet connection to PC."));
                        if ((status & 0x0100) != 0)
                            cameraStateBuilder.Append(String.Format("\n    temperature out of range."));
                        if ((status & 0x0200) != 0)
                            cameraStateBuilder.Append(String.Format("\n    voltage out of range."));
                        if ((status & 0x0400) != 0)
                            cameraStateBuilder.Append(String.Format("\n    does not have audit image options defined."));
                        if ((status & 0x1000) != 0)
                            cameraStateBuilder.Append(String.Format("\n    failed sync test."));
                        if ((status & 0x0020) != 0)
                            cameraStateBuilder.Append(String.Format("\n    does not have tool ROIs defined."));

                        break;
                    case CameraHealthCodes.CameraStatusHigh:
                        ushort status2 = val;
                        bool commDown = false;
                        String commCams = "";
                        // Each of bits 0x01 through 0x20 adds a name to commCams, and one combined
                        // error is sent at the end. For example, 0x0021 gives the
                        // GUIStrings.Camera text followed by "2", then "PCB".
                        if ((status2 & 0x0001) != 0)
                        {
                            commDown = true;
                            commCams += GUIStrings.Camera + " 2 ";
                            cameraStateBuilder.Append(String.Format("\n    failed to communicate to Slave1."));
                        }
                        if ((status2 & 0x0002) != 0)
                        {
                            commDown = true;
                            commCams += GUIStrings.Camera + " 3 ";
                            cameraStateBuilder.Append(String.Format("\n    failed to communicate to Slave2."));
                        }
                        if ((status2 & 0x0004) != 0)
                        {
                            commDown = true;
                            commCams += GUIStrings.Camera + " 4 ";
                            cameraStateBuilder.Append(String.Format("\n    failed to communicate to Slave3."));
                        }
                        if ((status2 & 0x0008) != 0)
                        {
                            commDown = true;
                            commCams += GUIStrings.Camera + " 5 ";
                            cameraStateBuilder.Append(String.Format("\n    failed to communicate to Slave4."));
                        }
                        if ((status2 & 0x0010) != 0)
                        {
                            commDown = true;
                            commCams += GUIStrings.Camera + " C ";
                            cameraStateBuilder.Append(String.Format("\n    failed to communicate to caboose."));
                        }
                        if ((status2 & 0x0020) != 0)
                        {
                            commDown = true;
                            commCams += "PCB ";
                            cameraStateBuilder.Append(String.Format("\n    failed to communicate to PCB."));
                        }
                        if (commDown == true)
                        {
                            mediator.CameraReady((int)idx, new Error(ReturnValue.FAILED, String.Format("{0} : {1}", GUIStrings.CommunicationFailure, commCams)));
                        }
                        break;
                    case CameraHealthCodes.SyncTestFlags:
                        // Zero means the test passed; any other value yields at least one non-zero
                        // half below and one CameraReady failure.
                        if (val == 0)
                        {
                            cameraStateBuilder.Append(String.Format("\n    Sync test completed successfully! Raw Flags = {0}", val));
                        }
                        else
                        {
                            string syncCams = String.Format("{0} : ", GUIStrings.SyncTestFailed);
                            // The high byte and the low byte each hold a camera number. For
                            // example, 0x0302 gives camera 3 in the high test and camera 2 in the
                            // low test, and both are listed in the error text.
                            ushort highCam = (ushort)(val / 256);
                            if (highCam != 0x00)
                            {
                                cameraStateBuilder.Append(String.Format("\n    Sync test failed! Camera {0} failed during high test. Raw Flags = {1}", highCam, val));
                                syncCams += String.Format("{0} {1} {2} ", GUIStrings.Camera, highCam, GUIStrings.High);

                            }
                            ushort lowCam = (ushort)(val & 0x0ff);
                            if (lowCam != 0x00)
                            {
                                cameraStateBuilder.Append(String.Format("\n    Sync test failed! Camera {0} failed during low test. Raw Flags = {1}", lowCam, val));
                                syncCams += String.Format("{0} {1} {2} ", GUIStrings.Camera, lowCam, GUIStrings.Low);

                            }
                            mediator.CameraReady((int)idx, new Error(ReturnValue.FAILED, syncCams));
                        }
                        break;
                    case CameraHealthCodes.OptionEnableFlags:
                        cameraStateBuilder.Append(String.Format("\n    Option enable flags value was {0}.", val));
                        // Stored in the mediator's options data under the camera index; the cast
                        // to short keeps the 16-bit pattern.
                        mediator.OperationalOptionsData[idx] = (short)val;
                        break;
                    case CameraHealthCodes.DrawerOpenSpeed:
                        cameraStateBuilder.Append(String.Format("\n    Drawer open maximum speed was {0} inches per second.", val));
                        break;
                    case CameraHealthCodes.DrawerCloseSpeed:
                        cameraStateBuilder.Append(String.Format("\n    Drawer close maximum speed was {0} inches per second.", val));
                        break;
                    case CameraHealthCodes.DrawerTrainingStatus:
                        cameraStateBuilder.Append(String.Format("\n    reported drawer training code of {0}.", val));
                        // Bits 0 to 13 map to drawers 1 to 14, and bits 14 and 15 are not
                        // examined. A value of 0x0005 reports drawers 1 and 3, each with its own
                        // ReportCameraTrainingStatus call.
                        for (int dno = 0; dno < 14; dno++)
                        {
                            // Math.Pow returns a double; the largest mask, 2^13 = 8192, fits in a
                            // short.
                            short bit = (short)Math.Pow(2, dno);
                            int realdno = dno + 1;
                            if ((val & bit) != 0)
                            {
                                cameraStateBuilder.Append(String.Format("\n    reported drawer {0} is untrained!", realdno));
                                mediator.ReportCameraTrainingStatus((int)idx, realdno);
                            }
                        }
                        break;
                    case CameraHealthCodes.FirmwareVersion:
                        // The firmware version record is consumed and not added to the text.
                        break;
                    default:
                        cameraStateBuilder.Append(String.Format("\n    Unknown health status: code={0}, value={1}", code, val));
                        break;
                }
            }
            // Written with the untyped Log.Write overload, unlike the PCB entries, which use the
            // HEALTH type.
            Log.Write(cameraStateBuilder.ToString());
        }
    }
}
