using System;
using System.ComponentModel;
using System.IO;
using AtcDataContracts;
using AlriTra.Common;
using DranoRio.DisplayClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// One request for log files, saved into a folder the user picks: this admin's own logs, the
    /// service's logs and a device's logs, for a date range (no dates: the current logs only). The
    /// device zips its logs for the service, which tells the admin (RequestedFileReady) when the zip
    /// can be pulled.
    /// </summary>
    public class SystemLogRequest : INotifyPropertyChanged
    {
        /// <summary>
        /// Index bits of a device log request: which of the device's logs to zip.
        /// </summary>
        [Flags]
        public enum DeviceLogs
        {
            None = 0,
            Provisioning = 1,
            Reader = 2,
            Device = 4,
            DeviceService = 8
        }

        private readonly AdminMediator mMediator;
        private DeviceDisplay mDevice;
        private DateTime? mStartDate;
        private DateTime? mEndDate;
        private string mDirectory;
        private string mPendingDeviceFile;
        private bool mInProgress;

        public SystemLogRequest(AdminMediator mediator)
        {
            mMediator = mediator;
            mMediator.BoxEventAggregator.GetEvent<RequestedFileReady>().Subscribe(OnRequestedFileReady, ThreadOption.BackgroundThread, true);
        }

        public DeviceDisplay Device
        {
            get { return mDevice; }
            set { mDevice = value; OnPropertyChanged("Device"); }
        }

        public DateTime? StartDate
        {
            get { return mStartDate; }
            set { mStartDate = value; OnPropertyChanged("StartDate"); }
        }

        public DateTime? EndDate
        {
            get { return mEndDate; }
            set { mEndDate = value; OnPropertyChanged("EndDate"); }
        }

        /// <summary>
        /// The folder the logs are saved in.
        /// </summary>
        public string Directory
        {
            get { return mDirectory; }
            set { mDirectory = value; OnPropertyChanged("Directory"); }
        }

        /// <summary>
        /// True from Start until every requested log has been saved or the request is cancelled.
        /// </summary>
        public bool InProgress
        {
            get { return mInProgress; }
            private set { mInProgress = value; OnPropertyChanged("InProgress"); }
        }

        /// <summary>
        /// Asks the user for the folder; false when the user cancels.
        /// </summary>
        public bool DirectorySelection()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = mDirectory ?? string.Empty })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                Directory = dialog.SelectedPath;
                return true;
            }
        }

        /// <summary>
        /// The device's provisioning, reader, application and service logs (the device must be set
        /// for any of them), this admin's logs, the service's logs.
        /// </summary>
        public void Start(bool provisioningLogs, bool readerLogs, bool deviceLogs, bool deviceServiceLogs, bool adminLogs, bool serviceLogs)
        {
            if (string.IsNullOrEmpty(mDirectory) && !DirectorySelection())
            {
                return;
            }

            DateTime start = mStartDate.HasValue ? mStartDate.Value.ToUniversalTime() : DateTime.UtcNow.Date;
            DateTime end = mEndDate.HasValue ? mEndDate.Value.ToUniversalTime() : DateTime.UtcNow;
            Log.Write("Log request to {0}: {1} to {2}", mDirectory, start, end);
            InProgress = true;

            if (adminLogs)
            {
                foreach (var log in mStartDate.HasValue || mEndDate.HasValue ? Log.GetRangeOfLogs(start, end) : new System.Collections.Generic.List<FileInfo> { Log.GetCurrentLog() })
                {
                    if (log != null && log.Exists)
                    {
                        File.Copy(log.FullName, Path.Combine(mDirectory, "Admin_" + log.Name), true);
                    }
                }
            }

            if (serviceLogs)
            {
                mMediator.mAdminUpdater.PullFileToPath(new WcfFileTransferInfo
                {
                    Type = FileTypes.ServiceLogFiles,
                    FileStartTime = start,
                    FileEndTime = end
                }, Path.Combine(mDirectory, string.Format("ServiceLogs_{0:yyyyMMddHHmmss}.zip", DateTime.Now)));
            }

            var deviceRequest = (provisioningLogs ? DeviceLogs.Provisioning : DeviceLogs.None)
                | (readerLogs ? DeviceLogs.Reader : DeviceLogs.None)
                | (deviceLogs ? DeviceLogs.Device : DeviceLogs.None)
                | (deviceServiceLogs ? DeviceLogs.DeviceService : DeviceLogs.None);
            if (deviceRequest != DeviceLogs.None && mDevice != null)
            {
                // The device's zip arrives later: OnRequestedFileReady saves it.
                mPendingDeviceFile = mMediator.mAdminUpdater.RequestZippedFileFromBox(new WcfFileTransferInfo
                {
                    Type = FileTypes.LogFile,
                    Index = (int)deviceRequest,
                    DeviceSerialNumber = mDevice.SerialNumber,
                    FileStartTime = start,
                    FileEndTime = end
                });
            }

            InProgress = mPendingDeviceFile != null;
        }

        /// <summary>
        /// Drops a device request still waiting; a zip that comes later is not saved.
        /// </summary>
        public void Cancel()
        {
            mPendingDeviceFile = null;
            InProgress = false;
        }

        private void OnRequestedFileReady(WcfFileTransferInfo info)
        {
            // The service keeps (and announces) the device's zip as "<index>.<requested name>".
            string pending = mPendingDeviceFile;
            if (pending == null || info == null || info.Filename == null
                || !(string.Equals(info.Filename, pending, StringComparison.OrdinalIgnoreCase)
                     || info.Filename.EndsWith("." + pending, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            mPendingDeviceFile = null;
            mMediator.mAdminUpdater.PullFileToPath(new WcfFileTransferInfo
            {
                Type = FileTypes.DeviceFiles,
                Filename = info.Filename,
                DeviceSerialNumber = info.DeviceSerialNumber
            }, Path.Combine(mDirectory, Path.GetFileName(pending)));
            InProgress = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
