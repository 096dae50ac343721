using System;
using System.Collections.Generic;
using System.Linq;
using AtcAdminDatabase;
using AlriTra.Common;

namespace AtcSystemService
{
    /// <summary>
    /// Compares the list of employees with tools issued from checkout boxes at the time
    /// this was created (construction time) vs. at the time Complete is called.  For any employees
    /// where the value of HasIssuedTools has changed, the Employee information will be sent to the
    /// devices.
    /// 
    /// Usage Note: tool issue/check in transactions need to be complete before creating and before
    /// calling Complete on this guy.
    /// </summary>
    public class EmployeeUpdateOnIssuedTool : IDisposable
    {
        IReadWriteDal mDal;
        Mediator mMediator;
        List<int> mEmployeesWithToolsIssuedFromToolboxes;
        bool mCompleted;

        public EmployeeUpdateOnIssuedTool(IReadWriteDal dal, Mediator mediator)
        {
            // When the multi-box check is off, every field stays null, so Complete only sets the
            // completed flag and returns, and Dispose stays quiet.
            if (!mediator.MultipleBoxIssuedToolCheckEnabled)
            {
                return;
            }

            mDal = dal;
            mMediator = mediator;
            // This snapshot must be taken before the issue or check-in runs, or the comparison in
            // Complete sees no change.
            mEmployeesWithToolsIssuedFromToolboxes = dal.EmployeesWithToolsIssuedFromToolboxes();
        }

        public void Complete()
        {
            mCompleted = true;
            if (mDal == null)
            {
                return;
            }

            try
            {
                var postIssue = mDal.EmployeesWithToolsIssuedFromToolboxes();

                // Symmetric difference of the two snapshots: ids that gained issued tools plus ids
                // that lost them. An id in both lists is skipped; Except removes duplicates.
                var fullChangeSet = postIssue.Except(mEmployeesWithToolsIssuedFromToolboxes).Union(mEmployeesWithToolsIssuedFromToolboxes.Except(postIssue));

                foreach (var employeeId in fullChangeSet)
                {
                    // Each employee gets its own try, so one failed lookup or device push is
                    // logged and the loop moves on to the rest.
                    try
                    {
                        var employee = mDal.GetEmployeeByEmployeeId(employeeId).CopyToWcfEmployee();
                        Log.Write("Employee {0}/{1} HasIssuedTool status changed. Send updates to the devices.", employee.EmployeeId, employee.FormatName());
                        mMediator.EmployeeUpdateOnDevices(employee, mDal, null);

                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.EXP, "Failed for employee {0}: {1}", employeeId, ex);
                        mMediator.EventLogCreate(new AtcDataContracts.WcfEventLog
                        {
                            ActionId = 2,
                            EventTime = DateTime.UtcNow,
                            AffectedEmployeeId = employeeId,
                            Data = Common.Resources.GUIStrings.EmployeeHasIssuedToolsFailedToUpdate
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                mMediator.EventLogCreate(new AtcDataContracts.WcfEventLog
                {
                    ActionId = 2,
                    EventTime = DateTime.UtcNow,
                    Data = Common.Resources.GUIStrings.EmployeeHasIssuedToolsFailedToUpdate
                });
            }
        }

        public void Dispose()
        {
            // This only logs; it never runs Complete, so devices get no updates unless the caller
            // completes first.
            if (!mCompleted)
            {
                Log.Write(Log.Type.ERR, "Disposed without completing!!!");
            }
        }
    }
}
