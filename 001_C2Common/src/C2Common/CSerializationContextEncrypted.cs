/*
 * Serialization context that always reports encryption as enabled.
 */
using System;
using System.Security.Cryptography;

namespace C2Common
{
	public class CSerializationContextEncrypted : ISerializationContext
	{
		public Boolean IsEncrypted()
		{
			return true;  
		}
	}
}
