/*
 * Encrypts and decrypts byte arrays, or UTF-8 strings carried as Base64 text, with AES using a
 * 256-bit key and a 128-bit initialization vector. Each constructor turns its inputs into bytes
 * and passes them to Create, which builds one encryptor and one decryptor reused by every later
 * call until Dispose releases them. The one-argument constructor takes its key from
 * CInternalConfig.Config1().
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace C2Common.Crypt
{
    public class C2AesCodec : IDisposable
    {
        private ICryptoTransform m_encryptor = null;
        private ICryptoTransform m_decryptor = null;

        UTF8Encoding m_encoder = new UTF8Encoding();
        
        public C2AesCodec(string strInitData)
        {
            Create(m_encoder.GetBytes(CInternalConfig.Config1()), m_encoder.GetBytes(strInitData));
        }

        public C2AesCodec(string strKey, string strInitData)
        {
            Create(m_encoder.GetBytes(strKey), m_encoder.GetBytes(strInitData));
        }

        public C2AesCodec(byte[] key, byte[] initData)
        {
            Create(key, initData);
        }

        private void Create(byte[] key, byte[] initData)
        {
            // Lengths are counted in bytes; a string key goes through UTF-8, so 32 ASCII
            // characters pass while accented letters add extra bytes.
            if (key.Length != 32)
            {
                throw new Exception(string.Format("Invalid key data length. 32 bytes expected, {0} bytes passed.", key.Length));
            }

            if (initData.Length != 16)
            {
                throw new Exception(string.Format("Invalid initialization data length. 16 bytes expected, {0} bytes passed.", initData.Length));
            }
                        
            // RijndaelManaged keeps its default 128-bit block, CBC mode and PKCS7 padding, which
            // makes it equivalent to AES here.
            RijndaelManaged rm = new RijndaelManaged();
            m_encryptor = rm.CreateEncryptor(key, initData);
            m_decryptor = rm.CreateDecryptor(key, initData);
        }

        public string Encrypt(string unencrypted)
        {
            return Convert.ToBase64String(Encrypt(m_encoder.GetBytes(unencrypted)));
        }

        public string Decrypt(string encrypted)
        {
            return m_encoder.GetString(Decrypt(Convert.FromBase64String(encrypted)));
        }

        public byte[] Encrypt(byte[] buffer)
        {
            return Transform(buffer, m_encryptor);
        }

        public byte[] Decrypt(byte[] buffer)
        {
            return Transform(buffer, m_decryptor);
        }

        protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The CryptoStream must be disposed before ToArray, because disposing writes the
                // final padded block; reading the stream earlier would miss it.
                using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                {
                    cs.Write(buffer, 0, buffer.Length);
                }
                return stream.ToArray();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_encryptor != null)
            {
                m_encryptor.Dispose();
                m_encryptor = null;
            }
            if (m_decryptor != null)
            {
                m_decryptor.Dispose();
                m_decryptor = null;
            }
        }

        #endregion
    }
}
