/*
 * Encrypt turns a UTF-8 string into Base64 of the IV that Aes.Create generated, followed by the
 * AES ciphertext. Decrypt reads the first block-size bytes back as the IV and decrypts the rest.
 * Values round-trip because both methods derive the same 256-bit key with PBKDF2 from fixed text
 * and salt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MilaVia.Classes
{
	/// <summary>
	/// Encrypts the password values of the settings holder (AES, a fresh IV in front, Base64).
	/// </summary>
	public class MMCryptology
	{
		private static readonly byte[] salt = Encoding.UTF8.GetBytes("MilaVia.Settings");

		private static Aes CreateAes()
		{
			Aes aes = Aes.Create();
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes("MMSettingsHolder", salt, 1000);
			aes.Key = key.GetBytes(32);
			return aes;
		}

		public static string Encrypt(string text)
		{
			using (Aes aes = CreateAes())
			using (MemoryStream output = new MemoryStream())
			{
				output.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(text);
					crypto.Write(data, 0, data.Length);
				}
				// ToArray runs after the CryptoStream is disposed, so the final padded block has
				// been flushed into the buffer.
				return Convert.ToBase64String(output.ToArray());
			}
		}

		public static string Decrypt(string text)
		{
			byte[] data = Convert.FromBase64String(text);
			using (Aes aes = CreateAes())
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				// With AES's 128-bit block this is 16 bytes, the same length Encrypt wrote in
				// front.
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}
	}
}
