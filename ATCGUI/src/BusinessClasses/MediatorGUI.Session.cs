using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Common;
using ATCGUI.BusinessClasses.Logout;
using ATCGUI.BusinessClasses.Tools;
using DranoRio;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Badge login, unlock, lock and logout of a session.
    /// </summary>
    public partial class MediatorGUI
    {
        /// <summary>
        /// A badge was read (badge reader or keyboard wedge). During an audit the badge only
        /// identifies the auditor; otherwise a known, active badge starts a login.
        /// </summary>
        private void OnRawBadgeScan(string badge)
        {
            if (string.IsNullOrWhiteSpace(badge) || DbConnection == null)
            {
                return;
            }
            badge = badge.Trim();

            Employee employee = LoadEmployeeByBadge(badge);
            if (employee == null)
            {
                Log.Write(Log.Type.Warning, "Badge {0} is not assigned to an active employee", badge);
                CreateLogEvent(LogActions.UnauthorizedUser, badge);
                PlaySound(SoundFiles.Wav_failure);
                return;
            }

            BoxEventAggregator.GetEvent<ValidBadgeScanned>().Publish(employee);

            // Audits, a running session and a blocked box take no new login.
            if (AuditingBox || UserLoggedIn || UserLoggingOut || mBlockNewUser || !SystemInitialized)
            {
                return;
            }

            PendingEmployee = employee;
            BoxEventAggregator.GetEvent<MediatorInputMonitorRequestedUnlock>().Publish(employee);
        }

        /// <summary>
        /// The employee holding this badge, with the permissions of all their profiles; null when
        /// no employee has it or it was deactivated.
        /// </summary>
        public Employee LoadEmployeeByBadge(string badge)
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                var dbEmployee = db.Employees.Include("Profiles").FirstOrDefault(e => e.BadgeNumber == badge);
                if (dbEmployee == null || dbEmployee.BadgeNumber == WpfConsts.DeactivatedBadge)
                {
                    return null;
                }
                return ToEmployee(dbEmployee);
            }
        }

        /// <summary>
        /// A task is permitted when any of the employee's profiles permits it.
        /// </summary>
        private static Employee ToEmployee(ATCGUI.Employee dbEmployee)
        {
            var permissions = new Dictionary<BoxProfileTasks, bool>();
            foreach (BoxProfileTasks task in Enum.GetValues(typeof(BoxProfileTasks)))
            {
                permissions[task] = dbEmployee.Profiles.Any(p => p.Permits(task));
            }
            return new Employee
            {
                EmployeeId = dbEmployee.EmployeeId,
                EmployeeName = dbEmployee.EmployeeName,
                BadgeNumber = dbEmployee.BadgeNumber,
                ImageTimeStamp = dbEmployee.ImageTimeStamp,
                BiometricTimeStamp = dbEmployee.BiometricsTimeStamp,
                FaceTimeStamp = dbEmployee.FaceTimeStamp,
                HasIssuedTools = dbEmployee.HasIssuedTools,
                TaskPermissions = permissions
            };
        }

        /// <summary>
        /// The stand-in employee of a locked box: id -1, no task permitted.
        /// </summary>
        private static Employee CreateLockedEmployee()
        {
            var permissions = new Dictionary<BoxProfileTasks, bool>();
            foreach (BoxProfileTasks task in Enum.GetValues(typeof(BoxProfileTasks)))
            {
                permissions[task] = false;
            }
            return new Employee { EmployeeId = -1, EmployeeName = "", TaskPermissions = permissions };
        }

        /// <summary>
        /// The login's last step (after biometrics, banner and work location): open the box.
        /// </summary>
        public void UnlockBox(bool prodMode)
        {
            BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Publish(prodMode);
        }

        /// <summary>
        /// A tool crib has no lock hardware to answer the unlock (login, or staying logged in after
        /// an audit): it is open at once, so the answer is given here, as LockBox gives the lock's.
        /// </summary>
        private void OnUnlockToolBox(bool prodMode)
        {
            if (HardwareType == DeviceHardwareTypes.Tool_Crib)
            {
                BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(new MsgResponse { Value = ReturnValue.NoError, Description = "" });
            }
        }

        /// <summary>
        /// The hardware answered the unlock: a success starts the session of the pending employee.
        /// </summary>
        private void OnLogInComplete(MsgResponse response)
        {
            if (IsSuccess(response.Value) && PendingEmployee != null)
            {
                CurrentEmployee = PendingEmployee;
                UserLoggedIn = true;
                CreateLogEvent(LogActions.BoxUnlocked);
                LogoutMonitor.StartAutoLogoffTimer("UserSession");
                BoxEventAggregator.GetEvent<MediatorUserLoggedInOut>().Publish(true);
            }
            else
            {
                Log.Write(Log.Type.Warning, "Login not completed: {0} {1}", response.Value, response.Description);
                PendingEmployee = null;
            }
        }

        /// <summary>
        /// Success as the parts spell it: the middleware answers Success, the locker hardware Ok and
        /// the kiosk's own steps NoError.
        /// </summary>
        public static bool IsSuccess(ReturnValue value)
        {
            return value == ReturnValue.OK || value == ReturnValue.SUCCESS || value == ReturnValue.NoError;
        }

        /// <summary>
        /// Starts the logout chain (LogOutManagerBox). forceLogOut or a timer-fired logout skips the
        /// alert warning screen; Resolution is the keep-alive passed on to the lock command.
        /// </summary>
        public void LogOutUser(bool Resolution, bool forceLogOut = false, bool firedFromTimerThread = false)
        {
            BoxEventAggregator.GetEvent<LogOutStart>().Publish(new LogOutStartArgs
            {
                KeepAlive = Resolution,
                BypassLogOutWarnings = forceLogOut || firedFromTimerThread
            });
        }

        /// <summary>
        /// Locks the box. The camera middleware answers on MediatorLockCmdResponse and with its
        /// image upload and tool states; a box without it (locker, emulated crib) locks on its own,
        /// so those answers are given here.
        /// </summary>
        public void LockBox(bool keepAlive)
        {
            EventHandler handler = MediatorRequestLockOfBox;
            if (handler != null)
            {
                handler(this, new boolEventArgs { value = keepAlive });
                return;
            }
            BoxEventAggregator.GetEvent<MediatorLockCmdResponse>().Publish(new MsgResponse { Value = ReturnValue.NoError, Description = "" });
            BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>().Publish(new MsgResponse { Value = ReturnValue.NoError, Description = "" });
            BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Publish(new int[0]);
        }

        /// <summary>
        /// Logout finished (box locked, images uploaded, tools resolved): the session ends.
        /// </summary>
        private void OnLogoutComplete(MsgResponse response)
        {
            UserLoggingOut = false;
            bool wasLoggedIn = UserLoggedIn;
            UserLoggedIn = false;
            PendingEmployee = null;
            CurrentEmployee = null;
            CurrentParentLocation = null;
            CurrentChildLocation = null;
            CurrentWorkOrder = null;
            ParentLocationString = "";
            ChildLocationString = "";
            if (wasLoggedIn)
            {
                BoxEventAggregator.GetEvent<MediatorUserLoggedInOut>().Publish(false);
            }
        }

        private void OnBlockNewUser(UserLogInBlockRequest request)
        {
            mBlockNewUser = request.WillBlock;
        }

        /// <summary>
        /// Locker door: the unlock completes the login; closing the door after a session (or during
        /// a locker audit) starts the RFID scan that finds the tools taken and returned.
        /// </summary>
        private void OnLockerDoorStateChange(DoorStatusInfo status)
        {
            if (mBox != null)
            {
                mBox.DoorOpen = status.Open;
            }

            if (status.Unlocked && !UserLoggedIn && PendingEmployee != null)
            {
                BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(new MsgResponse { Value = ReturnValue.NoError, Description = "" });
            }
            else if (!status.Open && !status.Unlocked && !status.Unlocking && UserLoggedIn && !ToolDetectionActive)
            {
                ToolDetectionActive = true;
                BoxEventAggregator.GetEvent<RequestRfidScan>().Publish(LockerReadTimeMSecs);
            }
        }

        /// <summary>
        /// A locker session ends with the scan after the door closed.
        /// </summary>
        private void OnSessionStatusSummary(SessionSummary summary)
        {
            if (HardwareType == DeviceHardwareTypes.Locker && UserLoggedIn && !UserLoggingOut && !AuditingBox)
            {
                LogOutUser(false, forceLogOut: true);
            }
        }
    }
}
