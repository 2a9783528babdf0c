/*
 * Pairs the LDAP attribute name used in directory queries with a label shown to users, falling
 * back to the LDAP name when no label is given. The enum-based constructors take the LDAP name
 * from the enum member's name via ToString, so the member name itself becomes the LDAP name.
 */
using System.Runtime.Serialization;

namespace C2Common.AD
{
	/// <summary>
	/// Represents the property of an Active Directory object.
	/// </summary>
    [DataContract(Namespace = "http://www.calnelia.com")]
	public class ADPropertyName
	{
		private string m_strLdapName;
		private string m_strDisplayName;
        
		public ADPropertyName(EnumLdapPropertyNames ldapProperty)
		{
			m_strLdapName = ldapProperty.ToString();
			m_strDisplayName = m_strLdapName;
		}

		public ADPropertyName(EnumLdapPropertyNames ldapProperty, string strDisplayName)
		{
			m_strLdapName   = ldapProperty.ToString();
			m_strDisplayName = strDisplayName;
		}

        public ADPropertyName(string strLdapName, string strDisplayName)
        {
            m_strLdapName = strLdapName;
            m_strDisplayName = strDisplayName;
        }

        /// <summary>
        /// The display name for the property.
        /// </summary>
        [DataMember]
        public string DisplayName
        {
            // The getter returns the fallback, so serialization writes it, and after a round trip
            // the label field holds the LDAP name instead of staying empty.
            get
            {
                if(!string.IsNullOrEmpty(m_strDisplayName))
                {
                    return m_strDisplayName;
                }
                return m_strLdapName;
            }
            // Setting null or empty restores the fallback rather than clearing the label.
            set
            {
                m_strDisplayName = value;
            }
        }

        /// <summary>
        /// LDAP name of the property.
        /// </summary>
        [DataMember]
        public string LdapName
        {
            get
            {
                return m_strLdapName;
            }
            set
            {
                m_strLdapName = value;
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
	}
}
