/*
 * Keeps the mediator's system alert list in step with alert update events. The constructor
 * subscribes to tool status and alert update events on the UI thread. Each AlertGeneralUpdate then
 * removes the matching alert, adds a new one built by ConstructAlert, or refreshes the employee
 * and time of an existing one. Alerts are matched by the pair of type and index, so this path adds
 * at most one alert for each pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Common;
using Common.Resources;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Payload of the UpdateAlertStatus event. Type and Index together identify an alert. Drawer,
    /// ToolId and PartNumber are only read for external duplicate colour tag alerts.
    /// </summary>
    public class AlertGeneralUpdate
    {
        public AlertTypes Type;
        public int Index;
        public AlertUpdateAction Action;
        public string Description;
        public int? EmployeeId;
        public string EmployeeName;
        public DateTime Occurrence;
        public int Drawer;
        public int ToolId;
        public string PartNumber;
    }

    public class AlertsManager : IDisposable
    {
        private MediatorGUI mMediator;

        public AlertsManager(MediatorGUI mediator)
        {
            //subscribe to events from the mediator
            mMediator = mediator;
            mMediator.BoxEventAggregator.GetEvent<ToolStatusChange>().Subscribe(OnToolStatusStateChanged, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<UpdateAlertStatus>().Subscribe(OnUpdateAlertStatus, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
        }

        public void Dispose()
        {
            //unsubscribe from the mediator
            mMediator.BoxEventAggregator.GetEvent<ToolStatusChange>().Unsubscribe(OnToolStatusStateChanged);
        }

        private void OnToolStatusStateChanged(ToolStatusChangeData data)
        {
        }

        private bool DoesStatusGenerateAlert(ToolState status)
        {
            switch (status)
            {
                case ToolState.Missing:
                case ToolState.ScanFailure:
                case ToolState.ManualDatabaseChange:
                case ToolState.WrongLocation:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A Remove action deletes the alert with the same type and index if one exists, and does
        /// nothing otherwise. Any other action adds an alert when none matches. When one does
        /// match, only CreateOrUpdateIfExists overwrites its employee and sets its occurrence to
        /// the current UTC time; other actions leave it unchanged.
        /// </summary>
        private void OnUpdateAlertStatus(AlertGeneralUpdate update)
        {
            if (update == null)
                return;

            var existingAlert = mMediator.SystemAlerts.FirstOrDefault(sa=>sa.Type == update.Type && sa.Index == update.Index);
            if (update.Action == AlertUpdateAction.Remove)
            {
                if (existingAlert != null)
                    mMediator.SystemAlertsRemove(existingAlert);
                return;
            }

            if (existingAlert == null)
            {
                mMediator.SystemAlertsAdd(ConstructAlert(update));
            }
            else if (update.Action == AlertUpdateAction.CreateOrUpdateIfExists)
            {
                existingAlert.EmployeeId = update.EmployeeId;
                existingAlert.EmployeeName = update.EmployeeName;
                existingAlert.Occurrence = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Picks the description text by alert type. A duplicate colour tag alert with tool 12 and
        /// part ABC gets text shaped like "&lt;tag text&gt; - (&lt;tool text&gt; = 12/ABC)", plus
        /// drawer, employee, part and tool details. Types not listed get an empty description.
        /// </summary>
        private static AlertItem ConstructAlert(AlertGeneralUpdate update)
        {
            string description;
            AlertItem newAlert;
            switch (update.Type)
            {
                case AlertTypes.ServiceTimeDeltaError:
                    description = GUIStrings.ServiceTimerError;
                    newAlert = new AlertItem(update.Type, update.Index, description);
                    break;

                case AlertTypes.ServiceTimeDeltaWarning:
                    description = GUIStrings.ServiceTimerWarning;
                    newAlert = new AlertItem(update.Type, update.Index, description);
                    break;

                case AlertTypes.ExternalDuplicateColorTag:
                    description = string.Format("{0} - ({1} = {2}/{3})", GUIStrings.ExternalDuplicateTag, GUIStrings.Tool, update.ToolId, update.PartNumber);
                    newAlert = new AlertItem(
                        update.Type,
                        update.Index,
                        description,
                        update.Drawer, update.EmployeeId, update.EmployeeName,
                        update.PartNumber, update.ToolId);
                    break;

                default:
                    description = string.Empty;
                    newAlert = new AlertItem(update.Type, update.Index, description);
                    break;
            }
            return newAlert;
        }
    }
}
