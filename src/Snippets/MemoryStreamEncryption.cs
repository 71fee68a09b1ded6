using System.IO;

namespace Snippets
{
	/// <summary>
	/// Encrypts whole save files with Encryption, keyed by the file name, so a file only decrypts
	/// under the name it was saved with.
	/// </summary>
	public static class MemoryStreamEncryption
	{
		public static MemoryStream getEncryptedMemoryStream(MemoryStream plain, string fileName)
		{
			return new MemoryStream(Encryption.encrypt(plain.ToArray(), fileName));
		}

		/// <summary>
		/// null for data that this name cannot decrypt.
		/// </summary>
		public static MemoryStream getDecryptedMemoryStream(MemoryStream enc, string fileName)
		{
			byte[] plain = Encryption.decrypt(enc.ToArray(), fileName);
			return plain == null ? null : new MemoryStream(plain);
		}
	}
}
