/*
 * Splits a SID string at its last hyphen into a leading part and the final number, from either a
 * string or a binary directory value turned into a SecurityIdentifier.
 */
using System;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices;
using System.Security.Principal;
using C2Interop;

namespace C2Common.AD
{
    public class CSidSplitter
    {
        string m_strSidDomainPart;
        string m_strSidIncrementedPart;

        public CSidSplitter(string strSid)
        {
            SplitSid(strSid, out m_strSidDomainPart, out m_strSidIncrementedPart);
        }

        public CSidSplitter(ADValueBinary value)
        {
            SecurityIdentifier sid = value.ToSid();
            String strSid = sid.Value;
            SplitSid(strSid, out m_strSidDomainPart, out m_strSidIncrementedPart);
        }

        /// <summary>
        /// For "S-1-5-21-10-20-30-500" the parts are "S-1-5-21-10-20-30" and "500". With no hyphen,
        /// or one only at index 0, both parts stay empty.
        /// </summary>
        protected void SplitSid(string strSid, out string sidDomainPart, out string sidIncrementedPart)
        {
            sidDomainPart = "";
            sidIncrementedPart = "";
            int nLastIndex = strSid.LastIndexOf('-');
            if (nLastIndex > 0)
            {
                sidDomainPart = strSid.Substring(0, nLastIndex);
                sidIncrementedPart = strSid.Substring(nLastIndex + 1);
            }
        }

        public String SidDomainPart { get { return m_strSidDomainPart; } }
        public String SidIncrementedPart { get { return m_strSidIncrementedPart; } }

        /// <summary>
        /// Joining the parts with a hyphen gives back the input whenever it was split; when nothing
        /// was split, the result is a lone hyphen.
        /// </summary>
        public override string ToString()
        {
            return m_strSidDomainPart + "-" + m_strSidIncrementedPart;
        }

    }
}
