/*
 * Drives a five-light USB indicator through a native library, choosing one fixed pattern of off,
 * on or blinking per light from the mediator's state. The constructor subscribes to issued tool
 * refresh and login events on background threads and shows all lights on. Those events, the two
 * public change methods and the IsLicensed setter all call UpdateState, which picks a pattern
 * under a lock and sends it with Refresh. Until IsLicensed is set true, UpdateState sends nothing
 * beyond a forced pattern.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    public class AndonLights
    {
        private enum LightState
        {
            Off = 0,
            On = 1,
            Blink = 2
        }

        [DllImport("QUvc_dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Usb_Qu_Open();

        [DllImport("QUvc_dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Usb_Qu_Close();

        [DllImport("QUvc_dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern bool Usb_Qu_write(byte Q_index, byte Q_type, byte* pQ_data);

        [DllImport("QUvc_dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Usb_Qu_Getstate();

        /// <summary>
        /// An unset value reads as false. The first assignment always counts as a change because
        /// the backing field starts null. Setting false then shows the all-blink unlicensed
        /// pattern, and setting true recomputes the pattern from the current state.
        /// </summary>
        public bool IsLicensed
        {
            get { return mIsLicensed.GetValueOrDefault(); }
            set
            {
                if (value != mIsLicensed)
                {
                    mIsLicensed = value;
                    if (!value)
                        UpdateState(UNLICENSED);
                    else
                        UpdateState();
                }
            }
        }
        private bool? mIsLicensed;
        private LightState[] mLightStates = new LightState[5];

        /// <summary>
        /// Each pattern holds one state per light position, five in all, matching the five light
        /// bytes Refresh writes.
        /// </summary>
        private readonly LightState[] ALL_GOOD = { LightState.Off, LightState.Off, LightState.On, LightState.Off, LightState.Off };
        private readonly LightState[] ALL_ON = { LightState.On, LightState.On, LightState.On, LightState.On, LightState.On };
        private readonly LightState[] UNLICENSED = { LightState.Blink, LightState.Blink, LightState.Blink, LightState.Blink, LightState.Blink };
        private readonly LightState[] TOOLISSUED = { LightState.Off, LightState.On, LightState.Off, LightState.Off, LightState.Off };
        private readonly LightState[] UNLOCKED = { LightState.Off, LightState.Blink, LightState.Off, LightState.Off, LightState.Off };
        private readonly LightState[] ALERTACTIVE = { LightState.Blink, LightState.Off, LightState.Off, LightState.Off, LightState.Off };
        private readonly LightState[] DISCONNECTED_FROM_SERVICE
            = { LightState.Blink, LightState.Blink, LightState.Off, LightState.Off, LightState.Off };

        private MediatorGUI mMediator;

        public AndonLights(MediatorGUI mediator)
        {
            Log.Write("Starting...");
            mMediator = mediator;
            mMediator.BoxEventAggregator.GetEvent<IssuedToolDisplayRefresh>().Subscribe(OnIssuedToolDisplayRefresh, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.BackgroundThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggedInOut>().Subscribe(OnUserLoggingInOrOut, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.BackgroundThread, true);
            UpdateState(ALL_ON);
        }

        public void ConnectedToServiceChanged()
        {
            UpdateState();
        }

        public void SystemAlertsChanged()
        {
            UpdateState();
        }
        
        private void OnIssuedToolDisplayRefresh(int totalCount)
        {
            UpdateState();
        }

        private void OnUserLoggingInOrOut(bool loggedIn)
        {
            UpdateState();
        }

        private bool UpdateState()
        {
            return UpdateState(null);
        }

        /// <summary>
        /// A forced pattern is written first. Then, if licensed, the pattern is chosen by priority:
        /// logged-in user, lost service connection, any system alert, any issued tool, otherwise
        /// all good. So a logged-in user shows the unlocked pattern even while alerts are active.
        /// Returns the native write result, or false when unlicensed.
        /// </summary>
        private bool UpdateState(LightState[] forceStates)
        {
            // Serialises updates, since calls arrive from background event threads as well as from
            // callers of the public methods.
            lock (this)
            {
                if (forceStates != null)
                {
                    Refresh(forceStates);
                }

                LightState[] states = ALL_GOOD;
                if (!IsLicensed)
                    return false;

                if (mMediator.UserLoggedIn)
                    states = UNLOCKED;
                else if (!mMediator.ConnectedToService)
                    states = DISCONNECTED_FROM_SERVICE;
                else if (mMediator.SystemAlerts.Count > 0)
                    states = ALERTACTIVE;
                else if (mMediator.ToolListManager.TotalIssuedCount > 0)
                    states = TOOLISSUED;

                return Refresh(states);
            }
        }

        unsafe private bool Refresh(LightState[] states)
        {
            Log.Write("Light States: {0}", string.Join(",", states));
            // Six bytes: one per light, holding the enum value (Off 0, On 1, Blink 2), and a zero
            // in the last slot.
            byte* pLights = stackalloc byte[6];
            for (int i = 0; i < states.Count(); i++)
                pLights[i] = (byte)states[i];
            pLights[5] = 0;

            return Usb_Qu_write(0, 0, pLights);
        }
    }
}
