/*
 * Turns an object into a Base64 string of its BinaryFormatter bytes and back, so it can be kept
 * where only text fits. Unlike the file serializer, it writes no version header. Deserialize
 * returns null for a null or empty string, or when the bytes hold another type, and it throws on
 * malformed Base64 or data. DeserializeSafe maps all of these cases to a new T.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace C2Common
{
	/// <summary>
	/// Class, which can be serialized and deserialized from strings using arbitrary
	/// object serializer.
	/// </summary>
	/// <typeparam name="T">Template type of the object to serialize</typeparam>
	public class CSerializerString<T> where T : class, new()
	{
		/// <summary>
		/// Serializes object of the template class
		/// </summary>
		/// <param name="item">Object to serialize</param>
		/// <returns>Serialized object's data as string</returns>
		public static string Serialize(T item)
		{
			using (MemoryStream memStream = new MemoryStream())
			{
				IFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, null));

				formatter.Serialize(memStream, item);
				memStream.Flush();
				memStream.Close();

				// MemoryStream.ToArray still works after Close, so the bytes can be taken here.
				byte[] arrData = memStream.ToArray();
				return Convert.ToBase64String(arrData);
			}
		}

		/// <summary>
		/// Deserializes object of the template class
		/// </summary>
		/// <param name="strData">Serialized object data</param>
		/// <returns>Object of the template type</returns>
		public static T Deserialize(string strData)
		{
			if (string.IsNullOrEmpty(strData))
				return default(T);

			byte[] arrData = Convert.FromBase64String(strData);
			using (MemoryStream memStream = new MemoryStream(arrData))
			{
				memStream.Seek(0, SeekOrigin.Begin);

				BinaryFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, null));
				// Simple assembly style lets strings written by an older assembly version still
				// bind to the current types.
				formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
				return formatter.Deserialize(memStream) as T;
			}
		}

		/// <summary>
		/// Deserializes object of the template class.
		/// If unable to deserialize a new instance of the class will be returned instead.
		/// </summary>
		/// <param name="strData">Serialized object data</param>
		/// <returns>Object of the template type</returns>
		public static T DeserializeSafe(string strData)
		{
			T obj = null;

			try
			{
				obj = Deserialize(strData);
			}
			catch { }

			if (obj == null) obj = new T();

			return obj;
		}
	}
}
