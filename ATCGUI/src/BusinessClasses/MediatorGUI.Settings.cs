using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AlriTra.Common;
using DranoRio;
using DranoRio.DisplayClasses;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Box parameters (the local Parameters table), the settings read from them, status types,
    /// the event log, sounds and the OS tools the menus launch.
    /// </summary>
    public partial class MediatorGUI
    {
        private int mLockerReadTimeMSecs = 6000;
        private int mDefaultToleranceValue;
        private ChargerConfig mChargerConfiguration;
        private ChargerDisplay mCharger;

        #region Settings

        public ImageStorageOptions AuditImageOption { get; private set; }
        public int ImageQuality { get; private set; }
        public bool BoxAuditDrawerConfirmEnabled { get; private set; }
        public bool BoxAuditIssuedToolConfirmEnabled { get; private set; }
        public bool ForceDualAudit { get; private set; }
        public bool ShowDrawerInfo { get; private set; }
        public bool WorkOrderEntryEnabled { get; private set; }
        public bool PromptToReturnOthersTool { get; private set; }
        public bool LogoutAfterDrawerOpenTimeout { get; private set; }
        public bool PlayAudioAfterDrawerOpenTimeout { get; private set; }
        public LogOutWarningOptions LogOutWarningOptions { get; private set; }
        public bool ServiceLockoutEnabled { get; private set; }
        public int ServiceLockoutAllowedAttempts { get; private set; }
        public int ServiceLockoutDurationMinutes { get; private set; }

        /// <summary>
        /// The encrypted service menu password.
        /// </summary>
        public string ServiceMenuAccess { get; private set; }

        /// <summary>
        /// The camera target intensity recorded at calibration; -1 when none was recorded.
        /// </summary>
        public int CameraTargetIntensity { get; set; }

        public DeviceHardwareRevisions HardwareRevision { get; private set; }

        public int DefaultToleranceValue
        {
            get { return mDefaultToleranceValue; }
            set
            {
                mDefaultToleranceValue = value;
                SetLongParameter(BoxParameterNames.DefaultTolerance, value);
            }
        }

        /// <summary>
        /// How long a locker's RFID scan reads; stored, and never below one second.
        /// </summary>
        public int LockerReadTimeMSecs
        {
            get { return mLockerReadTimeMSecs; }
            set
            {
                mLockerReadTimeMSecs = Math.Max(1000, value);
                SetLongParameter(BoxParameterNames.LockerReadTime, mLockerReadTimeMSecs);
            }
        }

        /// <summary>
        /// Which charger parts the box has; the service window sets it from the technician's answers.
        /// </summary>
        public ChargerConfig ChargerConfiguration
        {
            get { return mChargerConfiguration; }
            set { mChargerConfiguration = value; OnPropertyChanged("ChargerConfiguration"); }
        }

        public bool AreExternalBatteryBaysPresent
        {
            get { return mChargerConfiguration.HasFlag(ChargerConfig.ExternalBatteries); }
        }

        /// <summary>
        /// Battery display of a box with external battery bays; null otherwise.
        /// </summary>
        public ChargerDisplay Charger { get { return mCharger; } }

        private void LoadSettings()
        {
            AuditImageOption = (ImageStorageOptions)LoadLongParameter(BoxParameterNames.AuditImageOption, 0).Value;
            ImageQuality = LoadLongParameter(BoxParameterNames.ImageQuality, 75).Value;
            BoxAuditDrawerConfirmEnabled = LoadBooleanParameter(BoxParameterNames.BoxAuditDrawerConfirm, false);
            BoxAuditIssuedToolConfirmEnabled = LoadBooleanParameter(BoxParameterNames.BoxAuditIssuedToolConfirm, false);
            ForceDualAudit = LoadBooleanParameter(BoxParameterNames.ForceDualAudit, false);
            ShowDrawerInfo = LoadBooleanParameter(BoxParameterNames.ShowDrawerInfo, true);
            WorkOrderEntryEnabled = LoadBooleanParameter(BoxParameterNames.WorkOrderEntry, false);
            PromptToReturnOthersTool = LoadBooleanParameter(BoxParameterNames.PromptToReturnOthersTool, false);
            LogoutAfterDrawerOpenTimeout = LoadBooleanParameter(BoxParameterNames.LogoutAfterDrawerOpenTimeout, false);
            PlayAudioAfterDrawerOpenTimeout = LoadBooleanParameter(BoxParameterNames.PlayAudioAfterDrawerOpenTimeout, false);
            LogOutWarningOptions = (LogOutWarningOptions)LoadLongParameter(BoxParameterNames.LogOutWarningOptions, 0).Value;
            ServiceLockoutEnabled = LoadBooleanParameter(BoxParameterNames.ServiceLockoutEnabled, false);
            ServiceLockoutAllowedAttempts = LoadLongParameter(BoxParameterNames.ServiceLockoutAllowedAttempts, 3).Value;
            ServiceLockoutDurationMinutes = LoadLongParameter(BoxParameterNames.ServiceLockoutDurationMinutes, 0).Value;
            ServiceMenuAccess = LoadTextParameter(BoxParameterNames.ServiceMenuAccess);
            CameraTargetIntensity = LoadLongParameter(BoxParameterNames.TargetIntensity, -1).Value;
            HardwareRevision = (DeviceHardwareRevisions)LoadLongParameter(BoxParameterNames.HardwareRevision, 0).Value;
            mDefaultToleranceValue = LoadLongParameter(BoxParameterNames.DefaultTolerance, 0).Value;
            mLockerReadTimeMSecs = LoadLongParameter(BoxParameterNames.LockerReadTime, 6000).Value;
            ChargerConfiguration = (ChargerConfig)LoadLongParameter(BoxParameterNames.ChargerConfiguration, 0).Value;
            if (AreExternalBatteryBaysPresent && mCharger == null)
            {
                mCharger = new ChargerDisplay(this);
            }
        }

        /// <summary>
        /// Builds StatusTypeArray from the local StatusTypes table, ordered by id.
        /// </summary>
        private void LoadStatusTypes()
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                StatusTypeArray = db.StatusTypes.OrderBy(s => s.Id).ToList().Select(s => s.ToDisplay()).ToArray();
            }
        }

        #endregion

        #region Parameters

        public int? LoadLongParameter(BoxParameterNames name, int defaultValue)
        {
            Parameter p = FindParameter(name);
            return (p == null || p.ValueLong == null) ? defaultValue : p.ValueLong;
        }

        public string LoadTextParameter(BoxParameterNames name)
        {
            Parameter p = FindParameter(name);
            return p == null ? null : p.ValueText;
        }

        public bool LoadBooleanParameter(BoxParameterNames name, bool defaultValue)
        {
            Parameter p = FindParameter(name);
            return (p == null || p.ValueBoolean == null) ? defaultValue : p.ValueBoolean.Value;
        }

        private Parameter FindParameter(BoxParameterNames name)
        {
            string key = name.ToString();
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                return db.Parameters.FirstOrDefault(p => p.Name == key);
            }
        }

        public void SetLongParameter(BoxParameterNames name, int value)
        {
            SetParameter(name, p => p.ValueLong = value);
        }

        public void SetBooleanParameter(BoxParameterNames name, bool value)
        {
            SetParameter(name, p => p.ValueBoolean = value);
        }

        public void SetTextParameter(BoxParameterNames name, string value)
        {
            SetParameter(name, p => p.ValueText = value);
        }

        private void SetParameter(BoxParameterNames name, Action<Parameter> set)
        {
            if (DbConnection == null)
            {
                return;
            }
            string key = name.ToString();
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                Parameter p = db.Parameters.FirstOrDefault(x => x.Name == key);
                if (p == null)
                {
                    p = new Parameter { Name = key };
                    db.Parameters.AddObject(p);
                }
                set(p);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// A correct service password clears the count of bad attempts.
        /// </summary>
        public void ResetServiceAccessBadAttemptsCounter()
        {
            SetLongParameter(BoxParameterNames.ServiceAccessBadAttempts, 0);
        }

        /// <summary>
        /// The service lifted the service access lockout: clear the count and tell the password window.
        /// </summary>
        public void ReleaseServiceLock()
        {
            ResetServiceAccessBadAttemptsCounter();
            BoxEventAggregator.GetEvent<CancelServiceAccessLockout>().Publish(new object());
        }

        #endregion

        #region Event log

        public void CreateLogEvent(LogActions action)
        {
            CreateLogEvent(action, (string)null);
        }

        public void CreateLogEvent(LogActions action, string data)
        {
            ReportEvent(NewEvent(action, DateTime.UtcNow, CurrentEmployee.EmployeeId, data));
        }

        public void CreateLogEvent(LogActions action, int drawer)
        {
            CreateLogEvent(action, drawer, null);
        }

        public void CreateLogEvent(LogActions action, int drawer, string data)
        {
            EventLog e = NewEvent(action, DateTime.UtcNow, CurrentEmployee.EmployeeId, data);
            e.Drawer = drawer;
            ReportEvent(e);
        }

        public void CreateLogEvent(LogActions action, DateTime time, int employeeId)
        {
            CreateLogEvent(action, time, employeeId, null);
        }

        public void CreateLogEvent(LogActions action, DateTime time, int employeeId, string data)
        {
            ReportEvent(NewEvent(action, time, employeeId, data));
        }

        public void CreateLogEvent(LogActions action, BoxToolDisplay tool, string data)
        {
            CreateLogEvent(action, tool, CurrentEmployee.EmployeeId, data);
        }

        public void CreateLogEvent(LogActions action, BoxToolDisplay tool, int? employeeId)
        {
            CreateLogEvent(action, tool, employeeId, null);
        }

        public void CreateLogEvent(LogActions action, BoxToolDisplay tool, int? employeeId, string data)
        {
            EventLog e = NewEvent(action, DateTime.UtcNow, employeeId ?? -1, data);
            e.ToolId = tool.ToolId;
            e.Drawer = tool.Drawer;
            ReportEvent(e);
        }

        public void CreateLogEventList(LogActions action, List<BoxToolDisplay> tools)
        {
            CreateLogEventList(action, tools, null);
        }

        public void CreateLogEventList(LogActions action, List<BoxToolDisplay> tools, string data)
        {
            DateTime time = DateTime.UtcNow;
            SessionValues session = new SessionValues(CurrentEmployee, CurrentParentLocation, CurrentChildLocation, CurrentWorkOrder);
            BoxEventAggregator.GetEvent<ReportLogEventList>().Publish(tools.Select(t => t.LogEvent(action, session, data, time)).ToList());
        }

        /// <summary>
        /// A log row with the session's locations and work order; employee -1 (nobody) is stored as no employee.
        /// </summary>
        private EventLog NewEvent(LogActions action, DateTime time, int employeeId, string data)
        {
            EventLog e = new EventLog
            {
                EventTime = time,
                ActionId = (int)action,
                EmployeeId = employeeId == -1 ? (int?)null : employeeId,
                Data = data,
                WorkOrder = CurrentWorkOrder
            };
            if (CurrentParentLocation != null) { e.ParentId = CurrentParentLocation.ParentId; }
            if (CurrentChildLocation != null) { e.ChildId = CurrentChildLocation.ChildId; }
            return e;
        }

        private void ReportEvent(EventLog e)
        {
            BoxEventAggregator.GetEvent<ReportLogEvent>().Publish(e);
        }

        private void OnReportLogEvent(EventLog e)
        {
            OnReportLogEventList(new List<EventLog> { e });
        }

        /// <summary>
        /// Log events are kept in the local EventLog table and sent on to the service while connected.
        /// </summary>
        private void OnReportLogEventList(List<EventLog> events)
        {
            if (DbConnection == null || events == null || events.Count == 0)
            {
                return;
            }
            try
            {
                using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
                {
                    foreach (EventLog e in events)
                    {
                        db.EventLogs.AddObject(e);
                    }
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.DbError, "Could not store {0} log events: {1}", events.Count, ex);
            }
            SendEventsToService(events);
        }

        #endregion

        #region Sounds and OS tools

        /// <summary>
        /// Plays one of the box's spoken prompts (SoundHelper finds the file for the box's language).
        /// </summary>
        public void PlaySound(SoundFiles sound)
        {
            SoundHelper.Play(sound);
        }

        public void LaunchOsDateTimeSettings()
        {
            LaunchOsTool("control.exe", "timedate.cpl");
        }

        public void LaunchOsNetworkSettings()
        {
            LaunchOsTool("control.exe", "ncpa.cpl");
        }

        public void LaunchTouchScreenCalibration()
        {
            LaunchOsTool("tabcal.exe", "");
        }

        private void LaunchOsTool(string fileName, string arguments)
        {
            try
            {
                Process.Start(fileName, arguments);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Could not start {0} {1}: {2}", fileName, arguments, e.Message);
                BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse { Value = ReturnValue.Error, Description = e.Message, Buttons = ButtonOptions.OK });
            }
        }

        #endregion
    }
}
