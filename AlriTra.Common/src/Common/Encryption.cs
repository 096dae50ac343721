using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
	/// <summary>
	/// Protects stored passwords (AtcPreferences.xml, the database, the SMTP key, the update package):
	/// DES for the current format, Rijndael for reading the older one.
	/// </summary>
	public static class Encryption
	{
		private static readonly byte[] DesKey = Encoding.ASCII.GetBytes("AtcDes01");
		private static readonly byte[] DesIv = Encoding.ASCII.GetBytes("AtcDesIv");

		/// <summary>DES-encrypts the text and returns it as Base64; null stays null.</summary>
		public static string DesEncrypt(string plainText)
		{
			if (plainText == null)
				return null;
			using (var des = new DESCryptoServiceProvider())
			using (var encryptor = des.CreateEncryptor(DesKey, DesIv))
			{
				var data = Encoding.UTF8.GetBytes(plainText);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		/// <summary>
		/// Decrypts what DesEncrypt made. Returns null when the text is not in that format (callers use
		/// that to recognise a value still in the older Rijndael format).
		/// </summary>
		public static string DesDecrypt(string cipherText)
		{
			if (cipherText == null)
				return null;
			try
			{
				using (var des = new DESCryptoServiceProvider())
				using (var decryptor = des.CreateDecryptor(DesKey, DesIv))
				{
					var data = Convert.FromBase64String(cipherText);
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
				}
			}
			catch (FormatException)
			{
				return null;
			}
			catch (CryptographicException)
			{
				return null;
			}
		}

		/// <summary>Decrypts a value of the older Rijndael format.</summary>
		public static string DecryptString(byte[] cipherText, byte[] key, byte[] iv)
		{
			using (var rijndael = new RijndaelManaged { Key = key, IV = iv })
			using (var stream = new MemoryStream(cipherText))
			using (var crypto = new CryptoStream(stream, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
			using (var reader = new StreamReader(crypto))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
