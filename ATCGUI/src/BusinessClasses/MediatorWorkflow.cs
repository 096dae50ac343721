/*
 * Declares more Prism CompositePresentationEvent<T> events for calibration, configuration, charger
 * and battery-eject commands, lock tests and delays, badge scans, logout and shutdown, middleware
 * options, tool and door status, alerts, RFID scans and session summaries. As elsewhere, the class
 * identifies the event in the aggregator and T types its payload. None of these classes adds
 * members of its own.
 */
using System;
using System.Collections.Generic;

using DranoRio;
using AlriTra.Common;

using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// This event shares CalMessage with SendCalMessageToMW, but the two are separate aggregator
    /// events.
    /// </summary>
    public class MediatorReportCalStatus : CompositePresentationEvent<CalMessage>
    {
    }

    public class MediatorStartConfiguration : CompositePresentationEvent<object>
    {
    }

    public class MediatorCancelConfiguration : CompositePresentationEvent<object>
    {
    }

    public class MediatorChargerPowerDown : CompositePresentationEvent<int>
    {
    }

    public class MediatorSetBatteryEjectMode : CompositePresentationEvent<BatteryEjectModeCommand>
    {
    }

    public class NewCalImageReady : CompositePresentationEvent<CalImage>
    {
    }

    public class SendCalMessageToMW : CompositePresentationEvent<CalMessage>
    {
    }

    public class MediatorLockTestStatus : CompositePresentationEvent<MsgResponse>
    {
    }

    public class MediatorQueryLockTestStatus : CompositePresentationEvent<object>
    {
    }

    public class MediatorUnlockToolBox : CompositePresentationEvent<bool>
    {
    }

    public class MediatorAdjustLockDelay : CompositePresentationEvent<LockDelayInfo>
    {
    }

    public class GhostToolCheckInSummary : CompositePresentationEvent<int[]>
    {
    }

    public class MiddlewareAuditImagesUploaded : CompositePresentationEvent<object>
    {
    }

    public class CancelServiceAccessLockout : CompositePresentationEvent<object>
    {
    }

    public class RawBadgeScan : CompositePresentationEvent<string>
    {
    }

    public class DisplayLogOutWarningScreen : CompositePresentationEvent<bool>
    {
    }

    /// <summary>
    /// The payload is the nested type LogOutStartArgs inside Logout; SessionStatusSummary likewise
    /// uses the nested Tools.SessionSummary.
    /// </summary>
    public class LogOutStart : CompositePresentationEvent<Logout.LogOutStartArgs>
    {
    }

    public class ShutdownSystemRequest : CompositePresentationEvent<ShutdownArgs>
    {
    }

    public class SetMiddlewareImageStorageOptions : CompositePresentationEvent<ImageOptions>
    {
    }

    /// <summary>
    /// The options travel as a bare short, so the meaning of its value is set by publisher and
    /// subscriber, not by this type.
    /// </summary>
    public class SetMiddlewareOperationalOptions : CompositePresentationEvent<short>
    {
    }

    public class ToolUpdateCompleted : CompositePresentationEvent<ToolUpdateNotice>
    {
    }

    public class RefreshToolList : CompositePresentationEvent<int>
    {
    }

    public class LockerDoorStateChange : CompositePresentationEvent<DoorStatusInfo>
    {
    }

    public class ToolStatusChange : CompositePresentationEvent<ToolStatusChangeData>
    {
    }

    public class UpdateAlertStatus : CompositePresentationEvent<AlertGeneralUpdate>
    {
    }
    /// <summary>
    /// This event carries only an int, while RfidScanResults is typed as a list of RfidTagReadInfo.
    /// </summary>
    public class RequestRfidScan : CompositePresentationEvent<int>
    {
    }
    public class RfidScanResults : CompositePresentationEvent<List<RfidTagReadInfo>>
    {

    }

    public class RfidDebugLogAvailable : CompositePresentationEvent<String>
    {

    }

    public class SessionStatusSummary : CompositePresentationEvent<Tools.SessionSummary>
    {
        
    }
}
