using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;

namespace C2Common.AD
{
	public class CDirectoryEntry : IDisposable
	{
		private DirectoryEntry m_entry;

		/// <summary>
		/// Constructor with path initialization. Object creates entry inside constructor
		/// </summary>
		/// <param name="path"></param>
		public CDirectoryEntry( string path )
		{
			// The entry is owned here and released by Dispose.
			m_entry = new DirectoryEntry( path );
		}

		/// <summary>
		/// Constructor with entry object initialization.
		/// </summary>
		/// <param name="entry"></param>
		public CDirectoryEntry( DirectoryEntry entry )
		{
			// The passed entry is also disposed by Dispose, so the caller must not dispose it too.
			m_entry = entry;
		}


		public DirectoryEntry Entry
		{
			get
			{
				return m_entry;
			}
		}

		/// <summary>
		/// Method returns property value with type 'propertyName' or default value (null for reference types and 0 for value type).
		/// This method can handle only a few value types, if value is reference object AND not IADValue than use GetPropertyValueEx.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public T GetPropertyValueSimple<T>( EnumLdapPropertyNames propertyName )
		{
			// The enum member name is used verbatim as the LDAP attribute name, so the members'
			// spelling and case must match it.
			string strPropertyName = propertyName.ToString();

			if( !m_entry.Properties.Contains( strPropertyName ) )
				return default( T );

			PropertyValueCollection properties = m_entry.Properties[ strPropertyName ];
			if( properties == null || properties.Count < 1 )
				return default( T );

			// Only the first value is read. Convert.ChangeType throws for types that are not
			// IConvertible, and for a null value when T is a value type.
			return (T)Convert.ChangeType( properties[ 0 ], typeof( T ) );
		}

		/// <summary>
		/// This method should be used only if IADValue type is known.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="strPropertyName"></param>
		/// <returns>Value or null</returns>
		public T GetPropertyValueEx<T>( string strPropertyName ) where T:class, IADValue
		{
			if( !m_entry.Properties.Contains( strPropertyName ) )
				return null;

			PropertyValueCollection properties = m_entry.Properties[ strPropertyName ];
			if( properties == null || properties.Count < 1 )
				return null;

			return ADValueFactory.Proceed<T>( properties );
		}

		/// <summary>
		/// Overloaded version of function to ues taking 'propertyName' EnumLdapPropertyNames type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public T GetPropertyValueEx<T>( EnumLdapPropertyNames propertyName ) where T : class, IADValue
		{
			string strPropertyName = propertyName.ToString();

			return GetPropertyValueEx<T>( strPropertyName );
		}

		/// <summary>
		/// if type is not known - then try to retrieve value as IADValue
		/// </summary>
		/// <param name="strPropertyName"></param>
		/// <returns></returns>
		public IADValue GetPropertyValueEx( string strPropertyName )
		{
			return GetPropertyValueEx<IADValue>( strPropertyName );
		}

		/// <summary>
		/// if type is not known - then try to retrieve value as IADValue
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public IADValue GetPropertyValueEx(EnumLdapPropertyNames propertyName)
		{
			return GetPropertyValueEx<IADValue>(propertyName);
		}

		public IEnumerable< T > GetPropertyValues<T>(EnumLdapPropertyNames propertyName) where T : class
		{
			List<T> result = new List<T>();

			string strPropertyName = propertyName.ToString();

			if (!m_entry.Properties.Contains(strPropertyName))
				return result;

			PropertyValueCollection properties = m_entry.Properties[strPropertyName];
			if (properties == null || properties.Count < 1)
				return result;

			for (int i=0;i<properties.Count;i++ )
			{
				// Types that are not convertible throw here, and the remaining values are lost.
				T val = (T)Convert.ChangeType(properties[i], typeof(T));

				if( val != null )
					result.Add(val);
			}
			return result;
		}


		#region IDisposable Members

		public void Dispose()
		{
			if( m_entry != null )
			{
				m_entry.Dispose();
				// Nulled so that a second Dispose is a no-op; Entry returns null afterwards.
				m_entry = null;
			}
		}

		#endregion
	}
}
