/*
 * Computes MD5 digests over data written into an in-memory buffer and compares those digests. The
 * calculator accepts objects through binary serialization and primitives or strings as text. Both
 * kinds go into the same MemoryStream in call order, so the same sequence of writes gives the same
 * digest. Reading Value hashes everything written so far and wraps the digest in a serializable
 * CObjectBinaryHash stamped with its creation time.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;


namespace C2Common
{
    [Serializable]
    public class CObjectBinaryHash
    {
        private byte[] m_data;
        /// <summary>
        /// Local time at construction. It is a field, so it survives serialization.
        /// </summary>
        private DateTime m_timeCreation = DateTime.Now;

        public DateTime CreationTime
        {
            get { return m_timeCreation; }
        }

        public CObjectBinaryHash(byte[] data)
        {
            m_data = data;
        }

        /// <summary>
        /// True for the same instance, the same array, or arrays that are equal byte for byte. A
        /// null other, or exactly one null array, gives false. Creation time is ignored.
        /// </summary>
        public bool Compare(CObjectBinaryHash other)
        {
            if (ReferenceEquals(other, this))
                return true;

            if (null == other)
                return false;

            byte[] aOther = other.Value;

            if (aOther == m_data)
                return true;

            if ((null == aOther) || (null == m_data))
                return false;


            if (aOther.Length != m_data.Length)
                return false;

            return m_data.SequenceEqual(aOther);
        }

        public byte[] Value
        {
            get { return m_data; }
        }

    }


    public class CObjectBinaryHashCalculator : IDisposable
    {
        private StreamWriter m_writer;
        private MemoryStream m_stream = new MemoryStream();


        public CObjectBinaryHashCalculator()
        {
            // default encoding is UTF8
            m_writer = new StreamWriter(m_stream);

            // Text from Write goes straight into m_stream. This keeps text and serialized objects
            // in write order and makes all the text visible to Value.
            m_writer.AutoFlush = true;
        }

        public void WriteObject<T>(T o)
            where T : class, new()
        {
            // Uses the Clone context carrying CSerializationContextNotEncrypted, the same one
            // CObjectCloner uses.
            IFormatter bf = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone,
                                                                           new CSerializationContextNotEncrypted()));

            bf.Serialize(m_stream, o);
        }


        public void Write<T> (T data)
        {
            // A null data throws NullReferenceException here. The check runs on the runtime type:
            // int or string passes, while decimal or DateTime is rejected as not primitive.
            var type = data.GetType();

            if (!type.IsPrimitive && (!type.Equals(typeof(string))))
                throw new ArgumentException("Parameter data must be a primitve type.");

            // T has no constraint, so this binds to Write(object), which writes the value's text.
            // For example, 42 is written as the UTF-8 characters "42".
            m_writer.Write(data);
        }


        public CObjectBinaryHash Value 
        {
            get 
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                
                // Rewinds so the whole buffer is hashed. ComputeHash reads to the end, so later
                // writes still append.
                m_stream.Seek(0, SeekOrigin.Begin);
                
                byte[] aHash = md5.ComputeHash(m_stream);
                md5.Dispose();
                
                return new CObjectBinaryHash(aHash);    
            }
        }



        public void Dispose()
        {
            if (null != m_writer)
            {
                m_writer.Flush();
                m_writer.Dispose();
                m_writer = null;
            }

            if (null != m_stream)
            {
                m_stream.Close();
                m_stream.Dispose();
                m_stream = null;
            }
        }
    }
}
