/*
 * Collects descriptors of mail-enabled Active Directory accounts into this list in one of three
 * ways: from a whole-domain search (Proceed), from a group and its nested groups (ProceedGroup),
 * or from an organizational unit (ProceedOrganizationalUnit). The domain-wide and group searches
 * run against a global catalog entry for the default naming context. InitializeDirectoryEntry
 * binds that entry on first use, and Dispose releases it. ProceedGroup and
 * ProceedOrganizationalUnit share m_loopProtectionBuffer, which records each group or unit DN
 * already searched so that cycles of nested groups end. Results accumulate across calls: nothing
 * clears the list or the buffer, and an account reached through two groups is added once for each.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;

namespace C2Common.AD
{
	#region class CEnumExchangeMailboxes
	/// <summary>
	/// Each Proceed call appends to this list itself, so callers read the results by enumerating
	/// the instance.
	/// </summary>
	public class CEnumExchangeMailboxes : List<CExchangeMailboxDesc>, IDisposable
	{
		/// <summary>
		/// Every search asks for pages of 100 entries. FindAll fetches further pages as the results
		/// are enumerated, so hits beyond the first page are still returned.
		/// </summary>
		protected const int m_iPageSize = 100;
        protected DirectoryEntry m_domainEntry = null;
        protected string m_strFilter = null;
        /// <summary>
        /// Holds the DNs of groups and units this instance has already searched. A DN found here
        /// makes ProceedGroup or ProceedOrganizationalUnit return at once, so a second call for the
        /// same DN adds nothing.
        /// </summary>
        protected List<string> m_loopProtectionBuffer = new List<string>();
		string []m_additionalAttributes = null;

		/// <summary>
		/// Takes a filter clause without its outer parentheses, e.g. department=Sales. Proceed
		/// wraps it as (department=Sales) and places it inside the same AND as its fixed clauses.
		/// </summary>
		public string Filter { get { return m_strFilter; } set { m_strFilter = value; } }
		/// <summary>
		/// Extra attribute names that only Proceed loads. Their first values then become readable
		/// through CExchangeMailboxDesc.FindAttributeValue.
		/// </summary>
		public string[] AdditionalAttributes { get { return m_additionalAttributes; } set { m_additionalAttributes = value; } }


        void InitializeDirectoryEntry()
        {
            using (DirectoryEntry entryRootDSE = new DirectoryEntry("LDAP://RootDSE"))
            {
                string name = entryRootDSE.Properties["defaultNamingContext"].Value as string;
                m_domainEntry = new DirectoryEntry("GC://" + name);
            }
        }



		public void Proceed()
		{
            if (m_domainEntry == null)
            {
                InitializeDirectoryEntry();
            }
			using (DirectorySearcher searcher = new DirectorySearcher(m_domainEntry))
			{
				searcher.SearchScope = SearchScope.Subtree;
				searcher.CacheResults = false;
				searcher.PropertiesToLoad.Add("mail");
				searcher.PropertiesToLoad.Add("cn");
                searcher.PropertiesToLoad.Add("distinguishedName");
                searcher.PropertiesToLoad.Add("legacyExchangeDN");
                if (m_additionalAttributes != null)
				{
					foreach (string attributeName in m_additionalAttributes)
					{
						searcher.PropertiesToLoad.Add(attributeName);
					}
				}
				searcher.PageSize = m_iPageSize;


				// NOTE: remove all accountds that are NOT having valid user email (s.a. users from Trusted domains)
				// NOTE: remove all disabled users.

				string extraFilter = "";
                if (!String.IsNullOrEmpty(m_strFilter))
                {
                    extraFilter = "(" + m_strFilter + ")";
                }
				// Keeps person/user objects that have some mail value and whose userAccountControl
				// does not have the bit with value 2 set, which the bitwise-AND matching rule
				// tests. The optional clause from Filter is appended inside the same AND.
				string strFilter = String.Format("(&(objectCategory=person)(objectClass=user)(!userAccountControl:1.2.840.113556.1.4.803:=2)(mail=*){0})", extraFilter);
				searcher.Filter = strFilter;
				using (SearchResultCollection results = searcher.FindAll())
				{
                    string strMailboxPath;
                    foreach (SearchResult result in results)
					{
                        // Entries without a path are skipped. Every other hit becomes a descriptor
                        // built from the loaded properties.
                        strMailboxPath = result.Path;
						if (!String.IsNullOrEmpty(strMailboxPath))
						{
							Add(new CExchangeMailboxDesc(result));
						}
					}
				}
			}
		}

        /// proceeds active directory group and adds all the accounts with email addresses to the container enumerated
		public void ProceedGroup(string strGroupDN)
		{
			strGroupDN = StripLDAPPath(strGroupDN);
			if (m_loopProtectionBuffer.Contains(strGroupDN))
			{
				return;
			}
			// The DN is recorded before the search, so a nested group that lists this group again
			// stops at the check above.
			m_loopProtectionBuffer.Add(strGroupDN);
			if (m_domainEntry == null)
			{
				InitializeDirectoryEntry();
			}

			// The numeric id matched against primaryGroupID. Members whose primary group is this
			// group are not listed through memberOf, so the filter needs both clauses.
			int groupID = GetGroupID(strGroupDN);

			using (DirectorySearcher searcher = new DirectorySearcher(m_domainEntry))
			{
				searcher.SearchScope = SearchScope.Subtree;
				searcher.CacheResults = false;
				searcher.PropertiesToLoad.Add("mail");
				searcher.PropertiesToLoad.Add("cn");
				searcher.PropertiesToLoad.Add("objectCategory");
				searcher.PropertiesToLoad.Add("distinguishedName");
				searcher.PropertiesToLoad.Add("legacyExchangeDN");
				searcher.PageSize = m_iPageSize;

				// The DN is escaped because it is pasted into a filter value; a group named Sales
				// (West) would otherwise unbalance the parentheses. Persons need a mail value,
				// while groups are kept regardless so they can be expanded. This filter has no
				// userAccountControl clause.
				string strFilter = string.Format("(&(|(memberOf={0})(primaryGroupID={1}))(|(&(objectCategory=person)(mail=*))(objectCategory=group)))", EscapeLdapFilterValue(strGroupDN), groupID);
				searcher.Filter = strFilter;

				using (SearchResultCollection results = searcher.FindAll())
				{
					string strPath;
					foreach (SearchResult result in results)
					{
						strPath = result.Path;
						if (!String.IsNullOrEmpty(strPath))
						{
							ResultPropertyValueCollection categoryValues = result.Properties["objectCategory"];
							if (categoryValues.Count > 0)
							{
								string strObjectCategory = categoryValues[0] as string;
								// objectCategory holds a DN such as CN=Group,CN=Schema,..., so the
								// prefix test picks out groups. Each group is expanded by a
								// recursive ProceedGroup call, while everything else becomes a
								// descriptor.
								if (strObjectCategory.StartsWith("CN=Group"))
								{
									// this is group
									ResultPropertyValueCollection dnValues = result.Properties["distinguishedName"];
									if (dnValues.Count > 0)
									{
										string strSubGroupDN = dnValues[0] as string;
										ProceedGroup(strSubGroupDN);
									}
								}
								else
								{
									Add(new CExchangeMailboxDesc(result));
								}
							}
						}
					}
				}
			}
		}

        /// proceeds organization unit and adds all the accounts with email addresses to the container enumerated
        public void ProceedOrganizationalUnit(string strOrganizationalUnitDN)
        {
            if (m_loopProtectionBuffer.Contains(strOrganizationalUnitDN))
            {
                return;
            }
            m_loopProtectionBuffer.Add(strOrganizationalUnitDN);
            string path = "LDAP://" + strOrganizationalUnitDN;
            using (DirectoryEntry entry = new DirectoryEntry(path))
            using (DirectorySearcher searcher = new DirectorySearcher(entry))
            {
                searcher.SearchScope = SearchScope.Subtree;
                searcher.CacheResults = false;
                searcher.PropertiesToLoad.Add("mail");
                searcher.PropertiesToLoad.Add("cn");
                searcher.PropertiesToLoad.Add("objectCategory");
                searcher.PropertiesToLoad.Add("distinguishedName");
                searcher.PropertiesToLoad.Add("legacyExchangeDN");
                searcher.PageSize = m_iPageSize;

                // Matches persons with mail and all groups anywhere below the unit. Groups found
                // are expanded through ProceedGroup, which can add members located outside the
                // unit.
                string strFilter = string.Format("(|(&(objectCategory=person)(mail=*))(objectCategory=group))", strOrganizationalUnitDN);
                searcher.Filter = strFilter;

                using (SearchResultCollection results = searcher.FindAll())
                {
                    string strPath;
                    foreach (SearchResult result in results)
                    {
                        strPath = result.Path;
                        if (!String.IsNullOrEmpty(strPath))
                        {
                            ResultPropertyValueCollection categoryValues = result.Properties["objectCategory"];
                            if (categoryValues.Count > 0)
                            {
                                string strObjectCategory = categoryValues[0] as string;
                                if (strObjectCategory.StartsWith("CN=Group"))
                                {
                                    // this is group
                                    ResultPropertyValueCollection dnValues = result.Properties["distinguishedName"];
                                    if (dnValues.Count > 0)
                                    {
                                        string strSubGroupDN = dnValues[0] as string;
                                        ProceedGroup(strSubGroupDN);
                                    }
                                }
                                else
                                {
                                    Add(new CExchangeMailboxDesc(result));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// creates and returns signle user descriptor from active directory
		public static CExchangeMailboxDesc ProceedSingleUser(string strUserDn)
		{
			// Builds one descriptor without touching any list. The descriptor copies its values
			// out of the entry before the using block disposes it.
			string reducedDn = StripLDAPPath(strUserDn);
			string path = "LDAP://" + reducedDn;
			using (DirectoryEntry entry = new DirectoryEntry(path))
			{
                return new CExchangeMailboxDesc(entry);
            }
        }
		
		#region private helpers
		static string StripLDAPPath(string strInput)
		{
			int iIndex = strInput.IndexOf("CN=");
            if (iIndex == -1)
            {
                iIndex = strInput.IndexOf("OU=");
            }
            if (iIndex == -1)
			{
				return strInput;
			}
			return strInput.Substring(iIndex);
		}

		/// <summary>
		/// Replaces each character that has meaning in an LDAP filter value with a backslash and
		/// two hex digits, e.g. ( becomes \28 and * becomes \2a.
		/// </summary>
		static string EscapeLdapFilterValue(string strValue)
		{
			StringBuilder sb = new StringBuilder(strValue.Length);
			foreach (char c in strValue)
			{
				switch (c)
				{
					case '\\': sb.Append("\\5c"); break;
					case '*': sb.Append("\\2a"); break;
					case '(': sb.Append("\\28"); break;
					case ')': sb.Append("\\29"); break;
					case '\0': sb.Append("\\00"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds a dash-separated string beginning with S- from the objectSid bytes. GetGroupID
		/// uses only its last segment.
		/// </summary>
		private string ConvertByteToStringSid(Byte[] sidBytes)
		{
			StringBuilder strSid = new StringBuilder();
			strSid.Append("S-");

			// Add SID revision.
			strSid.Append(sidBytes[0].ToString());
			// Next six bytes are SID authority value.
			if (sidBytes[6] != 0 || sidBytes[5] != 0)
			{
				string strAuth = string.Format
					("0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}",
					(Int16)sidBytes[1],
					(Int16)sidBytes[2],
					(Int16)sidBytes[3],
					(Int16)sidBytes[4],
					(Int16)sidBytes[5],
					(Int16)sidBytes[6]);
				strSid.Append("-");
				strSid.Append(strAuth);
			}
			else
			{
				Int64 iVal = (Int64)(sidBytes[1]) + (Int64)(sidBytes[2] << 8) +
					(Int64)(sidBytes[3] << 16) + (Int64)(sidBytes[4] << 24);
				strSid.Append("-");
				strSid.Append(iVal.ToString());
			}
			// Get sub authorities.
			int iSubAuthorities = Convert.ToInt32(sidBytes[7]);
			int iSubAuthOffset = 0;
			for (int iCounter = 0; iCounter < iSubAuthorities; iCounter++)
			{
				iSubAuthOffset = 8 + (iCounter * 4);
                if (iSubAuthOffset < sidBytes.Length)
                {
                    UInt32 iSubAuth = BitConverter.ToUInt32(sidBytes, iSubAuthOffset);
                    strSid.Append("-");
                    strSid.Append(iSubAuth.ToString());
                }
			}
			return strSid.ToString();
		}
		private int GetGroupID(String strGroupDN)
		{
			// Get object SID from AD.
			using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + strGroupDN))
			{
				string strSid = ConvertByteToStringSid(entry.Properties["objectSid"].Value as byte[]);
				// Takes the digits after the last dash, e.g. a string ending in -513 gives 513.
				Int32 iLastDash = strSid.LastIndexOf('-');
				return Int32.Parse(strSid.Substring(iLastDash + 1));
			}
		}

		#endregion //private helpers






		#region IDisposable Members

		/// <summary>
		/// Disposes only the global catalog entry. Entries made inside the search methods are
		/// disposed by their own using blocks.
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
	#endregion //class CEnumExchangeMailboxes

}
