/*
 * Bridges the locker hardware layer and the GUI's event aggregator in both directions. Hardware
 * notifications from LockerMediator (door state, initialization, RFID scans, charger status and
 * responses, diagnostics) are republished as aggregator events. Aggregator commands (unlock, RFID
 * scan, diagnostic scan, charger power-down) become LockerMediator calls. The constructor wires
 * both directions and starts the hardware, Dispose unwires them, and a system shutdown request
 * triggers Dispose followed by a completion report to the mediator.
 */
using System;
using DranoRio;
using AlriTra.Common;
using LockerHW;
using Mediator;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    public class LockerAgent : IDisposable
    {
        private MediatorGUI mMediator;
        private LockerMediator mLocker;

        public LockerAgent(MediatorGUI mediator)
        {
            mMediator = mediator;
            mLocker = new LockerMediator();
            // Hardware handlers are attached before Initialize is called, so results reported
            // while it runs reach them.
            mLocker.Initialized += OnInitializationResult;
            mLocker.LockStatusChanged += OnDoorStateChanged;
            mLocker.ScanResultAvailable += OnScanResultAvailable;
            mLocker.NewChargerStatusAvailable += OnNewChargerStatusUpdate;
            mLocker.NewChargerResponseAvailable += OnNewChargerResponseAvailable; ;
            mLocker.DiagnosticResultAvailable += OnDiagnosticResultAvailable;
            mLocker.Initialize();

            mMediator.MediatorRequestSystemShutdown += OnMediatorRequestSystemShutdown;
            // The trailing true keeps a strong reference to this subscriber. Scan and diagnostic
            // requests are delivered on a background thread so the hardware call does not block
            // the publisher.
            mMediator.BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Subscribe(OnUnlockCommanded, true);
            mMediator.BoxEventAggregator.GetEvent<RequestRfidScan>().Subscribe(OnManualScanCommanded, ThreadOption.BackgroundThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorChargerPowerDown>().Subscribe(OnMediatorChargerPowerdown, true);
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsRequest>().Subscribe(OnDiagnosticScanCommanded, ThreadOption.BackgroundThread, true); ;
        }



        private void OnDiagnosticResultAvailable(IDiagnosticsUpdate update)
        {
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsResult>().Publish(update);
        }

        public void Dispose()
        {
            // Unsubscribing is required because the aggregator subscriptions hold strong
            // references; without it this instance would keep receiving commands after disposal.
            mLocker.Dispose();
            mLocker.Initialized -= OnInitializationResult;
            mLocker.LockStatusChanged -= OnDoorStateChanged;
            mLocker.ScanResultAvailable -= OnScanResultAvailable;
            mLocker.NewChargerStatusAvailable -= OnNewChargerStatusUpdate;
            mLocker.NewChargerResponseAvailable -= OnNewChargerResponseAvailable;
            mLocker.DiagnosticResultAvailable -= OnDiagnosticResultAvailable;
 
            mMediator.MediatorRequestSystemShutdown -= OnMediatorRequestSystemShutdown;
            mMediator.BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Unsubscribe(OnUnlockCommanded);
            mMediator.BoxEventAggregator.GetEvent<RequestRfidScan>().Unsubscribe(OnManualScanCommanded);
            mMediator.BoxEventAggregator.GetEvent<MediatorChargerPowerDown>().Unsubscribe(OnMediatorChargerPowerdown);
            mMediator.BoxEventAggregator.GetEvent<HWDiagnosticsRequest>().Unsubscribe(OnDiagnosticScanCommanded); ;
        }

        public void OnDoorStateChanged(bool isUnlocked, bool isOpen, bool isUnlocking)
        {
            // Hardware arguments arrive as (unlocked, open, unlocking) and are repacked by name
            // into DoorStatusInfo.
            mMediator.BoxEventAggregator.GetEvent<LockerDoorStateChange>().Publish(new DoorStatusInfo { Open = isOpen, Unlocked = isUnlocked, Unlocking = isUnlocking});
        }

        public void OnInitializationResult(ReturnValue result, string description)
        {
            mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse { Description = description, Value = result});
        }

        public void OnUnlockCommanded(bool prodMode)
        {
            mLocker.Unlock();
        }

        public void OnManualScanCommanded(int time)
        {
            mLocker.RfidScan(time);
        }

        public void OnDiagnosticScanCommanded(int time)
        {
            mLocker.DiagnosticsScan(time);
        }

        private void OnMediatorRequestSystemShutdown(object sender, EventArgs e)
        {
            // Everything is detached first, then success is reported to the mediator once Dispose
            // returns.
            Dispose();
            mMediator.HardwareShutdownComplete(ReturnValue.SUCCESS, "Shutdown completed");
        }

        private void OnScanResultAvailable (List<RfidTagReadInfo> tags)
        {
            Log.Write("Got tags");
            mMediator.BoxEventAggregator.GetEvent<RfidScanResults>().Publish(tags);
        }

        private void OnNewChargerStatusUpdate(ChargerStatus status)
        {
            mMediator.BoxEventAggregator.GetEvent<MediatorChargerStatusUpdate>().Publish(status);
        }

        private void OnNewChargerResponseAvailable(int command, byte[] payload)
        {
            // The raw command code and payload bytes are passed to subscribers unchanged.
            var response = new ChargerResponse { command = command, payload = payload};
            mMediator.BoxEventAggregator.GetEvent<MediatorChargerResponse>().Publish(response);
        }

        private void OnMediatorChargerPowerdown(int delaySeconds)
        {
            Log.Write(Log.Type.Debug, "Charger Powerdown - About to tell middleware");
            mLocker.ChargerPowerDown(delaySeconds);
        }
    }
}
