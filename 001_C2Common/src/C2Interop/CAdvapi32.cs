/*
 * Exposes the Windows LogonUser call with typed enums for the logon type and provider. The public
 * overload casts both enums to integers, forwards them to the private import and returns the token
 * handle through ptrToken.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace C2Interop
{
    public class CAdvapi32
    {
        public enum LogonType
        {
            /// <summary>
            /// Values count on from 2, so NETWORK is 3, BATCH 4 and SERVICE 5. UNLOCK restarts at
            /// 7, which makes NETWORK_CLEARTEXT 8 and NEW_CREDENTIALS 9, the numbers the API
            /// expects.
            /// </summary>
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK,
            LOGON32_LOGON_BATCH,
            LOGON32_LOGON_SERVICE,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT,
            LOGON32_LOGON_NEW_CREDENTIALS
        }

        public enum LogonProvider
        {
            LOGON32_PROVIDER_DEFAULT,
            LOGON32_PROVIDER_WINNT35,
            LOGON32_PROVIDER_WINNT40,
            LOGON32_PROVIDER_WINNT50
        }

        #region WIN32 imports
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(
            String strUserName,
            String strDomainName,
            String strUserPassword,
            Int32 nLogonType,
            Int32 nLogonProvider,
            out IntPtr ptrToken);

        public static bool LogonUser(String strUserName, String strDomainName, String strUserPassword, LogonType logonType, LogonProvider logonProvider, out IntPtr ptrToken)
        {
            return LogonUser(strUserName, strDomainName, strUserPassword, (int)logonType, (int)logonProvider, out ptrToken);
        }

        #endregion
    }
}
