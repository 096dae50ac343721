using System.Collections.Generic;

namespace AlriTra.Common
{
    public enum BatteryState
    {
        Disconnected
    }

    public class BatteryStatus
    {
        public string SerialNumber { get; set; }
        public BatteryState BatteryState { get; set; }
    }

    /// <summary>
    /// The charger's report: the UPS battery and the batteries in the charger's slots.
    /// </summary>
    public partial class ChargerStatus
    {
        public BatteryStatus UPS_Status { get; set; }
        public List<BatteryStatus> BatteryStatuses { get; set; }
    }
}
