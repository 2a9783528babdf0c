/*
 * Takes a COM reference to the IUnknown of a managed object when constructed and releases it in
 * Dispose. Each instance should therefore be disposed exactly once.
 */
using System;
using System.Runtime.InteropServices;


namespace C2Common
{
    public class CMarshalUnknown : IDisposable
    {
        private IntPtr m_pUnknown;

        public CMarshalUnknown(Object pUnknown)
        {
            m_pUnknown = Marshal.GetIUnknownForObject(pUnknown);
        }

        public IntPtr UnknownPtr
        {
            get { return m_pUnknown; }
        }

        public void Dispose()
        { 
            Marshal.Release(m_pUnknown); 
        }
    }

}
