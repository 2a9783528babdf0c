/*
 * Hides a form for the life of a using block and shows it again on Dispose; a null form makes both
 * steps do nothing.
 */
using System;
using System.Windows.Forms;

namespace C2Common
{
    public class CFormShowHide : IDisposable
    {
        Form m_form;

        public CFormShowHide(Form form)
        {
            if (form == null)
                return;
            m_form = form;
            m_form.Hide();
        }

        #region IDisposable Members
        public void Dispose()
        {
            if (m_form == null)
                return;
            m_form.Show();
        }
        #endregion
    }
}
