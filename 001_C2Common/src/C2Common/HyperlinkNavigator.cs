using System;
using System.ComponentModel;
using C2Interop;

namespace C2Common
{
    /// <summary>
    /// Opens a web page in the user's browser through the Windows shell.
    /// </summary>
    public static class HyperlinkNavigator
    {
        /// <summary>
        /// Asks the shell to "open" the address. ShellExecute returns a value of 32 or less on
        /// failure; that code is thrown as a Win32Exception.
        /// </summary>
        public static void Open( string strUrl )
        {
            long nResult = CShellInterop.ShellExecute( IntPtr.Zero, "open", strUrl, null, null, CShellInterop.ShowCommands.SW_SHOWNORMAL ).ToInt64();
            if ( nResult <= 32 )
            {
                throw new Win32Exception( (int)nResult );
            }
        }
    }
}
