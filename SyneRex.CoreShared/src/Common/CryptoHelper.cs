/*
 * Converts strings to Base64 AES cipher text and back in CBC mode with PKCS7 padding, using the
 * Base64 key and IV held in the two static fields. GenerateKey makes a fresh pair without changing
 * those fields.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SyneRex.CoreShared.Common
{
	public static class CryptoHelper
	{
		public static readonly string key = "BASE64_AES_KEY_PLACEHOLDER";
		public static readonly string iv = "BASE64_AES_IV_PLACEHOLDER";


		public static string Encrypt(string input)
		{
			string base64;
			using (var aes = Aes.Create())
			{

				aes.Padding = PaddingMode.PKCS7;
				aes.Mode = CipherMode.CBC;

				// A blank field makes Encrypt use a random key or IV that is not kept, while
				// Decrypt always decodes the fields.
				if (string.IsNullOrWhiteSpace(key))
				{
					aes.GenerateKey();
				}
				else
				{
					aes.Key = Convert.FromBase64String(key);
				}
				if (string.IsNullOrWhiteSpace(iv))
				{
					aes.GenerateIV();
				}
				else
				{
					aes.IV = Convert.FromBase64String(iv);
				}

				var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
				using (var msEncrypt = new MemoryStream())
				using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				{
					// Disposing the writer flushes it and closes the CryptoStream, which writes
					// the final padded block, so ToArray must come after this block.
					using (var swEncrypt = new StreamWriter(csEncrypt))
					{
						swEncrypt.Write(input);
					}
					base64 = Convert.ToBase64String(msEncrypt.ToArray());
				}

			}
			return base64;
		}

		public static string Decrypt(string bytearraytodecrypt)
		{
			string plaintext;
			using (var aes = Aes.Create())
			{

				// The key must decode to 16, 24 or 32 bytes and the IV to 16.
				aes.Key = Convert.FromBase64String(key);
				aes.IV = Convert.FromBase64String(iv);
				aes.Padding = PaddingMode.PKCS7;
				aes.Mode = CipherMode.CBC;

				var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
				using (var msEncrypt = new MemoryStream(Convert.FromBase64String(bytearraytodecrypt)))
				using (var csEncrypt = new CryptoStream(msEncrypt, decryptor, CryptoStreamMode.Read))
				using (var srEncrypt = new StreamReader(csEncrypt))
				{
					plaintext = srEncrypt.ReadToEnd();
				}
			}
			return plaintext;
		}

		public static string[] GenerateKey()
		{
			using (var aes = Aes.Create())
			{
				aes.GenerateKey();
				aes.GenerateIV();
				string keystring = Convert.ToBase64String(aes.Key);
				// Relative names, so both files land in the current working directory, replacing
				// earlier ones.
				File.WriteAllText("key", keystring);
				string ivstring = Convert.ToBase64String(aes.IV);
				File.WriteAllText("iv", ivstring);

				return new string[] { keystring, ivstring };

			}

		}
	}
}
