using System;
using System.Security.Cryptography;
using System.Text;

namespace Snippets
{
	/// <summary>
	/// AES-GCM with a key derived from the password: the output is nonce (12 bytes), tag (16 bytes)
	/// and cipher text. The tag makes data that was not encrypted with the same password fail.
	/// </summary>
	public class Encryption
	{
		public string encryptToBase64(byte[] data, string password)
		{
			return Convert.ToBase64String(encrypt(data, password));
		}

		/// <summary>
		/// Never null: an empty array with success false when the text cannot be decrypted.
		/// </summary>
		public byte[] decryptToArray(string base64, string password, out bool success)
		{
			byte[] plain = null;
			try
			{
				plain = decrypt(Convert.FromBase64String(base64), password);
			}
			catch (FormatException)
			{
			}
			success = plain != null;
			return plain ?? new byte[0];
		}

		internal static byte[] encrypt(byte[] data, string password)
		{
			byte[] output = new byte[28 + data.Length];
			RandomNumberGenerator.Fill(new Span<byte>(output, 0, 12));
			using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(password)), 16))
				aes.Encrypt(new ReadOnlySpan<byte>(output, 0, 12), data, new Span<byte>(output, 28, data.Length), new Span<byte>(output, 12, 16));
			return output;
		}

		/// <summary>
		/// null when the data was not encrypted with this password.
		/// </summary>
		internal static byte[] decrypt(byte[] data, string password)
		{
			if (data.Length < 28)
				return null;
			byte[] plain = new byte[data.Length - 28];
			try
			{
				using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(password)), 16))
					aes.Decrypt(new ReadOnlySpan<byte>(data, 0, 12), new ReadOnlySpan<byte>(data, 28, plain.Length), new ReadOnlySpan<byte>(data, 12, 16), plain);
			}
			catch (CryptographicException)
			{
				return null;
			}
			return plain;
		}
	}
}
