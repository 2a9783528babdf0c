/*
 * Shows the wait cursor from construction until Dispose, then restores the cursor that was current
 * at construction.
 */
using System;
using System.Windows.Forms;

namespace C2Common
{
    public class CWaitCursor : IDisposable
    {
        private Cursor m_oldCursor;

        public CWaitCursor()
        {
            m_oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = m_oldCursor;
        }
    }
}
