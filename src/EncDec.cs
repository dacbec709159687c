using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible encryption of saved values: AES-256 (CBC) with a key made from the key text
/// (SHA-256), a fresh IV in front of the data, all as base64.
/// </summary>
public static class EncDec
{
	public static string Encrypt(string text, string key)
	{
		using (Aes aes = Aes.Create()) {
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			aes.GenerateIV();
			byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), aes.IV);
			byte[] all = new byte[aes.IV.Length + data.Length];
			aes.IV.CopyTo(all, 0);
			data.CopyTo(all, aes.IV.Length);
			return Convert.ToBase64String(all);
		}
	}

	/// <summary>
	/// Null when the text was not made by Encrypt with the same key.
	/// </summary>
	public static string Decrypt(string text, string key)
	{
		try {
			byte[] all = Convert.FromBase64String(text);
			using (Aes aes = Aes.Create()) {
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
				byte[] iv = new byte[16];
				Array.Copy(all, iv, 16);
				byte[] data = aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv);
				return Encoding.UTF8.GetString(data);
			}
		}
		catch (Exception) {
			return null;
		}
	}
}
