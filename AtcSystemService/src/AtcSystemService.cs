/*
 * Hosts one WCF service class that serves admin applications, legacy devices and newer devices,
 * including their streaming endpoints. Each instance keeps the state of one connection: an admin
 * registers its callback with the shared static Mediator, and a device does so through
 * HandleBoxConnect or JoinService. Most admin operations forward to the Mediator and convert any
 * exception that is not already a FaultException<AtcFault> into an "Unhandled" AtcFault.
 * Notifications to an admin are queued as actions and sent in order by a single thread-pool
 * worker; calls to a device go out synchronously through InvokeDeviceCallback. Database access
 * goes through GetServiceDataAdapterLibrary, so mMediator must be assigned and initialized before
 * any instance is built. After a device connects, background workers fetch missing per-drawer foam
 * files and training images, and SendUpdatesToBox pushes its pending tool, box and employee
 * updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using AtcDataContracts;
using AtcAdminDatabase;
using DranoRio;
using AlriTra.Common;
using System.ComponentModel;
using System.Timers;

namespace AtcSystemService
{
    /// <summary>
    /// IncludeExceptionDetailInFaults sends server exception details to clients in faults,
    /// including for the operations that let exceptions through unwrapped. Which fields are filled
    /// depends on which connect call an instance received: AdminConnectWithVersion fills the admin
    /// fields, while HandleBoxConnect or JoinService fills the device fields. Both kinds of
    /// connection share mCallback.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AtcSystemService : IAdminClientService, IAdminCommunicationService, IAtcSystemService, ILegacyDeviceService, IDeviceService, IAdminClientStreamService, ILegacyDeviceStreamService, IAtcStreamService
    {
        #region Attributes
        /// <summary>
        /// Holds the admin notifications that have not been sent yet, oldest first. Together with
        /// mCallbackBusy it is read and changed only under mAdminCallbackQueueLockObject, in
        /// PushCallbackToQueue and PullCallbackFromQueue.
        /// </summary>
        private Queue<Action<IAdminClientServiceCallback>> mAdminCallbackQueue = new Queue<Action<IAdminClientServiceCallback>>();
        private object mAdminCallbackQueueLockObject = new object();

        /// <summary>
        /// Set by AdminConnectWithVersion for every version. Its only other use is in the log line
        /// of LocalFileServerUpdate.
        /// </summary>
        private string mAdminId;
        /// <summary>
        /// Set to true by the first JoinService call once AddBox succeeds, and set back to false by
        /// the finalize call. While it is true, UpdateInventoryStorage skips the connection check
        /// and passes the flag on to the Mediator.
        /// </summary>
        private bool mJoiningInProcess;
        /// <summary>
        /// Shared by every instance and by the static BoxOffline methods, so it must be assigned
        /// before the first instance is built. The constructor throws when it is not Initialized.
        /// </summary>
        public static Mediator mMediator;
        /// <summary>
        /// Starts at the time the instance is built. The device heartbeat calls refresh it, and it
        /// is exposed read-only through LastHeartBeat.
        /// </summary>
        private DateTime mLastHeartBeat = DateTime.UtcNow;
        /// <summary>
        /// The callback channel of whichever client connected, admin or device, typed as
        /// ICommunicationObject so one field serves all callback interfaces. Each sender casts it
        /// to the interface it needs with "as". A mismatched cast yields null, and calling through
        /// that null makes InvokeDeviceCallback abort the channel.
        /// </summary>
        private ICommunicationObject mCallback;
        /// <summary>
        /// Set to true only by DeviceConnect. The Request* helpers use it to choose between
        /// IDeviceServiceCallback and ILegacyDeviceServiceCallback, so it has to match the channel
        /// stored in mCallback.
        /// </summary>
        private bool mIsNewService;
        /// <summary>
        /// True while a worker queued by PushCallbackToQueue owns the admin queue. This keeps at
        /// most one drain thread per instance, so notifications arrive in the order they were
        /// raised.
        /// </summary>
        private bool mCallbackBusy;
        /// <summary>
        /// The serial number of the device on this connection. HandleBoxConnect and JoinService set
        /// it, and DeviceConnect clears it to null on failure. ThrowIfDeviceNotConnected treats
        /// null as "not connected", and the send helpers use it to address the update data.
        /// </summary>
        private string mMySerialNumber;
        /// <summary>
        /// Starts as the remote address read in the constructor. The connect paths append a suffix
        /// to it: " - With Return", " - Device" or " - JoinRequest".
        /// </summary>
        private string mIpAddress;
        /// <summary>
        /// Serializes the whole of HandleBoxConnect with each per-drawer foam file or training
        /// image request made by GetRequiredFoamFileUpdatesFromBox. RequestStreamingPort also takes
        /// it, although it only reads a preference.
        /// </summary>
        private object mDeviceConnectLockingObject = new object();
        #endregion


        #region Services
        /// <summary>
        /// Returns a MemoryStream holding one BinaryFormatter-serialized data set, rewound to
        /// position 0. Any failure is logged and null is returned instead of a fault. This includes
        /// an unknown DbStreamDataType, or RoiForForensics with no EndTime, whose .Value then
        /// throws.
        /// </summary>
        public Stream DbStream(DbStreamRequest data)
        {
            try
            {
                // The stream is not wrapped in using because it is returned and read by the caller
                // after this method ends. Disposing it here would leave the caller nothing to
                // read.
                var stream = new MemoryStream();
                 FillDbStream(stream, data);
                return stream;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e.Message);

                return null;
            }
        }

        /// <summary>
        /// Opens one adapter, runs the single query chosen by data.DataType and serializes the
        /// whole result into the stream. Serialization happens inside the using block, so the
        /// adapter is still open while the formatter walks the result. Only the fields each case
        /// names are read from the request: SerialNumber, IdNumber, StartTime or EndTime.
        /// </summary>
        void FillDbStream(Stream stream, DbStreamRequest data)
        {
            using (var db = GetServiceDataAdapterLibrary())
            {
                var formatter = new BinaryFormatter();
                // Each case serializes the result object as the adapter returns it. The receiver
                // has to deserialize it with a matching BinaryFormatter and the same types.
                switch (data.DataType)
                {
                    case DbStreamDataType.Tools:
                        formatter.Serialize(stream, db.GetTools());
                        break;
                    case DbStreamDataType.ToolsForSerialNumber:
                        // The tool data triggers all the drawer data to get read in also
                        formatter.Serialize(stream, db.GetTools(data.SerialNumber));
                        break;
                    case DbStreamDataType.Employees:
                        formatter.Serialize(stream, db.GetEmployees());
                        break;

                    case DbStreamDataType.Devices:
                        formatter.Serialize(stream, db.GetDevices());
                        break;

                    case DbStreamDataType.Groups:
                        formatter.Serialize(stream, db.GetGroups());
                        break;

                    case DbStreamDataType.ParentLocations:
                        formatter.Serialize(stream, db.GetParentLocations());
                        break;
                    case DbStreamDataType.ChildLocations:
                        formatter.Serialize(stream, db.GetChildLocations());
                        break;
                    case DbStreamDataType.DeviceProfiles:
                        formatter.Serialize(stream, db.GetDeviceProfiles());
                        break;
                    case DbStreamDataType.AdminProfiles:
                        formatter.Serialize(stream, db.GetAdminProfiles());
                        break;
                    case DbStreamDataType.ToolAliases:
                        formatter.Serialize(stream, db.GetToolAliases());
                        break;
                    // Filters by the request's StartTime and EndTime. Both are passed as they
                    // stand, so the adapter decides what a missing bound means.
                    case DbStreamDataType.Events:
                        formatter.Serialize(stream, db.GetEventLogs(data.StartTime, data.EndTime));
                        break;
                    case DbStreamDataType.Notifications:
                        formatter.Serialize(stream, db.GetNotifications());
                        break;
                    // EndTime.Value throws InvalidOperationException when EndTime is null.
                    // DbStream catches that, logs it and returns null, so this case needs EndTime
                    // to be set.
                    case DbStreamDataType.RoiForForensics:
                        formatter.Serialize(stream,
                            db.GetRoiForForensics(new RoiRequestParams
                            {
                                ToolId = data.IdNumber,
                                SerialNumber = data.SerialNumber,
                                eventTime = data.EndTime.Value
                            }));
                        break;
                    // In this case IdNumber is used as the event id. In the other ROI cases it is
                    // passed as ToolId.
                    case DbStreamDataType.RoiForEventId:
                        formatter.Serialize(stream,
                            db.GetRoiFromEventId(data.IdNumber));
                        break;
                    case DbStreamDataType.RoiForToolIdentifier:
                        formatter.Serialize(stream,
                        db.GetRoiFromToolIdentifier(new ToolIdentifier
                        {
                            SerialNumber = data.SerialNumber,
                            ToolId = data.IdNumber
                        }));
                        break;
                    case DbStreamDataType.Domains:
                        formatter.Serialize(stream, db.GetDomainsInSystem());
                        break;
                    case DbStreamDataType.LocalFileServers:
                        formatter.Serialize(stream, db.GetLocalFileServers());
                        break;
                    case DbStreamDataType.OriginalPartNumbers:
                        formatter.Serialize(stream, db.GetWcfOriginalPartNumbers());
                        break;
                    case DbStreamDataType.Employees_Boxes:
                        formatter.Serialize(stream, db.GetEmployeesBoxesInSystem());
                        break;
                    case DbStreamDataType.Employees_Groups:
                        formatter.Serialize(stream, db.GetEmployeesGroupsInSystem());
                        break;
                    case DbStreamDataType.Locations_Devices:
                        formatter.Serialize(stream, db.GetLocationDeviceAssociations());
                        break;
                    case DbStreamDataType.Locations_Groups:
                        formatter.Serialize(stream, db.GetLocationGroupAssociations());
                        break;
                    case DbStreamDataType.Locations_Locations:
                        formatter.Serialize(stream, db.GetLocationLocationAssociations());
                        break;
                    case DbStreamDataType.Groups_Devices:
                        formatter.Serialize(stream, db.GetGroupDeviceAssociations());
                        break;
                    case DbStreamDataType.AdminParameters:
                        formatter.Serialize(stream, db.GetAdminParameters());
                        break;
                    case DbStreamDataType.StatusTypes:
                        formatter.Serialize(stream, db.GetStatusTypes());
                        break;
                    case DbStreamDataType.Reports:
                        formatter.Serialize(stream, db.GetReports());
                        break;
                    case DbStreamDataType.Zones:
                        formatter.Serialize(stream, db.GetZones());
                        break;
                    case DbStreamDataType.ScheduledReports:
                        formatter.Serialize(stream, db.GetScheduledReports());
                        break;
                    // An unmapped type is logged here and then thrown. DbStream logs it again and
                    // returns null, so the client sees a null stream rather than a
                    // NotSupportedException fault.
                    default:
                        var error = String.Format("type {0} not implemented", data.DataType);
                        Log.Write(Log.Type.Error, error);
                        throw new NotSupportedException(error);
                }
                // Serialization leaves the position at the end of the data. Resetting it to 0 is
                // what lets the caller read from the start; without the reset the returned stream
                // would read as empty.
                stream.Flush();
                stream.Position = 0;
            }
        }
        #endregion

        #region Public Service Methods
        public WcfPreferences AdminConnectWithVersion(string adminId, string versionNumber)
        {
            Log.Write("Admin connecting to service {0} from IP {1}", adminId, GetClientIpAddress() );

            mAdminId = adminId;
            
            //We check the version for backward compatibility since we were not checking admin version in versions earlier than 8100.
            if (versionNumber == "8.10.2.0")
            {
                // GetCallbackChannel reads OperationContext.Current, so it works only on the
                // thread handling this request.
                ICommunicationObject callback = OperationContext.Current.GetCallbackChannel<IAdminClientServiceCallback>() as ICommunicationObject;

                // These handlers remove this instance from the admin list when the channel closes
                // or faults. That removal is the only one that follows AdminDisconnect.
                callback.Closed += new EventHandler(OnCallbackClosed);
                callback.Faulted += new EventHandler(OnCallbackFaulted);

                // mCallback must be set before AddAdminConnectionInfo makes this instance visible
                // to the Mediator. ProcessAdminCallbackQueue reads mCallback.State for any
                // notification queued from then on.
                mCallback = callback;
                mMediator.AddAdminConnectionInfo(this);

                //after a new admin application connects, send the online boxes and issues
                BoxesOnlineUpdated(mMediator.GetConnectedDeviceSerialNumbers());
                SystemIssuesUpdated(mMediator.mSystemIssues.ToArray());
            }
            
            return mMediator.Preferences.ToWcf();
        }

        /// <summary>
        /// Only logs. The admin leaves the Mediator's list through OnCallbackClosed,
        /// OnCallbackFaulted or a failed queued callback.
        /// </summary>
        public void AdminDisconnect(string adminId)
        {
            Log.Write(Log.Type.Information, "Admin disconnecting from service {0}", adminId );
        }

        /// <summary>
        /// Like the other one-line forwarders without try/catch, this lets Mediator exceptions
        /// reach the client as ordinary faults, not as AtcFault.
        /// </summary>
        public void UpdateChildLocation(WcfLocation location)
        {
            mMediator.ChildLocationUpdate(location);
        }

        public string[] GetOnlineDevices()
        {
            return mMediator.GetConnectedDeviceSerialNumbers();
        }

        public int CheckOutChildId()
        {
            return mMediator.ChildIdCheckOut();
        }

        /// <summary>
        /// Checks uniqueness in a short-lived adapter, then hands the update to the Mediator and
        /// returns its int result. The ArgumentException raised for a non-unique employee is caught
        /// by the general catch below, so the admin receives the generic "Unhandled" AtcFault for
        /// it.
        /// </summary>
        public int UpdateEmployee(WcfEmployee employee, int currentEmployeeId, bool photoChanged)
        {
            try
            {
                Log.Write("Got a request by employeeId {0} to update employee: {1}", currentEmployeeId, employee.LogInfo());
                bool notUnique;
                // The adapter is disposed before the Mediator call, so no database connection is
                // held while the update runs.
                using (var dal = GetServiceDataAdapterLibrary())
                {
                    notUnique = dal.IsEmployeeInfoNotUnique(employee);
                }
                if (notUnique)
                {
                    Log.Write("Employee was not unique.");
                    throw new ArgumentException("Non-unique employee");
                }
                return mMediator.EmployeeUpdate(employee, currentEmployeeId, photoChanged);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, "Passing Fault Exeception on to the admin: {0}", e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Caught non-fault exception: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public int CheckOutEmployeeId()
        {
            return mMediator.CheckOutEmployeeId();
        }

        public void UpdateParentLocation(WcfLocation location)
        {
            mMediator.ParentLocationUpdate(location);
        }

        public int CheckOutParentId()
        {
            return mMediator.CheckOutParentId();
        }

        /// <summary>
        /// Same wrapping pattern: AtcFault passes through, and anything else becomes "Unhandled".
        /// The int comes straight from Mediator.LocationUpdate.
        /// </summary>
        public int UpdateLocation(WcfLocation location)
        {
            try
            {
                return mMediator.LocationUpdate(location);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Unhandled: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Packs the tool and the acting employee into a ToolUpdateData and returns the WcfTool
        /// that the Mediator gives back.
        /// </summary>
        public WcfTool UpdateTool(WcfTool wcfTool, int currentEmployeeId)
        {
            try
            {
                return mMediator.InventoryUpdate(new ToolUpdateData
                {
                    CurrentEmployeeId = currentEmployeeId,
                    Tool = wcfTool
                });
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Unhandled: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public void InventoryRestoreDefaults(string serialNumber, int respEmpId)
        {
            try
            {
                mMediator.InventoryRestoreDefaults(serialNumber, respEmpId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Unhandled: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Logs the requester and the alias before forwarding, so a failed request still shows in
        /// the log with its input.
        /// </summary>
        public WcfToolAlias RequestUpdateToolAlias(WcfToolAlias newAlias, int currentEmployeeId)
        {
            try
            {
                Log.Write("Employee {0} is requesting update for tool alias: {1}", currentEmployeeId, newAlias.LogInfo());
                return mMediator.ToolAliasUpdate(newAlias, currentEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Unhandled: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Returns the preferences without registering a callback. An admin that connects this way
        /// gets no pushed updates and is not on the admin list checked by CheckHeartBeatWithId.
        /// </summary>
        public WcfPreferences AdminConnect(string adminId)
        {
            return mMediator.Preferences.ToWcf();
        }

        /// <summary>
        /// This two-argument overload is the admin request. The one-argument LocalFileServerUpdate
        /// further down is the notification pushed back to admins.
        /// </summary>
        public int LocalFileServerUpdate(WcfLocalFileServer lfs, int responsibleEmpId)
        {
            try
            {
                Log.Write("Received update request from {0} / {1}: {2}", mAdminId, responsibleEmpId, lfs.LogInfo());
                return mMediator.LocalFileServerChange(lfs, responsibleEmpId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Unhandled: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public void RemoveServiceAccessLock(string serialNumber, int currentEmployeeId)
        {
            try
            {
                mMediator.DeviceServiceUnlock(serialNumber, currentEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Builds a unique target file name, finds the device's own service instance through the
        /// Mediator and asks it to upload, then returns the name at once. For serial "AB12" and a
        /// tick count of 5, the name would be "AB125.zip". The file itself arrives later through
        /// the device callback.
        /// </summary>
        public string RequestZippedFileFromBox(WcfFileTransferInfo fileInfo)
        {
            try
            {
                // Both argument exceptions thrown in this method are caught by the general catch
                // and reach the admin as the "Unhandled" fault.
                if (fileInfo.DeviceSerialNumber == null)
                {
                    Log.Write(Log.Type.Error, "Serial number cannot be NULL");
                    throw new ArgumentNullException("Serial number cannot be NULL");
                }

                string destinationFilename = String.Format("{0}{1}.zip", fileInfo.DeviceSerialNumber, DateTime.UtcNow.Ticks);
                Log.Write("Received request from admin for files to be sent to {0}: {1}", destinationFilename, fileInfo.LogInfo());

                // GetDeviceInstance returns another AtcSystemService, the one holding that
                // device's channel. Calling its private RequestDownloadBoxFiles is allowed because
                // both are the same class.
                var device = mMediator.GetDeviceInstance(fileInfo.DeviceSerialNumber);
                if (device == null)
                {
                    Log.Write(Log.Type.Error, "Serial number {0} is not online", fileInfo.DeviceSerialNumber);
                    throw new ArgumentException("Serial number must be online");
                }

                // RequestDownloadBoxFiles only contacts devices whose instance has mIsNewService
                // false. For a device connected through DeviceConnect it returns without sending
                // anything, and the name is still returned.
                device.RequestDownloadBoxFiles(fileInfo, destinationFilename);
                return destinationFilename;
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public UserAuthenticationResultCodes AuthenticateUser(WcfUserAuthenticationData data)
        {
            try
            {
                return mMediator.AuthenticateUser(data);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Expects exactly one parameter section per call. Each non-null section is forwarded to
        /// its Mediator update. Only the user-authentication update can turn the result to false,
        /// and there is no try/catch, so Mediator exceptions reach the admin unwrapped.
        /// </summary>
        public bool UpdateAdminParameters(WcfAdminParameters parameters)
        {
            if (parameters == null)
            {
                Log.Write(Log.Type.Warning, "Null parameters");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidParameterValue)
                {
                    Message = "Null parameter"
                });
            }

            // When CountUpdates returns 0 or 2, the call faults with InvalidParameterValue before
            // anything is applied. With 2, the message reads "Invalid update count of 2".
            int updateCount = parameters.CountUpdates();
            if (updateCount != 1)
            {
                Log.Write(Log.Type.Warning, "Parameter count was {0}, expected 1", updateCount);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidParameterValue)
                {
                    Message = String.Format("Invalid update count of {0}", updateCount)
                });
            }

            bool success = true;
            if (parameters.DeviceBannerParams != null)
            {
                mMediator.BannerParametersUpdate(parameters.DeviceBannerParams, parameters.CurrentEmployeeId);
            }
            if (parameters.UserDefinedFields != null)
            {
                mMediator.UserDefinedFieldTitlesUpdate(parameters.UserDefinedFields, parameters.CurrentEmployeeId);
            }
            if (parameters.SmtpParams != null)
            {
                mMediator.SmtpParametersUpdate(parameters.SmtpParams, parameters.CurrentEmployeeId);
            }
            if (parameters.DeviceServiceAccessParams != null)
            {
                mMediator.DeviceServiceAccessUpdate(parameters.DeviceServiceAccessParams, parameters.CurrentEmployeeId);
            }
            // The && short-circuits, so UserAuthenticationUpdate runs only when that section is
            // present. A false return from it makes the method return false.
            if (parameters.UserAuthenticationParams != null && !mMediator.UserAuthenticationUpdate(parameters.UserAuthenticationParams, parameters.CurrentEmployeeId))
            {
                success = false;
            }
            if (parameters.DeviceGlobalParams != null)
            {
                mMediator.DeviceGlobalParametersUpdate(parameters.DeviceGlobalParams, parameters.CurrentEmployeeId);
            }
            // IssuedToolPastDueTimeLength is nullable, so HasValue stands in here for the null
            // checks used for the other sections.
            if (parameters.IssuedToolPastDueTimeLength.HasValue)
            {
                mMediator.IssuedToolsPastDueTimeLengthUpdate(parameters.IssuedToolPastDueTimeLength.Value, parameters.CurrentEmployeeId);
            }
            return success;
        }

        public void NotificationUpdate(WcfNotification[] notifications, int responsibleEmployeeId)
        {
            try
            {
                mMediator.NotificationsUpdateWithAdminUpdate(notifications, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Caught non-fault exception: {0}", e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Asks the Mediator to refresh the tools of one device by serial number. JoinService makes
        /// the same call after activating a new box.
        /// </summary>
        public void RefreshToolsInBox(string serialNumber)
        {
            try
            {
                mMediator.ToolsInBoxRefresh(serialNumber);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Returns data.Group.Id as read after the Mediator call. Whatever the Mediator writes into
        /// that object is what the admin receives.
        /// </summary>
        public int UpdateGroup(WcfGroupUpdateData data)
        {
            try
            {
                mMediator.GroupUpdate(data);
                return data.Group.Id;
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Returns true whenever the Mediator call does not throw. Every failure arrives as a
        /// fault, never as false.
        /// </summary>
        public bool UpdateBox(WcfDeviceUpdateData data, int currentEmployeeId)
        {
            try
            {
                mMediator.DeviceUpdate(data, currentEmployeeId);
                return true;
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// A null toolId is passed through unchanged. What null means is decided inside
        /// Mediator.ToolTransfers.
        /// </summary>
        public void TransferTools(int sourceEmployeeId, int destinationEmployeeId, string serialNumber, int? toolId, int currentEmployeeId)
        {
            try
            {
                mMediator.ToolTransfers(sourceEmployeeId, destinationEmployeeId, serialNumber, toolId, currentEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Lists only the top-level files of the AdminFiles directory, with UTC write times. A
        /// missing directory gives an empty list rather than an error.
        /// </summary>
        public List<WcfFileTransferInfo> GetAdminFileList()
        {
            try
            {
                string path = mMediator.GetFilePath(FileTypes.AdminFiles);
                var list = new List<WcfFileTransferInfo>();
                if (Directory.Exists(path))
                {
                    var files = Directory.GetFiles(path);
                    if (files.Count() > 0)
                    {
                        list = files.Select(fn => new WcfFileTransferInfo
                        {
                            Type = FileTypes.AdminFiles,
                            Filename = Path.GetFileName(fn),
                            ModificationDateTime = File.GetLastWriteTimeUtc(fn)
                        }).ToList();
                    }
                }
                return list;
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Faults with a plain FaultException when this instance is not on the Mediator's admin
        /// list. The list loses this instance when its channel closes or faults, or when a queued
        /// callback fails. CheckHeartBeat itself does nothing, so success means only that the
        /// instance is still listed. adminId is not read.
        /// </summary>
        public void CheckHeartBeatWithId(string adminId)
        {
            if (!mMediator.IsAdminOnConnectionList(this))
            {
                throw new FaultException(new FaultReason("Admin is not on the callback list"), new FaultCode("Admin is not on the callback list"));
            }
            CheckHeartBeat();
        }

        /// <summary>
        /// Returns the profile array that the Mediator hands back after the update, wrapped in the
        /// usual AtcFault handling.
        /// </summary>
        public WcfProfileData[] ProfilesUpdate(WcfProfileData[] profileData, int responsibleEmployeeId)
        {
            try
            {
                return mMediator.ProfilesUpdate(profileData, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// profileToMigrateTo is passed to the Mediator together with the profile being removed.
        /// How it is used is left to Mediator.ProfileRemove.
        /// </summary>
        public void ProfileRemove(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo, int currentEmployeeId)
        {
            try
            {
                mMediator.ProfileRemove(profileToRemove, profileToMigrateTo, currentEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public WcfStatusType StatusTypeUpdate(WcfStatusType update, int responsibleEmployeeId)
        {
            try
            {
                return mMediator.StatusTypeUpdate(update, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public List<WcfReport> GetReports()
        {
            try
            {
                return mMediator.ReportsGet();
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// Returns the int from ReportsAddCustomReport, under the same AtcFault handling as the
        /// other report calls.
        /// </summary>
        public int AddCustomReport(WcfReport report, int responsibleEmployeeId)
        {
            try
            {
                return mMediator.ReportsAddCustomReport(report, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public void RemoveCustomReport(int id, int responsibleEmployeeId)
        {
            try
            {
                mMediator.ReportsRemoveCustomReport(id, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public WcfZone ZoneUpdate(WcfZone zoneData, int responsibleEmployeeId)
        {
            try
            {
                return mMediator.ZoneUpdate(zoneData, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        public WcfScheduledReport ScheduledReportUpdate(WcfScheduledReport data, int responsibleEmployeeId)
        {
            try
            {
                return mMediator.ScheduledReportUpdate(data, responsibleEmployeeId);
            }
            catch (FaultException<AtcFault> e)
            {
                Log.Write(Log.Type.Error, e.Detail.GetErrorForLog());
                throw;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Unhandled) { Message = "Unhandled" });
            }
        }

        /// <summary>
        /// A bare forwarder: any exception reaches the admin unwrapped.
        /// </summary>
        public bool SetAtcEditableMaintenanceDates(bool value, int employeeId)
        {
            return mMediator.SetAtcEditableMaintenanceDates(value, employeeId);
        }

        /// <summary>
        /// Unlike UpdateEmployee, this path skips the uniqueness check and the fault wrapping, and
        /// discards the Mediator's return value.
        /// </summary>
        public void SynchronousUpdateEmployee(WcfEmployee employee, int currentEmployeeId, bool photoChanged)
        {
            mMediator.EmployeeUpdate(employee, currentEmployeeId, photoChanged);
        }

        /// <summary>
        /// Delegates to UpdateParentLocation. The two synchronous location calls share their code
        /// with the asynchronous ones.
        /// </summary>
        public void SynchronousUpdateParentLocation(WcfLocation location)
        {
            UpdateParentLocation(location);
        }

        public void SynchronousUpdateChildLocation(WcfLocation location)
        {
            UpdateChildLocation(location);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Enqueues under the lock and starts a pool worker only if none is running. Because
        /// PullCallbackFromQueue clears mCallbackBusy under the same lock when it finds the queue
        /// empty, an item pushed just after that moment starts a fresh worker instead of being left
        /// waiting.
        /// </summary>
        private void PushCallbackToQueue(Action<IAdminClientServiceCallback> invoke)
        {
            lock (mAdminCallbackQueueLockObject)
            {
                mAdminCallbackQueue.Enqueue(invoke);

                if (!mCallbackBusy)
                {
                    mCallbackBusy = true;
                    ThreadPool.QueueUserWorkItem(ProcessAdminCallbackQueue);
                }
            }
        }

        /// <summary>
        /// Returns the next action, or null after marking the queue idle. Doing both inside one
        /// lock is what keeps the "busy" flag and the queue contents consistent.
        /// </summary>
        private Action<IAdminClientServiceCallback> PullCallbackFromQueue()
        {
            Action<IAdminClientServiceCallback> invoke;
            lock (mAdminCallbackQueueLockObject)
            {
                if (mAdminCallbackQueue.Count > 0)
                {
                    invoke = mAdminCallbackQueue.Dequeue();
                }
                else
                {
                    mCallbackBusy = false;
                    invoke = null;
                }
            }
            return invoke;
        }

        /// <summary>
        /// Drains the queue on a pool thread, one callback at a time, in FIFO order. If the channel
        /// is not Opened, or a callback throws, the worker stops, leaves the remaining items in the
        /// queue and removes this admin from the Mediator. It exits without calling
        /// PullCallbackFromQueue, so mCallbackBusy stays true and later pushes to this instance
        /// only enqueue.
        /// </summary>
        private void ProcessAdminCallbackQueue(object threadContext)
        {
            Action<IAdminClientServiceCallback> invoke = PullCallbackFromQueue();
            while (invoke != null)
            {
                // The state is checked again before every item, since the admin can drop between
                // two notifications.
                if (mCallback.State == CommunicationState.Opened)
                {
                    IAdminClientServiceCallback callback = mCallback as IAdminClientServiceCallback;
                    try
                    {
                        // The callback runs synchronously on this worker, so a slow admin delays
                        // only its own queue, not the thread that raised the notification.
                        invoke.Invoke(callback);
                        invoke = PullCallbackFromQueue();
                    }
                    catch (Exception e)
                    {
                        // After a failed send the channel is aborted and the admin removed, so the
                        // Mediator stops routing notifications here. A failure to abort is only
                        // logged.
                        Log.Write(Log.Type.Error, "Failed to execute callback for admin instance: {0}", e);
                        invoke = null;
                        mMediator.RemoveAdminConnectionInfo(this);

                        try
                        {
                            mCallback.Abort();
                        }
                        catch (Exception)
                        {
                            Log.Write("Unable to close rogue callback object.");
                        }
                    }
                }
                else
                {
                    //No need to push the callback back onto the queue as the admin is off line.
                    //The admin will connect and get a system update if needed.
                    invoke = null;
                    mMediator.RemoveAdminConnectionInfo(this);
                }
            }
        }
        #endregion
        #region IAdminClientServiceCallback Members
        /// <summary>
        /// Each notification method wraps its argument in a closure and queues it. The closure
        /// keeps a reference, not a copy, so the object is read when the worker sends it, not when
        /// it was queued.
        /// </summary>
        public void LocalFileServerUpdate(WcfLocalFileServer lfs)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnLocalFileServerUpdated(lfs);
            };

            PushCallbackToQueue(invoke);
        }

        public void EventLogUpdate(WcfEventLog[] logs)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnEventLogUpdated(logs);
            };

            PushCallbackToQueue(invoke);
        }

        /// <summary>
        /// The callback contract takes an array, so a single tool is wrapped in a one-element
        /// array.
        /// </summary>
        public void ToolUpdated(WcfTool tool)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnToolUpdated(new[] { tool });
            };

            PushCallbackToQueue(invoke);
        }
        public void NotificationUpdated(WcfNotification[] notifications)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnNotificationUpdated(notifications);
            };

            PushCallbackToQueue(invoke);
        }

        /// <summary>
        /// tools.ToArray() runs inside the closure on the worker thread, so the list is read at
        /// send time, not when it was queued.
        /// </summary>
        public void ToolsUpdated(List<WcfTool> tools)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnToolUpdated(tools.ToArray());
            };

            PushCallbackToQueue(invoke);
        }

        public void DeviceUpdated(WcfDeviceUpdateData device)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnDeviceUpdated(device);
            };

            PushCallbackToQueue(invoke);
        }

        public void GroupUpdated(WcfGroupUpdateData group)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnGroupUpdated(group);
            };

            PushCallbackToQueue(invoke);
        }

        public void EmployeeUpdated(WcfEmployee employee)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnEmployeeUpdated(employee);
            };

            PushCallbackToQueue(invoke);
        }

        public void ParentLocationUpdated(WcfLocation location)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnParentLocationUpdated(location);
            };

            PushCallbackToQueue(invoke);
        }

        public void ChildLocationUpdated(WcfLocation location)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnChildLocationUpdated(location);
            };

            PushCallbackToQueue(invoke);
        }

        public void RequestedFileUpdated(WcfFileTransferInfo info)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnRequestedFileReady(info);
            };

            PushCallbackToQueue(invoke);
        }

        public void AdminParametersUpdated(WcfAdminParameters data)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnAdminParametersUpdated(data);
            };

            PushCallbackToQueue(invoke);
        }

        /// <summary>
        /// Also used by AdminConnectWithVersion to send the current issues list right after a
        /// version-matched admin registers.
        /// </summary>
        public void SystemIssuesUpdated(SystemIssues[] issues)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnPendingSystemIssues(issues);
            };

            PushCallbackToQueue(invoke);
        }

        /// <summary>
        /// Callers pass the full list of connected serial numbers, so admins receive a complete
        /// snapshot rather than a difference.
        /// </summary>
        public void BoxesOnlineUpdated(string[] onlineSerialNumbers)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
             {
                 callback.OnBoxesOnlineUpdate(onlineSerialNumbers);
             };

            PushCallbackToQueue(invoke);
        }

        public void ToolAliasUpdated(WcfToolAlias toolAlias)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnToolAliasUpdated(toolAlias);
            };

            PushCallbackToQueue(invoke);
        }

        public void ProfilesUpdated(WcfProfileData[] profiles)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnProfilesUpdated(profiles);
            };

            PushCallbackToQueue(invoke);
        }

        /// <summary>
        /// Both profiles travel in one callback, so the admin receives the removal and its
        /// migration target together.
        /// </summary>
        public void ProfileRemoved(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnProfileRemoved(profileToRemove, profileToMigrateTo);
            };

            PushCallbackToQueue(invoke);
        }

        public void StatusTypeUpdated(WcfStatusType update)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnStatusTypeUpdated(update);
            };

            PushCallbackToQueue(invoke);
        }

        public void ReportUpdated(WcfReportUpdatedData data)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnReportUpdated(data);
            };

            PushCallbackToQueue(invoke);
        }

        public void ZoneUpdated(WcfZone update)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnZoneUpdated(update);
            };

            PushCallbackToQueue(invoke);
        }
        public void ScheduledReportUpdated(WcfScheduledReport update)
        {
            Action<IAdminClientServiceCallback> invoke = (callback) =>
            {
                callback.OnScheduledReportUpdated(update);
            };

            PushCallbackToQueue(invoke);
        }

        #endregion

        #region Old Device APIs

        public void BoxConnectWithVersion(string serialNumber, string versionNumber)
        {
            throw new NotSupportedException("Deprecated");
        }

        /// <summary>
        /// Legacy connect: runs HandleBoxConnect with the legacy callback type and returns the
        /// software version devices are expected to run. Exceptions, including the fault for an
        /// unknown serial, are logged and rethrown.
        /// </summary>
        public string BoxConnectWithVersionReturn(string serialNumber, string versionNumber)
        {
            try
            {
                mIpAddress += " - With Return";
                return HandleBoxConnect(serialNumber, versionNumber, false);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Removes the given serial from the Mediator's connection list. The static BoxOffline
        /// notifies admins only when an entry was actually removed.
        /// </summary>
        public void BoxDisconnect(string serialNumber)
        {
            Log.Write(Log.Type.Information, "Box {0} is disconnecting.", serialNumber);
            BoxOffline(serialNumber);
        }
        /// <summary>
        /// Returns the configured streaming port. Taking the connect lock means the call waits
        /// while a HandleBoxConnect on this instance is running.
        /// </summary>
        public int RequestStreamingPort()
        {
            lock(mDeviceConnectLockingObject)
            {
                //This is actually not locking, but good practice to lock the device connect
                //object anyway for consistency.
                return mMediator.Preferences.AtcServiceStreamingPort;
            }
        }

        /// <summary>
        /// Checks the serial passed by the caller, not mMySerialNumber. The same UTC time is stored
        /// as this instance's heartbeat and returned as ServiceTime, for the device to sync against
        /// when SynchronizeTime is set.
        /// </summary>
        public WcfHeartBeatData BoxCheckHeartBeatAndTime(string serialNumber)
        {
            if (!mMediator.IsDeviceConnected(serialNumber))
            {
                Log.Write(Log.Type.Error, "Device {0} not on connection list", serialNumber);
                throw new FaultException("Device not on connection list.");
            }

            mLastHeartBeat = DateTime.UtcNow;

            return new WcfHeartBeatData
            {
                ServiceTime = mLastHeartBeat,
                SoftwareVersion = "8.10.2.0",
                SynchronizeTime = mMediator.Preferences.UseServiceAsTimeServer
            };
        }

        /// <summary>
        /// Builds the list of license files associated with mMySerialNumber, plus every .wav file
        /// in each language's sound directory. Directory.GetFiles throws when a language directory
        /// does not exist, and nothing here catches it, so one missing directory fails the whole
        /// call.
        /// </summary>
        public List<WcfFileTransferInfo> GetBoxFileList()
        {
            var list = new List<WcfFileTransferInfo>();
            var licenses = mMediator.LicenseManager.GetAssociatedFileNames(mMySerialNumber);
            list.AddRange(licenses.Select(l => new WcfFileTransferInfo
            {
                Type = FileTypes.License,
                Filename = l.Name,
                ModificationDateTime = File.GetLastWriteTimeUtc(l.FullName)
            }));
            // Walks every Languages value, so adding a language also adds a directory that must
            // exist for this call to succeed.
            foreach (var language in (Languages[])Enum.GetValues(typeof(Languages)))
            {
                var type = language.ToSoundFileType();
                var files = Directory.GetFiles(mMediator.GetFilePath(type), "*.wav");
                if (files.Count() > 0)
                {
                    list.AddRange(files.Select(fn => new WcfFileTransferInfo
                    {
                        Type = type,
                        Filename = Path.GetFileName(fn),
                        ModificationDateTime = File.GetLastWriteTimeUtc(fn)
                    }));
                }
            }
            return list;
        }

        /// <summary>
        /// Legacy event report: unlike ReportEvent it does not check that the device is connected.
        /// </summary>
        public void ReportEventLogEvent(WcfEventLog logData)
        {
            try
            {
                mMediator.EventLogCreate(logData);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw;
            }
        }

        /// <summary>
        /// Forwards the device's status change and returns the WcfToolStatusChange produced by the
        /// Mediator. Exceptions are logged and rethrown as they are.
        /// </summary>
        public WcfToolStatusChange ReportInventoryStatusChange(WcfToolStatusChange change)
        {
            try
            {
                return mMediator.InventoryStatusUpdateFromDevice(change);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw;
            }
        }

        /// <summary>
        /// Applies the drawer's new tool list synchronously, then starts two independent background
        /// workers and returns without waiting. The first fetches that drawer's foam file from the
        /// device. The second rereads the box and reports it to the Mediator. Each worker's
        /// completion handler unhooks its events and disposes it.
        /// </summary>
        public void UpdateToolsForDrawer(int drawer, string boxSerialNumber, int? employeeId, WcfTool[] newToolList)
        {
            mMediator.ToolsInDrawerUpdate(drawer, boxSerialNumber, employeeId, newToolList);
            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += RequestFoamFileFromBox;
            bgWorker.RunWorkerCompleted += OnRequestFoamFileFromBoxComplete;
            // DoWork receives a single Argument object, so the serial number and the drawer travel
            // together in a DrawerId.
            bgWorker.RunWorkerAsync(new DrawerId
            {
                SerialNumber = boxSerialNumber,
                DrawerNumber = drawer
            });

            var bw = new BackgroundWorker();
            bw.DoWork += ReportBoxStatusUpdated;
            bw.RunWorkerCompleted += OnDrawerTrainingNewToolsComplete;
            bw.RunWorkerAsync(boxSerialNumber);
        }

        public int? UpdateColorTag(WcfColorTagUpdate data)
        {
            return mMediator.UpdateColorTag(data);
        }

        #endregion Old Device APIs

        #region New Device APIs

        public DeviceConnectionInfo DeviceConnect(string serialNumber, string versionNumber)
        {
            try
            {
                // Must already be set when HandleBoxConnect registers this instance. From then on,
                // any Request* call made through this instance picks its callback interface from
                // this flag.
                mIsNewService = true;
                mIpAddress += " - Device";
                HandleBoxConnect(serialNumber, versionNumber, true);
                if ("8.10.2.0" != versionNumber)
                {
                    return new DeviceConnectionInfo
                    {
                        StreamingPort = mMediator.Preferences.AtcServiceStreamingPort,
                        SoftwareVersion = "8.10.2.0",
                        Connected = false
                    };
                }

                DateTime filesUpdateDate;
                try
                {
                    using (var dal = GetServiceDataAdapterLibrary())
                    {
                        var lastModifyDate = dal.LoadDateTimeParameter(AdminDbParameterNames.SystemFileUpdateDate);
                        // A null value is logged and replaced with the current UTC time. A
                        // database exception is handled the same way in the catch below, so the
                        // device still connects.
                        if (!lastModifyDate.HasValue)
                        {
                            Log.Write(Log.Type.Error, "Value of SystemFileUpdateDate in db is null.  Assuming update date to be now");
                            lastModifyDate = DateTime.UtcNow;
                        }

                        filesUpdateDate = lastModifyDate.Value;
                    }
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Exception while pulling SystemFileUpdateDate from db.  Assuming update date to be now: {0}", e);
                    filesUpdateDate = DateTime.UtcNow;
                }
                return new DeviceConnectionInfo
                {
                    StreamingPort = mMediator.Preferences.AtcServiceStreamingPort,
                    SoftwareVersion = "8.10.2.0",
                    FilesUpdatedTime = filesUpdateDate,
                    Connected = true
                };
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                mMySerialNumber = null;
                throw;
            }
        }

        /// <summary>
        /// Uses the serial stored at connect time rather than a parameter, and faults first if this
        /// instance is not a connected device.
        /// </summary>
        public void DeviceDisconnect()
        {
            ThrowIfDeviceNotConnected();
            Log.Write(Log.Type.Information, "Box {0} is disconnecting.", mMySerialNumber);
            BoxOffline(mMySerialNumber);
        }

        /// <summary>
        /// Refreshes this instance's heartbeat only after the connection check passes, and answers
        /// with the current version string.
        /// </summary>
        public String DeviceHeartBeat()
        {
            ThrowIfDeviceNotConnected();
            mLastHeartBeat = DateTime.UtcNow;
            return "8.10.2.0";
        }

        /// <summary>
        /// For each language whose "wavs/&lt;culture&gt;" directory exists, relative to the process
        /// working directory, adds one entry per SoundFiles value whose "&lt;name&gt;.wav" file is
        /// present. Index is that enum value's integer. FileEndTime is the directory's creation
        /// time, so all entries of one language share a timestamp, and no Filename is set. This
        /// path is not the one GetBoxFileList gets from the Mediator.
        /// </summary>
        public WcfFileTransferInfo[] GetDeviceSystemFileList()
        {
            ThrowIfDeviceNotConnected();
            var fileInfo = new List<WcfFileTransferInfo>();
            ////////////
            // Note - if a new sound file type is ever added that is not a standard eyserver filetype,
            // it needs to be added to the database as well.  The file type needs to be of the enum type
            // SoundFiles and has to have a match to the state type enum contained in the status extension
            // of the database (There is only one now.)
            ////////////

            foreach (Languages language in Enum.GetValues(typeof(Languages)))
            {
                FileTypes type = language.ToSoundFileType();
                string directory = Path.Combine("wavs", language.ToCultureString());
                if (Directory.Exists(directory))
                {
                    try
                    {
                        foreach (SoundFiles fileType in Enum.GetValues(typeof(SoundFiles)))
                        {
                            // The file name is the enum member's name. For a member named Beep,
                            // the file looked for would be Beep.wav.
                            if (File.Exists(Path.Combine(directory, String.Format("{0}.wav", fileType.ToString()))))
                            {
                                DateTime fileDate = File.GetCreationTimeUtc(directory);
                                fileInfo.Add(new WcfFileTransferInfo
                                {
                                    Type = type,
                                    Index = (int)fileType,
                                    FileEndTime = fileDate
                                });
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception for any one language aborts the whole list, not just that
                        // language.
                        Log.Write(Log.Type.Error, "Failed creating list of {0} sound files for serialNumber {1}: {2}", language, mMySerialNumber, e);
                        throw;
                    }
                }
            }

            return fileInfo.ToArray();
        }

        /// <summary>
        /// The same as ReportEventLogEvent, but the device must be on the connection list first.
        /// </summary>
        public void ReportEvent(WcfEventLog logData)
        {
            ThrowIfDeviceNotConnected();
            try
            {
                mMediator.EventLogCreate(logData);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, e);
                throw;
            }
        }

        /// <summary>
        /// Replaces one drawer's inventory for this instance's device and returns the remaps the
        /// Mediator computes. During a join the device is not yet on the connection list, so the
        /// check is skipped. The join flag is then passed to the Mediator, where the log calls it
        /// "suppress".
        /// </summary>
        public WcfRemap[] UpdateInventoryStorage(WcfTool[] newInventory, int drawer, int employeeId)
        {
            if (!mJoiningInProcess)
            {
                ThrowIfDeviceNotConnected();
            }
            Log.Write("Received UpdateInventoryStorage request for serialNumber {0}, drawer {1}, empId {2}, suppress {3}",
                mMySerialNumber, drawer, employeeId, mJoiningInProcess);

            // Valid drawers are 0 through 14 inclusive. Drawer 15 faults with the message "Invalid
            // drawer of 15".
            if (drawer < 0 || drawer > 14)
            {
                Log.Write(Log.Type.Error, "Invalid drawer {0} in UpdateInventoryStorage request for {1}", drawer, mMySerialNumber);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidParameterValue)
                {
                    Message = String.Format("Invalid drawer of {0}", drawer)
                });
            }

            if (newInventory == null)
            {
                Log.Write(Log.Type.Error, "Null newInventory array in UpdateInventoryStorage request for {0}", mMySerialNumber);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidParameterValue)
                {
                    Message = "newInventory array was null"
                });
            }

            // On the normal path ThrowIfDeviceNotConnected has already rejected a null serial, so
            // this mainly guards the joining path, where JoinService set it.
            if (String.IsNullOrWhiteSpace(mMySerialNumber))
            {
                Log.Write(Log.Type.Error, "DeviceSerialNumber has not been initialized in UpdateInventoryStorage request");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.IncorrectDeviceState)
                {
                    Message = String.Format("Channel has not been properly initialized")
                });
            }

            return mMediator.ToolsInDrawerUpdateNew(drawer, mMySerialNumber, employeeId, newInventory, mJoiningInProcess);
        }

        /// <summary>
        /// Adds a new device in two calls on the same channel. The first call checks the employee's
        /// credentials and rights, checks the version, adds the box and pushes its data. A second
        /// call with credentialType FinalizeBoxAdd then activates the box and notifies the admins.
        /// </summary>
        public DeviceConnectionInfo JoinService(String serialNumber, String versionNumber, int credentialType, String credential1, String credential2)
        {
            // The finalize branch runs only after a successful first call on this instance. Here
            // credential1 carries the hardware type name, and an unparsable value falls back to
            // Toolbox. serialNumber and versionNumber are not read; the serial saved in the first
            // call is used.
            if (mJoiningInProcess && credentialType == (int)CredentialTypes.FinalizeBoxAdd)
            {
                Log.Write("Finalizing call to JoinService for sn {0}", mMySerialNumber);
                DeviceHardwareTypes hardwareType;
                if (!Enum.TryParse(credential1, out hardwareType))
                {
                    Log.Write(Log.Type.Error, "Could not parse hardware type from {0}, defaulting to toolbox", credential1);
                    hardwareType = DeviceHardwareTypes.Toolbox;
                }
                // The flag is cleared before activation. If ActivateBox then fails, a repeated
                // finalize call takes the other branch, where FinalizeBoxAdd is neither Badge nor
                // UsernamePassword, so it ends in InvalidCredential.
                mJoiningInProcess = false;
                WcfDeviceUpdateData data;
                using (var dbLibrary = GetServiceDataAdapterLibrary())
                {
                    if (!dbLibrary.ActivateBox(mMySerialNumber, hardwareType))
                    {
                        Log.Write("Could not activate box {0}", mMySerialNumber);
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.AddDeviceFailed));
                    }
                    Log.Write("Activated box in database {0}", mMySerialNumber);
                    var newBox = dbLibrary.GetBoxBySerialNumber(mMySerialNumber);
                    if (newBox == null)
                    {
                        Log.Write(Log.Type.Error, "Could not get device that we just added from the db: {0}", mMySerialNumber);
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.AddDeviceFailed));
                    }
                    Log.Write("Finalizing box in dB complete");
                    data = newBox.CopyToWcfDeviceUpdateData();
                }
                // ForceInventoryUpdate is set on the data sent to every registered admin.
                // DeviceUpdated only queues, so the try/catch covers the rare failure to enqueue,
                // and one admin's failure never stops the others.
                AtcSystemService[] connections = mMediator.GetAdminConnections();
                data.ForceInventoryUpdate = true;
                foreach (var c in connections)
                {
                    try
                    {
                        c.DeviceUpdated(data);
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                    }
                }
                mMediator.ToolsInBoxRefresh(mMySerialNumber);

                return new DeviceConnectionInfo
                {
                    Connected = true
                };
            }
            else
            {
                // The serial is upper-cased before storing and adding, so "ab12" and "AB12" join
                // as the same device "AB12".
                var safeSerialNumber = serialNumber.ToUpperInvariant();
                Log.Write("Request to join service from device {0}, version {1}, credential type {2}", safeSerialNumber, versionNumber, credentialType);
                mIpAddress += " - JoinRequest";
                // Stored before authentication, so the finalize call, UpdateInventoryStorage and
                // the log lines all use this upper-cased form.
                mMySerialNumber = safeSerialNumber;

                using (var db = GetServiceDataAdapterLibrary())
                {
                    Employee employee = null;

                    // A blank badge, or the deactivated-badge marker, leaves employee null. The
                    // request then ends in InvalidCredential below.
                    if (credentialType == (int)CredentialTypes.Badge)
                    {
                        if (String.IsNullOrWhiteSpace(credential1) || credential1 == WpfConsts.DeactivatedBadge)
                        {
                            Log.Write(Log.Type.Warning, "Improperly formed badge credential provided");
                        }
                        else
                        {
                            employee = db.GetEmployeeByBadgeWithAdminProfile(credential1);
                        }
                    }
                    else if (credentialType == (int)CredentialTypes.UsernamePassword)
                    {
                        {
                            // Name and password are refused outright while Advanced authentication
                            // is configured. Otherwise they are checked through this class's
                            // AuthenticateUser, which wraps the Mediator.
                            if (db.LoadLongParameter(AdminDbParameterNames.AuthenticateType) == (long)AuthenticateType.Advanced)
                            {
                                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.AdvancedAuthenticationInUse));
                            }
                            else
                            {
                                var result = AuthenticateUser(new WcfUserAuthenticationData
                                {
                                    Name = credential1,
                                    Password = credential2,
                                    NewPassword = null
                                });

                                // A successful login must also belong to an employee with a usable
                                // badge, or the join faults with EmployeeBadgeMissing.
                                if (result == UserAuthenticationResultCodes.AuthenticationSuccessful)
                                {
                                    employee = db.GetEmployeeByUserNameWithAdminProfile(credential1);
                                    if (String.IsNullOrWhiteSpace(employee.BadgeNumber) || employee.BadgeNumber == WpfConsts.DeactivatedBadge)
                                    {
                                        Log.Write(Log.Type.Warning, "Employee was authenticated but did not have a valid badge: {0}", employee.BadgeNumber);
                                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.EmployeeBadgeMissing));
                                    }
                                }
                                else if (result == UserAuthenticationResultCodes.ChangeCurrentPassword)
                                {
                                    Log.Write(Log.Type.Warning, "Employee name {0} password requires update", credential1);
                                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.CredentialsNeedUpdate));
                                }
                                else
                                {
                                    Log.Write(Log.Type.Warning, "Could not authenticate user at join service, result was {0}", result);
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unknown credential type is only logged. It too ends in
                        // InvalidCredential, because employee stays null.
                        Log.Write(Log.Type.Error, "CredentialType {0} is undefined", credentialType);
                    }

                    if (employee == null)
                    {
                        Log.Write(Log.Type.Warning, "Join service request for {0} failed due to invalid credentials", safeSerialNumber);
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidCredential));
                    }

                    // An AddRemoveBox profile adds the box with no zone. Otherwise a zone admin
                    // who has a ZoneId adds it into that zone, and anyone else gets
                    // InsufficientPrivileges.
                    int? zoneId = null;
                    if (!employee.AdminProfile.AddRemoveBox)
                    {
                        if (employee.AdminProfile.ZoneAdmin && employee.ZoneId.HasValue)
                        {
                            Log.Write("Employee has zone admin profile for zone id {0}", employee.ZoneId);
                            zoneId = employee.ZoneId;
                        }
                        else
                        {
                            Log.Write(Log.Type.Warning, "Join service request for {0} failed, employee id {1} name {2} does not have permission to perform this operation", safeSerialNumber, employee.EmployeeId, employee.ToString());
                            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InsufficientPrivileges));
                        }
                    }

                    DeviceConnectionInfo ret = new DeviceConnectionInfo
                    {
                        StreamingPort = mMediator.Preferences.AtcServiceStreamingPort,
                        SoftwareVersion = "8.10.2.0",
                        Connected = true,
                    };

                    // The version is checked only after credentials and rights have passed. An
                    // outdated device with valid credentials gets Connected = false and the
                    // required version, and no box is added.
                    if (versionNumber != "8.10.2.0")
                    {
                        Log.Write(Log.Type.Warning, "Join service request for {0} denied, software update to version {1} is required", safeSerialNumber, "8.10.2.0");
                        ret.Connected = false;
                        return ret;
                    }

                    Log.Write("Join service request for {0} was valid", safeSerialNumber);
                    // A false result from AddBox becomes a DatabaseFailure fault.
                    // mJoiningInProcess stays false, so no finalize is possible.
                    if (!db.AddBox(safeSerialNumber, versionNumber, zoneId))
                    {
                        Log.Write(Log.Type.Warning, "Join service request for {0} failed due to database failure", safeSerialNumber);
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.DatabaseFailure));
                    }
                    Log.Write("Added box {0} to database", safeSerialNumber);
                    // Set only after the box row exists. From here on this instance accepts
                    // UpdateInventoryStorage without the connection check, until the finalize
                    // call.
                    mJoiningInProcess = true;
                    // The joining employee is sent with an empty profile list. GetUpdateBoxData
                    // decides the employee list that goes in the box data.
                    var newEmployeeWcf = db.GetEmployeeByEmployeeIdForDevice(employee.EmployeeId, mMediator.MultipleBoxIssuedToolCheckEnabled)
                        .CopyToWcfDeviceEmployee(mMediator.MultipleBoxIssuedToolCheckEnabled);
                    newEmployeeWcf.BoxProfileIds = new int[0];

                    // Now we need to have the service initiate sending the info to the device after
                    // we return.  Try and send a message that the device will ignore when it gets it.
                    var device = OperationContext.Current.GetCallbackChannel<IDeviceServiceCallback>();
                    ((ICommunicationObject)device).Closed += OnDeviceCallbackClosed;
                    ((ICommunicationObject)device).Faulted += OnDeviceCallbackFaulted;

                    // Sends the full box data over the captured device channel after this call has
                    // returned. The joining employee is added when missing from the list, and
                    // ResponsibleEmployeeId is set to them. Failures are only logged. This channel
                    // is not stored in mCallback; its Closed and Faulted handlers only unhook
                    // themselves or abort.
                    var bg = new BackgroundWorker();
                    bg.DoWork += (sender, args) =>
                    {
                        try
                        {
                            var data = GetUpdateBoxData(safeSerialNumber);
                            // Looks for an entry matching the employee's id. An employee already
                            // in the list keeps the profiles computed for them; only a missing one
                            // is appended with an empty profile list.
                            if (data.Employees.FirstOrDefault((emp) => emp.Id == employee.EmployeeId) == null)
                            {
                                var newEmployees = data.Employees.ToList();
                                newEmployees.Add(newEmployeeWcf);
                                data.Employees = newEmployees.ToArray();
                            }
                            data.ResponsibleEmployeeId = employee.EmployeeId;
                            device.UpdateBox(data);
                            Log.Write("Sent box data in response to JoinService request for serialnumber {0}", safeSerialNumber);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error, "Exception trying to send box data for JoinService request: {0}", e);
                        }
                        return;
                    };
                    bg.RunWorkerAsync();

                    // The event is logged right after the worker starts, so the log entry may come
                    // before the device has received its data.
                    mMediator.EventLogCreate(new WcfEventLog
                    {
                        ActionId = (int)LogActions.BoxAddedChange,
                        EventTime = DateTime.UtcNow,
                        SerialNumber = safeSerialNumber,
                        EmployeeId = employee.EmployeeId,
                        Data = safeSerialNumber,
                    });
                    Log.Write("Finished JoinService request for {0}", safeSerialNumber);
                    return ret;
                }
            }
        }

        /// <summary>
        /// A null serial or a serial missing from the Mediator's connection list faults with a
        /// plain FaultException, not an AtcFault.
        /// </summary>
        private void ThrowIfDeviceNotConnected()
        {
            if (mMySerialNumber == null || !mMediator.IsDeviceConnected(mMySerialNumber))
            {
                Log.Write(Log.Type.Error, "Device {0} not on connection list", mMySerialNumber);
                throw new FaultException("Device not on connection list.");
            }
        }

        /// <summary>
        /// The transfer info is not a parameter; it is read from
        /// Common.GenericContext&lt;WcfFileTransferInfo&gt;.Current. If that value is missing, the
        /// LogInfo call throws, and the exception is logged and rethrown.
        /// </summary>
        public bool PushFile(Stream data)
        {
            try
            {
                WcfFileTransferInfo info = Common.GenericContext<WcfFileTransferInfo>.Current.Value;
                Log.Write("Service received request to push file from {0}: {1}", GetClientIpAddress(), info.LogInfo());
                return mMediator.PushFile(data, info);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Returns the stream the Mediator opens for the requested file, with no wrapping of its
        /// own.
        /// </summary>
        public Stream PullFile(WcfFileTransferInfo info)
        {
            try
            {
                Log.Write("Service received request to pull file from {0}: {1}", GetClientIpAddress(), info.LogInfo());
                return mMediator.PullFile(info);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Uses the same PullFile path with only Type set, so no file name or index takes part in
        /// the choice.
        /// </summary>
        public Stream DownloadAdminUpdate()
        {
            try
            {
                Log.Write("{0} requested admin update", GetClientIpAddress());
                return mMediator.PullFile(new WcfFileTransferInfo
                {
                    Type = FileTypes.Administrator
                });
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// The device-side twin of DownloadAdminUpdate, asking for FileTypes.Box.
        /// </summary>
        public Stream DownloadBoxUpdate()
        {
            try
            {
                Log.Write("{0} requested box update", GetClientIpAddress());
                return mMediator.PullFile(new WcfFileTransferInfo
                {
                    Type = FileTypes.Box
                });
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                throw;
            }
        }

        #endregion New Device APIs

        #region Properties
        /// <summary>
        /// The setter changes mCallbackBusy without taking mAdminCallbackQueueLockObject, the lock
        /// that PushCallbackToQueue and PullCallbackFromQueue use for it.
        /// </summary>
        public bool CallbackBusy { get { return mCallbackBusy; } set { mCallbackBusy = value; } }
        public DateTime LastHeartBeat { get { return mLastHeartBeat; } }
        #endregion

        /// <summary>
        /// Reads the client address first, which needs OperationContext.Current, so instances can
        /// only be built while a WCF request is being handled. The instance is then recorded in
        /// refs. Only after that does the constructor check that the Mediator is initialized; if
        /// not, it throws a plain Exception whose message is the integer SystemError code as text.
        /// </summary>
        public AtcSystemService()
        {
            mIpAddress = GetClientIpAddress();
            lock (refs)
            {
                // trackResurrection true keeps the reference alive through finalization. Dead
                // entries are pruned on every construction, and the logged count is the number
                // still alive.
                refs.Add(new WeakReference(this, true));
                refs.RemoveAll(r => !r.IsAlive);
                Log.Write("{0} service instances alive", refs.Count());
            }

            if (!mMediator.Initialized)
            {
                Log.Write(Log.Type.Error, "Attempt to instantiate a non-initialized service");

                //Specific error code is in index 0 of the message array
                throw new Exception(((int)AtcErrorCodes.SystemError).ToString());
            }
        }

        /// <summary>
        /// Builds a new adapter from the database preferences on every call. The caller owns it and
        /// must dispose it; most callers use using, while HandleBoxConnect and
        /// ReportBoxStatusUpdated dispose it by hand.
        /// </summary>
        public static IReadWriteDal GetServiceDataAdapterLibrary()
        {
            return SimpleAdminDalFactory.GetDataAdapterLibrary(mMediator.Preferences.DatabaseServer,
                                                        mMediator.Preferences.DatabaseName,
                                                        mMediator.Preferences.DatabaseUser,
                                                        mMediator.Preferences.DatabasePassword);
        }
        #region Device Service

        /// <summary>
        /// Runs one legacy device callback synchronously on mCallback. If the channel is not Opened
        /// it throws CommunicationException. If the callback throws, the channel is aborted and the
        /// original exception rethrown; if the abort itself throws, that exception propagates
        /// instead.
        /// </summary>
        private void InvokeDeviceCallback(Action<ILegacyDeviceServiceCallback> invoke)
        {
            if (mCallback.State == CommunicationState.Opened)
            {
                // When mCallback is really the new-style channel, this cast yields null and the
                // invoke throws. That is why mIsNewService must match the channel taken at
                // connect.
                ILegacyDeviceServiceCallback callback = mCallback as ILegacyDeviceServiceCallback;
                try
                {
                    invoke.Invoke(callback);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed to execute callback for box instance: {0}", e);
                    try
                    {
                        mCallback.Abort();
                    }
                    catch (Exception)
                    {
                        Log.Write("Unable to close rogue callback object.");
                        throw;
                    }
                    throw;
                }
            }
            else
            {
                throw new CommunicationException("Callback not open");
            }
        }

        /// <summary>
        /// The same as the legacy overload, for IDeviceServiceCallback. Overload resolution picks
        /// between them from the lambda's declared Action type.
        /// </summary>
        private void InvokeDeviceCallback(Action<IDeviceServiceCallback> invoke)
        {
            if (mCallback.State == CommunicationState.Opened)
            {
                IDeviceServiceCallback callback = mCallback as IDeviceServiceCallback;
                try
                {
                    invoke.Invoke(callback);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed to execute callback for box instance: {0}", e);
                    try
                    {
                        mCallback.Abort();
                    }
                    catch (Exception)
                    {
                        Log.Write("Unable to close rogue callback object.");
                        throw;
                    }
                    throw;
                }
            }
            else
            {
                throw new CommunicationException("Callback not open");
            }
        }

        /// <summary>
        /// Only legacy-connected devices are asked. For a device connected through DeviceConnect
        /// this returns without doing anything, which also applies to the foam file and training
        /// image requests.
        /// </summary>
        private void RequestDownloadBoxFiles(WcfFileTransferInfo fileInfo, string destinationFilename)
        {
            if (!mIsNewService)
            {
                Action<ILegacyDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.DownloadZippedFileFromBox(fileInfo, destinationFilename);
                };
                InvokeDeviceCallback(invoke);
            }
        }

        /// <summary>
        /// The same request is sent over either interface; only the channel's type decides which
        /// overload of InvokeDeviceCallback runs.
        /// </summary>
        public void RequestRemoveServiceAccessLock()
        {
            if (mIsNewService)
            {
                Action<IDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.RemoveServiceLockout();
                };
                InvokeDeviceCallback(invoke);
            }
            else
            {
                Action<ILegacyDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.RemoveServiceLockout();
                };
                InvokeDeviceCallback(invoke);
            }
        }
        /// <summary>
        /// The method name differs between the interfaces: UpdateTool on new devices,
        /// UpdateToolOnBox on legacy ones.
        /// </summary>
        private void RequestUpdateTool(WcfTool tool)
        {
            if (mIsNewService)
            {
                Action<IDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UpdateTool(tool);
                };
                InvokeDeviceCallback(invoke);
            }
            else
            {
                Action<ILegacyDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UpdateToolOnBox(tool);
                };
                InvokeDeviceCallback(invoke);
            }
        }

        /// <summary>
        /// Sends the whole UpdateBoxData built by GetUpdateBoxData, through UpdateBox or
        /// UpdateBoxOnBox depending on the channel type.
        /// </summary>
        private void RequestUpdateBox(UpdateBoxData data)
        {
            if (mIsNewService)
            {
                Action<IDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UpdateBox(data);
                };
                InvokeDeviceCallback(invoke);
            }
            else
            {
                Action<ILegacyDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UpdateBoxOnBox(data);
                };
                InvokeDeviceCallback(invoke);
            }
        }

        /// <summary>
        /// Failures propagate to SendEmployeeUpdate, which takes the device offline and rethrows.
        /// </summary>
        private void RequestUpdateEmployee(WcfDeviceEmployee emp)
        {
            if (mIsNewService)
            {
                Action<IDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UpdateEmployee(emp);
                };
                InvokeDeviceCallback(invoke);
            }
            else
            {
                Action<ILegacyDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UpdateEmployeeOnBox(emp);
                };
                InvokeDeviceCallback(invoke);
            }
        }

        /// <summary>
        /// Like RequestDownloadBoxFiles, this only acts for legacy-connected devices.
        /// </summary>
        public void RequestUploadZippedFiles(string filename)
        {
            if (!mIsNewService)
            {
                Action<ILegacyDeviceServiceCallback> invoke = (callback) =>
                {
                    callback.UploadZippedFile(filename);
                };
                InvokeDeviceCallback(invoke);
            }
        }

        /// <summary>
        /// Removes the admin-style handlers and aborts the current channel, if any. Removing a
        /// handler that was never added is a no-op, so the method does not fail for a device
        /// channel, whose handlers are the OnDeviceCallback ones.
        /// </summary>
        public void DeviceCallbackDispose()
        {
            var callback = mCallback;
            if (callback == null)
            {
                return;
            }

            callback.Closed -= OnCallbackClosed;
            callback.Faulted -= OnCallbackFaulted;
            callback.Abort();
        }
        #endregion

        #region Admin Service

        /// <summary>
        /// A faulted channel is unhooked and aborted. The device is not removed from the Mediator's
        /// connection list here; that happens in the BoxOffline paths.
        /// </summary>
        private void OnDeviceCallbackFaulted(object sender, EventArgs e)
        {
            var callback = sender as ICommunicationObject;
            if (callback == null)
            {
                return;
            }

            callback.Closed -= OnDeviceCallbackClosed;
            callback.Faulted -= OnDeviceCallbackFaulted;
            callback.Abort();
        }

        /// <summary>
        /// Only unhooks both handlers, so the channel object no longer holds references to this
        /// instance.
        /// </summary>
        private void OnDeviceCallbackClosed(object sender, EventArgs e)
        {
            var callback = sender as ICommunicationObject;
            if (callback == null)
            {
                return;
            }

            callback.Closed -= OnDeviceCallbackClosed;
            callback.Faulted -= OnDeviceCallbackFaulted;
        }

        /// <summary>
        /// Unhooks, aborts and removes this admin from the Mediator's list, so no more
        /// notifications are queued for it.
        /// </summary>
        private void OnCallbackFaulted(object sender, EventArgs e)
        {
            var callback = sender as ICommunicationObject;
            if (callback == null)
            {
                return;
            }

            callback.Closed -= OnCallbackClosed;
            callback.Faulted -= OnCallbackFaulted;
            callback.Abort();

            mMediator.RemoveAdminConnectionInfo(this);
        }

        /// <summary>
        /// Like OnCallbackFaulted but without Abort, since a closed channel needs no teardown.
        /// </summary>
        private void OnCallbackClosed(object sender, EventArgs e)
        {
            var callback = sender as ICommunicationObject;
            if (callback == null)
            {
                return;
            }

            callback.Closed -= OnCallbackClosed;
            callback.Faulted -= OnCallbackFaulted;

            mMediator.RemoveAdminConnectionInfo(this);
        }

        #endregion

        #region Box Service

        /// <summary>
        /// Always throws, because BoxConnectWithVersion always throws.
        /// </summary>
        public void BoxConnect(string boxId)
        {
            BoxConnectWithVersion(boxId, "4.0.0.0");
        }

        /// <summary>
        /// Registers this instance as the device's connection, unless the database has no computer
        /// name for the serial, in which case it returns false and registers nothing. It starts
        /// pending-update processing either way once registered. Admins are told only when the
        /// entry was newly added.
        /// </summary>
        private bool BoxOnline(string serialNumber)
        {
            using (var dbLibrary = GetServiceDataAdapterLibrary())
            {
                if (dbLibrary.GetBoxComputerNameFromSerialNumber(serialNumber) == null)
                {
                    return false;
                }
                var added = mMediator.AddDeviceConnectionInfo(serialNumber, this);

                Log.Write("Process pending updates for box {0} that just connected.", serialNumber);
                // Runs even when "added" is false, so a device that reconnects still has its
                // pending updates processed.
                mMediator.StartProcessingPendingUpdates(serialNumber);
                //Only send an update to the admins if we actually changed the connection
                if (added)
                {
                    string[] onlineSerialNumbers = mMediator.GetConnectedDeviceSerialNumbers();

                    foreach (var admin in mMediator.GetAdminConnections())
                    {
                        try
                        {
                            admin.BoxesOnlineUpdated(onlineSerialNumbers);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Takes several devices offline and sends one combined online list at the end instead of
        /// one per device. For three serials of which only the second was connected, updateAdmin
        /// becomes true once, and each admin is notified once.
        /// </summary>
        public static void BoxOffline(List<string> serialNumbers)
        {
            bool updateAdmin = false;
            foreach (var sn in serialNumbers)
            {
                // The |= keeps updateAdmin true once any single removal succeeded.
                updateAdmin |= BoxOffline(sn, false);
            }
            if (updateAdmin)
            {
                string[] onlineSerialNumbers = mMediator.GetConnectedDeviceSerialNumbers();

                foreach (var admin in mMediator.GetAdminConnections())
                {
                    try
                    {
                        admin.BoxesOnlineUpdated(onlineSerialNumbers);
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                    }
                }
            }
        }

        /// <summary>
        /// RemoveDeviceConnectionInfo returns whether an entry was removed. Admins are notified
        /// only when it was, and only when updateAdmins is true.
        /// </summary>
        private static bool BoxOffline(string serialNumber, bool updateAdmins = true)
        {
            if (mMediator.RemoveDeviceConnectionInfo(serialNumber, true))
            {
                //Only send an update to the admins if we actually changed the connection
                if (updateAdmins)
                {
                    string[] onlineSerialNumbers = mMediator.GetConnectedDeviceSerialNumbers();

                    foreach (var admin in mMediator.GetAdminConnections())
                    {
                        try
                        {
                            admin.BoxesOnlineUpdated(onlineSerialNumbers);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Schedules an abort of mCallback on a one-shot timer, 30000 ms, without blocking. The
        /// current call's reply therefore goes out first, and the channel is aborted about 30
        /// seconds later on a timer thread.
        /// </summary>
        private void CallbackAbortAfterDelay()
        {
            Log.Write("Starting callback abort timer for {0}", mMySerialNumber);
            var timer = new System.Timers.Timer(30000) {
                AutoReset = false
            };
            timer.Elapsed += OnTimerElapsed;
            timer.Start();
        }

        /// <summary>
        /// The timer is reached through sender, since no field holds it. It is stopped, unhooked
        /// and disposed before the abort, and any exception is only logged.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Log.Write("Aborting callback for {0}", mMySerialNumber);
                var timer = (System.Timers.Timer)sender;
                timer.Stop();
                timer.Elapsed -= OnTimerElapsed;
                timer.Dispose();
                mCallback.Abort();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        string HandleBoxConnect(string serialNumber, string versionNumber, bool IsNew)
        {
            lock (mDeviceConnectLockingObject)
            {
                // Need to handle both types of interfaces ... so just cast it generically
                ICommunicationObject box;
                if (IsNew)
                {
                    box = OperationContext.Current.GetCallbackChannel<IDeviceServiceCallback>() as ICommunicationObject;
                }
                else
                {
                    box = OperationContext.Current.GetCallbackChannel<ILegacyDeviceServiceCallback>() as ICommunicationObject;
                }

                // Device channels get the device handlers, which unhook and abort but do not
                // remove the device from the connection list.
                box.Closed += new EventHandler(OnDeviceCallbackClosed);
                box.Faulted += new EventHandler(OnDeviceCallbackFaulted);

                // Set before the database checks. The delayed abort started on a rejected
                // connection therefore aborts this channel.
                mCallback = box;
                mMySerialNumber = serialNumber;

                // Disposed by hand on each return or throw below, rather than with using.
                var dbLibrary = GetServiceDataAdapterLibrary();

                Log.Write(Log.Type.Information, "Box {0} is connecting with software version {1} from IP {2}", serialNumber, versionNumber, GetClientIpAddress() );

                //Get the information about the box in question
                Box dbBox = dbLibrary.GetBoxBySerialNumber(serialNumber);

                if (dbBox != null)
                {
                    //The box is found in the database
                    if (dbBox.SoftwareVersion != versionNumber)
                    {
                        //Maintain the correct software version
                        dbLibrary.UpdateBoxVersion(serialNumber, versionNumber);
                        mMediator.DeviceReportUpdated(dbBox.CopyToWcfDeviceUpdateData());
                    }
                }
                else
                {
                    // An unknown serial gets its channel aborted after the delay, and the call
                    // faults with "Not a valid serial number".
                    Log.Write(Log.Type.Error, "Connection attempt from device not contained in database: {0}", serialNumber);
                    dbLibrary.Dispose();
                    CallbackAbortAfterDelay();
                    throw new FaultException("Not a valid serial number");
                }

                if ("8.10.2.0" != versionNumber)
                {
                    Log.Write("Box {0} needs an update.  Let it know about it.", serialNumber);
                    dbLibrary.Dispose();

                    CallbackAbortAfterDelay();
                    return "8.10.2.0";
                }

                // A deactivated box needs a pending update with BoxUpdate true so that it receives
                // its current configuration. One is requested only when none is queued yet.
                if (dbBox.Deactivated)
                {
                    var updates = dbLibrary.GetPendingUpdatesForBox(serialNumber);
                    if (updates == null || !updates.Any((u) => (u.BoxUpdate != null && u.BoxUpdate.Value)))
                    {
                        Log.Write(Log.Type.Error, "Deactivated device {0} is connecting and there are no pending device updates.  Adding one now.", serialNumber);
                        mMediator.RequestDeviceUpdate(serialNumber);
                    }
                }

                // This path returns the same version string as success, without registering the
                // device and without starting the foam file worker.
                if (!BoxOnline(serialNumber))
                {
                    Log.Write(Log.Type.Error, "Failed to add the box to the connection list");
                    dbLibrary.Dispose();
                    return "8.10.2.0";
                }

                // The worker's per-drawer requests need mDeviceConnectLockingObject, which this
                // method still holds. They therefore wait until this connect has finished.
                try
                {
                    // Now verify the foam files are loaded
                    BackgroundWorker bgWorker = new BackgroundWorker();
                    bgWorker.DoWork += GetRequiredFoamFileUpdatesFromBox;
                    bgWorker.RunWorkerCompleted += OnGetRequiredFoamFileUpdatesFromBoxComplete;
                    bgWorker.RunWorkerAsync(mMySerialNumber);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed to load/process foam files from box: serialNumber={0}: {1}",
                        mMySerialNumber, e);
                }

                dbLibrary.Dispose();

                Log.Write(Log.Type.Information, "Box {0} is connected!", serialNumber);

                return "8.10.2.0";
            }
        }

        /// <summary>
        /// Walks drawers 1 through the highest active drawer and requests what is missing. A foam
        /// file is requested when drawer{i}.txt is absent, or when the drawer has new null default
        /// part numbers. A training image is requested when Drawer{i}TrainingImage.jpg is absent.
        /// With a highest drawer of 3, existing drawer1.txt and drawer3.txt, and drawer 3 in the
        /// defaults list, foam files are requested for drawers 2 and 3.
        /// </summary>
        void GetRequiredFoamFileUpdatesFromBox(object sender, DoWorkEventArgs e)
        {
            // Path.GetFileName keeps only the text after the last path separator. A plain serial
            // number passes through unchanged.
            String serialNumber = Path.GetFileName((string)e.Argument);

            using (var dbLibrary = GetServiceDataAdapterLibrary())
            {
                try
                {
                    int drawerNum = dbLibrary.GetHighestActiveDrawerNum(serialNumber);

                    // Zero or a negative highest drawer means there is nothing to check, and this
                    // is logged as a warning.
                    if (drawerNum <= 0)
                    {
                        // There is no work to do
                        Log.Write(Log.Type.Warning, "High drawer of {0} for serialNumber {1}", drawerNum, serialNumber);
                        return;
                    }

                    List<int> drawerNumWithNewDefaults = dbLibrary.GetDrawersWithActiveNullDefaultPartNumbers(serialNumber);

                    string drawerDirectoryName = mMediator.GetFilePath(FileTypes.FoamFile, serialNumber);
                    // Only the foam directory is created. The training image directory is checked
                    // through File.Exists alone, which returns false when the directory is
                    // missing.
                    if (!Directory.Exists(drawerDirectoryName))
                    {
                        Directory.CreateDirectory(drawerDirectoryName);
                    }

                    string drawerTrainingDirectoryName = mMediator.GetFilePath(FileTypes.TrainingImage, serialNumber);
                    // Go through all possible drawers and make sure we have them all, or
                    // at least log the ones we don't have
                    for (int i = 1; i <= drawerNum; ++i)
                    {
                        // If this file already exists, no-op, otherwise get it!
                        if (!File.Exists(String.Format(@"{0}\drawer{1}.txt", drawerDirectoryName, i)) || drawerNumWithNewDefaults.Contains(i))
                        {
                            // Monitor.Enter with lockTaken lets the finally block release the lock
                            // only if it was actually acquired. Each drawer takes and releases the
                            // lock on its own, so a connect can run between drawers.
                            var lockObj = mDeviceConnectLockingObject;
                            bool lockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(lockObj, ref lockTaken);
                                Log.Write("Lock acquired: SN={0}, drawer={1}", serialNumber, i);
                                try
                                {
                                    // A failure for one drawer is logged and the loop moves on to
                                    // the next drawer.
                                    RequestFoamFileFromBox(serialNumber, i);
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(Log.Type.Error, "Failed for SN {0} drawer {1}: {2}", serialNumber, i, ex);
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    System.Threading.Monitor.Exit(lockObj);
                                }
                            }
                        }
                        if (!File.Exists(String.Format(@"{0}\Drawer{1}TrainingImage.jpg", drawerTrainingDirectoryName, i)))
                        {
                            var lockObj = mDeviceConnectLockingObject;
                            bool lockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(lockObj, ref lockTaken);
                                Log.Write("Lock acquired for training image: SN={0}, drawer={1}", serialNumber, i);
                                try
                                {
                                    RequestTrainingImageFromBox(serialNumber, i);
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(Log.Type.Error, "Failed to get trainig image for SN {0} drawer {1}: {2}", serialNumber, i, ex);
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    System.Threading.Monitor.Exit(lockObj);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors before or outside the per-drawer handlers stop the whole scan. The
                    // log uses mMySerialNumber rather than the argument.
                    Log.Write(Log.Type.Error, "Failed to load/process foam files from box: serialNumber={0}: {1}",
                        mMySerialNumber, ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Logs any error left in e.Error, then unhooks both handlers and disposes the worker so it
        /// holds no reference to this instance.
        /// </summary>
        void OnGetRequiredFoamFileUpdatesFromBoxComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Write(Log.Type.Error, "Error from background: {0}", e.Error);
            }

            BackgroundWorker bgw = sender as BackgroundWorker;
            if (bgw != null)
            {
                bgw.RunWorkerCompleted -= OnGetRequiredFoamFileUpdatesFromBoxComplete;
                bgw.DoWork -= GetRequiredFoamFileUpdatesFromBox;
                bgw.Dispose();
            }
        }

        /// <summary>
        /// The DoWork adapter used by UpdateToolsForDrawer. It catches and logs everything, so
        /// e.Error in the completion handler stays null for this worker.
        /// </summary>
        private void RequestFoamFileFromBox(object sender, DoWorkEventArgs e)
        {
            var arg = (DrawerId)e.Argument;
            try
            {
                RequestFoamFileFromBox(arg.SerialNumber, arg.DrawerNumber);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed for SN {0} drawer {1}: {2}", arg.SerialNumber, arg.DrawerNumber, ex);
            }
        }

        /// <summary>
        /// Asks the device's own instance to upload one drawer's foam data as
        /// "FoamFile-&lt;serial&gt;-&lt;drawer&gt;-.zip", for example "FoamFile-AB12-3-.zip". When
        /// the device is not online, only the request line is logged.
        /// </summary>
        private void RequestFoamFileFromBox(string serialNumber, int drawer)
        {
            string destinationFilename =
                                    String.Format("FoamFile-{0}-{1}-.zip", serialNumber, drawer);
            Log.Write("Requested foam file {0} from box {1}", drawer, serialNumber);
            var device = mMediator.GetDeviceInstance(serialNumber);
            if (device != null)
            {
                device.RequestDownloadBoxFiles(new WcfFileTransferInfo
                {
                    Type = FileTypes.FoamData,
                    Index = drawer
                }, destinationFilename);
                Log.Write("Request for foam file {0} from box {1} complete", drawer, serialNumber);
            }
        }

        /// <summary>
        /// The same request for a drawer's training image, with FileTypes.DrawerImage and names
        /// such as "TrainingImage-AB12-3-.zip".
        /// </summary>
        private void RequestTrainingImageFromBox(string serialNumber, int drawer)
        {
            string destinationFilename =
                                    String.Format("TrainingImage-{0}-{1}-.zip", serialNumber, drawer);
            Log.Write("Requested training image {0} from box {1}", drawer, serialNumber);
            var device = mMediator.GetDeviceInstance(serialNumber);
            if (device != null)
            {
                device.RequestDownloadBoxFiles(new WcfFileTransferInfo
                {
                    Type = FileTypes.DrawerImage,
                    Index = drawer
                }, destinationFilename);
                Log.Write("Request for trained drawer image {0} from box {1} complete", drawer, serialNumber);
            }
        }

        /// <summary>
        /// Does nothing, so CheckHeartBeatWithId succeeds or fails only on the admin-list check.
        /// </summary>
        public void CheckHeartBeat()
        {
        }

        /// <summary>
        /// Completion handler for the ReportBoxStatusUpdated worker. It logs the error that worker
        /// rethrows, then unhooks and disposes it.
        /// </summary>
        void OnDrawerTrainingNewToolsComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Write(Log.Type.Error, "Error from background: {0}", e.Error);
            }

            BackgroundWorker bgw = sender as BackgroundWorker;
            if (bgw != null)
            {
                bgw.RunWorkerCompleted -= OnDrawerTrainingNewToolsComplete;
                bgw.DoWork -= ReportBoxStatusUpdated;
                bgw.Dispose();
            }
        }

        /// <summary>
        /// Rereads the box and reports its current data to the Mediator. Exceptions are logged and
        /// rethrown so that they reach the completion handler through e.Error. The adapter is
        /// disposed in finally.
        /// </summary>
        private void ReportBoxStatusUpdated(object sender, DoWorkEventArgs e)
        {
            var dbLibrary = GetServiceDataAdapterLibrary();
            try
            {
                string serialNumber = (string)e.Argument;
                var box = dbLibrary.GetBoxBySerialNumber(serialNumber);
                if (box != null)
                {
                    mMediator.DeviceReportUpdated(box.CopyToWcfDeviceUpdateData());
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                throw;
            }
            finally
            {
                dbLibrary.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        [Obsolete]
        public NewBoxData AssimilateBox(string computerName, int port, int language, int currentEmployeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is called as part of the box connecting process.  Every time a box connects,
        /// if the update box data call fails at the device, the box needs an update.
        /// 
        /// We need to get the box update and the employee update to the device.
        /// </summary>
        private void SendBoxUpdateToBox()
        {
            // Builds the full box data for this instance's device and sends it synchronously. Any
            // failure is logged and rethrown to SendUpdatesToBox, which then takes the device
            // offline.
            try
            {
                Log.Write("Processing box update for box {0}", mMySerialNumber);

                UpdateBoxData updateData = GetUpdateBoxData(mMySerialNumber);

                if (updateData == null)
                {
                    Log.Write(Log.Type.Error, "UpdateBox failed to create the UpdateBoxData structure to send to the box.");
                    throw new ArgumentNullException();
                }
              
                RequestUpdateBox(updateData);

                Log.Write("Completed box update for box {0}", mMySerialNumber);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to send the box update info to box {0}: {1}", mMySerialNumber, e);
                throw;
            }
        }

        /// <summary>
        /// Works out the device profile ids for one employee on this instance's device. Full box
        /// access gives only the Administrator profile. Otherwise the list is the direct link's
        /// profile plus, without repeats, each group profile from a group that serves this device
        /// and contains the employee. An empty list becomes NoAccess. A direct profile 5 and group
        /// profiles 5 and 7 give [5, 7].
        /// </summary>
        private List<int> GetEmployeeBoxProfiles(Employee employee, IReadWriteDal dal)
        {
            List<int> profiles;
            var adminProfileId = dal.GetBoxProfileByName(ProfileConsts.Administrator).ProfileId;
            if (employee.AdminProfile.FullBoxAccess)
            {
                profiles = new List<int>() { adminProfileId };
            }
            else
            {
                profiles = new List<int>();
                var empBoxLink = employee.Employees_Boxes.FirstOrDefault((eb) => eb.SerialNumber == mMySerialNumber);
                if (empBoxLink != null)
                {
                    profiles.Add(empBoxLink.ProfileId);
                }

                // Keeps only this device's groups that list the employee. The profile for each one
                // is then taken from the employee's own group links.
                var groups = dal.GetGroupsForBox(mMySerialNumber).Where(g => g.Employees_Groups.Any((eg) => eg.EmployeeId == employee.EmployeeId));
                foreach (var group in groups.ToList())
                {
                    var groupProfileLink = employee.Employees_Groups.FirstOrDefault((eg) => eg.GroupId == group.GroupId);
                    if (groupProfileLink != null && !profiles.Any((pid) => pid == groupProfileLink.ProfileId))
                    {
                        profiles.Add(groupProfileLink.ProfileId);
                    }
                }

                if (profiles.Count == 0)
                {
                    //Employee has no associations to the device
                    var noAccessProfileId = dal.GetBoxProfileByName(ProfileConsts.NoAccess).ProfileId;
                    profiles.Add(noAccessProfileId);
                }
            }
            return profiles;
        }

        /// <summary>
        /// This method is used when a pending employee update is found.  The updates only happen
        /// when some attribute of the employee changes that could affect access, and so we need
        /// to make sure not the send the photo with these updates as it is not needed and could
        /// use up a large amount of network traffic.
        /// </summary>
        private void SendEmployeeUpdateToBox(int employeeId, IReadWriteDal dal)
        {
            // Because we are doing this outside of the employee update scope, we need to
            // send this info as an update
            var dbEmp = dal.GetEmployeeByEmployeeIdForDevice(employeeId, mMediator.MultipleBoxIssuedToolCheckEnabled);
            // Builds the device form of the employee, with BoxProfileIds computed for this device.
            // A failure to send is logged and rethrown.
            var wcfEmp = dbEmp.CopyToWcfDeviceEmployee(mMediator.MultipleBoxIssuedToolCheckEnabled);
            wcfEmp.BoxProfileIds = GetEmployeeBoxProfiles(dbEmp, dal).ToArray();

            try
            {
                Log.Write("Processing pending employee update for employee {0}/{1} on box {2}", wcfEmp.Id, wcfEmp.Name, mMySerialNumber);
                SendEmployeeUpdate(wcfEmp);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed for to process pending employee update on box {0}.  {1}", mMySerialNumber, e);
                throw;
            }
        }

        /// <summary>
        /// Sends one tool to this device. A deactivated tool whose detection type includes Attached
        /// is not sent; an event is logged instead, and the caller still removes the pending
        /// update. Apply-to-all part data replaces the tool's part fields. If the tool is issued to
        /// an employee the device may not know, that employee is sent first.
        /// </summary>
        private void SendToolUpdateToBox(int toolId, IReadWriteDal dal)
        {
            try
            {
                var dbTool = dal.GetTool(toolId, mMySerialNumber);

                if (dbTool.Deactivated && ((DetectionTypeFlags)dbTool.DetectionType).HasFlag(DetectionTypeFlags.Attached))
                {
                    Log.Write(Log.Type.Error, "Attempt to send tool update to device for a deactivated camera system tool.  SN: {0}; ID: {1}", mMySerialNumber, toolId);
                    mMediator.EventLogCreate(new WcfEventLog()
                    {
                        ActionId = (int)LogActions.DeviceStorageChange,
                        SerialNumber = mMySerialNumber,
                        ToolId = toolId,
                        Drawer = dbTool.Drawer,
                        EventTime = DateTime.UtcNow,
                        Data = "Attempt to send device update for deactivated inventory.",
                    });
                    return;
                }

                WcfTool wcfTool = dbTool.CopyToWcfToolForDevices();

                //Apply To All Changes
                ToolOriginalPartNumber toolOriginalPartNumber = dal.GetToolOriginalPartNumberByOriginalPartNumber(dbTool.DefaultPartNumber);
                // When the default part number has an apply-to-all record, the part number, name,
                // verification flag and image flag all come from the child part.
                if (toolOriginalPartNumber != null)
                {
                    //If there is a child, just use the attributes from the child.
                    ApplyToAllPart child = dal.GetApplyToAllPartByPartNumber(toolOriginalPartNumber.PartNumber);
                    wcfTool.PartNumber = child.PartNumber;
                    wcfTool.ToolName = child.ToolName;
                    wcfTool.VerificationRequired = child.VerificationRequired;
                    wcfTool.ImageUpdated = child.ImageUpdated;
                }

                // An EmployeeId above -1 marks the tool as issued to an employee.
                if (wcfTool.IssuedTool != null && wcfTool.IssuedTool.EmployeeId > -1)
                {
                    //There is an issued tool, so make sure we have sent the employee info to the box first
                    var empDb = dal.GetEmployeeByEmployeeId(wcfTool.IssuedTool.EmployeeId);
                    var noAccessBoxProfileId = dal.GetBoxProfileByName(ProfileConsts.NoAccess).ProfileId;
                    var empBoxProfileIds = GetEmployeeBoxProfiles(empDb, dal);
                    // An employee with no badge, or whose only profile here is NoAccess, is sent
                    // before the tool. With profiles [NoAccess], Any(p != noAccess) is false, so
                    // the employee update goes first.
                    if (String.IsNullOrWhiteSpace(empDb.BadgeNumber) || !empBoxProfileIds.Any(p => p != noAccessBoxProfileId))
                    {
                        Log.Write("Tool update ({0}) contains a reference to employee ({1}) without device ({2}) access.  Send employee update before tool update.", toolId, empDb.EmployeeId, mMySerialNumber);
                        SendEmployeeUpdateToBox(empDb.EmployeeId, dal);
                    }
                }
                RequestUpdateTool(wcfTool);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "SendToolUpdateToBox failed to send the updated tool info to box {0} for tool {1}. {2}", mMySerialNumber, toolId, e);
                throw;
            }
        }

        /// <summary>
        /// Builds the full configuration sent to a device. It uses the group's configuration when
        /// the box belongs to a group, adds the service-access, lockout, banner and charger
        /// settings, and merges employees, parent locations, custom device profiles and status
        /// types. Only active groups feed employees and locations. Exceptions are logged and
        /// rethrown, and the adapter is disposed in finally.
        /// </summary>
        private UpdateBoxData GetUpdateBoxData(string serialNumber)
        {
            var dal = GetServiceDataAdapterLibrary();
            try
            {
                var source = dal.DeviceWithGroupsLocationsConfig(serialNumber);
                var activeGroups = source.Groups.Where((d) => d.Deactivated == false);

                var updateData = new UpdateBoxData()
                {
                    BoxConfiguration = source.Group == null ? source.GetBoxConfiguration() : source.Group.GetBoxConfiguration(),
                    UserDefinedTitles = dal.GetUserDefinedFieldTitles().CopyToWcfUserDefinedFieldTitles(),
                    BoxName = source.BoxName,
                    BoxId = source.BoxId,
                    InspectionDate = source.InspectionDate,
                    Deactivated = source.Deactivated
                };

                updateData.BoxConfiguration.ServiceAccess = dal.LoadTextParameter(AdminDbParameterNames.ServiceAccess);

                var BoxConfig = updateData.BoxConfiguration;
                BoxConfig.ServiceLockoutEnabled = dal.LoadBooleanParameter(AdminDbParameterNames.DeviceAccessEnableLockOut).GetValueOrDefault();
                // A missing lockout setting is sent as -1 rather than omitted.
                BoxConfig.ServiceFailedAttemptsAllowed = dal.LoadLongParameter(AdminDbParameterNames.DeviceAccessLockOutAttempts) ?? -1;
                BoxConfig.ServiceLockoutDurationMinutes = dal.LoadLongParameter(AdminDbParameterNames.DeviceAccessLockOutDurationMinutes) ?? -1;
                var overrideUsed = dal.LoadBooleanParameter(AdminDbParameterNames.DeviceBannerUseCompanyText);
                var toolboxOverrideText = dal.LoadTextParameter(AdminDbParameterNames.DeviceBannerCompanyText);
                // The company banner text is used only when the flag is true and the text is not
                // blank. A true flag with empty text sends UseToolboxBanner = false.
                if (overrideUsed != null && overrideUsed.Value == true && !String.IsNullOrWhiteSpace(toolboxOverrideText))
                {
                    updateData.BoxConfiguration.BannerData = new WcfBannerData
                    {
                        UseToolboxBanner = true,
                        ToolboxBannerText = toolboxOverrideText
                    };
                }
                else
                {
                    updateData.BoxConfiguration.BannerData = new WcfBannerData
                    {
                        UseToolboxBanner = false,
                        ToolboxBannerText = null
                    };
                }

                // A missing charger delay is sent as 30 seconds.
                var chargerDelay = dal.LoadLongParameter(AdminDbParameterNames.DeviceChargerDelay) ?? 30;
                updateData.BoxConfiguration.ChargerShutdownDelaySeconds = chargerDelay;

                var employees = new List<WcfDeviceEmployee>();

                // First, get all the service access
                var authLevel = dal.GetBoxProfileByName(ProfileConsts.Administrator).ProfileId;
                // Full-access employees get exactly the Administrator profile. Because the later
                // lists exclude them, no group or direct profile is merged into their entry.
                var serviceEmployees = dal.EmployeesWithFullBoxAccess();
                if (serviceEmployees != null)
                {
                    employees = serviceEmployees.Select(emp => emp.CopyToWcfDeviceEmployee(mMediator.MultipleBoxIssuedToolCheckEnabled)).ToList();
                    employees.ForEach(emp => { emp.BoxProfileIds = new int[] { authLevel }; });
                }

                // Then add the employees who have direct access to the box but no permissions via the groups
                var directEmployees = dal.EmployeesWithDeviceProfile(serialNumber).Where((emp) => !employees.Any((e) => e.Id == emp.EmployeeId))
                    .Select(emp => emp.CopyToWcfDeviceEmployee(mMediator.MultipleBoxIssuedToolCheckEnabled)).ToList();



                // Next, get all the employees with access through the groups
                var groupEmployees = activeGroups.SelectMany(g => g.Employees_Groups.Select(eg => eg.Employee)).Distinct()
                            .Where(emp => !employees.Any((e) => e.Id == emp.EmployeeId) && emp.BadgeNumber != null && emp.Deactivated == false).ToList();

                // Direct entries are added before group ones. Someone with both kinds of access
                // therefore appears once, as the direct entry, and their group profiles are merged
                // in below.
                employees.AddRange(directEmployees);

                // Group employees still missing after the direct ones are converted and added. The
                // list was already limited to employees who have a badge and are not deactivated.
                employees.AddRange(groupEmployees.Where(emp => !employees.Any((e) => e.Id == emp.EmployeeId)).Select(emp => emp.CopyToWcfDeviceEmployee(mMediator.MultipleBoxIssuedToolCheckEnabled)).ToList());

                // Then combine them and create the final list
                foreach (var groupEmployee in groupEmployees)
                {
                    // Merges each group employee's active-group profiles with any profiles already
                    // on their entry, without repeats. Groups giving 6 and 4 plus an existing [4]
                    // give [6, 4, 4], which Distinct turns into [6, 4].
                    var emp = employees.FirstOrDefault((e) => e.Id == groupEmployee.EmployeeId);
                    var profileIds = groupEmployee.Employees_Groups
                        .Where((eg) => activeGroups.Any((g) => g.GroupId == eg.GroupId)).
                            Select((eg) => eg.ProfileId).
                            ToList();
                    if (emp.BoxProfileIds != null)
                    {
                        Array.ForEach(emp.BoxProfileIds, (bp) => profileIds.Add(bp));
                    }
                    emp.BoxProfileIds = profileIds.Distinct().ToArray();
                }
                updateData.Employees = employees.ToArray();

                // After we have the group and the box itself, let's find all the local parents that are associated
                // directly or indirectly with the box.  First, get the list we have already
                // from the box's direct parent list and then calculate the list from the groups
                // After we have the combined unique list, create the wcf version that is 
                // sent to the box.
                var locations = source.ParentLocations.Select(pl => pl.CopyToWcf()).ToList();
                // Adds the active groups' parent locations whose ParentId is not already among the
                // device's own. Union then compares elements with the element type's own equality.
                var groupLocationList =
                    activeGroups.SelectMany(g => g.ParentLocations).Distinct()
                            .Where(p => !locations.Any((l) => l.Id == p.ParentId))
                            .Select(pl => pl.CopyToWcf()).ToList();

                locations = locations.Union(groupLocationList).ToList();

                updateData.ParentLocations = locations.ToArray();

                // Only custom profiles are sent. The four built-in names are excluded with a
                // case-insensitive comparison, so "administrator" is filtered out as well.
                var customDeviceProfiles = dal.GetDeviceProfiles();
                updateData.CustomProfiles = customDeviceProfiles.Where((p) =>
                    !p.Name.Equals(ProfileConsts.Administrator, StringComparison.OrdinalIgnoreCase) &&
                    !p.Name.Equals(ProfileConsts.Maintenance, StringComparison.OrdinalIgnoreCase) &&
                    !p.Name.Equals(ProfileConsts.SystemUser, StringComparison.OrdinalIgnoreCase) &&
                    !p.Name.Equals(ProfileConsts.NoAccess, StringComparison.OrdinalIgnoreCase)).ToArray();// Need to filter out all profiles but the Custom ones for this box

                var customStatusTypes = dal.GetStatusTypes();
                updateData.CustomStatusTypes = customStatusTypes.ToArray();
                return updateData;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", e);
                throw;
            }
            finally
            {
                dal.Dispose();
            }
        }

        /// <summary>
        /// A failed employee send takes this device offline before rethrowing, so the rest of the
        /// current update run stops.
        /// </summary>
        private void SendEmployeeUpdate(WcfDeviceEmployee wcfDeviceEmployee)
        {
            try
            {
                RequestUpdateEmployee(wcfDeviceEmployee);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Failed to send employee {0} update to box {1}: {2}", wcfDeviceEmployee.Id, mMySerialNumber, e);
                BoxOffline(mMySerialNumber);
                throw;
            }
        }

        /// <summary>
        /// Completion handler for the foam file worker started by UpdateToolsForDrawer. It unhooks
        /// the DoWork adapter and disposes the worker.
        /// </summary>
        void OnRequestFoamFileFromBoxComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Write(Log.Type.Error, "Error from background: {0}", e.Error);
            }

            BackgroundWorker bgw = sender as BackgroundWorker;
            if (bgw != null)
            {
                bgw.RunWorkerCompleted -= OnRequestFoamFileFromBoxComplete;
                bgw.DoWork -= RequestFoamFileFromBox;
                bgw.Dispose();
            }
        }

        /// <summary>
        /// Drains this device's pending updates one at a time, using a new adapter per update. Each
        /// pass asks the Mediator for the next update, which returns null when none is left. The
        /// update is sent as a tool, box or employee update, checked in that order, and then
        /// removed. SQL deadlocks are retried. Any other failure ends in the outer catch, which
        /// takes the device offline.
        /// </summary>
        public void SendUpdatesToBox(object threadContext)
        {
            try
            {
                Log.Write("Beginning to process update(s) for {0}", mMySerialNumber);
                PendingUpdate pendingUpdate = null;

                // retryCount-- == 0 tests the value before decrementing it. Starting from 3, three
                // deadlocks in a row are retried (logging 2, 1, then 0 attempts left), and the
                // fourth in a row is rethrown.
                const int maxRetrys = 3;

                var retryCount = maxRetrys;

                do // while pendingUpdate != null
                {
                    try
                    {
                        using (var dal = GetServiceDataAdapterLibrary())
                        {

                            // If we were unable to clear any pending updates, return
                            // as the callback busy flag has been cleared
                            pendingUpdate = mMediator.ClearDeviceCallbackBusyIfNoPendingUpdates(mMySerialNumber, dal);

                            // Process it
                            if (pendingUpdate != null)
                            {
                                // An update carrying a ToolId is treated as a tool update even if
                                // it also has BoxUpdate or EmployeeId set.
                                if (pendingUpdate.ToolId != null)
                                {
                                    Log.Write("Processing pending tool update {3} for tool {0}/{1}/{2}", pendingUpdate.ToolId, mMySerialNumber, pendingUpdate.DateUpdated, pendingUpdate.UpdateId);
                                    SendToolUpdateToBox(pendingUpdate.ToolId.Value, dal);
                                }
                                else if (pendingUpdate.BoxUpdate != null && pendingUpdate.BoxUpdate.Value == true)
                                {
                                    SendBoxUpdateToBox();
                                }
                                else if (pendingUpdate.EmployeeId != null)
                                {
                                    SendEmployeeUpdateToBox(pendingUpdate.EmployeeId.Value, dal);
                                }

                                // Removed only after the send returned normally. An update whose
                                // send threw stays pending for the device's next connection.
                                dal.RemovePendingUpdateForBox(pendingUpdate);
                            }
                        }
                        // A successful pass resets the counter, so the limit counts consecutive
                        // deadlocks, not the total over the run.
                        retryCount = maxRetrys;
                    }
                    catch (SqlException e)
                    {
                        // 1205 is SQL Server's deadlock-victim error number. Any other SQL error
                        // is rethrown at once.
                        if (e.Number == 1205)
                        {
                            if (retryCount-- == 0)
                            {
                                throw;
                            }
                            Log.Write("{0} Deadlocked, retry attempts left {1}", mMySerialNumber, retryCount);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (UpdateException e)
                    {
                        if (e.InnerException != null)
                        {
                            SqlException inner = e.InnerException as SqlException;
                            if (inner != null)
                            {
                                if (inner.Number == 1205)
                                {
                                    if (retryCount-- == 0)
                                    {
                                        throw;
                                    }
                                    Log.Write("{0} Deadlocked, retry attempts left {1}", mMySerialNumber, retryCount);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (EntityCommandExecutionException e)
                    {
                        // This branch logs the whole exception before checking it, so even a
                        // deadlock that will be retried shows in the log.
                        Log.Write(e);
                        SqlException inner = e.InnerException as SqlException;
                        if (inner != null)
                        {
                            if (inner.Number == 1205)
                            {
                                if (retryCount-- == 0)
                                {
                                    throw;
                                }
                                Log.Write(Log.Type.Warning, "Retrying after deadlock, {0} attempts left", retryCount);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                } while (pendingUpdate != null);
                Log.Write("Completed processing updates for {0}", mMySerialNumber);
            }
            catch (Exception e)
            {
                // Any failure that is not retried takes the device offline through the static
                // BoxOffline, which also sends the admins the new online list.
                Log.Write(Log.Type.Error, "Serial Number {0} Failed: {1}", mMySerialNumber, e);
                BoxOffline(mMySerialNumber);
            }
        }

        /// <summary>
        /// Reads the remote address from the current incoming message. It depends on
        /// OperationContext.Current, which is only set on a thread handling a WCF request, so it
        /// cannot be called from the background workers or timers in this class.
        /// </summary>
        private String GetClientIpAddress()
        {
            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpointProperty = messageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            return endpointProperty.Address;
        }

        /// <summary>
        /// Shared by every instance and guarded by lock(refs) in the constructor. It only supports
        /// the log of how many service instances are still alive.
        /// </summary>
        public static List<WeakReference> refs = new List<WeakReference>();
    }
}
