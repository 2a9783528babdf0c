/*
 * Declares a single query that reports whether a serialization context is encrypted.
 */
namespace C2Common
{
    public interface ISerializationContext
    {
        bool IsEncrypted();
    }
}
