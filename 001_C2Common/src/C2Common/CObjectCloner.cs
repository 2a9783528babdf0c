/*
 * Deep-copies an object by serializing it and reading it back, either with BinaryFormatter or with
 * DataContractSerializer through XML text. A null input gives null. The binary path needs every
 * type in the object graph to be serializable. The WCF path follows data contract rules, so
 * members outside the contract come back at their default values.
 */
using System.IO;
using System.Xml;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace C2Common
{
    public class CObjectCloner<T>
        where T : class
    {

        public static T Proceed(T prototype)
        {
            if (null == prototype)
                return (null);

            T Result = null;

            // Clone context carrying CSerializationContextNotEncrypted, which serialization
            // callbacks in the graph can read.
            IFormatter      formatter = new BinaryFormatter(null,  new StreamingContext(
                                                                           StreamingContextStates.Clone, 
                                                                           new CSerializationContextNotEncrypted()));
            Stream          stream    = new MemoryStream();

            using (stream)
            {
                formatter.Serialize(stream, prototype);
                // Rewinds to the start so Deserialize reads what was just written.
                stream.Seek(0, SeekOrigin.Begin);

                Result = (T)formatter.Deserialize(stream);
            }
            
            return (Result);
        }


        public static T ProceedWcf(T prototype)
        {
            if (null == prototype)
                return (null);

            T Result = null;
            var tWriter = new StringBuilder();
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));


            // Disposing the XmlWriter flushes it, so tWriter holds the complete XML only after
            // this block.
            using (var writer = XmlWriter.Create(tWriter))
            {
                serializer.WriteObject(writer, prototype);
            }


            var text     = tWriter.ToString();
            var stReader = new StringReader(text);


            using (var reader = XmlReader.Create(stReader))
            {
                // The as cast yields null if the object read back is not a T.
                Result = serializer.ReadObject(reader) as T;
            }

            
            return (Result);
        }
    }
}
