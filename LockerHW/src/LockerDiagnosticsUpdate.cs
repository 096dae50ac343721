/*
 * Carries one step of a locker diagnostics scan; Type tells which fields hold data, and the others
 * keep their default of zero or null.
 */
using System.Collections.ObjectModel;
using AlriTra.Common;

namespace LockerHW
{
    public class LockerDiagnosticsUpdate : IDiagnosticsUpdate
    {
        public int NumAntennae;
        public int LastPortScanned;
        public int TagsReadLastScan;

        /// <summary>
        /// One read-only tag list per port scanned, in scan order.
        /// </summary>
        public ReadOnlyCollection<ReadOnlyCollection<RfidTagReadInfo>> ScanLists;

        public DiagnosticsUpdateTypes Type { get; private set; }

        public LockerDiagnosticsUpdate(DiagnosticsUpdateTypes type)
        {
            this.Type = type;
        }
    }
}
