using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ServiceConfig
{
    /// <summary>
    /// Runs the code inside its using block as another Windows account (LogonUser, then
    /// WindowsIdentity.Impersonate); Dispose returns to the caller's own account. ServiceConfig uses it
    /// to test the file storage location as the account the ATC service runs under; for Local System
    /// (NT AUTHORITY) it neither logs on nor impersonates. A failed logon throws a Win32Exception;
    /// where advapi32 does not exist (not Windows) the P/Invoke throws.
    /// </summary>
    public class Impersonator : IDisposable
    {
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_LOGON_SERVICE = 5;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        private WindowsImpersonationContext mImpersonationContext;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        public Impersonator(string userName, string domainName, string password)
        {
            // LogonUser cannot log on as Local System, the service's account; the elevated caller's own
            // identity stands for it, so the block runs as the caller.
            if (string.Equals(domainName, "NT AUTHORITY", StringComparison.OrdinalIgnoreCase)
                && string.Equals(userName, "Local System", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // the built-in service accounts (domain "NT AUTHORITY") log on only as a service
            var logonType = string.Equals(domainName, "NT AUTHORITY", StringComparison.OrdinalIgnoreCase)
                ? LOGON32_LOGON_SERVICE
                : LOGON32_LOGON_INTERACTIVE;

            IntPtr token;
            if (!LogonUser(userName, domainName, password, logonType, LOGON32_PROVIDER_DEFAULT, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(),
                    $"Failed to log on as {domainName}\\{userName}");
            }

            try
            {
                using (var identity = new WindowsIdentity(token))
                {
                    mImpersonationContext = identity.Impersonate();
                }
            }
            finally
            {
                CloseHandle(token);
            }
        }

        public void Dispose()
        {
            if (mImpersonationContext != null)
            {
                mImpersonationContext.Undo();
                mImpersonationContext.Dispose();
                mImpersonationContext = null;
            }
        }
    }
}
