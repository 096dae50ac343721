using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using AlriTra.Common;

namespace ATC_Admin
{
    public delegate void KeyCaptureEventHandler(object keyCode);

    /// <summary>
    /// A low-level keyboard hook (user32 WH_KEYBOARD_LL): a badge reader that types its number is
    /// seen whichever window has the focus. KeyCaptured gets each pressed key's virtual key code
    /// (as an int). Where the hook can't be set (no user32) SetHook logs it and keys are not captured.
    /// </summary>
    public static class WinKeyCapture
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        // Kept in a field so the delegate handed to user32 is not collected.
        private static readonly LowLevelKeyboardProc sProc = HookCallback;
        private static IntPtr sHookId = IntPtr.Zero;

        public static event KeyCaptureEventHandler KeyCaptured;

        public static void SetHook()
        {
            if (sHookId != IntPtr.Zero)
            {
                return;
            }
            try
            {
                using (Process process = Process.GetCurrentProcess())
                using (ProcessModule module = process.MainModule)
                {
                    sHookId = SetWindowsHookEx(WH_KEYBOARD_LL, sProc, GetModuleHandle(module.ModuleName), 0);
                }
                if (sHookId == IntPtr.Zero)
                {
                    Log.Write(Log.Type.WARNING, "Keyboard hook not set: error {0}", Marshal.GetLastWin32Error());
                }
            }
            catch (Exception e)
            {
                sHookId = IntPtr.Zero;
                Log.Write(Log.Type.WARNING, "Keyboard hook not available: {0}", e.Message);
            }
        }

        public static void UnHook()
        {
            if (sHookId == IntPtr.Zero)
            {
                return;
            }
            try
            {
                UnhookWindowsHookEx(sHookId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.WARNING, "Keyboard hook not removed: {0}", e.Message);
            }
            sHookId = IntPtr.Zero;
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && (wParam == (IntPtr)WM_KEYDOWN || wParam == (IntPtr)WM_SYSKEYDOWN))
            {
                int keyCode = Marshal.ReadInt32(lParam);
                var handler = KeyCaptured;
                if (handler != null)
                {
                    handler(keyCode);
                }
            }
            return CallNextHookEx(sHookId, nCode, wParam, lParam);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
