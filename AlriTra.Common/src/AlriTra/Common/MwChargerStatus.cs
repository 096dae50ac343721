using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlriTra.Common
{
    /// <summary>
    /// Reading of the charger's status report (payload of a charger status message): one record for
    /// the UPS battery, then one per battery slot. A record is 5 bytes: the battery's state, then its
    /// serial number as a little-endian 32-bit number (0 when no battery is there).
    /// </summary>
    public partial class ChargerStatus
    {
        private const int RECORD_SIZE = 5;

        public ChargerStatus(ChargerConfig config, int numBatteries)
        {
            Config = config;
            UPS_Status = new BatteryStatus { BatteryState = BatteryState.Disconnected };
            BatteryStatuses = Enumerable.Range(0, numBatteries)
                .Select(i => new BatteryStatus { BatteryState = BatteryState.Disconnected }).ToList();
        }

        /// <summary>
        /// The charger parts of the box the report comes from.
        /// </summary>
        public ChargerConfig Config { get; private set; }

        /// <summary>
        /// Takes in a status report; returns false (and keeps the last state) when the report is too
        /// short for the UPS and every slot.
        /// </summary>
        public bool ProcessChargerStatusData(byte[] data)
        {
            int needed = RECORD_SIZE * (BatteryStatuses.Count + 1);
            if (data == null || data.Length < needed)
            {
                Log.Write(Log.Type.WARN, "Charger status report too short: {0} bytes, {1} expected", data == null ? 0 : data.Length, needed);
                return false;
            }
            ReadRecord(data, 0, UPS_Status);
            for (int i = 0; i < BatteryStatuses.Count; i++)
            {
                ReadRecord(data, RECORD_SIZE * (i + 1), BatteryStatuses[i]);
            }
            return true;
        }

        private static void ReadRecord(byte[] data, int offset, BatteryStatus battery)
        {
            battery.BatteryState = (BatteryState)data[offset];
            uint serial = BitConverter.ToUInt32(data, offset + 1);
            battery.SerialNumber = serial == 0 ? string.Empty : serial.ToString("X8");
        }

        public string LogInfo()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("UPS: {0} {1}", UPS_Status.BatteryState, UPS_Status.SerialNumber);
            for (int i = 0; i < BatteryStatuses.Count; i++)
            {
                sb.AppendFormat("; slot {0}: {1} {2}", i + 1, BatteryStatuses[i].BatteryState, BatteryStatuses[i].SerialNumber);
            }
            return sb.ToString();
        }
    }
}
