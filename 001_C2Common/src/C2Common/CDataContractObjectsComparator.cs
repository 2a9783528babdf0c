using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Serialization;

namespace C2Common
{
	/// <summary>
	/// Класс предназначен для сравнения объектов с помощью аттрибутов DataContract.
	/// Сравнение объектов осуществляется путем сериализации объектов в строковый буфер
	/// и последующего встроенного сравнения строк.
	/// </summary>
	public static class CDataContractObjectsComparator<T>
	{
		/// <summary>
		/// Сравнение объектов осуществляетсмя путем посимвольного сравнения сериализованных
		/// объектов - два объекта равны если равны их параметры.
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool CompareObjects( T left, T right )
		{
			string strLeftSerialized = SerializeObject( left );
			string strRightSerialized = SerializeObject( right );
			// This is an ordinal-style, case-sensitive comparison of the XML. Member order and
			// namespaces are fixed by the contract, so equal data gives equal text.
			return 0 == string.Compare( strLeftSerialized, strRightSerialized, false );
		}

		private static string SerializeObject( T item )
		{
			StringBuilder xml = new StringBuilder();
			DataContractSerializer serializer = new DataContractSerializer( typeof( T ) );
			// The writer must be disposed before ToString so that all XML is flushed into the
			// builder.
			using( XmlWriter xmlWriter = XmlWriter.Create( xml ) )
			{
				serializer.WriteObject( xmlWriter, item );
			}
			return xml.ToString();
		}
	}
}
