/*
 * Declares Windows secur32.dll functions that return the current user's name or the computer's
 * directory object name in a chosen name format.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace C2Interop
{
    public class CSecur32
    {
        public enum EXTENDED_NAME_FORMAT
        {
            NameUnknown = 0,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameDisplay = 3,
            NameUniqueId = 6,
            NameCanonical = 7,
            NameUserPrincipal = 8,
            NameCanonicalEx = 9,
            NameServicePrincipal = 10,
            NameDnsDomain = 12
        };

        /// <summary>
        /// nameFormat takes an EXTENDED_NAME_FORMAT value cast to int; userNameSize passes the
        /// buffer's capacity in and receives the written or required length.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        public static extern int GetUserNameEx(int nameFormat, StringBuilder userName, ref int userNameSize);

        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetComputerObjectName(EXTENDED_NAME_FORMAT NameType, [Out] StringBuilder lpBuffer, ref uint lpnSize);
    }
}
