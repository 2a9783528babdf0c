/*
 * Serializes objects through ISerializable while encrypting chosen string fields. C2EncryptedBase
 * walks the runtime type's instance fields by reflection in both directions. GetObjectData writes
 * each field under its name or a C2EncryptedAttribute custom name, and the (info, context)
 * constructor reads the fields back and decrypts them. In encrypted mode, a per-object
 * initialization vector and a boolean flag per field are stored beside the values. When the
 * streaming context is an ISerializationContext that reports no encryption, neither is written and
 * values stay plain. C2EncryptedString applies this to a single text field and adds equality and
 * ordering.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

#region CommonEncrypt
namespace C2Common.Crypt
{
    /// <summary>
    /// Marks a field for C2EncryptedBase. CustomName replaces the field name as the entry name,
    /// CustomNotEncryptedName gives a second entry name used for plain-text values, and Encrypted
    /// is true unless a constructor taking a bool sets it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class C2EncryptedAttribute : Attribute
	{
        private string m_strCustomName;
        private string m_strCustomNotEncryptedName;
        private bool m_bEncrypted;

        public C2EncryptedAttribute()
        {
            m_strCustomName = null;
            m_strCustomNotEncryptedName = null;
            m_bEncrypted = true;
        }

        public C2EncryptedAttribute(string strCustomName)
        {
            m_strCustomName = strCustomName;
            m_strCustomNotEncryptedName = null;
            m_bEncrypted = true;
        }

        public C2EncryptedAttribute(string strCustomName, string strCustomNotEncryptedName)
        {
            m_strCustomName = strCustomName;
            m_strCustomNotEncryptedName = strCustomNotEncryptedName;
            m_bEncrypted = true;
        }
        public C2EncryptedAttribute(string strCustomName, string strCustomNotEncryptedName, bool bEncrypted)
        {
            m_strCustomName = strCustomName;
            m_strCustomNotEncryptedName = strCustomNotEncryptedName;
            m_bEncrypted = bEncrypted;
        }

        public C2EncryptedAttribute(string strCustomName, bool bEncrypted)
        {
            m_strCustomName = strCustomName;
            m_strCustomNotEncryptedName = null;
            m_bEncrypted = bEncrypted;
        }

        public string CustomName
        {
            get { return m_strCustomName; }
        }
        public string CustomNotEncryptedName
        {
            get { return m_strCustomNotEncryptedName; }
        }
        public bool Encrypted
        {
            get { return m_bEncrypted; }
        }
	}

    #region base class for any serializable class which wants to have encrypted fields
    /// <summary>
    /// Derived classes need their own (SerializationInfo, StreamingContext) constructor that chains
    /// to one here, as C2EncryptedString does. The runtime calls that constructor on the
    /// most-derived type when it deserializes.
    /// </summary>
    public class C2EncryptedBase : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Prefix of the per-field boolean entry; for example, field m_text is flagged under
        /// IsEncryptedm_text.
        /// </summary>
        private const string m_strEncIndicatorPrefix = "IsEncrypted";
        /// <summary>
        /// Entry name for the initialization vector. The three-argument constructor changes it for
        /// reading only, while GetObjectData writes under whatever value this field holds.
        /// </summary>
        private string m_strInitDataFieldName = "InitData";

        public C2EncryptedBase()
        {
        }

        public C2EncryptedBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            DeserializeAndDecrypt(info, context);
        }

        public C2EncryptedBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, string initDataFieldName)
        {
            m_strInitDataFieldName = initDataFieldName;
            DeserializeAndDecrypt(info, context);
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            EncryptAndSerialize(info, context);
        }


        /// Deserializes data from storage, and does decryption of values where indicated
        private void DeserializeAndDecrypt(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Type type = GetType();
            // Private fields declared in base classes are not returned by GetFields on the runtime
            // type, so they are neither read here nor written by EncryptAndSerialize.
            System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            string strEncInitVector = null;
            // Becomes false once the vector cannot be read. From then on, indicators are not read
            // and no later field is decrypted.
            bool bEncVectorInitialized = true;
            foreach (System.Reflection.FieldInfo field in fields)
            {
                bool bSerialized;
                string strSerializedName;
                string strNonEncryptedSerializedName;
                bool bEncrypt;

                GetSerializationAndEncriptionParams(field, out bSerialized, out strSerializedName, out strNonEncryptedSerializedName, out bEncrypt);

                if (bSerialized == false)
                {
                    continue;
                }

                // get value, default to null
                object oValue = null;
                bool bValueFound = false;

                // first try for a non-encrypted name field if set
                if (!String.IsNullOrEmpty(strNonEncryptedSerializedName))
                {
                    try
                    {
                        oValue = info.GetValue(strNonEncryptedSerializedName, field.FieldType);
                        bValueFound = true;
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                        bValueFound = false;
                    }
                }


                // next try by reading encrypted field name
                bool bEncryptedByDefault = true;
                if (!bValueFound)
                {

                    if (bEncVectorInitialized)
                    {
                        // In plain mode no indicator was written, so the default of true stands.
                        // It has no effect there, because plain mode also skips the decrypt branch
                        // below.
                        if (context.Context is ISerializationContext && !(context.Context as ISerializationContext).IsEncrypted())
                        {
                            // Context does not require encryption, so do not read encryption indicator. Serialization must have added it in plain text!
                        }
                        else
                        {
                            try
                            {
                                bEncryptedByDefault = info.GetBoolean(m_strEncIndicatorPrefix + strSerializedName);
                            }
                            catch (System.Runtime.Serialization.SerializationException)
                            {
                                // A missing indicator counts as encrypted.
                                bEncryptedByDefault = true;
                            }
                        }
                    }

                    try
                    {
                        oValue = info.GetValue(strSerializedName, field.FieldType);

                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                        // With no entry under the serialized name, the field is not set and keeps
                        // the value it had before this constructor ran, such as its initializer.
                        continue;
                    }
                }

                // now decrypt value if encrypted
                // only strings are currently supported.
                if (!bValueFound)
                {
                    if (oValue != null && field.FieldType == typeof(string))
                    {
                        if (context.Context is ISerializationContext && !(context.Context as ISerializationContext).IsEncrypted())
                        {
                            // Context does not require encryption, so just ignore it. it will be already decrypted by encrypting-store-format
                        }
                        else
                        {
                            if (bEncryptedByDefault)
                            {
                                // The vector is read on the first field that needs decrypting and
                                // reused for the later ones.
                                if (String.IsNullOrEmpty(strEncInitVector))
                                {
                                    if (bEncVectorInitialized)
                                    {
                                        try
                                        {
                                            strEncInitVector = info.GetString(m_strInitDataFieldName);
                                        }
                                        catch (Exception)
                                        {
                                            bEncVectorInitialized = false;
                                            strEncInitVector = null;
                                        }
                                    }
                                }

                                if (bEncVectorInitialized)
                                {
                                    try
                                    {
                                        // A value that fails to decrypt is kept as read, so a
                                        // string that was never encrypted still loads.
                                        oValue = Decrypt(oValue, strEncInitVector);
                                    }
                                    catch (Exception)
                                    {
                                        // pass-through, it is not encrypted then
                                    }
                                }
                            }
                        }
                    }
                }
                // set value
                field.SetValue(this, oValue);
            }
        }



        /// Encrypts data and serializes to storage
        private void EncryptAndSerialize(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Type type = GetType();
            System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

            // use random initialization vector
            string strEncInitVector = Guid.NewGuid().ToString().Substring(0, 16);
            // A fresh vector is made on each call from the first 16 characters of a new GUID's
            // text: eight hex digits, a dash, four hex digits, a dash and two hex digits. Plain
            // mode does not store it.
            if (context.Context is ISerializationContext && !(context.Context as ISerializationContext).IsEncrypted())
            {
                // do not add encryption vector to store!
            }
            else
            {
                info.AddValue(m_strInitDataFieldName, strEncInitVector);
            }
            
            foreach (System.Reflection.FieldInfo field in fields)
            {
                bool bSerialized;
                string strSerializedName;
                string strNonEncryptedSerializedName;
                bool bEncrypt;
                GetSerializationAndEncriptionParams(field, out bSerialized, out strSerializedName, out strNonEncryptedSerializedName, out bEncrypt);
                if (bSerialized == false)
                {
                    continue;
                }

                object oValue = field.GetValue(this);
                // In plain mode, a field with a plain-text name is written only there, as its
                // ToString text or null, and nothing goes under its serialized name. All other
                // fields take the branch below.
                if (context.Context is ISerializationContext && !(context.Context as ISerializationContext).IsEncrypted() && !string.IsNullOrEmpty(strNonEncryptedSerializedName))
                {
                    // do not encrypt, just add element in plain text non-encrypted name
                    info.AddValue(strNonEncryptedSerializedName, oValue == null ? null : oValue.ToString());
                }
                else
                {
                    // Plain mode writes neither indicator nor ciphertext. In encrypted mode, every
                    // serialized field gets an indicator, false for fields whose attribute is
                    // missing or not encrypted, so reading leaves those fields undecrypted.
                    if (context.Context is ISerializationContext && !(context.Context as ISerializationContext).IsEncrypted())
                    {
                        // do not trigger any of encryption behavior if no encryption required!
                    }
                    else
                    {
                        // add encrypted indicator
                        info.AddValue(m_strEncIndicatorPrefix + strSerializedName, bEncrypt);
                        // Only non-null string fields are encrypted. A marked field of another
                        // type is written unchanged.
                        if (bEncrypt)
                        {
                            // encrypt not-null string values!!!
                            // only strings are currently supported
                            if (oValue != null && field.FieldType == typeof(string))
                            {
                                oValue = Encrypt(oValue.ToString(), strEncInitVector);
                            }
                        }
                    }

                    // A null string field is stored as null.
                    info.AddValue(strSerializedName, oValue);
                }
            }
        }

        #region Private helpers
        /// <summary>
        /// Used on read: only string values go to the string overload, and anything else is
        /// returned as is.
        /// </summary>
        private object Decrypt(object oEncrypted, string strEncInitVector)
        {
            object oRes = oEncrypted;
            if (oEncrypted.GetType() == typeof(string))
            {
                string strEncrypted = oEncrypted.ToString();
                oRes = Decrypt(strEncrypted, strEncInitVector);
            }
            return oRes;
        }
        private string Decrypt(string strEncrypted, string strEncInitVector)
        {
            // Null and empty strings pass through unchanged, so no codec is made for them.
            if (string.IsNullOrEmpty(strEncrypted))
            {
                return strEncrypted;
            }
            // Each call builds and disposes its own codec from CInternalConfig.Config1() and the
            // given vector.
            using (C2AesCodec codec = new C2AesCodec(CInternalConfig.Config1(), strEncInitVector))
            {
                return codec.Decrypt(strEncrypted);
            }
        }

        private string Encrypt(string strDecrypted, string strEncInitVector)
        {
            // Only null passes through; an empty string still goes through the codec.
            if (strDecrypted == null)
            {
                return strDecrypted;
            }
            using (C2AesCodec codec = new C2AesCodec(CInternalConfig.Config1(), strEncInitVector))
            {
                return codec.Encrypt(strDecrypted);
            }
        }


        /// <summary>
        /// Defaults to serializing under the field name, with no plain-text name and no encryption.
        /// A NonSerialized attribute ends the scan at once with bSerialized false, whatever other
        /// attributes the field carries.
        /// </summary>
        private static void GetSerializationAndEncriptionParams(System.Reflection.FieldInfo field, out bool bSerialized, out string strSerializedName, out string strNonEncryptedSerializedName, out bool bEncrypt)
        {
            bSerialized = true;
            strSerializedName = field.Name;
            strNonEncryptedSerializedName = null;
            bEncrypt = false;
            object[] attributes = field.GetCustomAttributes(true);
            if (attributes != null &&
                attributes.Length > 0)
            {
                foreach (Attribute attribute in attributes)
                {
                    if (attribute is System.NonSerializedAttribute)
                    {
                        bSerialized = false;
                        return;
                    }
                    if (attribute is C2EncryptedAttribute)
                    {
                        C2EncryptedAttribute encAttribute = attribute as C2EncryptedAttribute;
                        if (!string.IsNullOrEmpty(encAttribute.CustomName))
                        {
                            strSerializedName = encAttribute.CustomName;
                        }
                        if (!string.IsNullOrEmpty(encAttribute.CustomNotEncryptedName))
                        {
                            strNonEncryptedSerializedName = encAttribute.CustomNotEncryptedName;
                        }
                        bEncrypt = encAttribute.Encrypted;
                    }
                }
            }
        }
        #endregion // private helpers
    }
    #endregion // base class for any serializable class which wants to have encrypted fields

    #region Simple support for transparent encryption field of type 'string'
    /// <summary>
    /// Wraps one string whose field m_text is encrypted when serialized in encrypted mode. The
    /// field name is the entry name, so renaming m_text changes the stored name unless the
    /// attribute is given a CustomName. m_bIgnoreCase has no attribute and is stored with a false
    /// indicator.
    /// </summary>
    [Serializable]
    public class C2EncryptedString : C2EncryptedBase, IComparable, System.Runtime.Serialization.ISerializable
    {
        [C2EncryptedAttribute]
        private string m_text;
        /// <summary>
        /// Read only by the == operator, and only when this instance is its left operand. Equals
        /// switches it off for the duration of its call.
        /// </summary>
        private bool m_bIgnoreCase = false;

        public string Text { get { return m_text; } set { m_text = value; } }

        public C2EncryptedString(string text)
        {
            m_text = text;
            m_bIgnoreCase = false;
        }

        public C2EncryptedString(string text, bool ignoreCase)
        {
            m_text = text;
            m_bIgnoreCase = ignoreCase;
        }

        public C2EncryptedString(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
        static public bool operator ==(C2EncryptedString a, C2EncryptedString b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            // Case sensitivity follows the left operand, so a == b and b == a can differ when only
            // one of them ignores case.
            if (string.Compare(a.Text, b.Text, a.m_bIgnoreCase) != 0)
            {
                return false;
            }
            return true;
        }

        static public bool operator !=(C2EncryptedString a, C2EncryptedString b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            bool bIgnoreCase = this.m_bIgnoreCase;
            // Makes Equals case-sensitive whatever the flag says, matching GetHashCode, which
            // hashes the exact text. The flag is restored before returning.
            m_bIgnoreCase = false;
            // Any object that is not a C2EncryptedString compares as not equal.
            bool bRes = this == (o as C2EncryptedString);
            m_bIgnoreCase = bIgnoreCase;
            return bRes;
        }

        public override int GetHashCode()
        {
            // A null Text hashes as 0.
            return m_text == null ? 0 : m_text.GetHashCode();
        }

        /// <summary>
        /// Compares Text with culture-sensitive, case-sensitive string.Compare and ignores
        /// m_bIgnoreCase. An argument that is not a C2EncryptedString makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                if (this.Text == null)
                {
                    return 0;
                }
                else
                {
                    return +1;
                }
            }
            // A null Text sorts before any non-null text, as a null argument sorts after it.
            return string.Compare(this.Text, ((C2EncryptedString)obj).Text);
        }
    }
    #endregion // Simple support for tranparent encryption of string data fields
}
#endregion //CommonEncrypt
