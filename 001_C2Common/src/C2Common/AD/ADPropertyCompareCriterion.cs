/*
 * Describes one Active Directory property test as a serializable data contract: the property name,
 * the expected value and the kind of comparison. The KnownType attributes let the IADValue held in
 * PropertyValue travel as ADValueInteger, ADValueBinary or ADValueString. ToString builds a
 * readable phrase from the three parts, which ADPropertyCompareCriteria then joins with AND or OR.
 */
using System;
using System.Runtime.Serialization;

namespace C2Common.AD
{
	/// <summary>
	/// Represents an individual comparison.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = "http://www.calnelia.com")]
    [KnownType(typeof(ADValueInteger))]
    [KnownType(typeof(ADValueBinary))]
    [KnownType(typeof(ADValueString))]
    public class ADPropertyCompareCriterion
	{
		private ADPropertyName m_propertyName;
		private IADValue m_valueToCompare;
		private EnumComparsionType m_typeComparsion;

        public ADPropertyCompareCriterion()
        {
        }

		public ADPropertyCompareCriterion(ADPropertyName propertyName, IADValue valueToCompare, EnumComparsionType typeComparsion)
        {
			m_propertyName = propertyName;
            m_valueToCompare = valueToCompare;
            m_typeComparsion = typeComparsion;
        }

		/// <summary>
		/// The name of an Active Directory property to be compared.
		/// </summary>
        [DataMember]
		public ADPropertyName PropertyName
		{
			get
			{
				return m_propertyName;
			}
			set
			{
                m_propertyName = value;
			}
		}

		/// <summary>
		/// The expected value of the property to be compared.
		/// </summary>
        [DataMember]
        public IADValue PropertyValue
        {
            get
            {
                return m_valueToCompare;
            }
            set
            {
                m_valueToCompare = value;
            }
        }

        /// <summary>
        /// Type of comparsion to be executed.
        /// </summary>
        [DataMember]
        public EnumComparsionType ComparsionType
        {
            get
            {
                return m_typeComparsion;
            }
            set
            {
                m_typeComparsion = value;
            }
        }

		/// <summary>
		/// Builds name, verb and value joined by single spaces, and PropertyName must be set before
		/// this is called. For example, name cn, typeEquals and an ADValueString holding Smith give
		/// [cn] equals 'Smith'.
		/// </summary>
		public override string ToString()
		{
			string strName = m_propertyName.DisplayName;
			if(strName.Length > 0)
			{
				strName = "[" + strName + "]";
			}

			string strExpectation = "";

			switch(m_typeComparsion)
			{
				case EnumComparsionType.typeEquals :
					strExpectation = "equals";
					break;

				case EnumComparsionType.typeContains :
					strExpectation = "contains";
					break;

				// Any other comparison type leaves the verb empty, and Concatenate then drops it,
				// giving [cn] 'Smith'.
				default:
					break;
			}

			// A null value prints the word empty without quotes, so the result reads [cn] equals
			// empty.
			string strValue =  "empty";
			if(m_valueToCompare != null)
			{
				strValue = "'" + m_valueToCompare.ToString() + "'";
			}

			string separator = " ";

			string total = Concatenate("", strName, separator);
			total = Concatenate(total, strExpectation, separator);
			total = Concatenate(total, strValue, separator);

			return total;
		}

		/// <summary>
		/// Adds the separator only when both parts are non-empty, so a missing piece never leaves a
		/// doubled or leading space.
		/// </summary>
		private string Concatenate(string strExistingText, string strAppendedText, string strSeparator)
		{
			if(strAppendedText.Length < 1)
			{
				return strExistingText;
			}

			if(strExistingText.Length > 0)
			{
				strExistingText += strSeparator;
			}
			strExistingText += strAppendedText;

			return strExistingText;
		}
	}
}
