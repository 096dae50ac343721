using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Timers;
using ThingMagic;

using AlriTra.Common;

namespace LockerHW
{
    public delegate void LockerDoorStatusChange(bool isUnlocked, bool isOpen, bool isUnlocking);
    public delegate void LockerInitializationResult(ReturnValue returnValue, string description);
    public delegate void RfidScanResult(List<RfidTagReadInfo> tags);
    public delegate void ChargerStatusDelegate(ChargerStatus status);
    public delegate void ChargerResponseDelegate(int command, byte[] payload);
    public delegate void DiagnosticsResult(IDiagnosticsUpdate update);

    public class LockerMediator : IDisposable
    {
        private Charger mCharger;
        private TagReader mTagReader;
        private bool mInitializeReported;
        private System.Timers.Timer mChargerInitTimer;

        public event LockerDoorStatusChange LockStatusChanged;
        public event LockerInitializationResult Initialized;
        public event RfidScanResult ScanResultAvailable;
        public event ChargerStatusDelegate NewChargerStatusAvailable;
        public event ChargerResponseDelegate NewChargerResponseAvailable;
        public event DiagnosticsResult DiagnosticResultAvailable;

        private bool mAcPowerActive = true;
        public bool AcPowerActive
        {
            get
            {
                return mAcPowerActive;
            }
        }

        //object used for lock in scanning method
        private Object mScanLockObject = new Object();

        //object used for lock in ReportInitResult method
        private Object mReportLockObject = new Object();

        /// <summary>
        /// Creates a new instance of the locker firmware mediator.  By itself it doesn't do anything until
        /// Initialize is called, which initializes the charger and also the attached RFID modules.
        /// </summary>
        public LockerMediator()
        {
            Log.Write("Created LockerMediator");
            FirmwareVersions fw = new FirmwareVersions();
            fw.ReadXml();

            mCharger = new Charger(fw.ChargerVersion, fw.ChargerChecksum, false, ChargerConfig.Locker);
            mCharger.ChargerReady += OnChargerReady;
            mCharger.ChargerStatusAlert += OnChargerStatusAlert;
            mCharger.DoorStatusAlert += OnLockStatusAlert;
            mCharger.ChargerResponseAlert += OnChargerResponseAlert;

            mTagReader = new TagReader();

            // One-shot timeout for initialization: if OnChargerReady has not run within 45 seconds
            // of Initialize, NotInitialized is reported.
            mChargerInitTimer = new System.Timers.Timer(45 * 1000);
            mChargerInitTimer.Elapsed += OnChargerInitTimerElapsed;
            mChargerInitTimer.AutoReset = false;
        }

        /// <summary>
        /// Delegate method invoked when the charger doesn't report ready within the timeout 
        /// period from the time Initialize is called
        /// </summary>
        private void OnChargerInitTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is disposed first so it cannot fire again; if OnChargerReady has already
            // reported, ReportInitializeResult only logs this late timeout.
            DisposeInitTimer();
            ReportInitializeResult(ReturnValue.NotInitialized, Common.Resources.GUIStrings.ChargerInitializeTimeout);
        }

        /// <summary>
        /// Use this method to make sure that we only report the initialization results back once. A thread lock is 
        /// used here to ensure we send back at most one report, and we log any more reports.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="description"></param>
        private void ReportInitializeResult(ReturnValue result, string description)
        {
            // The timeout timer and OnChargerReady can both reach this method on different
            // threads. The flag is tested and set under this lock so only the first result is
            // passed to Initialized. That handler runs while the lock is held.
            lock (mReportLockObject)
            {
                if (!mInitializeReported)
                {
					mInitializeReported = true;
                    LockerInitializationResult outer = this.Initialized;
                    if (outer != null)
                    {
                        outer(result, description);
                    }
                }
                else
                {
                    Log.Write(AlriTra.Common.Log.Type.Error, "More than one init result: {0} {1}", result.ToString(), description);
                }
            }
        }

        /// <summary>
        /// Inherited from idisposable
        /// </summary>
        public void Dispose()
        {
            if (mCharger != null)
            {
                mCharger.ChargerResponseAlert -= OnChargerResponseAlert;
                mCharger.DoorStatusAlert -= OnLockStatusAlert;
                mCharger.ChargerStatusAlert -= OnChargerStatusAlert;
                mCharger.ChargerReady -= OnChargerReady;
                mCharger.Dispose();
                mCharger = null;
            }
            DisposeInitTimer();
        }

        /// <summary>
        /// Initialize the charger and tag reader(s).
        /// </summary>
        public void Initialize()
        {
            Log.Write("Initializing");
            // The timer starts before the charger so that the 45 seconds also covers charger
            // startup. Initialize may be called only once, because DisposeInitTimer sets the timer
            // to null.
            mChargerInitTimer.Start();
            mCharger.Start();
        }

        /// <summary>
        /// Send a command to the charger to unlock the lock
        /// </summary>
        public void Unlock()
        {
            mCharger.UnlockCommandSend();
        }

        /// <summary>
        /// Instruct the tag reader to turn on its rfid field, for the given time.
        /// It would be good to make sure the charger doesn't have the rfid usb 
        /// plugged in when this is done.  
        /// Determines tag presense in the locker.
        /// </summary>
        /// <param name="milliSecondsToScan"></param>
        public void RfidScan(int milliSecondsToScan)
        {
            if (milliSecondsToScan < 1)
            {
                // Zero and negative durations are rejected before the relay is touched.
                throw new ArgumentOutOfRangeException(String.Format("Requested scan value of {0} is not a positive number", milliSecondsToScan));
            }

            List<RfidTagReadInfo> scanResult;
            // The lock serializes this method with DiagnosticsScan, so the relay open/read/close
            // sequences never overlap. The relay is closed also when the read throws.
            lock (mScanLockObject)
            {
                mCharger.RelayOpen();
                try
                {
                    scanResult = mTagReader.ReadTagsWithDetails(milliSecondsToScan);
                }
                finally
                {
                    mCharger.RelayClose();
                }
            }

            // The handler list is copied to a local first, so an unsubscribe on another thread
            // between the null check and the call cannot cause a NullReferenceException. The event
            // is raised outside the lock.
            RfidScanResult tmp = this.ScanResultAvailable;
            if (tmp != null)
            {
                tmp(scanResult);
            }
        }

        /// <summary>
        /// Perform a mode of the locker firmware that helps diagnose problems with the locker hardware.
        /// The first thing this method tries to do is count how many antenna ports are detected by the 
        /// firmware, and passes that information along to the caller.  Then, it tries scanning tags in
        /// the locker using only one port at a time, alternating between all the reported ports for the
        /// specified amount of milliSeconds.  The reporting logic lets the caller know what the last port
        /// was that was scanned, and how many tags were read for that reader.  When all the cycling is 
        /// complete, a final update is sent that contains all the tag scans & the number of tags read on 
        /// each one.
        /// </summary>
        /// <param name="milliSecondsPerScan">How long to scan each port in milliseconds</param>
        public void DiagnosticsScan(int milliSecondsPerScan)
        {
            IEnumerable<int> connectedPorts = mTagReader.GetConnectedAntennaePorts();

            LockerDiagnosticsUpdate update = new LockerDiagnosticsUpdate(DiagnosticsUpdateTypes.Initialization);
            update.NumAntennae = connectedPorts.Count();
            DiagnosticsResult tmp = DiagnosticResultAvailable;
            if (tmp != null) tmp(update);

            List<ReadOnlyCollection<RfidTagReadInfo>> outputList = new List<ReadOnlyCollection<RfidTagReadInfo>>();

            lock (mScanLockObject)
            {
                mCharger.RelayOpen();
                try
                {
                    List<int> localSinglePortScan = new List<int>();
                    // This list object is reused for every port, with only its single element changed,
                    // so each read plan built from it holds one port.
                    localSinglePortScan.Add(-1);   //bogus port, gets overwritten in scan loop below

                    //edge case to make sure always scan one port (or two) at least if no antennae are connected for some reason.
                    if (connectedPorts.Count() == 0)
                    {
                        // Only the local sequence is replaced here, so the Initialization update
                        // already sent still reports NumAntennae as 0, while the scan that follows
                        // covers ports 1 and 2.
                        connectedPorts = new List<int>() {1, 2};
                    }

                    foreach (int port in connectedPorts)
                    {
                        localSinglePortScan[0] = port;
                        mTagReader.SetAntennaeTargets(localSinglePortScan);
                        ReadOnlyCollection<RfidTagReadInfo> scanResult = mTagReader.ReadTagsWithDetails(milliSecondsPerScan).AsReadOnly();
                        outputList.Add(scanResult);
                        update = new LockerDiagnosticsUpdate(DiagnosticsUpdateTypes.InProgress);
                        update.LastPortScanned = port;
                        update.TagsReadLastScan = scanResult.Count();
                        tmp = DiagnosticResultAvailable;
                        if (tmp != null) tmp(update);

                        // Holds the scan lock and keeps the relay open for 5 seconds per port, so a
                        // run over N ports blocks RfidScan for at least N × (milliSecondsPerScan +
                        // 5000) ms; for example, 4 ports at 2000 ms take about 28 seconds.
                        System.Threading.Thread.Sleep(5000);    //Arbitrary - extending this gives more time for reading
                    }

                }
                finally
                {
                    //put back the original target port(s) after we're done scanning
                    mTagReader.SetAntennaeTargets(connectedPorts);
                    mCharger.RelayClose();
                }
            }

            update = new LockerDiagnosticsUpdate(DiagnosticsUpdateTypes.Finished);
            update.ScanLists = outputList.AsReadOnly();
            tmp = DiagnosticResultAvailable;
            if (tmp != null) tmp(update);
        }

        /// <summary>
        /// Helper method to dispose the init timer if it hasn't fired yet - used after op
        /// is complete or object is being destroyed.
        /// </summary>
        private void DisposeInitTimer()
        {
            // The field is swapped to null atomically, so only one caller gets the timer instance
            // and stops it; any other caller sees null and does nothing.
            System.Timers.Timer timer = Interlocked.Exchange(ref mChargerInitTimer, null);
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= OnChargerInitTimerElapsed;
            }
        }

        /// <summary>
        /// The charger has reported its firmware version; at this point, initialization is judged to be complete.
        /// The caller is informed that initialization has finished, including reporting the success or failure of 
        /// initializing the tag reader.
        /// </summary>
        /// <param name="error"></param>
        private void OnChargerReady(Error error)
        {
            // The timeout timer is stopped before InitReader runs, because connecting to the
            // reader can block for more than 80 seconds and must not trigger a false timeout
            // report.
            DisposeInitTimer();
            ReturnValue retval;
            string description = "Initialized";

            if (error.ErrorType == ReturnValue.Ok)
            {
                if (InitReader())
                {
                    retval = ReturnValue.Ok;
                }
                else
                {
                    retval = ReturnValue.NotInitialized;
                    description = Common.Resources.GUIStrings.TagReaderHardwareFailedToInitialize;
                }
            }
            else
            {
                retval = ReturnValue.NotInitialized;
                description = Common.Resources.GUIStrings.ChargerHardwareFailedToInitialize;
            }
            ReportInitializeResult(retval, description);
        }

        /// <summary>
        /// Checks to make sure the tag reader initialized correctly.  If for some reason it fails to initialize, then the charger
        /// initaliztion failed, because the module is attatched via USB to the charger.
        /// </summary>
        /// <returns></returns>
        private bool InitReader()
        {
            return mTagReader.Initialize();
        }

        /// <summary>
        /// Some command came back from the charger, so send it up to the caller.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        private void OnChargerResponseAlert(int cmd, byte[] data)
        {
            ChargerResponseDelegate tmp = this.NewChargerResponseAvailable;
            if (tmp != null)
            {
                tmp(cmd, data);
            }
        }

        /// <summary>
        /// When the status of the lock changes (including when the door opens or closes), send that information
        /// up to the caller.
        /// </summary>
        /// <param name="doorUnlocked"></param>
        /// <param name="doorOpened"></param>
        /// <param name="unlocking"></param>
        private void OnLockStatusAlert(bool doorUnlocked, bool doorOpened, bool unlocking)
        {
            LockerDoorStatusChange tmp = this.LockStatusChanged;
            if (tmp != null)
            {
                tmp(doorUnlocked, doorOpened, unlocking);
            }
        }

        /// <summary>
        /// As the status of the charger changes, this method is called - we update the ac power active member here, and then
        /// pass it up to the next layer via our event.
        /// </summary>
        /// <param name="status"></param>
        private void OnChargerStatusAlert(ChargerStatus status)
        {
            // A null status is still forwarded to subscribers, but it leaves the last known AC
            // state unchanged. That state is true until the first status arrives.
            if (status != null)
            {
                mAcPowerActive = status.AC_Present;
            }

            ChargerStatusDelegate tmp = this.NewChargerStatusAvailable;
            if (tmp != null)
            {
                tmp(status);
            }
        }

        /// <summary>
        /// Tells the charger to power down.  Forwarding method to the charger object.
        /// </summary>
        /// <param name="shutdownDelaySeconds"></param>
        public void ChargerPowerDown(int shutdownDelaySeconds)
        {
            // The null check lets this be called after Dispose without throwing.
            if (mCharger != null)
            {
                mCharger.PowerOffSystem(shutdownDelaySeconds);
            }
        }
    }
}
