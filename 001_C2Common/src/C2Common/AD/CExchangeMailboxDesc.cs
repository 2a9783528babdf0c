/*
 * Holds one directory account's DN, legacyExchangeDN and mail, plus the first value of each loaded
 * property keyed case-insensitively. It is built from a search result, from a full directory
 * entry, or from three given strings.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace C2Common.AD
{
	#region public class CExchangeMailboxDesc
	public class CExchangeMailboxDesc
	{
        string m_strDn = null;
        string m_strLegacyExchangeDn = null;
        string m_strEmailAddress = null;
		/// <summary>
		/// Left empty by the three-string constructor, so FindAttributeValue on such an instance
		/// finds nothing.
		/// </summary>
		Dictionary<string, string> m_properties = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

		public CExchangeMailboxDesc(string strDn, string strLegacyExchangeDn, string strEmailAddress)
		{
			m_strDn = strDn;
			m_strLegacyExchangeDn = strLegacyExchangeDn;
			m_strEmailAddress = strEmailAddress;
		}

        /// constructs mailbox descriptor out of user Entry object
		public CExchangeMailboxDesc(DirectoryEntry userEntry)
		{
			m_strDn = userEntry.Properties["distinguishedName"].Value as string;
			m_strLegacyExchangeDn = userEntry.Properties["legacyExchangeDN"].Value as string;
			m_strEmailAddress = userEntry.Properties["mail"].Value as string;
			// Copies every property the entry has loaded, not only the three above, so
			// FindAttributeValue can read any of them later. A property with no values is stored
			// as "", and a first value that is not a string is stored as null.
			foreach (PropertyValueCollection values in userEntry.Properties)
			{
                string strPropertyName = values.PropertyName;
                string strPropertyValueString = values.Count > 0 ? values[0] as string : "";
                m_properties.Add(strPropertyName, strPropertyValueString);
			}
		}

        /// constructs mailbox descriptor out of user search result object
		public CExchangeMailboxDesc(SearchResult searchResult)
		{
			m_strDn = GetValueFromSearchResult(searchResult, "distinguishedName");
			m_strLegacyExchangeDn = GetValueFromSearchResult(searchResult, "legacyExchangeDN");
			m_strEmailAddress = GetValueFromSearchResult(searchResult, "mail");
			foreach (string strPropertyName in searchResult.Properties.PropertyNames)
			{
                string strPropertyValueString = GetValueFromSearchResult(searchResult, strPropertyName);
				m_properties.Add(strPropertyName, strPropertyValueString);
			}
		}
		
        /// <summary>
        /// Returns null, not "", for a missing name, because TryGetValue overwrites the initial
        /// value with the default on failure.
        /// </summary>
        public string FindAttributeValue(string strName)
		{
			string str = "";
			m_properties.TryGetValue(strName, out str);
			return str;
		}
		#region API Members
		public string Dn
		{
			get
			{
				return m_strDn;
			}
		}

		public string LegacyExchangeDn
		{
			get
			{
				return m_strLegacyExchangeDn;
			}
		}

		public string EmailAddress
		{
			get
			{
				return m_strEmailAddress;
			}
		}
		#endregion // API Members
		
		
		/// <summary>
		/// Returns "" when the property has no values and null when the first value is not a
		/// string.
		/// </summary>
		string GetValueFromSearchResult(SearchResult searchResult, string strValueName)
		{
			ResultPropertyValueCollection valuesCollection = searchResult.Properties[strValueName];
			if (valuesCollection.Count > 0)
			{
				return valuesCollection[0] as string;
			}
			return "";
		}
		
		public override string ToString()
		{
			return String.Format("'{0}', Email:'{1}', dn:'{2}', legacyExchangeDn:'{3}'", GetType(), m_strEmailAddress, m_strDn, m_strLegacyExchangeDn);
		}
	}
	#endregion // public class CExchangeMailboxDesc
}
