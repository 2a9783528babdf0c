/*
 * Stores one object of type T in a file with BinaryFormatter, writing a CArchiveVersionInfo header
 * before the object. Loading reads that header first, then passes the formatter, stream and header
 * to a deserializer callback, so a caller can read older layouts by version. The default callback
 * simply reads the next object as T. A missing or empty file gives a new T. The Safe variants also
 * turn any exception or null result into a new T.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace C2Common
{
	public class CSerializerBinaryFile<T> where T : class, new()
	{	
		public static void Serialize( T data, string strFilePath )
		{
			using ( FileStream stream = new FileStream( strFilePath, FileMode.Create, FileAccess.ReadWrite ) )
			{
				// Every file starts with this version 1 header, so any reader must consume it
				// before the object, as Deserialize does.
				CArchiveVersionInfo version = new CArchiveVersionInfo( 1 );
				IFormatter formatter = new BinaryFormatter( null, new StreamingContext( StreamingContextStates.File, null ) );
				formatter.Serialize( stream, version );
				formatter.Serialize( stream, data );
				stream.Flush();
				stream.Close();
			}
		}
		
		public static T Deserialize( string strFilePath )
		{
			return Deserialize( strFilePath, DeserializeObjectAction );
		}
		
		public static T Deserialize( string strFilePath, Function<BinaryFormatter, FileStream, CArchiveVersionInfo, T> functionObjectDeserializer )
		{
			if ( File.Exists( strFilePath ) )
			{
				using ( FileStream stream = new FileStream( strFilePath, FileMode.Open, FileAccess.Read ) )
				{
					if ( stream.Length > 0 )
					{
						BinaryFormatter formatter = new BinaryFormatter( null, new StreamingContext( StreamingContextStates.File, null ) );
						// The Simple style matches stored types by assembly name without the exact
						// version, so files stay readable after the assembly's version changes.
						formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
						CArchiveVersionInfo version = formatter.Deserialize( stream ) as CArchiveVersionInfo;
						
						// If the first object is not a CArchiveVersionInfo, version is null and
						// still reaches the callback.
						return functionObjectDeserializer( formatter, stream, version );
					}
					
					stream.Close();
				}
			}
			
			return new T();
		}
		
		protected static T DeserializeObjectAction( BinaryFormatter formatter, FileStream file, CArchiveVersionInfo version )
		{
			// Gives null when the stored object is not a T; DeserializeSafe replaces that null
			// with a new T.
			return formatter.Deserialize( file ) as T;
		}
		
		public static T DeserializeSafe( string strFilePath, Function<BinaryFormatter, FileStream, CArchiveVersionInfo, T> functionObjectDeserializer  )
		{
			T obj = null;

			try
			{
				obj = Deserialize( strFilePath, functionObjectDeserializer );
			}
			catch
			{ }

			if ( obj == null ) obj = new T();

			return obj;			
		}

		public static T DeserializeSafe( string strFilePath )
		{
			return DeserializeSafe( strFilePath, DeserializeObjectAction );
		}
	}
}
