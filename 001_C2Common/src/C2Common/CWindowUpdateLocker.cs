/*
 * Suppresses redrawing of one window for the object's lifetime. The constructor locks updates on
 * the given handle and sends it TX_SETMODEEX with TF_NOWAITCURSOR; Dispose unlocks window updates
 * and sends the same message with TF_WAITCURSOR.
 */
using System;
using System.Runtime.InteropServices;

namespace C2Common
{
    public class CWindowUpdateLocker : IDisposable
    {
        [DllImport("user32")]
        public static extern bool LockWindowUpdate(IntPtr hwndLock);
        private const int TF_NOWAITCURSOR     = 2;
        private const int TF_WAITCURSOR       = 16384;
        private const int WM_USER             = 1024;
        private const int TX_SETMODEEX        = (WM_USER + 145); 
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, IntPtr lParam);
        private IntPtr m_windowHandle = IntPtr.Zero;

        public CWindowUpdateLocker(IntPtr windowHandle)
        {
            m_windowHandle = windowHandle;
            LockWindowUpdate(m_windowHandle);
            
            SendMessage(m_windowHandle, TX_SETMODEEX, TF_NOWAITCURSOR, IntPtr.Zero);
        }

        public void Dispose()
        {
            // Passing a zero handle releases whichever window update lock is currently held.
            LockWindowUpdate(IntPtr.Zero);

            SendMessage(m_windowHandle, TX_SETMODEEX, TF_WAITCURSOR, IntPtr.Zero);
        }
    }
}
