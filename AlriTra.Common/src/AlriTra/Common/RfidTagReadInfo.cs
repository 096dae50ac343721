namespace AlriTra.Common
{
    /// <summary>
    /// One tag seen during an RFID scan of a locker: its EPC, how many times it was read in the
    /// scan, and the signal strength of the reads.
    /// </summary>
    public class RfidTagReadInfo
    {
        public string EpcTag { get; set; }
        public int ReadCount { get; set; }
        public int Rssi { get; set; }
    }
}
