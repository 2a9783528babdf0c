/*
 * Freezes redrawing of a window for the life of a using block through LockWindowUpdate. It also
 * sends the same window a WM_USER-based message, with one flag on entry and another on Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace C2Common
{
    public class CLockWindowUpdate : IDisposable
    {
        const int TF_NOWAITCURSOR = 0x000002; // 2
        const int TF_WAITCURSOR = 0x004000;   // 16384
        const int WM_USER = 0x400;  // 1024
        const int TX_SETMODEEX = WM_USER + 145; // 1169
        IntPtr m_handle = IntPtr.Zero;

        #region WIN32 imports

        [DllImport("user32", EntryPoint = "LockWindowUpdate")]
        static extern bool LockWindowUpdate(IntPtr hwndLock);

        [DllImport("user32", EntryPoint = "SendMessage",
             CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        #endregion

        public CLockWindowUpdate(IntPtr handle)
        {
            m_handle = handle;
            LockWindowUpdate(m_handle);
            SendMessage(m_handle, TX_SETMODEEX, TF_NOWAITCURSOR, IntPtr.Zero);
        }

        #region IDisposable Members

        /// <summary>
        /// Passing a zero handle releases the lock on whichever window holds it, since only one
        /// window can be locked at a time.
        /// </summary>
        public void Dispose()
        {
            LockWindowUpdate(IntPtr.Zero);
            SendMessage(m_handle, TX_SETMODEEX, TF_WAITCURSOR, IntPtr.Zero);
        }

        #endregion
    }
}
