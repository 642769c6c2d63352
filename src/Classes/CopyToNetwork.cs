using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace JallaTia.Classes
{
    /// <summary>
    /// دسترسی به پوشه شبکه با نام کاربری و رمز عبور
    /// Inside the using block, file access to other computers runs under the given network
    /// credentials (LogonUser with the new-credentials logon type); Dispose undoes it.
    /// </summary>
    public class CopyToNetwork : IDisposable
    {
        private const int LogonNewCredentials = 9;
        private const int ProviderWinNT50 = 3;

        private readonly IntPtr token;
        private readonly WindowsImpersonationContext context;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <param name="domainOrServer">دامنه یا نام سرور</param>
        /// <param name="userName">نام کاربری</param>
        /// <param name="password">رمز عبور</param>
        public CopyToNetwork(string domainOrServer, string userName, string password)
        {
            if (!LogonUser(userName, domainOrServer, password, LogonNewCredentials, ProviderWinNT50, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            context = WindowsIdentity.Impersonate(token);
        }

        public void Dispose()
        {
            context?.Undo();
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
            }
        }
    }
}
