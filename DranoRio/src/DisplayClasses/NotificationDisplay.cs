/*
 * Holds the email and text event lists of a notification, the employee, employee group, device and
 * device group it is tied to, and the strings built from them for display. The WcfNotification
 * constructor copies the contract's event arrays into lists, and ToWcf flattens everything back
 * into arrays and ids. Setting EmployeeCurrent recomputes CanCurrentUserEdit from the
 * associations, so both constructors set the associations first. StatusTypeArray must be set
 * before EventsToEmail or EventsToText is read. MakeEditCopy and ShallowCopyFrom let the
 * EditableCopy base work on a copy with its own event lists and copy the fields back.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AtcDataContracts;
using Common.Resources;
using AlriTra.Common;

#endregion

namespace DranoRio.DisplayClasses
{
    #region NotificationDisplay

    public class NotificationDisplay : EditableCopy
    {
        #region Membervariables

        /// <summary>
        /// Status types passed to NotificationSupport when events are rendered; it must be non-null
        /// before EventsToEmail or EventsToText is read, because ConvertEventsToLocalizedString
        /// calls Select on it.
        /// </summary>
        private StatusTypeDisplay[] mStatusTypeArray;
        private List<NotificationEvents> mEmailEventTriggers;
        private List<NotificationEvents> mTextEventTriggers;
        private EmployeeDisplay mAssociatedEmployee;
        private GroupDisplay mAssociatedEmployeeGroup;
        private DeviceDisplay mAssociatedDevice;
        private GroupDisplay mAssociatedDeviceGroup;
        private bool mCanCurrentUserEdit;
        private EmployeeCurrentDisplay mEmployeeCurrent;

        #endregion

        #region Properties

        public StatusTypeDisplay[] StatusTypeArray
        {
            get => mStatusTypeArray;
            set
            {
                mStatusTypeArray = value;
                // Both event strings depend on the status types, so both are re-announced whenever
                // the array is replaced.
                OnPropertyChanged("EventsToEmail", true);
                OnPropertyChanged("EventsToText", true);
            }
        }

        /// <summary>
        /// Picks one of four formats: device and group give "Name/DeviceId &amp; GroupName(Group)",
        /// e.g. device "Crib A" with id 12 and group "North" gives "Crib A/12 &amp; North(Group)"
        /// with the group word localized; one of them alone gives only its part, and neither gives
        /// the localized all-allowed-devices text.
        /// </summary>
        public string NotificationSource
        {
            get
            {
                string notificationSource;
                if (AssociatedDevice != null && AssociatedDeviceGroup != null)
                {
                    notificationSource =
                        $"{AssociatedDevice.Name}/{AssociatedDevice.DeviceId} & {AssociatedDeviceGroup.Name}({GUIStrings.Group})";
                }
                else if (AssociatedDevice != null)
                {
                    notificationSource = $"{AssociatedDevice.Name}/{AssociatedDevice.DeviceId}";
                }
                else if (AssociatedDeviceGroup != null)
                {
                    notificationSource = $"{AssociatedDeviceGroup.Name}({GUIStrings.Group})";
                }
                else
                {
                    notificationSource = GUIStrings.AllAllowedDevices;
                }

                return notificationSource;
            }
        }

        /// <summary>
        /// Same four-way choice as NotificationSource but uses the employee's Number, and falls
        /// back to the localized error text when neither the employee nor the employee group is
        /// set.
        /// </summary>
        public string Destination
        {
            get
            {
                string destination;
                if (AssociatedEmployee != null && AssociatedEmployeeGroup != null)
                {
                    destination =
                        $"{AssociatedEmployee.Name}/{AssociatedEmployee.Number} & {AssociatedEmployeeGroup.Name}({GUIStrings.Group})";
                }
                else if (AssociatedEmployee != null)
                {
                    destination = $"{AssociatedEmployee.Name}/{AssociatedEmployee.Number}";
                }
                else if (AssociatedEmployeeGroup != null)
                {
                    destination = $"{AssociatedEmployeeGroup.Name}({GUIStrings.Group})";
                }
                else
                {
                    destination = GUIStrings.Error;
                }

                return destination;
            }
        }

        public string EventsToEmail => ConvertEventsToLocalizedString(EmailEventTriggers);
        public string EventsToText => ConvertEventsToLocalizedString(TextEventTriggers);

        /// <summary>
        /// Converts the status types to their WCF form once, localizes each event with them, sorts
        /// the strings in descending order and joins them with line breaks, leaving no break after
        /// the last. For example, "Checked out" and "Overdue" give "Overdue", a line break, then
        /// "Checked out". An empty list gives an empty string.
        /// </summary>
        private string ConvertEventsToLocalizedString(List<NotificationEvents> events)
        {
            var selectedStatusTypes =
                StatusTypeArray.Select(t => t.ToWcf()).ToList();

            var orderedResults = events.Select(e =>
                    NotificationSupport.ConvertEventToLocalizedString(e, selectedStatusTypes))
                .OrderByDescending(l => l).ToList();

            var results = new StringBuilder();
            var iterations = 0;
            foreach (var result in orderedResults)
            {
                iterations++;
                // orderedResults has one entry per event, so this count marks the final string.
                if (iterations == events.Count)
                {
                    results.Append(result);
                    continue;
                }

                results.AppendLine(result);
            }

            return results.ToString();
        }

        public List<NotificationEvents> EmailEventTriggers
        {
            get => mEmailEventTriggers;
            set
            {
                // A null value empties the current list in place instead of storing null, so
                // anyone holding that list sees it emptied.
                if (value != null)
                {
                    mEmailEventTriggers = value;
                }
                else
                {
                    mEmailEventTriggers.Clear();
                }

                OnPropertyChanged("EventsToEmail");
            }
        }

        public List<NotificationEvents> TextEventTriggers
        {
            get => mTextEventTriggers;
            set
            {
                // Same null handling as EmailEventTriggers: null clears the existing list in
                // place.
                if (value != null)
                {
                    mTextEventTriggers = value;
                }
                else
                {
                    mTextEventTriggers.Clear();
                }

                OnPropertyChanged("EventsToText");
            }
        }

        public EmployeeDisplay AssociatedEmployee
        {
            get => mAssociatedEmployee;
            set
            {
                // Assigning the same reference returns early, so no change notification fires;
                // these setters do not recompute CanCurrentUserEdit, which is only refreshed when
                // EmployeeCurrent is set.
                if (mAssociatedEmployee == value)
                {
                    return;
                }

                mAssociatedEmployee = value;
                OnPropertyChanged("AssociatedEmployee");
            }
        }

        public GroupDisplay AssociatedEmployeeGroup
        {
            get => mAssociatedEmployeeGroup;
            set
            {
                if (mAssociatedEmployeeGroup == value)
                {
                    return;
                }

                mAssociatedEmployeeGroup = value;
                OnPropertyChanged("EmployeeGroup");
            }
        }

        public DeviceDisplay AssociatedDevice
        {
            get => mAssociatedDevice;
            set
            {
                if (mAssociatedDevice == value)
                {
                    return;
                }

                mAssociatedDevice = value;
                OnPropertyChanged("AssociatedDevice");
            }
        }

        public GroupDisplay AssociatedDeviceGroup
        {
            get => mAssociatedDeviceGroup;
            set
            {
                if (mAssociatedDeviceGroup == value)
                {
                    return;
                }

                mAssociatedDeviceGroup = value;
                OnPropertyChanged("AssociatedDeviceGroup");
            }
        }

        public bool CanCurrentUserEdit
        {
            get => mCanCurrentUserEdit;
            set
            {
                if (value == mCanCurrentUserEdit)
                {
                    return;
                }

                mCanCurrentUserEdit = value;
                OnPropertyChanged("CanCurrentUserEdit", true);
            }
        }

        /// <summary>
        /// Write-only. Setting it stores the employee and immediately recomputes the edit
        /// permission from the current associations.
        /// </summary>
        public EmployeeCurrentDisplay EmployeeCurrent
        {
            set
            {
                mEmployeeCurrent = value;
                EmployeeCurrentPermissionUpdate();
            }
        }

        private void EmployeeCurrentPermissionUpdate()
        {
            // With no device and no device group, the edit right is the current employee's
            // FullBoxAccess, so mEmployeeCurrent must be non-null here.
            if (AssociatedDevice == null && AssociatedDeviceGroup == null)
            {
                CanCurrentUserEdit = mEmployeeCurrent.FullBoxAccess;
                return;
            }

            // Otherwise every association that is set must allow notification changes;
            // AssociatedEmployee is not consulted. For example, a device that allows changes
            // together with an employee group that does not gives false.
            CanCurrentUserEdit = (AssociatedDevice == null || AssociatedDevice.CanUserChangeNotifications) &&
                                 (AssociatedDeviceGroup == null || AssociatedDeviceGroup.CanUserChangeNotifications) &&
                                 (AssociatedEmployeeGroup == null ||
                                  AssociatedEmployeeGroup.CanUserChangeNotifications);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Assigns the fields directly, raising no notifications, and sets EmployeeCurrent only
        /// after the associations so the permission check sees them. MakeEditCopy uses this
        /// constructor.
        /// </summary>
        public NotificationDisplay(List<NotificationEvents> emailEventTriggers, List<NotificationEvents> textEventTriggers,
            EmployeeDisplay associatedEmployee, GroupDisplay associatedEmployeeGroup, DeviceDisplay associatedDevice,
            GroupDisplay associatedDeviceGroup, EmployeeCurrentDisplay employeeCurrent, StatusTypeDisplay[] statusTypeArray)
        {
            mEmailEventTriggers = emailEventTriggers;
            mTextEventTriggers = textEventTriggers;
            mAssociatedEmployee = associatedEmployee;
            mAssociatedEmployeeGroup = associatedEmployeeGroup;
            mAssociatedDevice = associatedDevice;
            mAssociatedDeviceGroup = associatedDeviceGroup;
            EmployeeCurrent = employeeCurrent;
            StatusTypeArray = statusTypeArray;
        }

        public NotificationDisplay(WcfNotification wcfData, EmployeeDisplay associatedEmployee,
            GroupDisplay associatedEmployeeGroup, DeviceDisplay associatedDevice, GroupDisplay associatedDeviceGroup,
            EmployeeCurrentDisplay employeeCurrent, StatusTypeDisplay[] statusTypeArray)
        {
            // The contract's arrays are copied into new lists so edits here do not write into the
            // WcfNotification.
            mEmailEventTriggers = wcfData.EmailEvents.ToList();
            mTextEventTriggers = wcfData.TextEvents.ToList();
            AssociatedEmployee = associatedEmployee;
            AssociatedEmployeeGroup = associatedEmployeeGroup;
            AssociatedDevice = associatedDevice;
            AssociatedDeviceGroup = associatedDeviceGroup;
            EmployeeCurrent = employeeCurrent;
            StatusTypeArray = statusTypeArray;
        }

        #endregion

        public WcfNotification ToWcf()
        {
            // Missing associations become null ids or a null serial. Devices are sent by
            // SerialNumber, while employees and groups are sent by Id.
            var emailEvents = EmailEventTriggers.ToArray();
            var textEvents = TextEventTriggers.ToArray();
            int? associatedEmployeeId = AssociatedEmployee?.Id;
            int? associatedEmployeeGroupId = AssociatedEmployeeGroup?.Id;
            var associatedDeviceSerial = AssociatedDevice?.SerialNumber;
            int? associatedDeviceGroupId = AssociatedDeviceGroup?.Id;
            return new WcfNotification(emailEvents, textEvents, associatedEmployeeId, associatedEmployeeGroupId,
                associatedDeviceSerial, associatedDeviceGroupId);
        }

        #region Methods

        protected override object MakeEditCopy()
        {
            // New event lists keep edits on the copy out of the original. Associations, the
            // current employee and the status-type array are shared by reference.
            return new NotificationDisplay(mEmailEventTriggers.ToList(), mTextEventTriggers.ToList(), mAssociatedEmployee,
                mAssociatedEmployeeGroup, mAssociatedDevice, mAssociatedDeviceGroup, mEmployeeCurrent, mStatusTypeArray);
        }

        protected override void ShallowCopyFrom(object copy)
        {
            // Throws InvalidCastException if copy is not a NotificationDisplay. It takes over the
            // copy's list instances and raises no change notifications. mEmployeeCurrent and
            // mCanCurrentUserEdit are not copied.
            var notificationDisplay = (NotificationDisplay) copy;
            mAssociatedDevice = notificationDisplay.mAssociatedDevice;
            mAssociatedDeviceGroup = notificationDisplay.mAssociatedDeviceGroup;
            mAssociatedEmployee = notificationDisplay.mAssociatedEmployee;
            mAssociatedEmployeeGroup = notificationDisplay.mAssociatedEmployeeGroup;
            mEmailEventTriggers = notificationDisplay.mEmailEventTriggers;
            mTextEventTriggers = notificationDisplay.mTextEventTriggers;
            mStatusTypeArray = notificationDisplay.mStatusTypeArray;
        }

        #endregion
    }

    #endregion
}
