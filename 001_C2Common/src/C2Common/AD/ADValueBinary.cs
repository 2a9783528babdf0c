using System;
using System.Security.Principal;
using System.Runtime.Serialization;

namespace C2Common.AD
{
	/// <summary>
	/// Arbitrary binary values of an Active Directory object's property
	/// </summary>
	[Serializable]
    [DataContract(Namespace = "http://www.calnelia.com")]
	public class ADValueBinary : IADValue
	{
        private byte[] m_data;
		
        public ADValueBinary()
		{
		}

        public ADValueBinary( byte[] data )
		{
            m_data = data;
		}

        /// <summary>
        /// The raw value of the property.
        /// </summary>
        [DataMember]
        public byte[] Data
        {
            get
            {
                return m_data;
            }
            set
            {
                m_data = value;
            }
        }

        /// <summary>
        /// Checks if the value holds informations.
        /// </summary>
        public bool Empty
        {
            get
            {
                // Both null and a zero-length array count as empty.
                return m_data == null || m_data.Length < 1;
            }
        }

        /// <summary>
        /// Converts the value to SecurityIdentifier object.
        /// </summary>
        /// <returns>The SecurityIdentifier object contaning all the data.</returns>
        public SecurityIdentifier ToSid()
        {
            // Reads the binary form starting at offset 0. Data must hold a well-formed SID,
            // otherwise the SecurityIdentifier constructor throws.
            return new SecurityIdentifier(m_data, 0);
        }
	}
}
