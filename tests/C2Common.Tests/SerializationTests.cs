/*
 * Exercises the C2Common serializer helpers through small fixture classes: binary-file and string
 * round trips that fall back to a fresh object, deep cloning checked by a data-contract
 * comparator, binary hashing, the AES codec, and objects whose C2Encrypted string fields are
 * hidden when written with BinaryFormatter. Each fact builds its own data and does not depend on
 * the order the facts run in. The field initialisers on the fixtures are the "new object" state
 * the tests compare against after a failed load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using C2Common.Crypt;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// Marked both [Serializable] and [DataContract] so the binary helpers and the data-contract
    /// cloner and comparator can handle the same type; its initialisers, Name "new" and an empty
    /// list, identify a freshly built instance.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CSettings
    {
        [DataMember] public string Name = "new";
        [DataMember] public List<int> Values = new List<int>();
    }

    /// <summary>
    /// J7: save/load, copy, compare and hash objects.
    /// </summary>
    public class SerializationTests
    {
        /// <summary>
        /// Uses values that differ from the defaults, Name "saved" and Values 1, 2, 3, so a loaded
        /// or cloned object can be told apart from a new one.
        /// </summary>
        static CSettings Sample()
        {
            return new CSettings { Name = "saved", Values = { 1, 2, 3 } };
        }

        [Fact]
        public void BinaryFileRoundTripsAndMissingOrGarbageFileGivesNew()
        {
            using (TestFolder folder = new TestFolder())
            {
                string strPath = folder.Combine("settings.bin");
                // Nothing has been written to the path yet, and the test expects Deserialize to
                // return a new CSettings rather than null or an exception.
                Assert.Equal("new", CSerializerBinaryFile<CSettings>.Deserialize(strPath).Name);

                CSerializerBinaryFile<CSettings>.Serialize(Sample(), strPath);
                CSettings loaded = CSerializerBinaryFile<CSettings>.Deserialize(strPath);
                Assert.Equal("saved", loaded.Name);
                Assert.Equal(new[] { 1, 2, 3 }, loaded.Values);

                int iVersion = 0;
                // The callback overload receives the formatter, the stream and a version object;
                // returning null from it means only the version number read from the file is
                // checked, and it must be 1 for a file written by Serialize.
                CSerializerBinaryFile<CSettings>.Deserialize(strPath, (formatter, stream, version) => { iVersion = version.VersionNumber; return null; });
                Assert.Equal(1, iVersion);

                // Text that is not formatter output makes plain Deserialize throw a
                // SerializationException or a subclass of it, hence ThrowsAny, while the call
                // after it absorbs the error and returns an instance whose Name is "new".
                File.WriteAllText(strPath, "garbage");
                Assert.ThrowsAny<SerializationException>(() => CSerializerBinaryFile<CSettings>.Deserialize(strPath));
                Assert.Equal("new", CSerializerBinaryFile<CSettings>.DeserializeSafe(strPath).Name);
            }
        }

        [Fact]
        public void StringRoundTripsAndGarbageGivesNew()
        {
            string strData = CSerializerString<CSettings>.Serialize(Sample());
            Assert.Equal(new[] { 1, 2, 3 }, CSerializerString<CSettings>.Deserialize(strData).Values);
            // An empty string gives null, whereas undecodable text on the next line gives a new
            // object.
            Assert.Null(CSerializerString<CSettings>.Deserialize(""));
            Assert.Equal("new", CSerializerString<CSettings>.DeserializeSafe("not base64").Name);
        }

        [Fact]
        public void ClonesAreDeepCopies()
        {
            CSettings original = Sample();
            // The binary path and the WCF path face the same checks: a different instance that
            // compares equal, and a separate list, because adding 4 to the copy must leave the
            // original with three items.
            foreach (CSettings copy in new[] { CObjectCloner<CSettings>.Proceed(original), CObjectCloner<CSettings>.ProceedWcf(original) })
            {
                Assert.NotSame(original, copy);
                Assert.True(CDataContractObjectsComparator<CSettings>.CompareObjects(original, copy));
                copy.Values.Add(4);
                Assert.False(CDataContractObjectsComparator<CSettings>.CompareObjects(original, copy));
                Assert.Equal(3, original.Values.Count);
            }
            // A null source clones to null.
            Assert.Null(CObjectCloner<CSettings>.Proceed(null));
        }

        /// <summary>
        /// Feeds a string, an int and a whole object into one calculator and reads Value before the
        /// using block disposes it; equal inputs must yield hashes that Compare as equal.
        /// </summary>
        static CObjectBinaryHash Hash(string strName, int iValue)
        {
            using (CObjectBinaryHashCalculator calculator = new CObjectBinaryHashCalculator())
            {
                calculator.Write(strName);
                calculator.Write(iValue);
                calculator.WriteObject(Sample());
                return calculator.Value;
            }
        }

        [Fact]
        public void HashesOfEqualDataCompareEqual()
        {
            Assert.True(Hash("a", 1).Compare(Hash("a", 1)));
            Assert.False(Hash("a", 1).Compare(Hash("a", 2)));
            Assert.False(Hash("a", 1).Compare(null));
            using (CObjectBinaryHashCalculator calculator = new CObjectBinaryHashCalculator())
            {
                // The test expects Write to reject a DateTime with ArgumentException rather than
                // convert it.
                Assert.Throws<ArgumentException>(() => calculator.Write(DateTime.Now));
            }
        }
    }

    /// <summary>
    /// The pass-through constructor taking SerializationInfo and StreamingContext is the form
    /// BinaryFormatter uses to rebuild an ISerializable object, so the base class can restore the
    /// encrypted fields.
    /// </summary>
    [Serializable]
    public class CAccount : C2EncryptedBase
    {
        [C2Encrypted] public string Password = "";
        /// <summary>
        /// Carries two names in its attribute and is left null; the round trip below must keep it
        /// null.
        /// </summary>
        [C2Encrypted("Pin", "PlainPin")] public string Pin;
        public string User = "";
        public int Logins;

        public CAccount() { }
        public CAccount(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// J8: the AES codec and objects with encrypted string fields.
    /// </summary>
    public class EncryptionTests
    {
        [Fact]
        public void CodecRoundTripsAndRejectsWrongLengths()
        {
            // The key string has 32 characters and the second string 16, the byte counts the error
            // messages below give as expected.
            using (C2AesCodec codec = new C2AesCodec("0123456789abcdef0123456789abcdef", "fedcba9876543210"))
            {
                string strEncrypted = codec.Encrypt("secret text");
                Assert.NotEqual("secret text", strEncrypted);
                Assert.Equal("secret text", codec.Decrypt(strEncrypted));
            }
            // With a single argument, the string is checked against the 16-byte initialisation
            // length.
            using (C2AesCodec codec = new C2AesCodec("fedcba9876543210"))
            {
                Assert.Equal("x", codec.Decrypt(codec.Encrypt("x")));
            }

            // "short" has 5 characters, hence "5 bytes passed"; Assert.Throws requires the exact
            // type Exception, not a subclass.
            Assert.Equal("Invalid key data length. 32 bytes expected, 5 bytes passed.", Assert.Throws<Exception>(() => new C2AesCodec("short", "fedcba9876543210")).Message);
            Assert.Equal("Invalid initialization data length. 16 bytes expected, 5 bytes passed.", Assert.Throws<Exception>(() => new C2AesCodec("short")).Message);
        }

        /// <summary>
        /// Places the given ISerializationContext in the StreamingContext's additional state, which
        /// is how a test chooses encrypted or plain output; null gives the default behaviour.
        /// </summary>
        static byte[] Serialize(object value, ISerializationContext context)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, context)).Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes the raw bytes as UTF-8 and searches for the text, a rough test of whether a
        /// string was written readably into the stream.
        /// </summary>
        static bool Holds(byte[] data, string strText)
        {
            return Encoding.UTF8.GetString(data).Contains(strText);
        }

        [Fact]
        public void EncryptedFieldsAreHiddenInTheStreamUnlessTheContextSaysNot()
        {
            CAccount account = new CAccount { Password = "p4ssw0rd", User = "john", Logins = 3 };

            // With no context the Password text must not appear while the unmarked User does; with
            // CSerializationContextNotEncrypted the password is written in the clear.
            byte[] encrypted = Serialize(account, null);
            Assert.False(Holds(encrypted, "p4ssw0rd"));
            Assert.True(Holds(encrypted, "john"));
            Assert.True(Holds(Serialize(account, new CSerializationContextNotEncrypted()), "p4ssw0rd"));

            // Reading uses a formatter with no context, yet Password comes back readable and Pin
            // stays null.
            CAccount loaded = (CAccount)new BinaryFormatter().Deserialize(new MemoryStream(encrypted));
            Assert.Equal("p4ssw0rd", loaded.Password);
            Assert.Equal("john", loaded.User);
            Assert.Equal(3, loaded.Logins);
            Assert.Null(loaded.Pin);
            Assert.Equal("p4ssw0rd", CObjectCloner<CAccount>.Proceed(account).Password);

            // A lone C2EncryptedString written with CSerializationContextEncrypted also hides its
            // text and is == to itself after a round trip and after cloning, but Equals against
            // the raw string is false.
            C2EncryptedString text = new C2EncryptedString("hidden");
            encrypted = Serialize(text, new CSerializationContextEncrypted());
            Assert.False(Holds(encrypted, "hidden"));
            Assert.True(text == (C2EncryptedString)new BinaryFormatter().Deserialize(new MemoryStream(encrypted)));
            Assert.True(text == CObjectCloner<C2EncryptedString>.Proceed(text));
            Assert.False(text.Equals("hidden"));

            // A wrapper around null can be hashed and found in a HashSet, and it sorts before a
            // wrapper with text.
            C2EncryptedString none = new C2EncryptedString(null);
            Assert.Contains(none, new HashSet<C2EncryptedString> { none });
            Assert.True(none.CompareTo(text) < 0);
        }
    }
}
