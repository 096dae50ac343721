using System;
using System.Linq;
using DranoRio;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// The camera box audit's drawer bookkeeping (BoxAuditWindow): marked drawers are rows of the
    /// DrawerScans table with a non-zero State; a drawer's scan during the audit clears its mark.
    /// </summary>
    public partial class MediatorGUI
    {
        private void SubscribeAudit()
        {
            BoxEventAggregator.GetEvent<MediatorMarkDrawersForAudit>().Subscribe(OnMarkDrawersForAudit, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<MediatorToolDetectionStates>().Subscribe(OnToolDetectionStatesDuringAudit, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Marks the given drawer, or every drawer of the box when null, as still to be scanned.
        /// </summary>
        private void OnMarkDrawersForAudit(int? drawer)
        {
            int[] drawers = drawer.HasValue ? new[] { drawer.Value } : Enumerable.Range(1, mBox == null ? 0 : mBox.NumDrawers).ToArray();
            SetDrawerScanState(drawers, 1);
            BoxEventAggregator.GetEvent<MediatorDrawersMarkedForAudit>().Publish(new object());
        }

        /// <summary>
        /// A drawer scanned during the audit loses its mark, then the audit is told.
        /// </summary>
        private void OnToolDetectionStatesDuringAudit(DrawerToolDetectionStates states)
        {
            if (!AuditingBox)
            {
                return;
            }
            SetDrawerScanState(new[] { states.drawer }, 0);
            BoxEventAggregator.GetEvent<MediatorDrawerGoodScanDuringAudit>().Publish(states.drawer);
        }

        private void SetDrawerScanState(int[] drawers, int state)
        {
            if (DbConnection == null)
            {
                return;
            }
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                foreach (int d in drawers)
                {
                    DrawerScan scan = db.DrawerScans.FirstOrDefault(s => s.Drawer == d);
                    if (scan == null)
                    {
                        scan = new DrawerScan { Drawer = d };
                        db.DrawerScans.AddObject(scan);
                    }
                    scan.State = state;
                    scan.Time = DateTime.UtcNow;
                    scan.EmployeeId = mCurrentEmployee == null ? (int?)null : mCurrentEmployee.EmployeeId;
                }
                db.SaveChanges();
            }
        }
    }
}
