/*
 * Supplies one fixed string to other code through the static method Config1.
 */
using System;

namespace C2Common.Crypt
{
    sealed class CInternalConfig
    {
        public static String Config1()
        {
            return "KEY_PLACEHOLDER_KEY_PLACEHOLDER_";
        }
    }
}
