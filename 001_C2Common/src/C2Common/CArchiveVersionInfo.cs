using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace C2Common
{
	/// <summary>
	/// use this class in your serializable data contracts as first parameter to assure checking of version of data when deserializing.
	/// Note: if object will change in future - then version will change and objects read with older versions should not be interpretted as
	/// correct let's say because all values from older declarations have default values.If some values need to be preserved then custom code 
	/// should be provided after deserialization where we can read CArchiveVersionInfo object 
	/// values and make some additional operations if values can be obtained from older object definitions.
	/// </summary>
	[Serializable]
	public class CArchiveVersionInfo
	{
		/// <summary>
		/// This is the value when the object is built with the default constructor.
		/// </summary>
		protected int m_iVersionNumber = 1;

		/// <summary>
		/// default constructor should always set default version
		/// </summary>
		public CArchiveVersionInfo()
		{ }

		/// <summary>
		/// overload if constructor can be used to set app-specific version. NOTE: this constructor will not be called when object is read from xml file.
		/// </summary>
		/// <param name="iVersion"></param>
		public CArchiveVersionInfo( int iVersion )
		{
			m_iVersionNumber = iVersion;
		}

		public int VersionNumber
		{
			get
			{
				return m_iVersionNumber;
			}
			set
			{
				m_iVersionNumber = value;
			}
		}
	}

}
