using System;
using System.Collections.Generic;

namespace C2Common.AD
{
	internal class CDistingushedNameParser
	{
		private const char m_cSeparator = ',';

		/// <summary>
		/// Splits on unescaped commas into prefix=value pairs. A part without '=' keeps its whole
		/// text as the value with an empty prefix. Empty parts are skipped.
		/// </summary>
		public static List< CValueDesc > Proceed( string strDistinguishedName )
		{
			List< CValueDesc > arrResult = new List< CValueDesc >();

			//comma is separator when it is not escaped by the backslash

			//a leading server part (//server/...) is removed so that only the distinguished name remains
			int iIndexOf = strDistinguishedName.IndexOf( "//" );
			if( iIndexOf >= 0 )
			{
				strDistinguishedName = strDistinguishedName.Substring( iIndexOf + 2 );
				iIndexOf = strDistinguishedName.IndexOf( '/' );
				if( iIndexOf >= 0 )
				{
					strDistinguishedName = strDistinguishedName.Substring( iIndexOf + 1 );
				}
			}

			List< string > arrParts = new List< string >();
			string strPart = "";
			// True right after a backslash that is not itself escaped.
			bool bEscaped = false;
			for( int i = 0; i < strDistinguishedName.Length; i++ )
			{
				if( strDistinguishedName[ i ] == m_cSeparator )
				{
					// The backslash stays in the part, so "a\,b" keeps its escape in the value. A
					// comma after an escaped backslash ("\\,") separates.
					if( bEscaped )
					{
						//comma is here special - it should be added
					}
					else
					{
						strPart = strPart.Trim();
						arrParts.Add( strPart );
						strPart = "";
						continue;
					}
				}
				bEscaped = !bEscaped && strDistinguishedName[ i ] == '\\';
				strPart += strDistinguishedName[ i ];
			}
			// The last part is not trimmed here; the key and value trimming below covers it.
			if( !string.IsNullOrEmpty( strPart ) )
				arrParts.Add( strPart );

			foreach( string strValue in arrParts )
			{
				if( string.IsNullOrEmpty( strValue ) )
					continue;

				iIndexOf = strValue.IndexOf( '=' );
				// The test is > 0, not >= 0, so a part starting with '=' is kept whole as a value.
				if( iIndexOf > 0 )
				{
					CValueDesc value = new CValueDesc( strValue.Substring( 0, iIndexOf ).Trim(), strValue.Substring( iIndexOf + 1 ).Trim() );
					arrResult.Add( value );
				}
				else
				{
					arrResult.Add( new CValueDesc( strValue ) );
				}
			}

			return arrResult;
		}



		[Serializable]
		internal class CValueDesc
		{
			private string m_strValuePrefix = "";
			private string m_strValue = "";

			public CValueDesc( string strValue )
			{
				m_strValue = strValue;
			}
			public CValueDesc( string strValuePrefix, string strValue )
			{
				m_strValuePrefix = strValuePrefix;
				m_strValue = strValue;
			}

			public string Prefix
			{
				get
				{
					return m_strValuePrefix;
				}
			}

			public string Value
			{
				get
				{
					return m_strValue;
				}
			}

			public override string ToString()
			{
				return string.Format( "{0}={1}", m_strValuePrefix, m_strValue );
			}

			public bool Compare( CValueDesc other )
			{
				// Both prefix and value are compared ignoring case.
				return ( string.Compare( m_strValuePrefix, other.Prefix, true ) == 0 && 0 == string.Compare( m_strValue, other.Value, true ) );
			}
		}
	}

}
