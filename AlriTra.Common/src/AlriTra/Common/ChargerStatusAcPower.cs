namespace AlriTra.Common
{
    public partial class ChargerStatus
    {
        /// <summary>
        /// Whether the charger reports mains (AC) power; set by the charger that reads the report.
        /// </summary>
        public bool AC_Present { get; set; }
    }
}
