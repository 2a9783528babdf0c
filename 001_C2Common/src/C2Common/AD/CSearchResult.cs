/*
 * Wraps one directory search hit and reads its attributes, converting raw LDAP values to the
 * requested type. The enum member's name is used as the attribute name, so it must match an
 * attribute loaded by the search. The typed readers return default or an empty list instead of
 * throwing when an attribute is missing. The object overloads forward with T set to object.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace C2Common.AD
{
    public class CSearchResult
    {
        private SearchResult m_result;


        public CSearchResult(SearchResult result)
        {
            m_result = result;
        }


        /// <summary>
        /// Each read binds a new DirectoryEntry through GetDirectoryEntry, so two reads produce two
        /// separate wrappers.
        /// </summary>
        public CDirectoryEntry DirectoryEntry
        {
            get { return new CDirectoryEntry(m_result.GetDirectoryEntry()); }
        }


        /// <summary>
        /// Returns default(T) when the attribute is absent or has no values. With several values
        /// only the first is converted. A value that already is a T is returned as it is; else
        /// Convert.ChangeType throws if the value cannot be converted.
        /// </summary>
        public T GetPropertyValue<T>(EnumLdapPropertyNames propertyName)
        {
            string strProperty = propertyName.ToString();

            if (!m_result.Properties.Contains(strProperty))
                return default(T);

            var collection = m_result.Properties[strProperty];

            if ((null == collection) || (collection.Count < 1))
                return default(T);

            return collection[0] is T ? (T)collection[0] : (T)Convert.ChangeType(collection[0], typeof(T));
        }


        /// <summary>
        /// Returns an empty list, never null, when the attribute is missing or has no values. The
        /// values keep their stored order.
        /// </summary>
        public IEnumerable<T> GetPropertyValues<T>(EnumLdapPropertyNames propertyName)
            where T : class
        {
            List<T> listResults = new List<T>();

            string strProperty = propertyName.ToString();

            if (!m_result.Properties.Contains(strProperty))
                return listResults;

            var collection = m_result.Properties[strProperty];

            if ((null == collection) || (collection.Count < 1))
                return listResults;

            for (int i = 0; i < collection.Count; ++i)
			{
			    // A value that is already a T is cast. Any other value goes through
			    // Convert.ChangeType, which throws for values that are not IConvertible, such as a
			    // byte[] requested as string.
			    T elem = collection[i] is T ? (T)collection[i] : (T)Convert.ChangeType(collection[i], typeof(T));

                // Skips null values, so the count can be lower than the attribute's value count.
                if (null != elem)
                    listResults.Add(elem);
			}

            return listResults;
        }

        public object GetPropertyValue(EnumLdapPropertyNames propertyName)
        {
            return GetPropertyValue<object>(propertyName);
        }


        /// <summary>
        /// Every value is already an object, so no conversion happens and the values come back as
        /// stored.
        /// </summary>
        public IEnumerable<object> GetPropertyValues(EnumLdapPropertyNames propertyName)
        {
            return GetPropertyValues<object>(propertyName);
        }

    }
}
