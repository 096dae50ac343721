/*
 * Translates between numeric status type ids and NotificationEvents values, and produces display
 * text for an event. The two conversion switches are exact inverses over ids 1 to 16, so an id
 * converted to an event and back returns itself. Anything outside them is logged and rejected with
 * ArgumentOutOfRangeException. Events tied to a status id get their display text from a
 * caller-supplied WcfStatusType list. The remaining events get theirs from the GUIStrings
 * resources.
 */
using AtcDataContracts;
using Common;
using AlriTra.Common;
using System;
using System.Linq;

namespace DranoRio
{
    public static class NotificationSupport
    {
        /// <summary>
        /// Example: id 11 maps to BoxOnlineStatus and id 15 to BoxOfflineStatus. These are separate
        /// members from BoxOnline and BoxOffline, which the resource-string lookup below handles.
        /// </summary>
        public static NotificationEvents ConvertStatusTypeIdToEvent(int id)
        {
            switch(id)
            {
                case 1: //StatusTypes.AvailableOnCabinet: 
                    return NotificationEvents.AvailableOnCabinet;

                case 2: //StatusTypes.Calibrating:
                    return NotificationEvents.Calibrating;

                case 3: //StatusTypes.Checked_InDueService:
                    return NotificationEvents.DueService;

                case 4: //StatusTypes.Checked_InOutOfService:                
                    return NotificationEvents.OutOfService;

                case 5: //StatusTypes.Configured:
                    return NotificationEvents.Configuration;

                case 6: //StatusTypes.Decommissioned:
                    return NotificationEvents.Decommissioned;

                case 7: // StatusTypes.InTransitLost:            
                    return NotificationEvents.InTransitLost;

                case 8: // StatusTypes.InUse_IssuedAtCabinet:                
                    return NotificationEvents.InUse_IssuedAtCabinet;

                case 9: //StatusTypes.NotAudited:      
                    return NotificationEvents.NotAudited;

                case 10: //StatusTypes.Quarantine:
                    return NotificationEvents.Quarantine;
                
                case 11: //BoxOnline
                    return NotificationEvents.BoxOnlineStatus;

                case 12: //ATC_Error
                    return NotificationEvents.ATC_Error;

                case 13: //StatusTypes.MissingFromCabinet:
                    return NotificationEvents.MissingFromCabinet;

                case 14: //StatusTypes.SelfTest:
                    return NotificationEvents.SelfTest;

                case 15: //BoxOffline
                    return NotificationEvents.BoxOfflineStatus;

                case 16: //Equipment Acquired
                    return NotificationEvents.EquipmentAcquired;

                // Id 0, negative ids and any id above 16 land here; the id is logged before
                // throwing so its value survives in the log.
                default:
                    Log.Write(Log.Type.ERROR, "Unsupported Status Type Id for conversion: {0}", id);
                    throw new ArgumentOutOfRangeException("Unsupported Status Type Id for conversion");
            }
        }

        /// <summary>
        /// Each case must stay paired with its matching case in ConvertStatusTypeIdToEvent, so
        /// adding a status means updating both switches.
        /// </summary>
        public static int ConvertEventToStatusTypeId(NotificationEvents evt)
        {
            switch(evt)
            {
                case NotificationEvents.AvailableOnCabinet:
                    return 1; //StatusTypes.AvailableAtCabinet;

                case NotificationEvents.Calibrating:
                    return 2; //StatusTypes.Calibrating;

                case NotificationEvents.DueService:
                    return 3; //StatusTypes.Checked_InDueService;

                case NotificationEvents.OutOfService:
                    return 4; //StatusTypes.Checked_InOutOfService;

                case NotificationEvents.Configuration:
                    return 5; //StatusTypes.Configured;

                case NotificationEvents.Decommissioned:
                    return 6; //StatusTypes.Decommissioned;

                case NotificationEvents.InTransitLost:
                    return 7; //StatusTypes.InTransitLost;
                                
                case NotificationEvents.InUse_IssuedAtCabinet:
                    return 8; //StatusTypes.InUse_IssuedAtCabinet;

                case NotificationEvents.NotAudited:
                    return 9; //StatusTypes.NotAudited;

                case NotificationEvents.Quarantine:
                    return 10; //StatusTypes.Quarantine;

                case NotificationEvents.BoxOnlineStatus:
                    return 11; //BoxOnline

                case NotificationEvents.ATC_Error:
                    return 12; //ATC_Error

                case NotificationEvents.MissingFromCabinet:
                    return 13; //StatusTypes.MissingFromCabinet;

                case NotificationEvents.SelfTest:
                    return 14; //StatusTypes.SelfTest;

                case NotificationEvents.BoxOfflineStatus:
                    return 15; //BoxOffline

                case (NotificationEvents.EquipmentAcquired):
                    return 16; //Equipment Acquired

                // Events with no status id, such as ToolStatus or PastDueIssuedTool, throw here.
                default:
                    Log.Write(Log.Type.ERROR, "Unsupported Notification Event for Status Type conversion: {0}", evt);
                    throw new ArgumentOutOfRangeException("Unsupported Notification Event for Status Type conversion");
            }
        }

        public static string ConvertEventToLocalizedString(NotificationEvents e, System.Collections.Generic.List<WcfStatusType> StatusTypes)
        {
            // The range test relies on the declared order of NotificationEvents. Only members
            // declared from EquipmentAcquired through ATC_Error take the status-list path, so
            // reordering the enum changes which events are looked up there.
            if ( (e >= NotificationEvents.EquipmentAcquired) && (e <= NotificationEvents.ATC_Error))
            {
                // Any event in that range that the status switch does not map throws
                // ArgumentOutOfRangeException here.
                int statusId = ConvertEventToStatusTypeId(e);
                // First throws InvalidOperationException when the list holds no entry with that
                // Id, and a null list throws as well. For a mapped event such as SelfTest, it
                // looks up Id 14.
                return StatusTypes.First(t => t.Id == statusId).NameCommon.ToString();
            }
            else
            {
                return ConvertEventToLocalizedString(e);
            }
        }

        /// <summary>
        /// Only the five box and tool events below have their own text. Every other event,
        /// including the status-mapped ones, returns the generic GUIStrings.Error text instead of
        /// throwing.
        /// </summary>
        public static string ConvertEventToLocalizedString(NotificationEvents e)
        {
            switch(e)
            {
                case NotificationEvents.BoxOffline:
                    return Common.Resources.GUIStrings.NotificationEvents_BoxOffline;

                case NotificationEvents.BoxOnline:
                    return Common.Resources.GUIStrings.NotificationEvents_BoxOnline;

                case NotificationEvents.BoxSystemError:
                    return Common.Resources.GUIStrings.NotificationEvents_BoxSystemError;

                case NotificationEvents.ToolStatus:
                    return Common.Resources.GUIStrings.NotificationEvents_ToolStatus;

                case NotificationEvents.PastDueIssuedTool:
                    return Common.Resources.GUIStrings.NotificationEvents_PastDueIssuedTool;

                default:
                    return Common.Resources.GUIStrings.Error;
            }
        }
    }
}
