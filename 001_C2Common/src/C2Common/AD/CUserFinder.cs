/*
 * Looks up one person in Active Directory over LDAP, either by e-mail address or by user principal
 * name, and keeps the logon name, e-mail address and distinguished name of the first match. Each
 * lookup first clears all three values and stores its input value, then fills the other two from
 * the directory; when nothing matches, only the input value stays set. The search root is bound on
 * the first lookup and reused by later lookups until Dispose releases it. Search values are
 * escaped before they go into an LDAP filter.
 */
using System;
using System.Linq;
using System.Text;
using System.DirectoryServices;

namespace C2Common.AD
{
    public class CUserFinder : IDisposable
    {
        /// <summary>
        /// Bound lazily by the first lookup and then kept. A principal-name lookup picks the domain
        /// only while this is still null, so the first call decides the search root for the
        /// instance.
        /// </summary>
        private DirectoryEntry m_domainEntry;
        /// <summary>
        /// Page size handed to each DirectorySearcher, which makes it run a paged search.
        /// </summary>
        private const int m_iPageSize = 100;
        protected string m_strUserLogon = "";
        private string m_strUserDn = "";
        private string m_strUserEmail = "";

        public CUserFinder()
        {
        }

        public string UserLogon
        {
            get { return m_strUserLogon; }
        }

        public string Email
        {
            get { return m_strUserEmail; }
        }

        protected string UserDn
        {
            get { return m_strUserDn; }
            set { m_strUserDn = value; }
        }

        public void Clear()
        {
            m_strUserDn = "";
            m_strUserLogon = "";
            m_strUserEmail = "";
        }

        public void CreateFromEmailAddress(string strEmailAddress)
        {
            // Clear runs first so values from an earlier lookup never mix with this one. The input
            // address is kept even when the search finds nobody.
            Clear();
            this.m_strUserEmail = strEmailAddress;
            if (m_domainEntry == null)
            {
                InitializeDirectoryEntry();
            }
            using (DirectorySearcher ds = new DirectorySearcher(m_domainEntry))
            {
                ds.SearchScope = SearchScope.Subtree;
                ds.CacheResults = false;
                ds.PropertiesToLoad.Add("userPrincipalName");
                ds.PropertiesToLoad.Add("distinguishedName");
                ds.PageSize = m_iPageSize;
                // Matches person objects whose mail equals the address or whose proxyAddresses
                // holds it with the SMTP: prefix. The value is escaped so characters such as * or
                // ( in the input are matched literally instead of changing the filter.
                string strFilter = string.Format("(&(objectCategory=person)(|(proxyAddresses=SMTP:{0})(mail={0})))", EscapeFilterValue(strEmailAddress));
                ds.Filter = strFilter;
                using (SearchResultCollection sc = ds.FindAll())
                {
                    if (sc.Count > 0)
                    {
                        // Only the first hit is used; with several matches, the one used depends
                        // on the order the directory returns them in.
                        SearchResult result = sc[0];
                        string strPath = result.Path;
                        if (string.IsNullOrEmpty(strPath))
                        {
                            return;
                        }
                        ResultPropertyValueCollection coll = result.Properties["userPrincipalName"];
                        // Count is checked so a result without a value leaves the field empty, as
                        // Clear set it.
                        if (coll.Count > 0)
                        {
                            m_strUserLogon = coll[0] as string;
                        }
                        ResultPropertyValueCollection coll2 = result.Properties["distinguishedName"];
                        if (coll2.Count > 0)
                        {
                            m_strUserDn = coll2[0] as string;
                        }
                    }
                }
            }
        }

        public void CreateFromPricipalName(string strPrincipalName)
        {
            Clear();
            m_strUserLogon = strPrincipalName;
            if (m_domainEntry == null)
            {
                //
                // Get domain
                //
                int iAtPos = strPrincipalName.IndexOf('@');
                // The domain is the text after the first '@'. With no '@' (IndexOf gives -1) or a
                // leading one (0), no entry is made here, and the RootDSE default naming context
                // is used instead.
                if (iAtPos > 0)
                {
                    string strDomain = strPrincipalName.Substring(iAtPos + 1);
                    m_domainEntry = new DirectoryEntry(@"LDAP://" + strDomain);
                }
                if (m_domainEntry == null)
                {
                    InitializeDirectoryEntry();
                }
            }
            using (DirectorySearcher ds = new DirectorySearcher(m_domainEntry))
            {
                ds.SearchScope = SearchScope.Subtree;
                ds.CacheResults = false;
                ds.PropertiesToLoad.Add("mail");
                ds.PropertiesToLoad.Add("distinguishedName");
                ds.PageSize = m_iPageSize;
                string strFilter = string.Format("(&(objectCategory=person)(userPrincipalname={0}))", EscapeFilterValue(strPrincipalName));
                ds.Filter = strFilter;
                using (SearchResultCollection sc = ds.FindAll())
                {
                    if (sc.Count > 0)
                    {
                        SearchResult result = sc[0];
                        string strPath = result.Path;
                        if (string.IsNullOrEmpty(strPath))
                        {
                            return;
                        }
                        ResultPropertyValueCollection coll = result.Properties["mail"];
                        if (coll.Count > 0)
                        {
                            m_strUserEmail = coll[0] as string;
                        }
                        ResultPropertyValueCollection coll2 = result.Properties["distinguishedName"];
                        if (coll2.Count > 0)
                        {
                            m_strUserDn = coll2[0] as string;
                        }
                    }
                }
            }
        }

        private void InitializeDirectoryEntry()
        {
            // RootDSE is read only for its defaultNamingContext and is disposed at once. The entry
            // built from that context is the one kept for searches.
            using (DirectoryEntry de = new DirectoryEntry(@"LDAP://RootDSE"))
            {
                string strDomainContext = de.Properties["defaultNamingContext"].Value as string;
                m_domainEntry = new DirectoryEntry(@"LDAP://" + strDomainContext);
            }
        }

        /// <summary>
        /// Escapes backslash, asterisk, both parentheses and NUL as a backslash plus two hex
        /// digits, so a*b becomes a\2ab. A single pass means the backslashes it adds are never
        /// escaped again. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return strValue;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in strValue)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the directory entry kept by the lookups; the found values are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (m_domainEntry != null)
            {
                m_domainEntry.Dispose();
            }
        }

        #endregion
    }
}
