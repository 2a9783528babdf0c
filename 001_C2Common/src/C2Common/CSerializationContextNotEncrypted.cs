/*
 * Serialization context that always reports encryption as disabled.
 */
namespace C2Common
{
	public class CSerializationContextNotEncrypted : ISerializationContext
	{
		public bool IsEncrypted()
		{
			return false;
		}
	}
}
