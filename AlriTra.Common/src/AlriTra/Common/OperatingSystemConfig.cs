using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace AlriTra.Common
{
    /// <summary>
    /// Operating system settings of a tool cabinet PC. The changes that need administrative rights
    /// (network adapters, hook timeout, disk write cache) are made by DeviceConfig.exe, which the
    /// kiosk starts for them.
    /// </summary>
    public static class OperatingSystemConfig
    {
        // The cabinet's internal network: the lock board Pi is 172.17.2.1, the default camera
        // 172.17.2.2 and the RFID reader 172.17.2.30; the PC's internal adapter takes this address.
        private const string InternalNetworkAddress = "172.17.2.10";
        private const string InternalNetworkMask = "255.255.255.0";

        // LowLevelHooksTimeout is read by Windows in milliseconds; 1000 is the largest it honours.
        private const string HookTimeoutKey = @"Control Panel\Desktop";
        private const string HookTimeoutValueName = "LowLevelHooksTimeout";
        private const int HookTimeoutMilliseconds = 1000;

        private const string DiskParametersKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\{0}\Device Parameters\Disk";
        private const string UserWriteCacheValueName = "UserWriteCacheSetting";

        /// <summary>
        /// The SID of the user running this process; DeviceConfig gets it as its argument because it
        /// may run under another (elevated) account.
        /// </summary>
        public static string CurrentUserSID
        {
            get { return WindowsIdentity.GetCurrent().User.Value; }
        }

        /// <summary>
        /// Gives the PC's internal network adapter its fixed address on the cabinet's internal
        /// network. Cabinets with drawers (PCB and cameras), lockers (RFID reader) and any cabinet
        /// with a lock board Pi have that network; others are left as they are. The internal adapter
        /// is the IP-enabled adapter that has no default gateway.
        /// </summary>
        public static void ConfigureNetAdapters(DeviceHardwareTypes hardwareType, bool isLockBoardPI)
        {
            if (!DeviceHardware.HasDrawers(hardwareType) && hardwareType != DeviceHardwareTypes.Locker && !isLockBoardPI)
            {
                Log.Write("No internal network for hardware type {0}; adapters left unchanged", hardwareType);
                return;
            }

            bool configured = false;
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = TRUE"))
            {
                foreach (ManagementObject adapter in searcher.Get())
                {
                    var gateways = adapter["DefaultIPGateway"] as string[];
                    if (gateways != null && gateways.Length > 0)
                    {
                        continue;
                    }

                    Log.Write("Setting internal adapter {0} to {1}/{2}", adapter["Description"], InternalNetworkAddress, InternalNetworkMask);
                    var parameters = adapter.GetMethodParameters("EnableStatic");
                    parameters["IPAddress"] = new[] { InternalNetworkAddress };
                    parameters["SubnetMask"] = new[] { InternalNetworkMask };
                    var result = adapter.InvokeMethod("EnableStatic", parameters, null);
                    var returnValue = Convert.ToUInt32(result["ReturnValue"]);
                    // 0 is done, 1 is done after a restart.
                    if (returnValue > 1)
                    {
                        throw new InvalidOperationException(string.Format("EnableStatic failed on {0}: {1}", adapter["Description"], returnValue));
                    }
                    configured = true;
                    break;
                }
            }

            if (!configured)
            {
                throw new InvalidOperationException("No internal network adapter found");
            }
        }

        /// <summary>
        /// Makes sure the low-level hook timeout of the user with the given SID is set, so the
        /// kiosk's keyboard and mouse hooks are not dropped by Windows. Written only when different.
        /// </summary>
        public static void ConfirmHookTimeout(string userSid)
        {
            var keyName = string.Format(@"HKEY_USERS\{0}\{1}", userSid, HookTimeoutKey);
            var current = Registry.GetValue(keyName, HookTimeoutValueName, null);
            if (current is int && (int)current == HookTimeoutMilliseconds)
            {
                Log.Write("Hook timeout already {0} ms for {1}", HookTimeoutMilliseconds, userSid);
                return;
            }

            Log.Write("Setting hook timeout to {0} ms for {1}", HookTimeoutMilliseconds, userSid);
            Registry.SetValue(keyName, HookTimeoutValueName, HookTimeoutMilliseconds, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Turns the write cache off on every disk drive, so a power cut loses no written data.
        /// The setting is the drive's UserWriteCacheSetting and takes effect after a power cycle.
        /// </summary>
        public static void DiskWriteCacheSetup()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT PNPDeviceID FROM Win32_DiskDrive"))
            {
                foreach (ManagementObject disk in searcher.Get())
                {
                    var keyName = string.Format(DiskParametersKey, disk["PNPDeviceID"]);
                    Log.Write("Disabling write cache: {0}", keyName);
                    Registry.SetValue(keyName, UserWriteCacheValueName, 0, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Opens the Windows System Properties dialog.
        /// </summary>
        public static void LaunchSystemProperties()
        {
            Process.Start(new ProcessStartInfo { FileName = "control.exe", Arguments = "sysdm.cpl" });
        }

        /// <summary>
        /// True when both paths name the same directory once made absolute from the current
        /// directory, ignoring case and trailing separators ("log", ".\log" and the full path agree).
        /// </summary>
        public static bool IsSameDirectory(string path, string otherPath)
        {
            var first = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var second = Path.GetFullPath(otherPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }
    }
}
