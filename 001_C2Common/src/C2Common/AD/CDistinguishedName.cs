using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace C2Common.AD
{
	/// Active Directory object Distinguished Name consists of comma separated Relative Distinguished Names:
	///	CN - Common Name
	///	OU - Organizational Unit
	///	DC - Domain Component
	/// The first part is the object Common Name, then organizational units follow and finally domain components,
	/// which together make the directory tree root.
	[Serializable]
	[DataContract( Namespace = "http://www.calnelia.com", Name = "DistinguishedName" )]
	public class CDistinguishedName
	{
		/// <summary>
		/// Distinguished name and full ldap name (simply replace / with \/)
		/// </summary>
		private List< CDistingushedNameParser.CValueDesc > m_parsedValue;

		/// <summary>
		/// Distinguished name and full ldap name (simply replace / with \/)
		/// </summary>
		private string m_strValue = "";

		public CDistinguishedName()
		{
		}

		public CDistinguishedName( string strValue )
		{
			m_strValue = strValue;
			{
				int iIndexOf = m_strValue.IndexOf( "//" );
				if( iIndexOf >= 0 )
				{
					m_strValue = m_strValue.Substring( iIndexOf + 2 );
					iIndexOf = m_strValue.IndexOf( '/' );
					if( iIndexOf >= 0 )
					{
						m_strValue = m_strValue.Substring( iIndexOf + 1 );
					}
				}
			}

			// The raw argument is parsed because the parser strips the same prefix itself.
			m_parsedValue = CDistingushedNameParser.Proceed( strValue );
		}

		/// <summary>
		/// The parsed list is not a data member, so after deserialization it is rebuilt from Value.
		/// </summary>
		[OnDeserialized]
		void AfterDeserialize( StreamingContext context )
		{
			if( m_parsedValue == null && !string.IsNullOrEmpty( m_strValue ) )
				m_parsedValue = CDistingushedNameParser.Proceed( m_strValue );
		}

		[DataMember]
		public string Value
		{
			get
			{
				return m_strValue;
			}
			// Setting Value parses it again, so Contains, Equals and ToCanonicalName use the new
			// name.
			set
			{
				m_strValue = value;
				m_parsedValue = value == null ? null : CDistingushedNameParser.Proceed( value );
			}
		}

		internal List< CDistingushedNameParser.CValueDesc > ValueParsed
		{
			get
			{
				return m_parsedValue;
			}
		}

		public override string ToString()
		{
			return m_strValue;
		}

		/// <summary>
		/// This walks the parts in order and reverses them. For example, CN=u,OU=x,DC=a,DC=com
		/// gives "a.com/x/u". Consecutive DC parts join with dots. A non-DC part that ends a DC run
		/// is dropped, and only the run is added.
		/// </summary>
		public string ToCanonicalName()
		{
			List< string > arrResult = new List< string >();

			string strDomainName = "";
			// It throws if the object was default-constructed and never parsed.
			foreach( CDistingushedNameParser.CValueDesc pValue in m_parsedValue )
			{
				if( string.Compare( pValue.Prefix, "dc", true ) == 0 )
				{
					if( !string.IsNullOrEmpty( strDomainName ) )
						strDomainName += ".";
					strDomainName += pValue.Value;
				}
				else if( !string.IsNullOrEmpty( strDomainName ) )
				{
					arrResult.Add( strDomainName );
					strDomainName = "";
				}
				else
				{
					arrResult.Add( pValue.Value );
				}
			}
			if( !string.IsNullOrEmpty( strDomainName ) )
				arrResult.Add( strDomainName );

			StringBuilder result = new StringBuilder( );
			for( int i = arrResult.Count - 1; i >= 0; i-- )
			{
				if( result.Length > 0 )
					result.Append( '/' );
				string strValue = arrResult[ i ];
				// A slash inside a value is escaped so it is not read as a path separator.
				strValue = strValue.Replace( "/", "\\/" );
				result.Append( strValue );
			}

			return result.ToString();
		}
		/// <summary>
		/// compare parsed names
		/// </summary>
		/// <param name="otherName"></param>
		/// <returns></returns>
		public bool Contains( CDistinguishedName otherName )
		{
			if( m_parsedValue == null )
				return false;

			List< CDistingushedNameParser.CValueDesc > otherParsed = otherName.ValueParsed;
			if( otherParsed == null )
				return false;

			// Works on a copy so that GetRange cannot change the cached parse.
			List< CDistingushedNameParser.CValueDesc > mine = CObjectCloner< List< CDistingushedNameParser.CValueDesc > >.Proceed( m_parsedValue );

			int nFullCount = mine.Count;
			int nShorterCount = otherParsed.Count;

			if( nShorterCount > nFullCount || ( nShorterCount == 0 && nFullCount == 0 ) )
				return false;

			if( nFullCount != nShorterCount )
				mine = mine.GetRange( nFullCount - nShorterCount, nShorterCount );

			for( int i = 0; i < mine.Count; i++ )
			{
				if( !mine[ i ].Compare( otherParsed[ i ] ) )
					return false;
			}
			return true;

		}

		public bool Equals( CDistinguishedName otherName )
		{
			if( m_parsedValue == null )
				return false;

			List< CDistingushedNameParser.CValueDesc > otherParsed = otherName.ValueParsed;
			if( otherParsed == null )
				return false;

			int iMyCount = m_parsedValue.Count;
			int iOtherCount = otherParsed.Count;

			if( iOtherCount != iMyCount )
				return false;

			for( int i = 0; i < m_parsedValue.Count; i++ )
			{
				if( !m_parsedValue[ i ].Compare( otherParsed[ i ] ) )
					return false;
			}
			return true;
		}
	}

}
