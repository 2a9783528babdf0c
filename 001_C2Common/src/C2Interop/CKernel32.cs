/*
 * Declares kernel32 functions for computer names, global memory locking and handle closing, plus a
 * wrapper that returns a computer name as a string.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Permissions;

namespace C2Interop
{
    public class CKernel32
    {
        /// <summary>
        /// The enum order gives NetBIOS 0 through PhysicalDnsFullyQualified 7, the numbers
        /// GetComputerNameEx takes.
        /// </summary>
        public enum COMPUTER_NAME_FORMAT
        {
            ComputerNameNetBIOS,
            ComputerNameDnsHostname,
            ComputerNameDnsDomain,
            ComputerNameDnsFullyQualified,
            ComputerNamePhysicalNetBIOS,
            ComputerNamePhysicalDnsHostname,
            ComputerNamePhysicalDnsDomain,
            ComputerNamePhysicalDnsFullyQualified
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static public extern bool GetComputerNameEx(COMPUTER_NAME_FORMAT NameType, [Out] StringBuilder lpBuffer, ref UInt32 lpnSize);

        /// <summary>
        /// The buffer holds 1024 characters, and uiSize tells the API that capacity. A failed call,
        /// including a name too long for the buffer, yields an empty string rather than an
        /// exception.
        /// </summary>
        public static String GetComputerNameEx(COMPUTER_NAME_FORMAT NameType)
        {
            StringBuilder sb = new StringBuilder(1024);
            UInt32 uiSize = 1024;
            if (!GetComputerNameEx(NameType, sb, ref uiSize))
                return "";
            return sb.ToString();
        }

        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        public static extern bool GlobalUnlock(IntPtr hMem);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);
    }
}
